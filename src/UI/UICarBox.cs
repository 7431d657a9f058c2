/*
 * Runs the gold car box screen: a buy press checks for 300 gold and at least one unowned car in
 * the gold pool, then plays the box's "open" animation. That animation's event picks a weighted
 * random car and shows a spinning copy of its prefab. It then records the car as owned or turns a
 * duplicate into one debris, deducts the gold and saves. Update grows the shown model from zero
 * scale to full size and keeps it turning while it exists. Reset returns the screen to the closed
 * box and destroys any model from the last opening; it runs both when the screen is shown and from
 * the button that opens another box.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Assets.Game.Scripts.Data;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu("Game/UI/UICarBox")]
    public class UICarBox : UIBase
    {
        public AudioClip sound_CarBoxOpen;
        public AudioClip sound_CarBoxGetCar;
        public AudioClip sound_GetDebris;
        public GameObject prefab_UIDebris;
        public Animator ani_CarBox;
        public UILabel lab_Gold;
        public UILabel lab_Debris;
        public UILabel lab_Price;
        public UILabel lab_CarName;
        public GameObject but_Close;
        public GameObject but_Buy;
        public GameObject but_BuyHide;
        public GameObject but_Get_Continue;
        public GameObject but_Get_CarBox;
        public GameObject but_PlusGold;
        public GameObject pan_Main;
        public GameObject pan_Get;
        public Transform carCenter;
        public float rotate;
        public float smoothScale;
        public ParticleSystem eff_Boom;
        public UIPlayTween twe_White;
        public ParticleSystem eff_DebrisBoom;
        public UIPlayTween twe_Debris;
        public GameObject[] go_StarLevels;
        public GameObject guid_Arrow;
        /// <summary>
        /// Id and spawned model of the last car drawn; the model belongs to this screen and is
        /// destroyed on Reset or before the next draw.
        /// </summary>
        private int _currentGetCarId;
        private Player.Controller _currentGetCar;

        /// <summary>
        /// Invoked after the close button closes the screen; Reset(Action) sets it to a single
        /// callback.
        /// </summary>
        public Action onCloseHandler;

        public override void Init()
        {
            UIEventListener.Get(but_Close).onPress += onCloseButtonPressHandler;
            UIEventListener.Get(but_Buy).onPress += onBuyButtonPressHandler;
            UIEventListener.Get(but_BuyHide).onPress += onBuyButtonPressHandler;
            UIEventListener.Get(but_Get_Continue).onPress += onContinueButtonPressHandler;
            UIEventListener.Get(but_Get_CarBox).onPress += onCarBoxButtonPressHandler;
            UIEventListener.Get(but_PlusGold).onPress += onPlusGoldButtonPressHandler;

            twe_White.resetOnPlay = true;
            twe_Debris.resetOnPlay = true;
        }

        public override void Reset()
        {
            if(_currentGetCar != null)
            {
                Destroy(_currentGetCar.myGameObject);
            }

            // The price shown is the same 300 that the buy check and the deduction use.
            lab_Price.text = 300. ToString();

            eff_Boom.Stop();
            eff_DebrisBoom.Stop();

            pan_Main.SetActive(true);
            pan_Get.SetActive(false);

            // Replays the closed box's entry animation; the reveal comes only from the event of
            // the "open" animation.
            ani_CarBox.Play("create");

            // Zero hides every star, since setShowStarLevel shifts it to index -1, which matches
            // no object.
            setShowStarLevel(0);

            onUpdateShowHandler();
            // The guide arrow shows only while the guide step is 3; any buy press moves the step
            // to 4.
            guid_Arrow.SetActive(GameLocalDataHelper.Instance.data.guid == 3);
        }

        /// <summary>
        /// Resets the screen and makes the given callback the only close handler, dropping one set
        /// by an earlier opening; passing null leaves no handler.
        /// </summary>
        public void Reset(Action onCloseHandler)
        {
            Reset();

            if(this.onCloseHandler != null)
            {
                this.onCloseHandler = null;
            }

            this.onCloseHandler += onCloseHandler;
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Close).onPress -= onCloseButtonPressHandler;
            UIEventListener.Get(but_Buy).onPress -= onBuyButtonPressHandler;
            UIEventListener.Get(but_BuyHide).onPress -= onBuyButtonPressHandler;
            UIEventListener.Get(but_Get_Continue).onPress -= onContinueButtonPressHandler;
            UIEventListener.Get(but_Get_CarBox).onPress -= onCarBoxButtonPressHandler;
            UIEventListener.Get(but_PlusGold).onPress -= onPlusGoldButtonPressHandler;
        }

        /// <summary>
        /// Grows the display model toward unit scale with a Slerp step of smoothScale * deltaTime
        /// per frame. Once x is within 0.05 of 1 it snaps to exactly one, so the Approximately
        /// check stops further scaling. It also spins about Y at rotate degrees per second.
        /// </summary>
        void Update()
        {
            if(_currentGetCar != null)
            {
                if (!Mathf.Approximately(_currentGetCar.myTransform.localScale.x, 1))
                {
                    _currentGetCar.myTransform.localScale = Vector3.Slerp(_currentGetCar.myTransform.localScale, Vector3.one, smoothScale * Time.deltaTime);
                    if (Mathf.Abs(1 - _currentGetCar.myTransform.localScale.x) < 0.05f)
                    {
                        _currentGetCar.myTransform.localScale = Vector3.one;
                    }
                }
                _currentGetCar.myTransform.Rotate(new Vector3(0, rotate * Time.deltaTime, 0));
            }
        }

        /// <summary>碎片到达: 特效、音效、刷新显示 (碎片在抽中时已计入)</summary>
        public void AddDebris()
        {
            eff_DebrisBoom.Play();
            twe_Debris.Play(true);

            if(sound_GetDebris != null)
            {
                ELROREL.Core.gbb.GetSoundManager.PlayEF(sound_GetDebris, 1f, 1f);
            }

            onUpdateShowHandler();
        }

        /// <summary>按权重随机出一个车ID</summary>
        private int randomCarId()
        {
            Model.RewardPoolModel pool = GlobalRes.Instance.GoldCarPoolModel;
            
            int resultId = 0;
            int ownCarCount = 0;
            int randomMax = 0;

            CarWeight[] weights = new CarWeight[pool.ids.Length];

            for(int i = 0; i < pool.ids.Length; i++)
            {
                if(GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(pool.ids[i]))
                {
                    ownCarCount++;
                }
            }

            CarWeight weight = null;

            // Owned cars get weightBase each and unowned cars get ids.Length - weightBase each;
            // weightBase is twice the owned count, capped at ids.Length - 1 so an unowned weight
            // stays at least 1. With 5 ids and 1 owned, owned gets 2 and unowned 3 each, total 14.
            // With 3 owned, 6 caps to 4: owned 4 each, unowned 1 each, total 14.
            int weightBase = ownCarCount * 2;
            weightBase = weightBase >= pool.ids.Length ? pool.ids.Length - 1 : weightBase;

            for (int i = 0; i < pool.ids.Length; i++)
            {
                weight = new CarWeight();
                weight.id = pool.ids[i];

                if (GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(weight.id))
                {
                    weight.weight = weightBase;
                }
                else
                {
                    weight.weight = pool.ids.Length - weightBase;
                }

                randomMax += weight.weight;

                weights[i] = weight;
            }

            // 随机
            int random0 = 0;
            int random1 = 0;
            // Integer Random.Range excludes the maximum, so the roll is 0..randomMax-1 and falls
            // in exactly one cumulative band [random0, random1). With weights 2,3,3,3,3 a roll of
            // 4 skips [0,2) and lands in [2,5), the second id.
            int finalRandom = UnityEngine.Random.Range(0, randomMax);

            for (int i = 0; i < weights.Length; i++)
            {
                random1 += weights[i].weight;
                if (finalRandom >= random0 && finalRandom < random1)
                {
                    resultId = weights[i].id;
                    break;
                }
                else
                {
                    random0 = random1;
                }
            }

            // Stays 0 only when no band matched, as with an empty pool, where randomMax is 0.
            return resultId;
        }

        private void setShowStarLevel(int starLevel)
        {
            // Star levels count from 1 while go_StarLevels counts from 0; after the decrement only
            // the matching object is active, and 0 or a level past the array shows none.
            starLevel--;
            for(int i = 0; i < go_StarLevels.Length; i++)
            {
                go_StarLevels[i].SetActive(i == starLevel);
            }
        }

        private void onUpdateShowHandler()
        {
            // Labels always read the saved data, so they reflect any change made before this call.
            lab_Gold.text = GameLocalDataHelper.Instance.data.gold.ToString();
            lab_Debris.text = GameLocalDataHelper.Instance.data.debris.ToString();
        }

        /// <summary>Animation event</summary>
        public void OnOpenAnimationFinishedHandler()
        {
            // 播放获得赛车的音效
            ELROREL.Core.gbb.GetSoundManager.PlayEF(sound_CarBoxGetCar, 1f, 1f);

            // 播放爆炸效果
            eff_Boom.Play();
            twe_White.Play(true);

            // 随机出一个车
            _currentGetCarId = randomCarId();

            // 显示随机到的车
            if (_currentGetCar != null)
            {
                Destroy(_currentGetCar.myGameObject);
            }
            // Spawns a fresh copy of the drawn car's prefab and keeps its Player.Controller; the
            // steps below strip physics and gameplay children so it serves only as a display
            // model.
            _currentGetCar = Instantiate(GlobalRes.Instance.GetCarModel(_currentGetCarId).prefab).GetComponent<Player.Controller>();
            // Moves the model onto the NGUI layer so it sits on the same layer as this screen.
            ELROREL.Core.Manager.UIManager.SetGameObjectLayer(_currentGetCar.myTransform, LayerMask.NameToLayer("NGUI"));

            // 赛车模型的处理
            _currentGetCar.myRigidbody.useGravity = false;
            // With no gravity, kinematic and with its collider off, the model stays where it is
            // placed under carCenter instead of falling or colliding.
            _currentGetCar.myRigidbody.isKinematic = true;
            _currentGetCar.GetComponent<Collider>().enabled = false;

            Transform temp = _currentGetCar.myTransform.Find("collision");
            if(temp != null)
            {
                Destroy(temp.gameObject);
            }

            temp = _currentGetCar.myTransform.Find("effect");
            if (temp != null)
            {
                Destroy(temp.gameObject);
            }

            Destroy(_currentGetCar.myTransform.Find("triggerpoint").gameObject);

            for(int i = 0; i < _currentGetCar.exhausts.Length; i++)
            {
                Destroy(_currentGetCar.exhausts[i].gameObject);
            }
            // An empty array replaces the controller's references to the exhausts just destroyed.
            _currentGetCar.exhausts = new ParticleSystem[0];

            _currentGetCar.myTransform.parent = carCenter;
            // Starts at zero scale in the center of carCenter; Update then grows it to full size.
            _currentGetCar.myTransform.localScale = Vector3.zero;
            _currentGetCar.myTransform.localPosition = Vector3.zero;
            _currentGetCar.myTransform.localRotation = Quaternion.Euler(Vector3.zero);

            // The name and stars are set only when the model lookup returns a value.
            Model.CarModel carModel = GlobalRes.Instance.GetCarModel(_currentGetCarId);
            if(carModel != null)
            {
                lab_CarName.text = LanguageHelper.Instance.GetString(carModel.name_EN);
                setShowStarLevel(carModel.starLevel);
            }

            pan_Get.SetActive(true);

            // 如果已经拥有
            if (GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(_currentGetCarId))
            {
                // A duplicate is credited one fragment here, saved with the gold below, so closing
                // the box before the fragment lands loses nothing; the fragment then flies to the
                // counter and AddDebris plays its arrival.
                lab_CarName.text = LanguageHelper.Instance.GetString("Has owend car exchange into 1 debris");
                GameLocalDataHelper.Instance.data.debris++;

                GameObject go_Debris = Instantiate(prefab_UIDebris);
                UIDebris debris = go_Debris.GetComponent<UIDebris>();
                debris.Reset(this);
            }
            else
            {
                // The new car joins the owned list, which raises weightBase for later draws and
                // counts toward the all-owned check in the buy handler.
                GameLocalDataHelper.Instance.data.ownedCarIDs.Add(_currentGetCarId);
            }

            // Gold is taken only here, after the reveal; the buy handler only checked the balance.
            // Save persists the deduction together with the new car or debris.
            GameLocalDataHelper.Instance.data.gold -= 300;
            GameLocalDataHelper.Instance.Save();
            onUpdateShowHandler();

            RaldaZoAdsHelper.Instance.StatisticsGoldUse(300, 0);
        }

        private void onCloseButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                // Closes before invoking onCloseHandler, so the callback runs with this screen
                // already closed.
                ELROREL.Core.gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                if (onCloseHandler != null)
                {
                    onCloseHandler();
                }
            }
        }

        private void onBuyButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                // The guide step moves from 3 to 4 on any buy press, even when the purchase is
                // refused.
                if(GameLocalDataHelper.Instance.data.guid == 3)
                {
                    GameLocalDataHelper.Instance.data.guid = 4;
                }

                // Needs 300 gold and at least one gold-pool car not yet owned; otherwise an alert
                // is shown and only the guide step changes.
                if (GameLocalDataHelper.Instance.data.gold >= 300)
                {
                    List<int> temp = new List<int>();
                    int[] ids = GlobalRes.Instance.GoldCarPoolModel.ids;
                    for (int i = 0; i < ids.Length; i++)
                    {
                        if(!GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(ids[i]))
                        {
                            temp.Add(ids[i]);
                        }
                    }

                    if (temp.Count <= 0)
                    {
                        ELROREL.Core.gbb.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("YOU ALREADY HAVE ALL THE GOLD CARS"), null);
                    }
                    else
                    {
                        // Hides the main panel and starts the "open" animation; the draw,
                        // deduction and save happen in its event, OnOpenAnimationFinishedHandler.
                        pan_Main.SetActive(false);

                        ani_CarBox.Play("open");
                        ELROREL.Core.gbb.GetSoundManager.PlayEF(sound_CarBoxOpen, 1f, 1f);
                    }
                }
                else
                {
                    ELROREL.Core.gbb.GetUIManager.Alert().Show(LanguageHelper.Instance.GetString("NOT ENOUGH GOLD"), null);
                }
            }
        }

        private void onContinueButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                // Makes the newly drawn car the selected car and saves before closing and loading
                // the scene.
                GameLocalDataHelper.Instance.data.selectCarID = _currentGetCarId;
                GameLocalDataHelper.Instance.Save();

                ELROREL.Core.gbb.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);

                GameMode.BaseGameMode.LoadSceneBySelect(false);
            }
        }

        private void onCarBoxButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                // Returns to the closed box so another can be bought.
                Reset();
            }
        }

        private void onPlusGoldButtonPressHandler(GameObject go, bool state)
        {
            if(!state)
            {
                // Opens the shop on its gold page.
                ELROREL.Core.gbb.GetUIManager.OpenUI<UIShop>("UIShop").SwitchUI(UIShopOpenType.Gold);
            }
        }
    }
}
