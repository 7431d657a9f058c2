/*
 * Drives the Dub screen through the menus and checks what it leaves on disk, in the UI and in
 * PlayerPrefs. Each saved recording becomes one .ljrrd file in the microphone helper's record
 * directory, and RecordFiles reads those files back. The first test records, replays, saves,
 * plays, enables and deletes a clip, then returns to the start screen. The second test saves a
 * clip with RecordOne, enables custom dubs, starts a match and sends the car away so that it
 * falls.
 */
using System.IO;
using System.Linq;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.UI.Dub;
using Play;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class DubTests
    {
        /// <summary>
        /// Both tests call Single() on this list, so they pass only when exactly one record is in
        /// the directory.
        /// </summary>
        static string[] RecordFiles()
        {
            return Directory.GetFiles(MicrophoneHelper.Instance.recordDirectoryPath, "*.ljrrd");
        }

        static void RecordOne()
        {
            Menu.Press("but_CreateNewDub", "but_StartRecord");
            Host.Wait(2.5f);
            Menu.Press("but_Save", "UIConfirm/but_OK");
        }

        [Fact]
        public void DubRecordsReplaysSavesListsEnablesAndDeletesThenGoesBack()
        {
            Menu.Boot();
            Menu.Press("but_Play");
            Host.Wait(1f);
            Menu.Press("but_Dub");
            Assert.Equal("text_AboutDub_EN", Menu.Label("lab_AboutDub"));
            Menu.Press("panel_UIAboutDub/but_Close");
            UIDub dub = Object.FindObjectOfType<UIDub>();

            Menu.Press("but_CreateNewDub", "but_StartRecord");
            Host.Wait(2.5f);
            Menu.Press("but_Replay");
            Assert.True(dub.audioSource.isPlaying);
            Menu.Press("but_Save", "UIConfirm/but_OK");
            string file = Path.GetFileName(RecordFiles().Single());
            Assert.Equal(file, Menu.Label("UIDubItem(Clone)/lab_Name"));

            Menu.Press("UIDubItem(Clone)/but_Play");
            Assert.Equal(file, dub.audioSource.clip.name);
            Menu.Press("tog_EnableCustomDub");
            // The toggle's state is stored as the string "True", not as a bool or a number.
            Assert.Equal("True", PlayerPrefs.GetString("mic_EnableCustomRecords"));

            Menu.Press("UIDubItem(Clone)/but_Delete", "UIConfirm/but_OK");
            Assert.Empty(RecordFiles());
            Assert.Null(Host.Find("UIDubItem(Clone)"));

            Menu.Press("UIDub/but_Close", "but_Back");
            Host.Wait(1f);
            Assert.NotNull(Host.Find("UIStart"));
        }

        [Fact]
        public void AnEnabledCustomRecordIsTheScreamOfAFallingCar()
        {
            Menu.Boot();
            Menu.Press("but_Play");
            Host.Wait(1f);
            Menu.Press("but_Dub", "panel_UIAboutDub/but_Close");
            RecordOne();
            Menu.Press("tog_EnableCustomDub", "UIDub/but_Close", "but_StartGame");
            Host.Wait(4f);

            Rigidbody car = BaseGameMode.Instance.person.controller.myRigidbody;
            // Both the rigidbody and its transform are moved to (500, 30, 500), where the test
            // expects the car to fall during the next second and its sound to play.
            car.position = car.transform.position = new Vector3(500f, 30f, 500f);
            Host.Wait(1f);

            string record = Path.GetFileName(RecordFiles().Single());
            Assert.Contains(ELROREL.Core.GlobalCore.GetSoundManager.GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == record);
        }
    }
}
