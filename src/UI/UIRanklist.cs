/*
 * Shows an online ranking board with one tab per game mode. Reset sets the localized labels and
 * asks the ranklist helper for data. When the callback arrives, on success or failure, it selects
 * tab 0. setGameMode highlights the chosen tab, rebuilds the list rows from the prefab inside the
 * grid, and fills the fixed uiRanklistItem row with the player's own entry and local best. Init
 * and Dispose add and remove the same press handlers, so they must be called in pairs. Reset also
 * opens the nickname dialog when the helper's nickname reset counter is zero or less.
 */
using UnityEngine;
using System.Collections.Generic;
using static ELROREL.Core.velvator;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Data;
using UnityEngine.UI;
using Assets.Game.Scripts.DataStruct;
using Assets.Game.Scripts.RaldaZo;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIRanklist")]
    public class UIRanklist : UIBase
    {
        public GameObject prefab_UIRanklistItem;

        public UILabel lab_Title;
        public UILabel lab_EndlessMode;
        public UILabel lab_OccupyMode;
        public UILabel lab_DestroyMode;
        public UILabel lab_CollectionMode;

        public GameObject but_Close;
        public GameObject[] but_GameModes;

        public UIGrid grid;
        public UIRanklistItem uiRanklistItem;
        public List<UIRanklistItem> uiRanklistItems = new List<UIRanklistItem>();
        /// <summary>
        /// Replaced only when a fetch succeeds with non-null data; a failed or empty fetch leaves
        /// the previous value in place. setGameMode reads its ranklists and users by mode index 0
        /// to 3.
        /// </summary>
        public RanklistData ranklistData = new RanklistData();

        public override void Init()
        {
            UIEventListener.Get(but_Close).onPress += onCloseButtonPressHandler;
            for (int i = 0; i < but_GameModes.Length; i++)
            {
                UIEventListener.Get(but_GameModes[i]).onPress += onGameModeButtonsPressHandler;
            }
        }

        public override void Reset()
        {
            lab_Title.text = LanguageHelper.Instance.GetString("RANKING");
            lab_EndlessMode.text = LanguageHelper.Instance.GetString("ENDLESS MODE");
            lab_OccupyMode.text = LanguageHelper.Instance.GetString("OCCUPY MODE");
            lab_DestroyMode.text = LanguageHelper.Instance.GetString("DESTROY MODE");
            lab_CollectionMode.text = LanguageHelper.Instance.GetString("COLLECTION MODE");
            // setGameMode(0) runs in both branches, so the endless tab is drawn even after a
            // network error, using whatever ranklistData is currently held.
            RaldaZoRanklistHelper.Instance.UpdateRanklist((result, data) =>
            {
                if (result)
                {
                    if (data != null)
                    {
                        ranklistData = data;
                    }
                }
                else
                {
                    GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("NETWORK ERROR"), null);
                }
                setGameMode(0);
            });
            // Checked right after the fetch is requested, without waiting for its result; a
            // counter of zero or less means the nickname has not been changed yet.
            if (RaldaZoRanklistHelper.Instance.raldazo_ResetNicknameTimes <= 0)
            {
                GetUIManager.OpenUI<UIRanklistNickname>("UIRanklistNickname").Reset();
            }
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Close).onPress -= onCloseButtonPressHandler;
            for (int i = 0; i < but_GameModes.Length; i++)
            {
                UIEventListener.Get(but_GameModes[i]).onPress -= onGameModeButtonsPressHandler;
            }
        }

        private void setGameMode(int index)
        {
            for (int i = 0; i < but_GameModes.Length; i++)
            {
                // Highlighting compares the data index with the array position, so but_GameModes
                // must be ordered so that element i is the button for data index i (endless 0,
                // destroy 1, collection 2, occupy 3). The selected tab is drawn at depth 20, above
                // the others at 2.
                but_GameModes[i].GetComponent<UISprite>().depth = index == i ? 20 : 2;
                but_GameModes[i].GetComponent<UIButton>().normalSprite = index == i ? "but_blue" : "but_gray";
            }

            // One row is added per entry, numbered from 1, so an entry list of three gives rows
            // "1.", "2." and "3.".
            List<UserRankData> urds = ranklistData.ranklists[index];
            clearAllUIRanklistItems();
            for (int i = 0, imax = urds.Count; i < imax; i++)
            {
                addUIRanklistItem(index, i + 1, urds[i]);
            }
            // Cycling the grid component off and on runs its enable logic again over the rows just
            // added.
            grid.enabled = false;
            grid.enabled = true;
            UserRankData urd = ranklistData.users[index];
            // The arguments follow Reset(rank, nickname, value, rankIndex). The server-side value
            // of the player's entry fills the rank slot, and the local best from getBestByIndex
            // fills the value slot.
            uiRanklistItem.Reset(urd.value, urd.nickname, getBestByIndex(index).ToString(), index);
        }

        /// <summary>
        /// onPress reports true on press and false on release; acting only on false means the
        /// screen closes on release.
        /// </summary>
        private void onCloseButtonPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            }
        }

        private void onGameModeButtonsPressHandler(GameObject go, bool state)
        {
            if (!state)
            {
                // The button's GameObject name selects the data index; a name not listed here does
                // nothing.
                switch (go.name)
                {
                    case "but_endlessmode":
                        setGameMode(0);
                        break;
                    case "but_occupymode":
                        setGameMode(3);
                        break;
                    case "but_destroymode":
                        setGameMode(1);
                        break;
                    case "but_collectionmode":
                        setGameMode(2);
                        break;
                }
            }
        }

        /// <summary>
        /// Index 3 returns the best occupy time and the other indices return scores, matching the
        /// units UIRanklistItem picks per index; any other index gives 0.
        /// </summary>
        private int getBestByIndex(int index)
        {
            switch (index)
            {
                case 0:
                    return GameLocalDataHelper.Instance.data.bestScore;
                case 1:
                    return GameLocalDataHelper.Instance.data.bestScoreDestroyMode;
                case 2:
                    return GameLocalDataHelper.Instance.data.bestScoreCollectionMode;
                case 3:
                    return GameLocalDataHelper.Instance.data.bestTimeOccupyMode;
            }
            return 0;
        }

        /// <summary>
        /// Destroys each row's GameObject and then empties the list, so the list never holds
        /// destroyed rows.
        /// </summary>
        private void clearAllUIRanklistItems()
        {
            if (uiRanklistItems.Count > 0)
            {
                for (int i = uiRanklistItems.Count - 1; i >= 0; i--)
                {
                    Destroy(uiRanklistItems[i].myGameObject);
                }
                uiRanklistItems.Clear();
            }
        }

        private void addUIRanklistItem(int rankIndex, int rank, UserRankData urd)
        {
            // Each row is a fresh prefab instance owned by uiRanklistItems until
            // clearAllUIRanklistItems destroys it.
            UIRanklistItem uiRanklistItem = Instantiate(prefab_UIRanklistItem).GetComponent<UIRanklistItem>();
            uiRanklistItem.Reset(rank.ToString(), urd.nickname, urd.value, rankIndex);
            uiRanklistItems.Add(uiRanklistItem);
            grid.AddChild(uiRanklistItem.myTransform);
            // Scale is set after the row is added to the grid, so it shows at unit scale under the
            // grid.
            uiRanklistItem.myTransform.localScale = Vector3.one;
        }
    }
}
