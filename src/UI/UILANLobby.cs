/*
 * Runs the LAN lobby screen. Reset(bool, string) starts the session in one of two ways. As host,
 * it starts the host and a discovery broadcast and shows a Play button that starts disabled. As
 * client, it joins the given address and stops discovery. Update enables or disables Play by
 * comparing the lobby player count with LANNetwork's minPlayers. Pressing Play on the server tells
 * clients to leave the lobby and switches every peer to the play scene. Lobby slot widgets are
 * exposed by index through the static GetUILANLobbyPlayer.
 */
using Assets.Game.Scripts.LANGame;
using Assets.Game.Scripts.Moudel;
using Assets.Game.Scripts.Player;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using ELROREL.Core;
using static ELROREL.Core.gbb;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// LAN联机大厅界面
    /// </summary>
    [AddComponentMenu("Game/UI/UILANLobby")]
    public class UILANLobby : UIBase
    {
        private static UILANLobby _Instance;

        public UILabel lab_IPAddress;
        public GameObject but_Exit;
        public GameObject but_Play;
        public UIButton uibut_Play;

        /// <summary>
        /// Fixed slot widgets, indexed the same way as GetUILANLobbyPlayer's index argument.
        /// </summary>
        public UILANLobbyPlayer[] players;

        /// <summary>
        /// Chosen in Reset; the exit handler uses it to decide between StopHost and StopClient.
        /// </summary>
        private bool _isHost;

        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init()
        {
            // Lets the static accessors find this screen once it has been initialised.
            _Instance = this;
            UIEventListener.Get(but_Exit).onPress += onExitButtonPressHandler;
            UIEventListener.Get(but_Play).onPress += onPlayButtonPressHandler;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {

        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset(bool isHost, string ipaddress)
        {
            _isHost = isHost;
            // Every slot is emptied before the connection starts, so nothing from an earlier
            // session remains.
            for (int i = 0; i < players.Length; i++)
            {
                players[i].SetNull();
            }
            if (_isHost)
            {
                LANNetwork.Instance.StartHost();
                // Broadcast callbacks show the loading indicator, hide it, and pass messages to a
                // tips popup.
                LANNetwork.Instance.discovery.StartBroadcast(() => GetUIManager.Load().Show(), () => GetUIManager.Load().Hide(), msg => GetUIManager.Tips(msg));
                lab_IPAddress.text = "HOST:" + Network.player.ipAddress;
                // The host sees Play but cannot use it until Update finds enough players.
                but_Play.SetActive(true);
                uibut_Play.isEnabled = false;
            }
            else
            {
                // The address has to be set before StartClient, which connects to it.
                LANNetwork.Instance.networkAddress = ipaddress;
                LANNetwork.Instance.StartClient();
                LANNetwork.Instance.discovery.Stop();
                lab_IPAddress.text = ipaddress;
                but_Play.SetActive(false);
            }
        }

        /// <summary>
        /// 释放
        /// </summary>
        public override void Dispose()
        {
            UIEventListener.Get(but_Exit).onPress -= onExitButtonPressHandler;
            UIEventListener.Get(but_Play).onPress -= onPlayButtonPressHandler;
        }

        /// <summary>
        /// Update
        /// </summary>
        private void Update()
        {
            // Writes isEnabled only when the state must flip; e.g. with minPlayers 2, the button
            // stays disabled with one player and enables when the second joins.
            if (uibut_Play.isEnabled)
            {
                if (LANNetwork.Instance.GetLobbyPlayerNumber() < LANNetwork.Instance.minPlayers)
                {
                    uibut_Play.isEnabled = false;
                }
            }
            else
            {
                if (LANNetwork.Instance.GetLobbyPlayerNumber() >= LANNetwork.Instance.minPlayers)
                {
                    uibut_Play.isEnabled = true;
                }
            }
        }

        /// <summary>
        /// 退出按钮按下
        /// </summary>
        private void onExitButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // Discovery is stopped on exit for both host and client.
                LANNetwork.Instance.discovery.Stop();
                LobbyMoudel.IsNeedLoadingPlayExit = false;
                LobbyMoudel.IsNeedRunUILogic = true;
                if (_isHost)
                {
                    LANNetwork.Instance.StopHost();
                }
                else
                {
                    LANNetwork.Instance.StopClient();
                }
                SceneManager.LoadScene("lobby");
                GetUIManager.CloseUIAndClearUIBuffer(this.myGameObject);
            }
        }

        /// <summary>
        /// Play按钮按下
        /// </summary>
        private void onPlayButtonPressHandler(GameObject go, bool state)
        {
            // Only the server can start the match, and only on button release.
            if (!state && NetworkServer.active)
            {
                LANNetwork.Instance.discovery.Stop();
                LANLobbyPlayer lanLobbyPlayer = null;
                // Only the first occupied slot gets CallRpc_ExitLobby, because of the break.
                for (int i = 0; i < LANNetwork.Instance.lobbySlots.Length; i++)
                {
                    lanLobbyPlayer = LANNetwork.Instance.lobbySlots[i] as LANLobbyPlayer;
                    if (lanLobbyPlayer != null)
                    {
                        lanLobbyPlayer.CallRpc_ExitLobby();
                        break;
                    }
                }
                // Moves all connected peers to the play scene.
                LANNetwork.Instance.ServerChangeScene(LANNetwork.Instance.playScene);
            }
        }

        /// <summary>
        /// 设置PlayButton状态
        /// </summary>
        public void SetPlayButtonState(bool state)
        {
            uibut_Play.isEnabled = state;
        }

        /// <summary>
        /// 获取UILANLobbyPlayer引用
        /// </summary>
        public static UILANLobbyPlayer GetUILANLobbyPlayer(int index)
        {
            // Any index outside 0..players.Length-1, or a missing instance, yields null, so
            // callers must check the result.
            if (_Instance == null || _Instance.players.Length <= index || index < 0)
            {
                return null;
            }
            return _Instance.players[index];
        }

        /// <summary>
        /// 销毁大厅UI
        /// </summary>
        public static void DestroyUILANLobby()
        {
            if (_Instance == null)
            {
                return;
            }
            GetUIManager.CloseUIAndClearUIBuffer(_Instance.myGameObject);
        }

        
    }
}
