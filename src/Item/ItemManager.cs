/*
 * Per-round coordinator for items and rewards, attached on first use to the game mode object.
 * While no item exists, each unpaused frame counts toward BRUSH_ITEM_INTERVAL and then spawns an
 * item at a random brush point with no player nearby. A picked-up item becomes one of five
 * effects, applied either to the picker or to every other collidable player. The class also counts
 * calls toward permitting one gold jar on a computer. Gold and gem pickups are credited every
 * time, but their effect and sound play at most once per 0.1 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Player.Computer;
using ELROREL.Core;

namespace Assets.Game.Scripts.Item
{
    public class ItemManager : MonoBehaviour
    {
        #region Fields
        public const float BRUSH_ITEM_INTERVAL = 30f;

        private static ItemManager _Instance;

        /// <summary>
        /// Set by Item.Awake and cleared on pickup; while it is non-null, spawning is paused.
        /// </summary>
        public Item item;
        /// <summary>
        /// Only advances while item is null, and resets to 0 on every spawn attempt.
        /// </summary>
        private float _brushItemTimer;

        /// <summary>
        /// One-shot permit: set when the countdown reaches 0 and consumed by the next
        /// CreateGoldJar.
        /// </summary>
        private bool _isCanCreateGoldJar;
        private int _createGoldJarCounter;

        /// <summary>
        /// Time.time of the last gold or gem effect, used to throttle repeats.
        /// </summary>
        private float _getGoldTime;
        private float _getGemTime;
        #endregion

        #region Properties
        public static ItemManager Instance
        {
            get
            {
                // Every read of Instance calls Regist, so the first access creates the component
                // on BaseGameMode.GameModeObject.
                Regist();
                return _Instance;
            }
        }
        #endregion

        #region Methods
        public static void Regist()
        {
            if (_Instance == null)
                _Instance = BaseGameMode.GameModeObject.AddComponent<ItemManager>();
        }

        /// <summary>
        /// Runs during AddComponent and starts with no jar permit and a fresh countdown.
        /// </summary>
        private void Awake()
        {
            _isCanCreateGoldJar = false;
            resetCreateGoldJarCounter();
        }

        private void Update()
        {
            if (BaseGameMode.Instance.isPause)
                return;

            brushItem();
        }

        private void OnDestroy()
        {
        }

        public void GetGold(Player.Person.Person person, Vector3 position)
        {
            // Each call counts one gold even when the effect is throttled. For example, five coins
            // arriving within 0.05 seconds add 5 gold but show one effect.
            GameLocalDataHelper.Instance.data.gold++;
            RaldaZoAdsHelper.InGameGoldAdd++;

            if (Time.time - _getGoldTime > .1f)
            {
                _getGoldTime = Time.time;
                Instantiate(GlobalRes.Instance.Effect_GetGold, position, Quaternion.identity);
                gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_GetGold, gbb.GetRandomPitch(0.2f), 1);
            }
        }

        public void GetGem(Player.Person.Person person, int score)
        {
            // Adds to the current mode's score through SetScore; person only positions the effect.
            BaseGameMode.Instance.SetScore(BaseGameMode.Instance.score + score);

            if (Time.time - _getGemTime > .1f)
            {
                _getGemTime = Time.time;
                Instantiate(GlobalRes.Instance.Effect_GetGem, person.controller.myTransform.position, Quaternion.identity);
                gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_GetGem, gbb.GetRandomPitch(0.2f), 1);
            }
        }

        private void resetCreateGoldJarCounter()
        {
            // Integer Random.Range excludes 12, so the countdown is 4 to 11 calls.
            _createGoldJarCounter = Random.Range(4, 12);
        }

        public void CreateGoldJarCounter()
        {
            // Example: with a countdown of 4, the fourth call reaches 0, grants the permit and
            // draws a new countdown. Further calls keep counting while a permit is pending.
            _createGoldJarCounter--;

            if (_createGoldJarCounter <= 0)
            {
                _isCanCreateGoldJar = true;
                resetCreateGoldJarCounter();
            }
        }

        public void CreateGoldJar(Computer computer)
        {
            // Without a permit this does nothing, so at most one jar is made per countdown.
            if (_isCanCreateGoldJar)
            {
                _isCanCreateGoldJar = false;

                GoldJar gj = Instantiate(GlobalRes.Instance.Prefab_GoldJar).GetComponent<GoldJar>();
                gj.computer = computer;
                // Parented to the computer's rigidbody transform with zero local offset and unit
                // scale, so the jar follows the car.
                gj.myTransform.parent = computer.controller.myRigidbody.transform;
                gj.myTransform.localPosition = Vector3.zero;
                gj.myTransform.localScale = Vector3.one;

                computer.goldJar = gj;
            }
        }

        private void brushItem()
        {
            if (item == null)
            {
                // The interval must be strictly exceeded. The timer resets even when no point
                // qualifies, and then waits another full interval.
                if (_brushItemTimer > BRUSH_ITEM_INTERVAL)
                {
                    _brushItemTimer = 0;

                    List<Vector3> validPointList = new List<Vector3>();
                    //筛选可用的点
                    for (int i = 0; i < BaseGameMode.Instance.mapManager.brushItemPoints.Length; i++)
                    {
                        // Points where ContainsPlayerInThePointRange reports a player within 3
                        // units are skipped.
                        if (!BaseGameMode.Instance.ContainsPlayerInThePointRange(BaseGameMode.Instance.mapManager.brushItemPoints[i], 3f))
                        {
                            validPointList.Add(BaseGameMode.Instance.mapManager.brushItemPoints[i]);
                        }
                    }

                    if (validPointList.Count > 0)
                    {
                        //在可用的点中随机取一个点创建道具
                        Instantiate(GlobalRes.Instance.Prefab_Item, validPointList[Random.Range(0, validPointList.Count)], Quaternion.identity);

                        gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_BrushItem, 1, 1);
                    }
                }

                else
                {
                    _brushItemTimer += Time.deltaTime;
                }
            }
        }

        public void GetItem(PlayerObject playerObject)
        {
            // The integer range 0..4 gives five equally likely effects.
            switch (Random.Range(0, 5))
            {
                case 0: getPower(playerObject); break;
                case 1: getFrozen(playerObject); break;
                case 2: getGiant(playerObject); break;
                case 3: getReverse(playerObject); break;
                case 4: getFan(playerObject); break;
            }
        }

        private void getPower(PlayerObject playerObject)
        {
            Debuger.Log("[ItemManager]:GetPower");
            UI.UIGame.CreateUIItemTips(LanguageHelper.Instance.GetString("POWER"), Color.red, playerObject);
            gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Power, 1, 1);

            new Power(playerObject);
        }

        private void getFrozen(PlayerObject playerObject)
        {
            Debuger.Log("[ItemManager]:GetFrozen");
            UI.UIGame.CreateUIItemTips(LanguageHelper.Instance.GetString("FROZEN"), Color.blue, playerObject);
            gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Frozen, 1, 1);

            List<PlayerObject> _canCollisionPlayers = BaseGameMode.Instance.GetCanCollisionPlayers();

            // The picker is removed so the effect only hits the other players.
            if (_canCollisionPlayers.Contains(playerObject))
            {
                _canCollisionPlayers.Remove(playerObject);
            }

            for (int i = _canCollisionPlayers.Count - 1; i >= 0; i--)
            {
                new Frozen(_canCollisionPlayers[i]);
            }
        }

        private void getGiant(PlayerObject playerObject)
        {
            Debuger.Log("[ItemManager]:GetGiant");
            UI.UIGame.CreateUIItemTips(LanguageHelper.Instance.GetString("LARGER"), Color.green, playerObject);
            gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Giant, 1, 1);

            new Giant(playerObject);
        }

        private void getReverse(PlayerObject playerObject)
        {
            Debuger.Log("[ItemManager]:GetReverse");
            UI.UIGame.CreateUIItemTips(LanguageHelper.Instance.GetString("REVERSE"), Color.yellow, playerObject);
            gbb.GetSoundManager.PlayEF(GlobalRes.Instance.Sound_Reverse, 1, 1);

            List<PlayerObject> _canCollisionPlayers = BaseGameMode.Instance.GetCanCollisionPlayers();

            if (_canCollisionPlayers.Contains(playerObject))
            {
                _canCollisionPlayers.Remove(playerObject);
            }

            for (int i = _canCollisionPlayers.Count - 1; i >= 0; i--)
            {
                new Reverse(_canCollisionPlayers[i]);
                // Each reversed player also gets the picker set as its last collision player, with
                // 6f.
                _canCollisionPlayers[i].SetLastCollisionPlayer(playerObject, 6f);
            }
        }

        private void getFan(PlayerObject playerObject)
        {
            Debuger.Log("[ItemManager]:GetFan");
            UI.UIGame.CreateUIItemTips(LanguageHelper.Instance.GetString("FAN"), new Color(0, 1, 1), playerObject);

            new Fan(playerObject);
        }
        #endregion
    }
}
