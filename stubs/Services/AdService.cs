// Stand-in for the ad and analytics SDK: no ad to show unless a test's own call sets one.
using System;
using System.Collections.Generic;

namespace Services
{
    public static class AdService
    {
        public const string NO_AD_ERROR = "No ad available";

        private static readonly Dictionary<int, int> _ads = new Dictionary<int, int>();

        /// <summary>Tests: makes an ad available at the placement; its reward is the number answered and granted.</summary>
        public static void SetAd(int placement, int reward) { _ads[placement] = reward; }

        /// <summary>Tests: removes every ad.</summary>
        public static void Reset() { _ads.Clear(); }

        /// <summary>0 when no ad is set (hide the button), else the reward of the placement's ad.</summary>
        public static int CheckIsShowAdButton(int placement)
        {
            int reward;
            return _ads.TryGetValue(placement, out reward) ? reward : 0;
        }

        /// <summary>Calls back (result, error, rewards): without an ad it fails with an error text.</summary>
        public static void ShowVideoAd(int placement, Action<bool, string, string> callback)
        {
            int reward;
            if (_ads.TryGetValue(placement, out reward))
            {
                UnityEngine.Debug.Log("[AdService]: video " + placement + " watched, reward " + reward);
                callback(true, string.Empty, reward.ToString());
            }
            else
            {
                UnityEngine.Debug.Log("[AdService]: video " + placement + ": " + NO_AD_ERROR);
                callback(false, NO_AD_ERROR, string.Empty);
            }
        }

        public static void ShowInterstitialAd(int placement) { UnityEngine.Debug.Log("[AdService]: interstitial " + placement); }

        public static void ShowBannerView(int placement) { UnityEngine.Debug.Log("[AdService]: banner " + placement + " shown"); }

        public static void CloseBannerView(int placement) { UnityEngine.Debug.Log("[AdService]: banner " + placement + " closed"); }

        public static void StatisticsGoldAdd(int amount, int source, string extra)
        {
            UnityEngine.Debug.Log("[AdService]: gold add " + amount + " source " + source + " " + extra);
        }

        public static void StatisticsGoldUse(int amount, int use)
        {
            UnityEngine.Debug.Log("[AdService]: gold use " + amount + " use " + use);
        }

        public static void Quit() { UnityEngine.Debug.Log("[AdService]: quit"); }
    }
}
