/*
 * Debug overlay that survives scene loads. On each GUI pass it draws in red the number of prefabs
 * registered with ClientScene and whether the UNet server and client are active.
 */
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Player;
using UnityEngine;
using UnityEngine.Networking;
using ELROREL.Core;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.Debug
{
    [AddComponentMenu( "Game/Debug/NetworkMonitor" )]
    public class NetworkMonitor : MonoBehaviour
    {
        public NetworkMonitor( )
        {
        }

        private void Awake( )
        {
            UnityEngine.Object.DontDestroyOnLoad( gameObject );
        }

        private void OnGUI( )
        {
            GUI.color = Color.red;
            GUILayout.Label( "RegisterPrefab " + ClientScene.prefabs.Count );
            GUILayout.Label( "Server active = " + NetworkServer.active );
            GUILayout.Label( "Client active = " + NetworkClient.active );
        }
    }
}
