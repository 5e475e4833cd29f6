// Stand-in for the online prefabs: the connection and game-handler prefabs that UI_Handler
// instantiates, and the Resources prefab Prefabs/Multiplayer/LobbyTimer.
using UnityEngine;

namespace UnityPlayer
{
    static partial class Scenes
    {
        static GameObject ConnectionHandlerPrefab()
        {
            var prefab = Kit.Prefab("MP_ConnectionHandler");
            prefab.AddComponent<PTP_MP.PC_Connection>();
            return prefab;
        }

        static GameObject GameHandlerPrefab()
        {
            var prefab = Kit.Prefab("MP_GameHandler");
            prefab.tag = "GameHandler";
            prefab.AddComponent<PTP_GAMEHANDLER.GameHandler>();
            return prefab;
        }

        static void RegisterMultiplayerResources()
        {
            var timer = Kit.Prefab("LobbyTimer");
            timer.tag = "Timer";
            Kit.Set(timer.AddComponent<LobbyTimer>(), "timerValue", 10f);
            Engine.RegisterResource("Prefabs/Multiplayer/LobbyTimer", timer);
        }
    }
}
