/*
 * Displays one ranking row. The four-argument Reset writes "rank.    nickname" into one label and
 * "value unit" into the other, choosing the unit from the mode index. The parameterless lifecycle
 * overrides do nothing.
 */
using UnityEngine;
using static ELROREL.Core.velvator;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Data;
using UnityEngine.UI;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UIRanklistItem")]
    public class UIRanklistItem : UIBase
    {
        public UILabel lab_Nickname;
        public UILabel lab_Value;

        public override void Init()
        {
        }

        public override void Reset()
        {
        }

        /// <summary>
        /// Example: Reset("2", "nick", "57", 3) gives "2.    nick" and "57 " followed by the
        /// localized "sec" string.
        /// </summary>
        public void Reset(string rank, string nickname, string value, int rankIndex)
        {
            this.lab_Nickname.text = rank + ".    " + nickname;
            this.lab_Value.text = value + " " + getUnit(rankIndex);
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// Indices 0 to 2 are score modes and use "point"; index 3 is timed and uses "sec". Any
        /// other index gives an empty unit, which leaves a trailing space after the value.
        /// </summary>
        private string getUnit(int rankIndex)
        {
            switch (rankIndex)
            {
                case 0:
                case 1:
                case 2:
                    return LanguageHelper.Instance.GetString("point");
                case 3:
                    return LanguageHelper.Instance.GetString("sec");
            }
            return string.Empty;
        }
    }
}
