/*
 * Plays a short match from the menu and checks what follows: the gold box, the result labels, ad
 * rewards, a car box purchase, the exit, and the platform sign-in logging. Each test instance
 * starts its own RankService on a free port. PlayAndEnd presses through the menu with fixed waits,
 * then sets the score and ends the game inside Menu.Logged, so it returns what was logged.
 */
using System;
using System.Collections.Specialized;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.GameMode;
using Play;
using RankServer;
using Services;
using Xunit;

namespace Game.Tests
{
    public class ResultTests : IDisposable
    {
        readonly RankService _server = new RankService();

        public ResultTests()
        {
            _server.Start(RankingTests.FreePort());
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        /// <summary>Starts an endless match from the menu, then ends it with that score.</summary>
        static string PlayAndEnd(int score, Action duringMatch = null)
        {
            Menu.Press("but_Play");
            Host.Wait(1f);
            Menu.Press("but_StartGame");
            Host.Wait(4f);
            // Only the end of the match is logged. duringMatch runs inside the log so that effects
            // such as the pause interstitial appear in it.
            return Menu.Logged(() =>
            {
                if (duringMatch != null) duringMatch();
                BaseGameMode.Instance.SetScore(score);
                BaseGameMode.Instance.EndGame();
                Host.Wait(1.5f);
            });
        }

        static void OpenGoldBox()
        {
            Menu.Press("but_Open");
            Host.Wait(1.5f);
            Menu.Press("but_Continue");
        }

        [Fact]
        public void FirstGameGivesTheGoldBoxThenTheResultWithNewBestFreeGoldBannerAndTheReportedScore()
        {
            Menu.Boot(null, _server.Url);
            AdService.SetAd(1006, 40);
            PlayAndEnd(7);
            // The first game's gold box grants 300.
            Assert.Equal("+300", Menu.Label("UIGoldBox/lab_GetGold"));
            string log = Menu.Logged(OpenGoldBox);

            Assert.Equal("7", Menu.Label("UIResult/lab_Score"));
            Assert.Equal("NEW BEST", Menu.Label("lab_NewBestScore_Title"));
            Assert.Equal("+40GOLD", Menu.Label("lab_GetGoldBox_Text"));
            Assert.Equal("BUY GIFT", Menu.Label("lab_BuyCarBox_Text"));
            Assert.Contains("banner 1005 shown", log);
            // A probe request reads the boards back. The reported 7 must appear under eRank with
            // the local nickname.
            string board = _server.Answer(new NameValueCollection { { "act", "a" }, { "userId", "probe" } });
            Assert.Contains("<eRank><user value=\"7\">" + Assets.Game.Scripts.RaldaZo.RaldaZoRanklistHelper.Instance.raldazo_Nickname + "</user>", board);

            log = Menu.Logged(() => { Menu.Press("but_PlayAd"); OpenGoldBox(); });
            // 300 from the first box plus 40 from the ad box gives 340.
            Assert.Equal(340, Menu.Data.gold);
            Assert.Contains("gold add 40 source 0", log);
            Assert.Equal("340", Menu.Label("UIResult/lab_Gold"));
        }

        [Fact]
        public void PauseShowsTheInterstitialAndTheResultsCarBoxReturnsToTheResultThenExitToTheMenu()
        {
            // The 300 gold is exactly what the car box purchase uses later, which leaves 0.
            Menu.Boot(d => { d.games = 1; d.gold = 300; });
            string log = PlayAndEnd(0, () =>
            {
                // The game is paused and continued mid-match. The log must then contain the
                // interstitial.
                Menu.Press("but_Pause", "but_Continue");
                Host.Wait(3.5f);
            });
            Assert.Contains("interstitial 1003", log);
            Assert.Equal("0", Menu.Label("UIResult/lab_Score"));

            Menu.Press("but_CarBox");
            log = Menu.Logged(() => { Menu.Press("but_Buy"); Host.Wait(1.5f); });
            // Buying spends all 300 gold.
            Assert.Contains("gold use 300 use 0", log);
            Menu.Press("UICarBox/but_Close");
            Assert.Equal("0", Menu.Label("UIResult/lab_Gold"));
            // After the purchase, the buy-gift text is no longer shown on the result.
            Assert.Null(Host.Find("lab_BuyCarBox_Text"));

            Menu.Press("UIResult/but_Exit");
            Host.Wait(3f);
            Assert.NotNull(Host.Find("UIStart"));
        }

        [Fact]
        public void PlatformSignInAndScoreReportAreRefusedAndLogged()
        {
            // The boot is logged so that its sign-in attempt can be checked.
            string log = Menu.Logged(() => Menu.Boot());
            Assert.Contains("[SocialHelper Android]: Authenticate result = False", log);
            log = Menu.Logged(() => SocialHelper.Instance.ReportScore(12, "board"));
            Assert.Contains("[SocialHelper Android]: ReportScore result = False", log);
        }
    }
}
