/*
 * Drives the lobby scene. It opens the lobby UI, copies the saved nickname into TNet's player and
 * server names, and either hosts a local server or connects to one picked from the server list.
 * Both paths end in OnConnect, which on success plays the scene transition and then joins the room
 * channel with a four-player limit. Connection failures and TNet errors are passed to the onAlert
 * callback.
 */
using System;
using UnityEngine;

namespace Assets.Game.Scripts.TNetGame
{
    /// <summary>
    /// TNetLobbyManager是大厅的逻辑脚本
    /// </summary>
    [AddComponentMenu("Game/TNetGame/TNetLobbyManager")]
    public class TNetLobbyManager : MonoBehaviour
    {
        /// <summary>
        /// 单个服务器最大的玩家限制
        /// </summary>
        public const int MAX_PLAYER_LIMIT = 4;

        /// <summary>
        /// 房间服务器ID
        /// </summary>
        public const int ROOM_CHANNEL_ID = 1;

        /// <summary>
        /// 服务器端口
        /// </summary>
        public int serverTcpPort = 7777;

        /// <summary>
        /// 弹出提示回调
        /// </summary>
        public System.Action<string> onAlert;

        /// <summary>
        /// 退出回调 - 用于客户端还未关闭就切换场景时的清理操作
        /// </summary>
        public System.Action onDestroy;

        /// <summary>
        /// TNManager's events are static, so these handlers are removed again in OnDestroy.
        /// </summary>
        protected void Awake()
        {
            TNet.TNManager.onError += OnError;
            TNet.TNManager.onConnect += OnConnect;
            // Done on wake so the names are already set before connecting or hosting.
            SyncTNetPlayerNameAndServerName();

            ELROREL.Core.gbb.GetUIManager.SwitchScene().Play(1);
            ELROREL.Core.gbb.GetUIManager.OpenUI<UI.TNetGame.UITNetLobby>("TNetGame/UITNetLobby").Reset(this);
        }

        protected void OnDestroy()
        {
            TNet.TNManager.onError -= OnError;
            TNet.TNManager.onConnect -= OnConnect;
            
            if(onDestroy != null)
            {
                onDestroy.Invoke();
            }
        }

        protected void OnError(string msg)
        {
            ELROREL.Core.Debuger.Log("[TNetLobbyManager]:OnError:" + msg);

            if (onAlert != null)
            {
                onAlert.Invoke(msg);
            }

            ELROREL.Core.gbb.GetUIManager.SwitchScene().Play(1);
        }

        protected void OnConnect(bool success, string message)
        {
            ELROREL.Core.Debuger.Log("[TNetLobbyManager]:OnConnect: success=" + success + " message=" + message);

            if (success)
            {
                joinRoomChannel();
            }
            else if (onAlert != null)
            {
                onAlert.Invoke(message);
            }
        }

        private void joinRoomChannel()
        {
            ELROREL.Core.gbb.GetUIManager.SwitchScene().Play(0, () =>
            {
                TNet.TNManager.JoinChannel(ROOM_CHANNEL_ID, "tnet-room", false, MAX_PLAYER_LIMIT, null, true);
            });
        }

        /// <summary>
        /// 通过lan创建服务器 == 房主
        /// </summary>
        public void CreateAndJoinRoom()
        {
            // Range with int arguments excludes the maximum, so the port falls between 10000 and
            // 39999.
            int externalPort = UnityEngine.Random.Range(10000, 40000);//10000 - 40000
            TNet.TNLobbyClient lc = GetComponent<TNet.TNLobbyClient>();
            // The server type follows the lobby client on this object: TCP for a TCP lobby client,
            // UDP otherwise. The component must be present, since its remote port is read below.
            TNet.TNServerInstance.Type type = (lc is TNet.TNTcpLobbyClient) ? TNet.TNServerInstance.Type.Tcp : TNet.TNServerInstance.Type.Udp;

            // Connects only when the server started; a failed start reports nothing here.
            if (TNet.TNServerInstance.Start(serverTcpPort, externalPort, lc.remotePort, "server.dat", type, true))
            {
                TNet.TNManager.Connect();
            }
        }

        /// <summary>
        /// 加入服务器
        /// </summary>
        public void JoinRoom(TNet.ServerList.Entry entry)
        {
            //连接到服务器
            TNet.TNManager.Connect(entry.externalAddress, entry.internalAddress);
        }

        /// <summary>
        /// 同步服务器名和玩家昵称
        /// </summary>
        public static void SyncTNetPlayerNameAndServerName()
        {
            // The server name is set to the nickname as well, so a room this player hosts carries
            // the host's nickname.
            string name = Data.GameLocalDataHelper.Instance.data.nickname;

            //为TNManager设置玩家昵称
            if (TNet.TNManager.playerName != name)
            {
                TNet.TNManager.playerName = name;
            }
            if (TNet.TNServerInstance.serverName != name)
            {
                TNet.TNServerInstance.serverName = name;
            }
        }
    }
}
