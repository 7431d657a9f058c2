/*
 * Boots the game through Host with saved gold and checks the flow from logo to map, mode
 * selection, the UIManager's caching and alert stacking, the scene-switch curtain, and the sound
 * manager's effect source. Fixed Host.Wait times let timed transitions finish before each
 * assertion.
 */
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.UI;
using ELROREL.Core;
using ELROREL.Core.Tool;
using ELROREL.Core.UI;
using Play;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Clears the engine and prefs, then saves a GameLocalData under the "_data" key. The boot
        /// then shows that gold, e.g. 77 on the start menu.
        /// </summary>
        static void BootWithGold(int gold)
        {
            TestSetup.Fresh();
            GameLocalData saved = new GameLocalData();
            saved.gold = gold;
            PlayerPrefs.SetString("_data", JsonUtility.ToJson(saved));
            Host.Boot();
        }

        static string Label(string name)
        {
            return Host.Find(name).GetComponent<UILabel>().text;
        }

        [Fact]
        public void LogoLeadsToAMapWithTheMainMenuAndTheSavedGold()
        {
            BootWithGold(77);
            Assert.NotNull(Object.FindObjectOfType<UILogo>());

            // Six seconds carry the game past the logo into a map scene.
            Host.Wait(6f);

            Assert.StartsWith("map", SceneManager.GetActiveScene().name);
            Assert.True(Host.Find("UIStart").activeInHierarchy);
            Assert.Equal("77", Label("UIStart/lab_Gold"));
        }

        [Fact]
        public void PlayStartsTheChosenModeWithItsTitleAndClock()
        {
            BootWithGold(0);
            Host.Wait(6f);

            Assert.True(Host.Press("but_Play"));
            Host.Wait(1f);
            Host.Press("but_RightArrow");
            // Two right-arrow presses move the mode choice on to destroy mode.
            Host.Press("but_RightArrow");
            Assert.Equal("DESTROY MODE", Label("UIClassicMode/lab_GameMode"));
            Host.Press("but_StartGame");
            Host.Wait(1.5f);
            Assert.NotNull(Host.Find("UITitle"));

            Host.Wait(6f);
            Host.Press("but_Start");
            // The clock is read twice, three seconds apart, so a change shows the match timer is
            // running.
            string clock = Label("lab_Time");
            Host.Wait(3f);

            Assert.NotEqual(clock, Label("lab_Time"));
            Assert.Null(Host.Find("UIStart"));
        }

        [Fact]
        public void UIManagerCachesScreensAndStacksAlerts()
        {
            BootWithGold(0);
            Host.Wait(6f);
            GameObject settings = GlobalCore.GetUIManager.OpenUI("UISettings");
            GlobalCore.GetUIManager.CloseUI(settings);
            // A closed screen stays buffered, so reopening it returns the same object.
            Assert.Same(settings, GlobalCore.GetUIManager.OpenUI("UISettings"));
            GlobalCore.GetUIManager.CloseUIAndClearUIBuffer(settings);
            // One frame is stepped so the cleared screen is destroyed before reopening, which must
            // then build a new object.
            Host.Step();
            Assert.NotSame(settings, GlobalCore.GetUIManager.OpenUI("UISettings"));
            // An unknown screen name gives null.
            Assert.Null(GlobalCore.GetUIManager.OpenUI("NoSuchScreen"));

            string closed = "";
            GlobalCore.GetUIManager.Alert().Show("first", () => closed += "1");
            GlobalCore.GetUIManager.Alert().Show("second", () => closed += "2");
            // The later alert is on top. OK closes only it and runs its callback, so "first" is
            // still shown.
            Host.Press("but_OK");
            Assert.Equal("2", closed);
            Assert.Equal("first", Label("UIAlert/lab_Text"));

            bool ok = false, cancelled = false;
            GlobalCore.GetUIManager.Confirm().Show("sure?", () => ok = true, () => cancelled = true);
            // Cancel runs only the cancel callback.
            Host.Press("UIConfirm/but_Cancel");
            Assert.True(cancelled);
            Assert.False(ok);

            GlobalCore.GetUIManager.Tips("hello");
            Assert.Equal("hello", Label("UITips/lab_Text"));
            // Tips close by themselves within 2.5 seconds.
            Host.Wait(2.5f);
            Assert.Null(Host.Find("UITips"));
        }

        [Fact]
        public void CurtainCoversBeforeTheCallbackAndSceneLoadsCallBackOnceBuilt()
        {
            BootWithGold(0);
            Host.Wait(6f);
            bool covered = false, loaded = false;
            UISwitchScene curtain = GlobalCore.GetUIManager.SwitchScene();
            curtain.Play(0, () =>
            {
                covered = Host.Find("spr_Curtain") != null;
                LoadHelper.LoadScene("map2", () => loaded = Object.FindObjectOfType<Assets.Game.Scripts.Map.MapManager>() != null);
            });
            // Play does not run the callback at once. It runs after the curtain is up, and the
            // load callback sees the new map's MapManager.
            Assert.False(covered);
            Host.Wait(1f);

            Assert.True(covered);
            Assert.True(loaded);
            Assert.Equal("map2", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SoundEffectsPlayStopAndClear()
        {
            TestSetup.Fresh();
            // One second of one-channel audio at 44100 Hz.
            AudioClip clip = AudioClip.Create("bump", 44100, 1, 44100, false);
            GlobalCore.GetSoundManager.PlayEF(clip, 1.1f, 0.5f);
            AudioSource source = GlobalCore.GetSoundManager.GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            Assert.Equal(1.1f, source.pitch);

            GlobalCore.GetSoundManager.StopEF();
            Assert.False(source.isPlaying);
            // Stopping keeps the clip. Only ClearEF removes it.
            Assert.Same(clip, source.clip);

            GlobalCore.GetSoundManager.ClearEF();
            Assert.Null(source.clip);
        }
    }
}
