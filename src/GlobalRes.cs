/*
 * Keeps shared, inspector-assigned assets alive across scene loads: identifiers, shaders, map, car
 * and AI model tables, prefabs, buff and effect objects, and sound clips. Awake publishes the
 * object as the static Instance that game modes and items read from. The lookup methods scan the
 * model arrays linearly and return the first match or null. GetRandomCarModel draws any car with
 * equal chance.
 */
using UnityEngine;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.Model;

namespace Assets.Game.Scripts
{
    [AddComponentMenu("Game/GlobalRes")]
    public class GlobalRes : MonoBehaviour
    {
        #region Fields
        /// <summary>
        /// Plain inspector values; this class only stores them.
        /// </summary>
        public string Show_GameVersion;
        public string IOS_LeaderboardID;
        public string IOS_LeaderboardIDCollectionMode;
        public string IOS_LeaderboardIDDestroyMode;
        public string IOS_LeaderboardIDOccupyMode;
        public string ProductID_Golds_500;
        public string ProductID_Golds_1000;

        public Shader Shader_HighLight;
        public Shader Shader_Decoloration;

        public MapModel[] MapModels;
        public CarModel[] CarModels;
        /// <summary>
        /// Game modes index this array directly. EndlessMode reads indexes 0 to 3 and OccupyMode
        /// reads 0 to 2, so it needs at least four entries to serve both.
        /// </summary>
        public AIModel[] AIModels;
        public RewardPoolModel GoldCarPoolModel;

        public GameObject Prefab_Item;
        public GameObject Prefab_GoldJar;
        public GameObject Prefab_Gold;
        public GameObject Prefab_Dice;
        public GameObject Prefab_DirectionArrow;
        public GameObject prefab_TNet_DirectionArrow;

        public GameObject Buff_Frozen;
        public GameObject Buff_Frozen_Create;
        public GameObject Buff_Frozen_Broken;
        public GameObject Buff_Power;
        public GameObject Buff_Reverse;
        public GameObject Buff_Fan;
        public GameObject Buff_TNet_Power;
        public GameObject Buff_TNet_Frozen;
        public GameObject Buff_TNet_Reverse;
        public GameObject Buff_TNet_Fan;

        public GameObject Effect_Collision;
        public GameObject Effect_CollisionBig;
        public GameObject Effect_BrushPlayer;
        public GameObject Effect_HitGround;
        public GameObject Effect_GetGold;
        public GameObject Effect_Broken;
        public GameObject Effect_AngryExplosion;
        public GameObject Effect_GetGem;
        public GameObject Effect_Disappear;
        public GameObject Effect_GetItem;


        public AudioClip Sound_Countdown;
        public AudioClip Sound_NewBestScore;
        public AudioClip Sound_TimeOver;
        public AudioClip Sound_Frozen;
        public AudioClip Sound_Power;
        public AudioClip Sound_Reverse;
        public AudioClip Sound_Giant;
        public AudioClip Sound_Collision;
        public AudioClip Sound_BrushPlayer;
        public AudioClip Sound_HitGround;
        public AudioClip Sound_GetGold;
        public AudioClip Sound_GetGem;
        public AudioClip Sound_BrushItem;
        public AudioClip[] Sound_Screams;
        public AudioClip Sound_Angry_Begin;
        public AudioClip Sound_Angry_Explosion;
        public AudioClip Sound_Angry_Click;
        #endregion

        #region Properties

        /// <summary>
        /// Null until some GlobalRes runs Awake. Each Awake overwrites it, so with two instances
        /// the later one wins.
        /// </summary>
        private static GlobalRes _Instance;

        /// <summary>
        /// 静态实例
        /// </summary>
        public static GlobalRes Instance
        {
            get { return _Instance; }
        }
        #endregion

        #region Methods
        private void Awake()
        {
            // DontDestroyOnLoad keeps these assets and Instance valid after scene changes.
            DontDestroyOnLoad(gameObject);
            _Instance = this;
        }

        /// <summary>
        /// Linear scan by id. If two maps share an id, the one earlier in the array is returned; an
        /// unknown id gives null.
        /// </summary>
        public MapModel GetMapModel(int id)
        {
            for (int i = 0; i < MapModels.Length; i++)
            {
                if (MapModels[i].id == id)
                    return MapModels[i];
            }

            return null;
        }

        public CarModel GetCarModel(int id)
        {
            for (int i = 0; i < CarModels.Length; i++)
            {
                if (CarModels[i].id == id)
                    return CarModels[i];
            }

            return null;
        }

        /// <summary>
        /// Same first-match scan, keyed on productID with string equality. An id that is not
        /// present returns null.
        /// </summary>
        public CarModel GetCarModel(string productID)
        {
            for (int i = 0; i < CarModels.Length; i++)
            {
                if (CarModels[i].productID == productID)
                    return CarModels[i];
            }

            return null;
        }

        public CarModel GetRandomCarModel()
        {
            // Integer Random.Range excludes the upper bound, so every index from 0 to Length-1 is
            // possible. CarModels must hold at least one entry or the indexing throws.
            return CarModels[UnityEngine.Random.Range(0, CarModels.Length)];
        }

        /// <summary>
        /// Same test as GetCarModel(int) returning non-null, without handing back the model.
        /// </summary>
        public bool CarModelContains(int id)
        {
            for (int i = 0; i < CarModels.Length; i++)
            {
                if (CarModels[i].id == id)
                    return true;
            }

            return false;
        }
        #endregion
    }
}
