// Stand-in for the Gameplay scene file (to be built).
namespace UnityPlayer
{
    static partial class Scenes
    {
        static void Gameplay() { }
    }
}
