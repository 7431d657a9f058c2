/*
 * Acts as one lobby room-list button for a server entry. Reset labels it with the room name and
 * its player count out of 4. A click joins that room through the lobby manager unless the room
 * already has 4 players.
 */
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.Data;
using TNet;
using UnityEngine;
using ELROREL.Core;

namespace Assets.Game.Scripts.UI.TNetGame
{
    [AddComponentMenu("Game/UI/TNetGame/UITNetJoinRoomButton")]
    public class UITNetJoinRoomButton : UIBase
    {
        public UILabel lab_Text;

        /// 允许加入的房间
        public TNetLobbyManager lobby;
        public TNet.ServerList.Entry entry;

        public override void Init()
        {
            UIEventListener.Get(myGameObject).onClick += onClickHandler;
        }

        public override void Reset()
        {

        }

        public void Reset(TNetLobbyManager lobby, TNet.ServerList.Entry entry)
        {
            this.lobby = lobby;
            this.entry = entry;
            // The capacity of 4 appears here and in the click check, so both must change together.
            lab_Text.text = entry.name + LanguageHelper.Instance.GetString("`S ROOM") + "(" + entry.playerCount + "/" + 4 + ")";
        }


        public override void Dispose()
        {
            UIEventListener.Get(myGameObject).onClick -= onClickHandler;
        }

        private void onClickHandler(GameObject go)
        {
            // With 3 players the click joins the room; with 4 or more it shows the localized
            // room-full alert instead.
            if (entry.playerCount < 4)
            {
                if (lobby != null)
                {
                    lobby.JoinRoom(entry);
                }
            }
            else
            {
                IUIAlert _alert = gbb.GetUIManager.Alert();
                _alert.Show(LanguageHelper.Instance.GetString("THE ROOM IS FULL"), null);
            }
        }
    }
}
