using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.TNetGame;
using Assets.Game.Scripts.TNetGame.Enumeration;
using Assets.Game.Scripts.TNetGame.Game;
using Assets.Game.Scripts.TNetGame.Game.Player;
using Assets.Game.Scripts.TNetGame.Game.Player.State;
using Assets.Game.Scripts.TNetGame.Room;
using Assets.Game.Scripts.UI.TNetGame;
using Play;
using TNet;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Online play: this process is the player who creates the room (its game server on a port of the test's own), other
    /// instances of the start program (Peer) find it in the lobby (on a port of the test's own too) and join. All run in
    /// real time side by side: each slice this process runs, the peers are sent a wait of the same length, and what a peer
    /// is told to do is awaited (Do), so that it keeps pace. The rules under the jobs are tested in this process alone.
    /// </summary>
    public class OnlineTests
    {
        const float Slice = 0.3f;

        // ---------------------------------------------------------------- set-up

        /// <summary>A saved profile: the nickname and every car owned, the first one chosen.</summary>
        static void SaveProfile(string folder, string nickname)
        {
            GameLocalData d = new GameLocalData();
            d.guid = 4;
            d.nickname = nickname;
            d.ownedCarIDs = new System.Collections.Generic.List<int> { 1, 2, 3 };
            d.selectCarID = 1;
            // PlayerPrefs follow GAME_DATA_DIR, so another instance's save is written by pointing it at that folder.
            string dir = folder == null ? TestSetup.DataDir : Peer.DataFolder(folder);
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            try
            {
                PlayerPrefs.DeleteAll();
                PlayerPrefs.SetString("_data", JsonUtility.ToJson(d));
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_DATA_DIR", TestSetup.DataDir);
            }
        }

        /// <summary>The online statics as a new process has them.</summary>
        static void ResetStatics()
        {
            TNetRoomManager.RoomPlayers.Clear();
            TNetRoomManager.GameMode = TNetGameMode.MeleeMode;
            TNetRoomManager.SceneID = 2;
            TNetRoomPlayer.Mine = null;
            TNetRoomPlayer.MySlot = 0;
            TNetRoomPlayer.MyTeamColor = TNetTeamColor.Red;
            TNetRoomPlayer.MySelectCarID = -1;
            TNetGameManager.Players.Clear();
            TNetPlayer.LocalPlayer = null;
            TNetInput.Rest();
        }

        /// <summary>Boots this instance as "Alice" in "tnet-lobby", in real time and with the lobby on lobbyPort.</summary>
        static void Boot(int lobbyPort)
        {
            TestSetup.Fresh();
            ResetStatics();
            Environment.SetEnvironmentVariable("PLAY_REALTIME", "1");
            Environment.SetEnvironmentVariable("TNET_LOBBY_PORT", lobbyPort.ToString());
            SaveProfile(null, "Alice");
            Host.Boot("tnet-lobby");
        }

        /// <summary>Leaves the network, stops the server and clears the engine.</summary>
        static void Done()
        {
            TNManager.Disconnect();
            TNServerInstance.Stop();
            Environment.SetEnvironmentVariable("PLAY_REALTIME", null);
            Environment.SetEnvironmentVariable("TNET_LOBBY_PORT", null);
            TestSetup.Fresh();
            ResetStatics();
        }

        /// <summary>Another instance in the lobby, with its own save (nickname, every car).</summary>
        static Peer Join(string nickname, int lobbyPort, string folder)
        {
            SaveProfile(folder, nickname);
            return new Peer("tnet-lobby", folder, "TNET_LOBBY_PORT=" + lobbyPort);
        }

        // ---------------------------------------------------------------- side by side

        /// <summary>Runs this instance and the peers side by side for that long.</summary>
        static void Run(float seconds, params Peer[] peers)
        {
            foreach (Peer p in peers) p.Send("wait " + seconds.ToString(CultureInfo.InvariantCulture));
            Host.Wait(seconds);
        }

        /// <summary>Runs side by side, a slice at a time, until done holds; false after the timeout.</summary>
        static bool Until(Func<bool> done, float seconds, params Peer[] peers)
        {
            for (float t = 0; t < seconds; t += Slice)
            {
                if (done()) return true;
                Run(Slice, peers);
            }
            return done();
        }

        /// <summary>Has the peer run commands (separated by ';') while this instance runs on, until the peer has done them,
        /// so that it keeps pace; the screen it shows then.</summary>
        static string Do(Peer peer, string commands)
        {
            int mark = peer.Output.Length;
            peer.Send(commands + ";screen");
            for (float t = 0; t < 15f; t += 0.1f)
            {
                string o = peer.Output;
                int at = o.IndexOf("--- screen", mark, StringComparison.Ordinal);
                if (at >= 0 && o.IndexOf("\n---\n", at, StringComparison.Ordinal) > 0) return o.Substring(at);
                Host.Wait(0.1f);
            }
            Assert.Fail("the peer did not run " + commands);
            return null;
        }

        /// <summary>Runs side by side, asking the peer for its screen each slice, until done holds for what the peer printed
        /// since; fails after the timeout (with what was awaited and the peer's last screen). What the peer printed since.</summary>
        static string Watch(Peer peer, Func<string, bool> done, string what, float seconds, params Peer[] others)
        {
            int mark = peer.Output.Length;
            Peer[] all = new Peer[others.Length + 1];
            all[0] = peer;
            others.CopyTo(all, 1);
            bool reached = Until(() =>
            {
                if (done(peer.Output.Substring(mark))) return true;
                peer.Send("screen");
                return false;
            }, seconds, all);
            Assert.True(reached, "not reached: " + what + "\n" + LastScreen(peer));
            return peer.Output.Substring(mark);
        }

        /// <summary>Runs side by side until the peer shows text (Watch).</summary>
        static void AssertShown(Peer peer, string text, float seconds, params Peer[] others)
        {
            Watch(peer, o => o.Contains(text, StringComparison.Ordinal), text, seconds, others);
        }

        /// <summary>Runs side by side until one screen of the peer is ok (Watch).</summary>
        static void AssertScreen(Peer peer, Func<string, bool> ok, string what, float seconds, params Peer[] others)
        {
            Watch(peer, o => Array.Exists(o.Split("--- screen"), x => ok(x)), what, seconds, others);
        }

        /// <summary>The scoreboard rows ("nickname: score", sorted) of the screen named screenName in a screen text.</summary>
        static string Rows(string screen, string screenName)
        {
            int at = screen.IndexOf("\n" + screenName + "\n", StringComparison.Ordinal);
            string[] lines = at < 0 ? new string[0] : screen.Substring(at).Split('\n');
            SortedSet<string> rows = new SortedSet<string>(StringComparer.Ordinal);
            for (int i = 0; i < 3; i++)
            {
                string name = Value(lines, "lab_Nicknames_" + i);
                if (!string.IsNullOrEmpty(name)) rows.Add(name + ": " + Value(lines, "lab_Scores_" + i));
            }
            return string.Join(", ", rows);
        }

        /// <summary>The text of the first label of that name (one level under a screen) in screen lines.</summary>
        static string Value(string[] lines, string label)
        {
            string line = Array.Find(lines, l => l.StartsWith("  " + label + ": ", StringComparison.Ordinal));
            return line == null ? null : line.Substring(label.Length + 4);
        }

        /// <summary>The last screen the peer printed.</summary>
        static string LastScreen(Peer peer)
        {
            string o = peer.Output;
            int i = o.LastIndexOf("--- screen", StringComparison.Ordinal);
            return i < 0 ? "" : o.Substring(i);
        }

        static string Label(string path)
        {
            GameObject go = Host.Find(path);
            Assert.True(go != null, "no active " + path);
            return go.GetComponent<UILabel>().text;
        }

        static string Scene { get { return SceneManager.GetActiveScene().name; } }

        static TNetRoomPlayer RoomPlayer(int slot)
        {
            foreach (TNetRoomPlayer rp in TNetRoomManager.RoomPlayers)
                if (rp.slot == slot) return rp;
            return null;
        }

        /// <summary>Creates the room on serverPort: its server starts and this instance is its host in "tnet-room".</summary>
        static void CreateRoom(int serverPort, params Peer[] peers)
        {
            Object.FindObjectOfType<TNetLobbyManager>().serverTcpPort = serverPort;
            Assert.True(Host.Press("but_CreateRoom"));
            Assert.True(Until(() => Scene == "tnet-room" && TNetRoomPlayer.Mine != null && TNetRoomPlayer.Mine.slot == 1, 10f, peers));
            Assert.True(TNServerInstance.isActive);
            Assert.Equal(serverPort, TNServerInstance.listeningPort);
            Assert.True(TNManager.isHosting);
        }

        // ---------------------------------------------------------------- job 12

        [Fact]
        public void TheMultiplayerButtonOpensTheOnlineLobby()
        {
            Environment.SetEnvironmentVariable("TNET_LOBBY_PORT", "5241");
            try
            {
                Menu.Boot();
                Menu.Press("but_Multiplayer");
                Host.Wait(2f);
                Assert.Equal("tnet-lobby", Scene);
                Assert.Null(Host.Find("UIStart"));
                Assert.NotNull(Object.FindObjectOfType<TNetLobbyManager>());
                Assert.Equal("CREATE ROOM", Label("UITNetLobby/but_CreateRoom/lab_CreateRoom"));
            }
            finally
            {
                Done();
            }
        }

        // ---------------------------------------------------------------- job 32

        [Fact]
        public void ARoomIsCreatedListedAndJoinedAndAFullRoomIsRefused()
        {
            Boot(5242);
            using (Peer bob = Join("Bob", 5242, "online-32-bob"))
            using (Peer carol = Join("Carol", 5242, "online-32-carol"))
            using (Peer dave = Join("Dave", 5242, "online-32-dave"))
            using (Peer erin = Join("Erin", 5242, "online-32-erin"))
            {
                try
                {
                    Peer[] all = { bob, carol, dave, erin };
                    // The lobby names this player and the server it would run after the saved nickname.
                    Assert.Equal("Alice", TNManager.playerName);
                    Assert.Equal("Alice", TNServerInstance.serverName);
                    CreateRoom(7842, all);

                    foreach (Peer p in new[] { bob, carol, dave })
                    {
                        AssertShown(p, "lab_Text: Alice`S ROOM(", 10f, all);
                        Do(p, "press but_JoinRoom(Clone)");
                    }
                    HashSet<string> joined = new HashSet<string> { "Bob", "Carol", "Dave" };
                    HashSet<string> names = new HashSet<string>();
                    Assert.True(Until(() =>
                    {
                        names.Clear();
                        for (int slot = 2; slot <= 4; slot++) names.Add(Label("ui_RoomPlayer_" + slot + "/lab_Nickname"));
                        return names.SetEquals(joined);
                    }, 15f, all), "slots 2-4: " + string.Join(", ", names));
                    Assert.Equal(4, TNetRoomManager.RoomPlayers.Count);
                    AssertShown(bob, "lab_Nickname: Alice\n    lab_Tips: (HOST)", 5f, all);

                    // The fifth finds the room full and stays in the lobby.
                    AssertShown(erin, "lab_Text: Alice`S ROOM(4/4)", 10f, all);
                    Do(erin, "press but_JoinRoom(Clone)");
                    AssertShown(erin, "lab_Text: THE ROOM IS FULL", 5f, all);
                    Assert.Contains("(scene tnet-lobby", LastScreen(erin));
                    Run(1f, all);
                    Assert.Equal(4, TNetRoomManager.RoomPlayers.Count);
                    Assert.DoesNotContain("OnConnect", erin.Output);
                }
                finally
                {
                    Done();
                }
            }
        }

        // ---------------------------------------------------------------- job 33

        [Fact]
        public void TheRoomGivesSlotsTakesCarNicknameTeamAndReadyThenCountsDownAndTurnsLateJoinersAway()
        {
            Boot(5243);
            using (Peer bob = Join("Bob", 5243, "online-33-bob"))
            using (Peer carol = Join("Carol", 5243, "online-33-carol"))
            {
                try
                {
                    CreateRoom(7843, bob, carol);
                    Assert.True(Host.Press("but_StartGame"));
                    Assert.Equal("NOT ENOUGH PLAYERS", Label("UIAlert/lab_Text"));
                    Assert.True(Host.Press("UIAlert/but_OK"));

                    AssertShown(bob, "lab_Text: Alice`S ROOM(1/4)", 10f, carol);
                    Do(bob, "press but_JoinRoom(Clone)");
                    Assert.True(Until(() => RoomPlayer(2) != null, 10f, bob, carol));
                    Assert.Equal(1, TNetRoomPlayer.Mine.slot);
                    Assert.NotEqual(TNManager.playerID, RoomPlayer(2).tno.ownerID);
                    AssertShown(bob, "ui_RoomPlayer_2\n    lab_Nickname: Bob\n    lab_Tips: (...)", 5f, carol);

                    // Bob picks the next car and a new nickname.
                    Do(bob, "press but_SelectCar;drag -320;type input_Nickname Bobby;press but_Select");
                    Assert.True(Until(() => RoomPlayer(2).selectCarID == 2 && Label("ui_RoomPlayer_2/lab_Nickname") == "Bobby", 10f, bob, carol));
                    Assert.True(Host.Press("but_StartGame"));
                    Assert.Equal("OTHER PLAYER IS NOT READY", Label("UIAlert/lab_Text"));
                    Assert.True(Host.Press("UIAlert/but_OK"));

                    // Team mode: both ready but on one team, then the host changes sides.
                    Assert.True(Host.Press("menu_GameMode"));
                    Assert.True(Host.Press("menu_GameMode/1"));
                    AssertShown(bob, "myLabel: TEAM", 5f, carol);
                    Do(bob, "press but_ReadyToStart");
                    Assert.True(Until(() => RoomPlayer(2).isReadyToStart, 5f, bob, carol));
                    Assert.Equal("(READY)", Label("ui_RoomPlayer_2/lab_Tips"));
                    Assert.True(Host.Press("but_StartGame"));
                    Assert.Equal("ALL PLAYERS CAN`T IN THE SAME TEAM", Label("UIAlert/lab_Text"));
                    Assert.True(Host.Press("UIAlert/but_OK"));
                    Assert.True(Host.Press("but_TeamColor"));
                    Assert.Equal(TNetTeamColor.Blue, TNetRoomPlayer.Mine.teamColor);

                    AssertShown(carol, "lab_Text: Alice`S ROOM(2/4)", 10f, bob);
                    Assert.True(Host.Press("but_StartGame"));
                    Do(carol, "press but_JoinRoom(Clone)");
                    HashSet<string> counted = new HashSet<string>();
                    string bobSaw = Watch(bob, _ =>
                    {
                        GameObject label = Host.Find("lab_Countdown");
                        if (label != null) counted.Add(label.GetComponent<UILabel>().text);
                        return Scene == "tnet-map2" && TNetGameManager.GetInstance() != null;
                    }, "the match scene", 10f, carol);
                    foreach (string n in new[] { "3", "2", "1", "START" })
                    {
                        Assert.Contains(n, counted);
                        Assert.Contains("lab_Countdown: " + n + "\n", bobSaw);
                    }
                    Assert.Equal(TNetGameMode.TeamMode, TNetGameManager.GetGameMode());
                    AssertShown(bob, "(scene tnet-map2", 8f, carol);

                    // Carol came once the countdown ran: turned away, back in the lobby.
                    AssertShown(carol, "lab_Text: The game has started", 5f, bob);
                    AssertShown(carol, "(scene tnet-lobby", 5f, bob);
                }
                finally
                {
                    Done();
                }
            }
        }

        // ---------------------------------------------------------------- jobs 34 and 35

        [Fact]
        public void AMatchSpawnsBothCarsSyncsThemScoresAKillThenTimesOutToTheResultsAndTheRoom()
        {
            Boot(5244);
            using (Peer bob = Join("Bob", 5244, "online-34-bob"))
            {
                try
                {
                    CreateRoom(7844, bob);
                    AssertShown(bob, "lab_Text: Alice`S ROOM(1/4)", 10f);
                    Do(bob, "press but_JoinRoom(Clone)");
                    AssertShown(bob, "but_ReadyToStart [press]", 10f);
                    Do(bob, "press but_ReadyToStart");
                    Assert.True(Until(() => RoomPlayer(2) != null && RoomPlayer(2).isReadyToStart, 10f, bob));
                    Assert.True(Host.Press("but_StartGame"));
                    Assert.True(Until(() => Scene == "tnet-map2" && TNetGameManager.Players.Count == 2, 15f, bob));

                    TNetPlayer mine = TNetPlayer.LocalPlayer;
                    TNetPlayer theirs = TNetGameManager.Players[0] == mine ? TNetGameManager.Players[1] : TNetGameManager.Players[0];
                    Assert.True(mine.IsMine());
                    Assert.False(theirs.IsMine());
                    Assert.Equal("Bob", theirs.tno.owner.name);
                    AssertShown(bob, "lab_Nicknames_1: ", 5f);
                    Assert.Contains("UITNetGamePlayer(Clone)\n    lab_Nickname: Alice", LastScreen(bob));
                    Assert.InRange(mine.transform.position.x, 4f, 6f);
                    Assert.InRange(theirs.transform.position.x, 20f, 22f);

                    // Bob drives a moment towards the middle: his car moves here too.
                    float x = theirs.transform.position.x;
                    Do(bob, "press but_JoystickUp down;wait 0.6;press but_JoystickUp up");
                    Assert.True(Until(() => theirs.transform.position.x < x - 2f, 5f, bob));

                    // This car rams Bob's off the edge: the kill scores for it (and if this car goes over after it, for Bob
                    // too); Bob's scoreboard shows the scores of this side.
                    Assert.True(Host.Press("but_JoystickUp", true));
                    Assert.True(Until(() => mine.score == 1, 20f, bob));
                    Assert.True(Host.Press("but_JoystickUp", false));
                    Func<string> scores = () => "Alice: " + mine.score + ", Bob: " + theirs.score;
                    AssertScreen(bob, screen => Rows(screen, "UITNetGame") == scores(), "the scores " + scores(), 5f);

                    // The host's clock is set near its end (the match lasts 180 s; that clock has its own test below).
                    TNetGameManager.GetInstance().countdown = 3;
                    Assert.True(Until(() => Host.Find("UITNetTimeOver") != null, 6f, bob));
                    string final = scores();
                    Assert.Equal("00:00", Label("UITNetGame/lab_GameTime"));
                    Assert.Equal("TIME OVER!", Label("UITNetTimeOver/lab_Tips"));
                    AssertScreen(bob, screen => screen.Contains("lab_GameTime: 00:00") && screen.Contains("lab_Tips: TIME OVER!"),
                        "TIME OVER at 00:00", 5f);

                    // The results on both sides, over the room both are back in.
                    Assert.True(Until(() => Scene == "tnet-room" && TNetRoomManager.RoomPlayers.Count == 2, 10f, bob));
                    Assert.Equal(final, Rows(Host.Screen(), "UITNetResult"));
                    AssertScreen(bob, screen => screen.Contains("(scene tnet-room") && Rows(screen, "UITNetResult") == final
                        && screen.Contains("ui_RoomPlayer_2\n    lab_Nickname: Bob\n"), "the results " + final + " over the room", 5f);
                }
                finally
                {
                    Done();
                }
            }
        }

        // ---------------------------------------------------------------- rules (one instance, no network)

        /// <summary>A match scene played alone, as the room leaves it: slot 1, car 1, the mode and team given; not in real
        /// time. The car has landed.</summary>
        static TNetGameManager Alone(TNetGameMode mode, TNetTeamColor team)
        {
            TestSetup.Fresh();
            ResetStatics();
            SaveProfile(null, "Alice");
            TNetRoomManager.GameMode = mode;
            TNetRoomPlayer.MySlot = 1;
            TNetRoomPlayer.MySelectCarID = 1;
            TNetRoomPlayer.MyTeamColor = team;
            Host.Boot("tnet-map2");
            Host.Wait(0.5f);
            Assert.NotNull(TNetPlayer.LocalPlayer);
            return TNetGameManager.GetInstance();
        }

        [Fact]
        public void InTeamModeABlueCarsDeathScoresForRedAndTheCarComesBack()
        {
            TNetGameManager game = Alone(TNetGameMode.TeamMode, TNetTeamColor.Blue);
            try
            {
                TNetPlayer car = TNetPlayer.LocalPlayer;
                Assert.Equal(TNetTeamColor.Blue, car.team);
                // Past the edge of the ground: it falls into the boundary.
                car.controller.myRigidbody.position = new Vector3(60f, 3f, 0f);
                Assert.True(Until(() => car.GetCurrentStateID() == StateID.Death, 4f));
                Assert.Equal(1, game.scoreRedTeam);
                Assert.Equal(0, game.scoreBlueTeam);
                Host.Wait(1.2f);
                Assert.Equal("1", Label("UITNetGame/lab_TeamRedScore"));
                Assert.Equal("0", Label("UITNetGame/lab_TeamBlueScore"));

                // Three seconds later it is put back on a spawn point of the map.
                Assert.True(Until(() => car.GetCurrentStateID() != StateID.Death, 3f));
                Host.Wait(1f);
                Vector3 p = car.transform.position;
                Assert.True(p.y > -1f && Mathf.Abs(p.x) < 25f && Mathf.Abs(p.z) < 35f, "respawned at " + p);
                Assert.Equal(1, game.scoreRedTeam);
            }
            finally
            {
                Done();
            }
        }

        [Fact]
        public void UnderReverseTheCarTurnsAwayFromAJoystickHeldStillAndHoldsThatHeading()
        {
            Alone(TNetGameMode.MeleeMode, TNetTeamColor.Red);
            try
            {
                // The joystick reports only when the finger moves; under Reverse the car must still turn the other way.
                TNetPlayer car = TNetPlayer.LocalPlayer;
                car.SetCurrentBuffID(Assets.Game.Scripts.TNetGame.Game.Player.Buff.BuffID.Reverse);
                Host.Execute("press joystick down");
                Host.Execute("drag joystick 40 0");
                Host.Wait(3f);
                Assert.InRange(car.controller.myRigidbody.rotation.eulerAngles.y, 260f, 280f);
                Assert.Equal(new Vector3(1f, 0f, 0f), TNetInput.JOYSTICK_DIRECTION);
                // Once there it rests: a heading a little to either side gets a little torque, not the full one.
                for (int i = 0; i < 30; i++)
                {
                    Host.Step();
                    Assert.InRange(car.controller.myRigidbody.angularVelocity.y, -0.1f, 0.1f);
                }
            }
            finally
            {
                Done();
            }
        }

        [Fact]
        public void RespawnAndItemPointsArePickedByWeightAndNeverOneOfWeightZero()
        {
            TestSetup.Fresh();
            try
            {
                TNetMapManager map = new GameObject("TNetMapManager").AddComponent<TNetMapManager>();
                map.centerPoint = new PositionPoint();
                map.playerBuildPoints = new[] { new PositionPoint { weight = 0 }, new PositionPoint { weight = 3 }, new PositionPoint { weight = 1 } };
                map.itemBuildPoints = new[] { new PositionPoint { weight = 0 }, new PositionPoint { weight = 3 }, new PositionPoint { weight = 1 } };
                map.Init();
                int[] picks = new int[3], items = new int[3];
                for (int i = 0; i < 4000; i++) picks[Array.IndexOf(map.playerBuildPoints, map.RandomGetPlayerBuildPointByWeight())]++;
                for (int i = 0; i < 4000; i++) items[Array.IndexOf(map.itemBuildPoints, map.RandomGetItemBuildPointByWeight())]++;
                Assert.Equal(0, picks[0]);
                Assert.InRange(picks[1], 2800, 3200);
                Assert.InRange(picks[2], 800, 1200);
                Assert.Equal(0, items[0]);
                Assert.InRange(items[1], 2800, 3200);
            }
            finally
            {
                TestSetup.Fresh();
            }
        }

        [Fact]
        public void TheMatchClockCountsEachSecondDownToZeroThenTheMatchIsOver()
        {
            TNetGameManager game = Alone(TNetGameMode.MeleeMode, TNetTeamColor.Red);
            try
            {
                Assert.Equal("03:00", Label("UITNetGame/lab_GameTime"));
                Host.Wait(1f);
                Assert.Equal("02:59", Label("UITNetGame/lab_GameTime"));
                Host.Wait(178f);
                Assert.Equal("00:01", Label("UITNetGame/lab_GameTime"));
                Host.Wait(1f);
                Assert.Equal("00:00", Label("UITNetGame/lab_GameTime"));
                Assert.Null(Host.Find("UITNetTimeOver"));
                Assert.False(game.isPause);
                Host.Wait(1f);
                Assert.Equal("TIME OVER!", Label("UITNetTimeOver/lab_Tips"));
                Assert.True(game.isPause);
            }
            finally
            {
                Done();
            }
        }
    }
}