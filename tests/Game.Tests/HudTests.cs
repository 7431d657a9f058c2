/*
 * Plays single-player matches started through Match and checks the in-match HUD: the pause menu
 * with its three-second resume countdown, the first-match tutorial and best-score hint, and both
 * control schemes, joystick and buttons. Input goes in through Host command strings such as "press
 * name down" or "drag joystick 40 0". Results are read from the car's rigidbody, from labels and
 * from which objects are shown. Headings are compared through Yaw, which gives degrees from 0 to
 * 360 around the vertical axis.
 */
using Assets.Game.Scripts;
using Assets.Game.Scripts.Buff;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.Map;
using Assets.Game.Scripts.Player.Person;
using Play;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HudTests
    {
        static float Yaw()
        {
            return Match.Body(Match.Person).rotation.eulerAngles.y;
        }

        [Fact]
        public void PauseMenuSwitchesControlsContinuesAfterThreeTwoOneAndExits()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Host.Execute("press but_Pause");
            Assert.True(m.isPause);
            Assert.Equal("CONTINUE", Match.Label("lab_Continue"));

            Host.Execute("press but_Control");
            Assert.Equal(ControlMode.Button, Person.CONTROL_MODE);
            Assert.True(Match.Shown("but_Up"));
            Assert.False(Match.Shown("joystick"));

            Host.Execute("press but_Continue");
            // The countdown starts at 3 and drops by one each second. One second in it reads 2 and
            // the game is still paused, and three seconds in the pause is over.
            Assert.Equal("3", Match.Label("lab_Countdown"));
            Host.Wait(1f);
            Assert.Equal("2", Match.Label("lab_Countdown"));
            Assert.True(m.isPause);
            Host.Wait(2f);
            Assert.False(m.isPause);
            Assert.False(Match.Shown("but_Continue"));

            Host.Execute("press but_Pause");
            Host.Execute("press but_Exit");
            Host.Wait(4f);
            Assert.True(Match.Shown("UIStart"));
            Assert.Equal(1f, Time.timeScale);
            // The switch to buttons is saved on exit. The button scheme is stored as controlMode
            // 0, the value ButtonsDriveForwardBackAndTurn sets in order to start in it.
            Assert.Contains("\"controlMode\":0,", PlayerPrefs.GetString("_data"));
        }

        [Fact]
        public void FirstMatchShowsTheTutorialUntilStartAndTheBestScoreHintNearTheBest()
        {
            BaseGameMode m = Match.Start(Match.Endless, d => { d.guid = 0; d.bestScore = 12; });
            Assert.Equal("CONTROL DIRECTION", Match.Label("lab_Guid_Tips00"));
            Host.Wait(2f);
            // While the tutorial is up the match clock does not run. Pressing Start sets guid to
            // 3, the same value Match.Start writes for a finished tutorial.
            Assert.Equal(0, m.gameTime);
            Host.Execute("press but_Start");
            Assert.False(Match.Shown("pan_Guid"));
            Assert.Equal(3, Match.Data.guid);
            Host.Wait(2f);
            Assert.True(m.gameTime > 0);

            Assert.False(Match.Shown("lab_BestScore"));
            m.SetScore(2);
            Assert.Equal("BEST 12", Match.Label("lab_BestScore"));
        }

        [Fact]
        public void JoystickSteersTheAcceleratorDrivesAndTheCameraFollows()
        {
            BaseGameMode m = Match.Start(Match.Endless);
            Match.Calm();
            Match.Place(Match.Person, new Vector3(0f, 0.1f, -10f));

            Host.Execute("press joystick down");
            Host.Execute("drag joystick 40 0");
            Host.Wait(1.5f);
            // Dragging the joystick 40 to the right turns the car toward +x, which is a yaw near
            // 90 degrees.
            Assert.InRange(Yaw(), 80f, 100f);
            Host.Execute("press joystick up");

            float x = Match.Body(Match.Person).position.x;
            Host.Execute("press but_JoystickUp down");
            Host.Wait(1f);
            Host.Execute("press but_JoystickUp up");
            Assert.True(Match.Body(Match.Person).position.x > x + 3f);
            Assert.True(Match.All<DirectionArrow>()[0].gameObject.activeSelf);

            CameraManager cam = m.mapManager.cameraManager;
            Assert.Equal(CameraActiveMode.FollowPlayer, cam.mode);
            Host.Wait(2f);
            Vector3 offset = cam.transform.position - Match.Body(Match.Person).position;
            // The follow camera sits about 25 above the car and about 15 behind it along z.
            Assert.InRange(offset.y, 24f, 26f);
            Assert.InRange(offset.z, -16f, -14f);
        }

        [Fact]
        public void ButtonsDriveForwardBackAndTurn()
        {
            Match.Start(Match.Endless, d => d.controlMode = 0);
            Match.Calm();
            Match.Place(Match.Person, new Vector3(0f, 0.1f, 0f));
            Assert.False(Match.Shown("joystick"));

            Host.Execute("press but_Up down");
            Host.Wait(1f);
            Host.Execute("press but_Up up");
            Assert.True(Match.Body(Match.Person).position.z > 3f);

            Match.Place(Match.Person, new Vector3(0f, 0.1f, 0f));
            Host.Execute("press but_Down down");
            Host.Wait(1f);
            Host.Execute("press but_Down up");
            Assert.True(Match.Body(Match.Person).position.z < -1f);

            Match.Place(Match.Person, new Vector3(0f, 0.1f, 0f));
            Host.Execute("press but_Right down");
            Host.Wait(0.5f);
            Host.Execute("press but_Right up");
            // The wide range only requires that holding Right turned the car clockwise as seen
            // from above, by somewhere between 20 and 180 degrees.
            Assert.InRange(Yaw(), 20f, 180f);
        }

        [Fact]
        public void ReverseTurnsTheCarAwayFromAJoystickHeldStill()
        {
            // The joystick reports only when the finger moves; under Reverse the car must still turn the other way.
            Match.Start(Match.Endless);
            Match.Calm();
            Match.Place(Match.Person, new Vector3(0f, 0.1f, -10f));
            new Reverse(Match.Person);
            Host.Execute("press joystick down");
            Host.Execute("drag joystick 40 0");
            Host.Wait(2f);
            // The car ends near 270 degrees, the opposite of the 90 the plain joystick gives,
            // while the stored joystick direction still points to +x.
            Assert.InRange(Yaw(), 260f, 280f);
            Assert.Equal(new Vector3(1f, 0f, 0f), Person.JOYSTICK_DIRECTION);
        }
    }
}
