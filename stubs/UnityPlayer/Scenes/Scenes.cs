// Stand-in for the game's scene files: registers the scenes by name and builds the Loading scene.
// Only what the scripts look up or a user taps is built; art is blank placeholders.
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
    static partial class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("Loading", Loading);
            Engine.RegisterScene("Landing", Landing);
            Engine.RegisterScene("Gameplay", Gameplay);
            RegisterMultiplayerResources();
        }

        static void Loading()
        {
            Kit.Root("Debug").AddComponent<DebugHandler>();
            var panel = Kit.At(Kit.Root("Canvas"), "LoadingPanel");
            Kit.Text(Kit.At(panel, "Title"), "LOADING...");
            Kit.Image(Kit.At(panel, "ProgressBar"), "progress_bar").fillAmount = 0;
            panel.AddComponent<LoadScene>();
        }
    }
}
