/*
 * Runs when the lobby object wakes. It opens and resets the UILAN screen only while a flag is set,
 * and it plays the scene-switch animation unless a second flag is cleared. Both flags are static,
 * so they outlive scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

using ELROREL.Core;

using Assets.Game.Scripts.UI;

namespace Assets.Game.Scripts.Moudel
{
    [AddComponentMenu("Game/Moudel/LobbyMoudel")]
    public class LobbyMoudel : MonoBehaviour
    {
        public static bool IsNeedLoadingPlayExit = true;
        public static bool IsNeedRunUILogic = true;

        void Awake()
        {
            Debuger.Log("[LobbyMoudel]:Enter");

            if (IsNeedRunUILogic)
            {
                // The flag is cleared before the UI opens, so later lobby entries skip this step
                // until other code sets it true again.
                IsNeedRunUILogic = false;
                gbb.GetUIManager.OpenUI("UILAN").GetComponent<UILAN>().Reset();
            }

            if (IsNeedLoadingPlayExit)
            {
                gbb.GetUIManager.SwitchScene().Play(1);
            }
        }

        void OnDestroy()
        {
        }
    }
}
