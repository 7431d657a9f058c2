/*
 * Checks the ranking screen against a RankService that each test instance starts on a free
 * loopback port and disposes afterwards. Report puts another user's scores straight into the
 * service, and the tests boot the menu at the service's Url. Each visible row is compared as
 * "nickname | value". The cases cover the boards with the local bests and the player's own row,
 * nickname checks and reporting, a boot without the service's Url, and an answer that lacks some
 * boards.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Assets.Game.Scripts.DataStruct;
using Assets.Game.Scripts.RaldaZo;
using Assets.Game.Scripts.UI;
using Play;
using RankServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets a fresh service, and Dispose
    /// stops it when the test ends.
    /// </summary>
    public class RankingTests : IDisposable
    {
        readonly RankService _server = new RankService();

        public RankingTests()
        {
            _server.Start(FreePort());
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        public static int FreePort()
        {
            // Port 0 makes the system choose an unused port. The listener is stopped right away so
            // that the caller can bind the port it read.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Another device's report of its name and bests.</summary>
        public void Report(string user, string name, string eScore, string oScore)
        {
            // Builds the same query a device would send, with act "a", and hands it to Answer
            // directly, so no HTTP round trip is needed to seed the boards.
            _server.Answer(new NameValueCollection { { "act", "a" }, { "userId", user }, { "userName", name }, { "eScore", eScore }, { "oScore", oScore } });
        }

        static string Row(UIRanklistItem item)
        {
            // Joining both labels lets one string check the rank, the name and the unit, e.g. "1.
            // Bob | 20 point".
            return item.lab_Nickname.text + " | " + item.lab_Value.text;
        }

        [Fact]
        public void RanklistShowsTheServersFourBoardsWithTheLocalBestsAndTheOwnRow()
        {
            Report("other", "Bob", "20", "40");
            // The local bests are 12 points and 30 seconds. Together with Bob's 20 and 40, they
            // give both orders checked below.
            Menu.Boot(d => { d.bestScore = 12; d.bestTimeOccupyMode = 30; }, _server.Url);
            RaldaZoRanklistHelper.Instance.raldazo_Nickname = "Ann";
            // With a nickname already set and one reset used, the test expects no nickname window
            // to open with the list.
            RaldaZoRanklistHelper.Instance.raldazo_ResetNicknameTimes = 1;

            Menu.Press("but_RankingList");
            UIRanklist ui = Object.FindObjectOfType<UIRanklist>();
            Assert.Null(Host.Find("UIRanklistNickname"));
            // The points board puts the higher score first: Bob's 20 is above Ann's 12, so the own
            // row repeats rank 2.
            Assert.Equal(new[] { "1.    Bob | 20 point", "2.    Ann | 12 point" }, ui.uiRanklistItems.ConvertAll(Row).ToArray());
            Assert.Equal("2.    Ann | 12 point", Row(ui.uiRanklistItem));

            Menu.Press("but_occupymode");
            // The occupy board puts the shorter time first: Ann's 30 sec leads Bob's 40 sec, so
            // the own row is rank 1.
            Assert.Equal(new[] { "1.    Ann | 30 sec", "2.    Bob | 40 sec" }, ui.uiRanklistItems.ConvertAll(Row).ToArray());
            Assert.Equal("1.    Ann | 30 sec", Row(ui.uiRanklistItem));
            Menu.Press("but_destroymode");
            // Nobody reported a destroy score, so that board has no rows.
            Assert.Empty(ui.uiRanklistItems);
        }

        [Fact]
        public void NicknameChecksShowTheirTextsAndAConfirmedNameIsReported()
        {
            Menu.Boot(d => d.bestScore = 5, _server.Url);
            Menu.Press("but_RankingList");
            // Each pair is a typed nickname and the alert text its check must show. The loop
            // dismisses every alert, and afterwards no confirm window may have opened.
            string[][] refused = { new[] { "", "NICKNAME CAN NOT BE EMPTY" }, new[] { "Ann Lee", "NICKNAME CAN NOT CONTAIN SPACES" }, new[] { "xFuCkx", "BAD WORD" } };
            foreach (string[] c in refused)
            {
                Host.Type("input_Nickname", c[0]);
                Menu.Press("UIRanklistNickname/but_Confirm");
                Assert.Equal(c[1], Menu.Label("UIAlert/lab_Text"));
                Menu.Press("UIAlert/but_OK");
            }
            Assert.Null(Host.Find("UIConfirm"));

            Host.Type("input_Nickname", "Zed");
            // A valid name first asks for confirmation. After OK, the name and a reset count of 1
            // are saved, and the list is reloaded with Zed as the only row.
            Menu.Press("UIRanklistNickname/but_Confirm", "UIConfirm/but_OK");

            Assert.Equal("CHANGE FINISHED", Menu.Label("UIAlert/lab_Text"));
            Assert.Null(Host.Find("UIRanklistNickname"));
            Assert.Equal("Zed", PlayerPrefs.GetString("raldazo_Nickname"));
            Assert.Equal(1, PlayerPrefs.GetInt("raldazo_ResetNicknameTimes", 0));
            Assert.Equal("1.    Zed | 5 point", Row(Object.FindObjectOfType<UIRanklist>().uiRanklistItems[0]));
        }

        [Fact]
        public void WithoutTheServerTheListSaysNetworkErrorAndANewNicknameIsRolledBack()
        {
            // Booted without the service's Url, so the ranking request gets no answer.
            Menu.Boot();
            string old = RaldaZoRanklistHelper.Instance.raldazo_Nickname;
            Menu.Press("but_RankingList");
            Assert.Equal("NETWORK ERROR", Menu.Label("UIAlert/lab_Text"));
            Menu.Press("UIAlert/but_OK");

            Host.Type("input_Nickname", "Zed");
            Menu.Press("UIRanklistNickname/but_Confirm", "UIConfirm/but_OK");

            Assert.Equal("NETWORK ERROR", Menu.Label("UIAlert/lab_Text"));
            Assert.NotNull(Host.Find("UIRanklistNickname"));
            Assert.Equal(old, PlayerPrefs.GetString("raldazo_Nickname"));
            // A failed report leaves both the saved nickname and the reset count as they were.
            Assert.Equal(0, RaldaZoRanklistHelper.Instance.raldazo_ResetNicknameTimes);
        }

        [Fact]
        public void AnAnswerWithoutEveryBoardIsAFailedRanklist()
        {
            HttpListener bad = new HttpListener();
            int port = FreePort();
            bad.Prefixes.Add("http://127.0.0.1:" + port + "/");
            bad.Start();
            // Answers exactly one request, with a ranklist that has only the eRank board.
            bad.BeginGetContext(ar =>
            {
                HttpListenerContext ctx = bad.EndGetContext(ar);
                byte[] body = Encoding.UTF8.GetBytes("<ranklist><eRank><user value=\"3\">Bob</user></eRank></ranklist>");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }, null);
            Menu.Boot(null, "http://127.0.0.1:" + port + "/RankService.ashx");

            bool? result = null;
            RanklistData data = null;
            // The result is read right after this call returns, so the callback must already have
            // run. Assert.False on a null bool? would fail.
            RaldaZoRanklistHelper.Instance.UpdateRanklist((r, d) => { result = r; data = d; });
            bad.Close();

            Assert.False(result);
            // The board that was present is still parsed and returned, even though the result is
            // false.
            Assert.Equal("Bob", data.ranklists[0][0].nickname);
            Assert.Empty(data.ranklists[3]);
        }
    }
}
