/*
 * Tests for the main menu, car selection, car box, settings and gift code screens. The static Menu
 * helper boots the game from a known saved profile with freshly reset ad, gift code and store
 * services. It then reads labels and presses buttons by path. Each MenuTests case calls Menu.Boot
 * first, so no game state carries over from an earlier test. Afterwards it checks Menu.Data,
 * PlayerPrefs, captured console output or on-screen labels.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Game.Scripts;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.UI;
using Play;
using Services;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Boots to the main menu with a saved profile and clean service stand-ins; reads the screens.</summary>
    public static class Menu
    {
        /// <summary>
        /// Live profile data; the tests read it and sometimes edit it in place to set up a case.
        /// </summary>
        public static GameLocalData Data { get { return GameLocalDataHelper.Instance.data; } }

        /// <summary>
        /// The profile callback runs after guid is set to 4, so a test can override it, as the
        /// first test does with guid 0.
        /// </summary>
        public static void Boot(Action<GameLocalData> profile = null, string rankServerUrl = null)
        {
            TestSetup.Fresh();
            AdService.Reset();
            GiftCodeService.Reset();
            StoreService.Reset();
            // Without a given URL the rank server points at port 1 on loopback.
            Environment.SetEnvironmentVariable("RANK_SERVER_URL", rankServerUrl ?? "http://127.0.0.1:1/RankService.ashx");
            string records = Path.Combine(TestSetup.DataDir, "Record");
            // Deletes records left by earlier runs, so each boot starts without them.
            if (Directory.Exists(records)) Directory.Delete(records, true);
            GameLocalData saved = new GameLocalData();
            saved.guid = 4;
            if (profile != null) profile(saved);
            // The save must be written before Host.Boot, because the game reads "_data" while it
            // boots.
            PlayerPrefs.SetString("_data", JsonUtility.ToJson(saved));
            Host.Boot();
            // Waits long enough for the start screen to appear; the assertion fails the test if it
            // did not.
            Host.Wait(4.5f);
            Assert.NotNull(Host.Find("UIStart"));
        }

        /// <summary>
        /// Host.Find only sees active objects, so a hidden label fails here with a message naming
        /// the path, not with a null reference.
        /// </summary>
        public static string Label(string path)
        {
            GameObject go = Host.Find(path);
            Assert.True(go != null, "no active " + path);
            return go.GetComponent<UILabel>().text;
        }

        /// <summary>
        /// Presses in order and stops at the first path that could not be pressed.
        /// </summary>
        public static void Press(params string[] paths)
        {
            foreach (string p in paths) Assert.True(Host.Press(p), "could not press " + p);
        }

        /// <summary>What the game logs (standard output) while action runs.</summary>
        public static string Logged(Action action)
        {
            // Console.Out is swapped and restored in finally, so a failing action still leaves
            // output going to the old writer.
            TextWriter old = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(old); }
            return log.ToString();
        }

        /// <summary>Opens the car box from the car select screen (main menu first).</summary>
        public static void OpenCarBox()
        {
            Press("but_SelectCar");
            Host.Wait(1f);
            Press("but_CarBox");
        }
    }

    public class MenuTests
    {
        [Fact]
        public void MainMenuShowsGoldLabelsArrowAndTheRewardOnlyWhenOffered()
        {
            // A guid of 0 is the case in which the arrow is expected; with no ad set the reward
            // button stays hidden.
            Menu.Boot(d => { d.gold = 77; d.guid = 0; });
            Assert.Equal("77", Menu.Label("UIStart/lab_Gold"));
            Assert.Equal("PLAY", Menu.Label("lab_Play"));
            Assert.NotNull(Host.Find("UIStart/guid_Arrow"));
            Assert.Null(Host.Find("con_Rewards"));

            AdService.SetAd(1001, 50);
            // The start screen only shows the offer after Reset, so the ad must be set before the
            // screen rebuilds.
            Object.FindObjectOfType<UIStart>().Reset();
            Assert.Equal("+50GOLD", Menu.Label("lab_Rewards"));
        }

        [Fact]
        public void RewardVideoGivesItsGoldThroughTheGoldBoxAndAFailedVideoShowsTheError()
        {
            Menu.Boot();
            AdService.SetAd(1001, 50);
            Object.FindObjectOfType<UIStart>().Reset();
            string log = Menu.Logged(() =>
            {
                Menu.Press("but_Rewards", "but_Open");
                Host.Wait(1.5f);
                Menu.Press("but_Continue");
            });
            // The profile starts at 0 gold here, so 50 means the box added exactly the ad's amount
            // once.
            Assert.Equal(50, Menu.Data.gold);
            Assert.Contains("gold add 50 source 0", log);
            Assert.Equal("50", Menu.Label("UIStart/lab_Gold"));

            Object.FindObjectOfType<UIStart>().Reset();
            // With the ad cleared, pressing the reward button shows the service's error text in
            // the alert.
            AdService.Reset();
            Menu.Press("but_Rewards");
            Assert.Equal(AdService.NO_AD_ERROR, Menu.Label("UIAlert/lab_Text"));
        }

        [Fact]
        public void LevelsTipsOpenSoonPlusGoldOpensTheGoldTabAndEscapeQuits()
        {
            Menu.Boot();
            Menu.Press("but_Levels");
            Assert.Equal("Open soon", Menu.Label("UITips/lab_Text"));
            Menu.Press("but_PlusGold");
            Assert.NotNull(Host.Find("UIShop/panel_Gold"));
            Assert.Null(Host.Find("UIShop/panel_Car"));
            Menu.Press("UIShop/but_Close");

            // Escape on the main menu stops the host.
            Host.Execute("key Escape down");
            Assert.True(Host.Stopped);
        }

        [Fact]
        public void CarouselOpensOnTheDiceScrollsAndSelectingAnotherCarReloadsWithIt()
        {
            // The default profile already owns car 1, so adding 2 gives two owned out of three,
            // shown as "2/3".
            Menu.Boot(d => d.ownedCarIDs.Add(2));
            Menu.Press("but_SelectCar");
            Host.Wait(1f);
            ScrollView3D view = Object.FindObjectOfType<ScrollView3D>();
            Transform dice = Host.Find("Dice(Clone)").transform;
            Assert.Same(view.transform, dice.parent);
            Assert.Equal(view.scale.x, dice.localScale.x, 2);
            Assert.Equal("RANDOM", Menu.Label("lab_CarName"));
            Assert.Equal("2/3", Menu.Label("lab_Tips"));

            // One -640 drag moves the carousel one card, from the dice to the next car.
            Host.Drag(-640f);
            Assert.Equal("TRUCK", Menu.Label("lab_CarName"));
            Menu.Press("but_Select");
            Host.Wait(3f);

            Assert.Equal(2, Menu.Data.selectCarID);
            Assert.Contains("\"selectCarID\":2", PlayerPrefs.GetString("_data"));
            // Selecting a car reloads the menu, so the player's controller is rebuilt from the
            // chosen car.
            Assert.StartsWith("TRUCK", Object.FindObjectOfType<UIStart>().player.controller.name);
        }

        [Fact]
        public void ExchangeUnlocksALockedCarWithDebrisOrSaysThereIsNotEnough()
        {
            Menu.Boot(d => d.debris = 25);
            Menu.Press("but_SelectCar");
            Host.Wait(1f);
            Host.Drag(-640f);
            // The locked car costs 20 debris and shows no select button; 25 - 20 leaves the 5
            // checked after the exchange.
            Assert.Equal("20", Menu.Label("lab_Exchange"));
            Assert.Null(Host.Find("UISelectCar/but_Select"));

            Menu.Press("but_Exchange");
            Assert.Equal(5, Menu.Data.debris);
            Assert.Contains(2, Menu.Data.ownedCarIDs);
            Assert.Equal("TRUCK", Menu.Label("UIGetCar/lab_Name"));
            Menu.Press("UIGetCar");
            Assert.Equal("5", Menu.Label("lab_Debris"));

            // A -960 drag lands on the third car, whose price is more than the 5 debris left.
            Host.Drag(-960f);
            Assert.Equal("RACER", Menu.Label("lab_CarName"));
            Menu.Press("but_Exchange");
            Assert.Equal("NOT ENOUGH DEBRIS", Menu.Label("UIAlert/lab_Text"));
            Assert.DoesNotContain(3, Menu.Data.ownedCarIDs);
        }

        [Fact]
        public void CarBoxTakes300GoldForADrawnCarAndContinueDrivesIt()
        {
            Menu.Boot(d => d.gold = 350);
            Menu.OpenCarBox();
            Assert.Equal("300", Menu.Label("lab_Price"));
            Menu.Press("but_Buy");
            Host.Wait(1.5f);

            Assert.Equal(50, Menu.Data.gold);
            // A new car grows the list from one to two entries and gives no debris; a duplicate
            // leaves one entry and gives 1 debris.
            bool newCar = Menu.Data.ownedCarIDs.Count == 2;
            Assert.Equal(newCar ? 0 : 1, Menu.Data.debris);
            // The drawn car is the last in the list either way, since a duplicate adds nothing.
            int drawn = Menu.Data.ownedCarIDs.Last();
            Menu.Press("but_Get_Continue");
            Host.Wait(3f);

            Assert.Equal(drawn, Menu.Data.selectCarID);
            Assert.NotNull(Host.Find("UIStart"));
        }

        [Fact]
        public void CarBoxRefusesWithoutGoldAndWhenEveryCarIsOwned()
        {
            // 299 is one short of the 300 price.
            Menu.Boot(d => d.gold = 299);
            Menu.OpenCarBox();
            Menu.Press("but_Buy");
            Assert.Equal("NOT ENOUGH GOLD", Menu.Label("UIAlert/lab_Text"));
            Menu.Press("UIAlert/but_OK");

            // Data is edited in place so the same screen then sees enough gold but no unowned car;
            // gold must stay at 300.
            Menu.Data.gold = 300;
            Menu.Data.ownedCarIDs.AddRange(new[] { 2, 3 });
            Menu.Press("but_Buy");
            Assert.Equal("YOU ALREADY HAVE ALL THE GOLD CARS", Menu.Label("UIAlert/lab_Text"));
            Assert.Equal(300, Menu.Data.gold);
        }

        [Fact]
        public void ADuplicateDrawIsOneDebrisKeptEvenWhenTheBoxClosesBeforeItLands()
        {
            Menu.Boot(d => { d.gold = 300; d.ownedCarIDs.Add(2); });
            Menu.OpenCarBox();
            Menu.Press("but_Buy");
            // Owned cars weigh 2 each and the unowned one 1 (pool of 3, 2 owned): a draw below 4 of 5 is a duplicate.
            int seed = Enumerable.Range(0, 100).First(s => { UnityEngine.Random.InitState(s); return UnityEngine.Random.Range(0, 5) < 4; });
            // The search above used up random draws, so the seed is set again so that the box's
            // draw repeats that first value.
            UnityEngine.Random.InitState(seed);
            // Finishing the animation directly makes the draw happen now, before the close button
            // is pressed.
            Object.FindObjectOfType<AnimationEventCarBox>().OpenAnimationFinished();
            Assert.NotNull(Object.FindObjectOfType<UIDebris>());
            // Closing before the car lands must not undo the debris or the gold already taken.
            Menu.Press("UICarBox/but_Close");

            Assert.Equal(0, Menu.Data.gold);
            Assert.Equal(1, Menu.Data.debris);
            Assert.Equal(new[] { 1, 2 }, Menu.Data.ownedCarIDs.ToArray());
            Assert.Equal("1", Menu.Label("UISelectCar/lab_Debris"));
        }

        [Fact]
        public void SettingsSwitchSoundShadowControlHelpAboutAndChineseThatStays()
        {
            Menu.Boot();
            Menu.Press("but_Sets");
            Host.Wait(1f);
            // Each button is pressed once from its starting setting; the About button's output is
            // captured.
            string log = Menu.Logged(() => Menu.Press("but_Sound", "but_Shadow", "but_Control", "but_About"));
            // Sound off sets the volume to 0 and saves the flag; shadow off drops the quality
            // level to 0.
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(Menu.Data.isEnableListener);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
            Assert.Equal(0, Menu.Data.controlMode);
            Assert.Contains("market://details?id=", log);
            Menu.Press("but_Help");
            Assert.NotNull(Host.Find("lab_Help_Description"));
            // Closing settings first, then the language popup, switches the labels to Chinese.
            Menu.Press("UISettings/but_Close", "pop_Language");
            Assert.Equal("声音", Menu.Label("lab_Sound"));
            Menu.Press("UISettings/but_Close");
            Host.Wait(1f);
            Assert.Equal("排行榜", Menu.Label("UIStart/lab_Ranking"));

            // Reloading from the save shows that the language and control mode were written, not
            // just held in memory.
            GameLocalDataHelper.Instance.Read();
            Assert.Equal((int)GameLanguageType.cn, Menu.Data.language);
            Assert.Equal(0, Menu.Data.controlMode);
        }

        [Fact]
        public void GiftCodeGrantsItsGoldAndCar()
        {
            Menu.Boot();
            Menu.Press("but_Sets");
            Host.Wait(1f);
            Menu.Press("but_GiftCode");
            Host.Type("input_GiftCode", "giftpack");
            Menu.Press("UIGiftCode/but_Confirm");

            Assert.Equal(200, Menu.Data.gold);
            Assert.Contains(3, Menu.Data.ownedCarIDs);
            Assert.Equal("+200", Menu.Label("UIGetGold/lab_Gold"));
            Assert.Equal("RACER", Menu.Label("UIGetCar/lab_Name"));
        }

        [Fact]
        public void GiftCodeErrorsShowTheTextOfEachStatus()
        {
            Menu.Boot();
            // "DOWN" is set up on the service so that it answers with a network error.
            GiftCodeService.SetCode("DOWN", "9", null);
            string[][] cases =
            {
                new[] { "", "CAN NOT BE EMPTY" }, new[] { "NOPE", "Code error" }, new[] { "EXPIRED1", "Code expired" },
                new[] { "TAKEN1", "Code already used" }, new[] { "DOWN", "Network anomaly" }, new[] { "GOLD500", null },
                new[] { "GOLD500", "You have used the code" },
            };
            foreach (string[] c in cases)
            {
                // The dialog is reopened and reset for each case, so the text and alert from the
                // previous case do not remain.
                ELROREL.Core.GlobalCore.GetUIManager.OpenUI<UIGiftCode>("UIGiftCode").Reset();
                Host.Type("input_GiftCode", c[0]);
                Menu.Press("UIGiftCode/but_Confirm");
                // A null expected text marks the case that succeeds and shows no alert to dismiss.
                if (c[1] == null) continue;
                Assert.Equal(c[1], Menu.Label("UIAlert/lab_Text"));
                Menu.Press("UIAlert/but_OK");
            }
            // The second "GOLD500" is refused, so the total stays at one grant of 500.
            Assert.Equal(500, Menu.Data.gold);
        }

        [Fact]
        public void DebugOverlaysDrawTheNetworkStateAndParseGiftTokens()
        {
            Menu.Boot();
            Host.Execute("overlay");
            string log = Menu.Logged(() => Host.Execute("gui Translate"));
            // Line endings are normalized so the match does not depend on the platform's newline.
            Assert.Contains("count=2\n[car:1000]\nindex=0 length=10\n[gold:500]", log.Replace("\r", ""));
            Assert.Contains("GUI: Translate | Regex | RegisterPrefab 0 | Server active = False | Client active = False", Host.Screen());
        }
    }
}
