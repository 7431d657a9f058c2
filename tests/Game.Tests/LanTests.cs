/*
 * Tests the LAN lobby and LAN match across two processes. Boot readies this process with a fresh
 * setup, real-time pacing and the LAN settings in environment variables, and LanPeer starts the
 * second instance with the same port and game time plus a fixed command script. Each test uses its
 * own port. The helpers poll the UI rather than stepping frames: WaitFor checks every tenth of a
 * second, and Lobby and SlotFilled read the lobby screen's player slots. Every test ends in Done
 * inside a finally block, so the next test starts from a fresh setup with no spawnable prefabs
 * registered.
 */
using System;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.LANGame;
using Assets.Game.Scripts.LANGame.LANPlayer;
using Assets.Game.Scripts.UI;
using Play;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// LAN play between this process and a second instance of the start program (a child process fed a command script),
    /// both on 127.0.0.1 and both keeping pace with the clock.
    /// </summary>
    public class LanTests
    {
        /// <summary>The other instance: started in "lobby" on the port, fed the script (commands separated by ';'), then quit.</summary>
        static Peer LanPeer(int port, string script)
        {
            // The peer gets the same LAN_PORT and LAN_GAME_TIME that Boot gives this process, so
            // both sides look for each other on one port with matching settings; its name carries
            // the port as well.
            Peer peer = new Peer("lobby", "peer-" + port, "LAN_PORT=" + port, "LAN_GAME_TIME=12");
            peer.Send(script);
            peer.End();
            return peer;
        }

        static void Boot(int port)
        {
            TestSetup.Fresh();
            // These are set before Host.Boot so the booted game sees them. Done clears only
            // PLAY_REALTIME, while LAN_PORT and LAN_GAME_TIME are overwritten by the next Boot.
            Environment.SetEnvironmentVariable("PLAY_REALTIME", "1");
            Environment.SetEnvironmentVariable("LAN_PORT", port.ToString());
            Environment.SetEnvironmentVariable("LAN_GAME_TIME", "12");
            Host.Boot("lobby");
        }

        static void Done()
        {
            Environment.SetEnvironmentVariable("PLAY_REALTIME", null);
            TestSetup.Fresh();
            // The spawnable prefabs stay registered for the process; a new one starts without.
            ClientScene.prefabs.Clear();
        }

        static bool WaitFor(Func<bool> done, float seconds)
        {
            // Checks every 0.1 s and once more at the end. With seconds = 8 that is up to 80
            // checks in the loop plus the final one, which decides the result.
            for (float t = 0; t < seconds; t += 0.1f)
            {
                if (done()) return true;
                Host.Wait(0.1f);
            }
            return done();
        }

        static string Label(string name)
        {
            return Host.Find(name).GetComponent<UILabel>().text;
        }

        static UILANLobby Lobby { get { return UnityEngine.Object.FindObjectOfType<UILANLobby>(); } }

        static bool SlotFilled(int i)
        {
            // An empty slot shows "..." as its nickname. A null Lobby, as when another screen is
            // up, counts as not filled instead of throwing.
            return Lobby != null && Lobby.players[i].lab_Nickname.text != "...";
        }

        [Fact]
        public void UILANFindsAHostJoinsItAndExits()
        {
            Boot(7801);
            try
            {
                using (Peer host = LanPeer(7801, "wait 1;press but_Create;wait 15"))
                {
                    // Allows up to 8 s for the peer, which presses Create after 1 s, to be found
                    // and listed as a block.
                    Assert.True(WaitFor(() => Host.Find("UILANBlock(Clone)") != null, 8f));
                    Assert.Equal("127.0.0.1", Label("UILANBlock(Clone)/lab_Address"));

                    Assert.True(Host.Press("UILANBlock(Clone)"));
                    Assert.Null(Host.Find("UILAN"));
                    Assert.Equal("127.0.0.1", Label("UILANLobby/lab_IPAddress"));
                    // A joining client gets no Play button, while the host in the next test does.
                    Assert.Null(Host.Find("UILANLobby/but_Play"));
                    Assert.True(WaitFor(() => SlotFilled(0) && SlotFilled(1), 5f));
                    Assert.Equal(GameLocalDataHelper.Instance.data.nickname, Lobby.players[1].lab_Nickname.text);
                    // The arrow marks this player's own slot, which for the joining client is slot
                    // 1 and not the host's slot 0.
                    Assert.True(Lobby.players[1].arrow.activeSelf);
                    Assert.False(Lobby.players[0].arrow.activeSelf);

                    Assert.True(Host.Press("UILANLobby/but_Exit"));
                    Host.Wait(0.5f);
                    Assert.Equal("lobby", SceneManager.GetActiveScene().name);
                    Assert.NotNull(Host.Find("UILAN"));
                    Assert.False(NetworkClient.active);
                    Assert.Empty(UnityEngine.Object.FindObjectsOfType<LANLobbyPlayer>());
                    // The host still broadcasts, so it is listed again.
                    Assert.True(WaitFor(() => Host.Find("UILANBlock(Clone)") != null, 5f));
                }
            }
            finally
            {
                Done();
            }
        }

        [Fact]
        public void TheHostSeesWhoJoinsAndStartsTheMatch()
        {
            Boot(7802);
            try
            {
                Assert.True(Host.Press("but_Create"));
                // The host's address label carries a "HOST:" prefix that the client's label in the
                // first test does not.
                Assert.Equal("HOST:127.0.0.1", Label("UILANLobby/lab_IPAddress"));
                // Play stays disabled until a second player fills slot 1, as the later wait on
                // uibut_Play shows.
                Assert.False(Lobby.uibut_Play.isEnabled);
                Assert.True(WaitFor(() => SlotFilled(0), 2f));
                Assert.Equal(GameLocalDataHelper.Instance.data.nickname, Lobby.players[0].lab_Nickname.text);
                Assert.NotNull(Lobby.players[0].car);

                // The peer joins after 2 s and prints its screen 6 s later; Finish returns that
                // output for the last assert.
                using (Peer client = LanPeer(7802, "wait 2;press UILANBlock(Clone);wait 6;screen"))
                {
                    Assert.True(WaitFor(() => SlotFilled(1), 8f));
                    string other = Lobby.players[1].lab_Nickname.text;
                    Assert.NotEqual(Lobby.players[0].lab_Nickname.text, other);
                    Assert.NotNull(Lobby.players[1].car);
                    Assert.True(WaitFor(() => Lobby.uibut_Play.isEnabled, 1f));

                    Assert.True(Host.Press("UILANLobby/but_Play"));
                    // The scene switch and the two LANGameManager players are waited on together,
                    // since the test needs both before going on.
                    Assert.True(WaitFor(() => SceneManager.GetActiveScene().name == "lan-map1" && LANGameManager.players.Count == 2, 5f));
                    Assert.Null(Lobby);
                    Assert.Single(LANGameManager.players.FindAll(p => p.isLocalPlayer));
                    Assert.Contains(LANGameManager.players, p => p.nickname == other && !p.isLocalPlayer);
                    Host.Wait(1.5f);
                    // Which of the two nickname labels holds the other player is not fixed, so
                    // either one is accepted.
                    Assert.Contains(other, new[] { Label("UILANGame/lab_Nickname_0"), Label("UILANGame/lab_Nickname_1") });

                    Assert.Contains("UILANGame", client.Finish());
                }
            }
            finally
            {
                Done();
            }
        }

        [Fact]
        public void AMatchIsDrivenScoredAndTimedThenBothLeave()
        {
            Boot(7803);
            try
            {
                Host.Press("but_Create");
                // The peer joins, steers left for 1 s, then dumps its screen at intervals, so its
                // output covers the result screen and the disconnect.
                using (Peer client = LanPeer(7803, "wait 2;press UILANBlock(Clone);wait 3;press but_Left down;wait 1;press but_Left up;wait 8;screen;wait 2;screen;wait 2;screen;wait 2;screen;wait 2;screen;wait 6;screen"))
                {
                    Assert.True(WaitFor(() => LANNetwork.Instance.GetLobbyPlayerNumber() == 2 && Lobby.uibut_Play.isEnabled, 8f));
                    Assert.True(Host.Press("UILANLobby/but_Play"));
                    Assert.True(WaitFor(() => LANGameManager.players.Count == 2, 5f));
                    LANPlayerObject mine = LANGameManager.players.Find(p => p.isLocalPlayer);
                    LANPlayerObject theirs = LANGameManager.players.Find(p => !p.isLocalPlayer);
                    Quaternion turned = theirs.transform.rotation;
                    // The other instance steers its car; its pose reaches this one.
                    Assert.True(WaitFor(() => Quaternion.Angle(turned, theirs.transform.rotation) > 10f, 6f));

                    float z = mine.transform.position.z;
                    string clock = Label("UILANGame/lab_Time");
                    // The second argument holds the button down (true) and releases it (false),
                    // with 2.5 s of driving in between. The car must gain more than 3 along z, and
                    // the match clock label must change.
                    Assert.True(Host.Press("but_Up", true));
                    Host.Wait(2.5f);
                    Assert.True(Host.Press("but_Up", false));
                    Assert.True(mine.transform.position.z > z + 3f);
                    Assert.NotEqual(clock, Label("UILANGame/lab_Time"));

                    // Rammed off the edge: a fall counts for the car that hit last.
                    Assert.True(WaitFor(() => theirs.score + mine.score > 0, 5f));
                    Assert.True(WaitFor(() => Host.Find("UILANResult") != null, 15f));
                    Assert.Null(Host.Find("UILANGame"));
                    Assert.False(mine.active);
                    UILANResult result = UnityEngine.Object.FindObjectOfType<UILANResult>();
                    Assert.Contains(mine.nickname, new[] { result.lab_Nicknames[0].text, result.lab_Nicknames[1].text });
                    Assert.Contains(theirs.nickname, new[] { result.lab_Nicknames[0].text, result.lab_Nicknames[1].text });

                    Host.Wait(3.5f);
                    Assert.True(Host.Press("UILANResult/but_Exit"));
                    Host.Wait(0.5f);
                    Assert.Equal("lobby", SceneManager.GetActiveScene().name);
                    Assert.NotNull(Host.Find("UILAN"));
                    Assert.False(NetworkServer.active);

                    // Finish returns the peer's output. The disconnect lines in it show that the
                    // peer saw this side leave.
                    string output = client.Finish();
                    Assert.Contains("UILANResult", output);
                    Assert.Contains("OnLobbyClientDisconnect", output);
                    Assert.Contains("lab_Text: Disconnect", output);
                }
            }
            finally
            {
                Done();
            }
        }
    }
}
