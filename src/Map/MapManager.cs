/*
 * When not in debug mode, waking applies the saved audio and shadow settings, totals the
 * spawn-point weights and then has the game mode created for this map. Sound is switched by
 * setting the global listener volume to 0 or 1. Shadows are switched by stepping between two
 * quality levels. totalWeight is summed before the game mode is created.
 */
using UnityEngine;
using Assets.Scripts.Debuger;
using Assets.Game.Scripts.Player.Person;
using Assets.Game.Scripts.Demo;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.Map {
    /// <summary>
    /// 地图管理器
    /// </summary>
    [AddComponentMenu("Game/Map/MapManager")]
    public class MapManager : MonoBehaviour {
        /// <summary>
        /// 最大边界(>=该值是删除)
        /// </summary>
        public const float SQR_MAX_BOUNDARY = 1000000;

        /// <summary>
        /// 当前是否是调试模式
        /// </summary>
        public bool isDebug = false;

        /// <summary>
        /// 摄像机管理器
        /// </summary>
        public CameraManager cameraManager;

        /// <summary>
        /// 宝石
        /// </summary>
        public GameObject gems;
        /// <summary>
        /// 旗帜
        /// </summary>
        public GameObject flag;

        /// <summary>
        /// 玩家出生点
        /// </summary>
        public BrushPoint[] brushPlayerPoints = new BrushPoint[4];
        /// <summary>
        /// 中心点
        /// </summary>
        public Vector3 centerPosition;
        /// <summary>
        /// 道具生成点
        /// </summary>
        public Vector3[] brushItemPoints = new Vector3[4];
        /// <summary>
        /// 总权值
        /// </summary>
        public int totalWeight;     

        void Awake() {
            if (!isDebug) {
                // Volume changes only when it disagrees with the setting, so a non-zero volume
                // other than 1 is kept while listening stays enabled.
                if (AudioListener.volume > 0 && !GameLocalDataHelper.Instance.data.isEnableListener) {
                    AudioListener.volume = 0;
                } else if (Mathf.Approximately(AudioListener.volume, 0) && GameLocalDataHelper.Instance.data.isEnableListener) {
                    AudioListener.volume = 1;
                }
                // Level 0 is treated as shadows off and level 1 as shadows on; with any other
                // count of quality levels the shadow setting is left alone.
                if (QualitySettings.names.Length == 2) {
                    if (QualitySettings.GetQualityLevel() == 0 && GameLocalDataHelper.Instance.data.isEnableShadow) {
                        QualitySettings.IncreaseLevel();
                    } else if (QualitySettings.GetQualityLevel() == 1 && !GameLocalDataHelper.Instance.data.isEnableShadow) {
                        QualitySettings.DecreaseLevel();
                    }
                }

                // E.g. four points weighted 1, 2, 3 and 4 give totalWeight 10.
                totalWeight = 0;
                for (int i = 0; i < brushPlayerPoints.Length; i++) {
                    totalWeight += brushPlayerPoints[i].weight;
                }

                BaseGameMode.CreateGameModeBySelect(this);
            }
        }
    }
}
