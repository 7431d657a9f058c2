using System;
using UnityEngine;
using ELROREL.Core;
using Services;

namespace Assets.Game.Scripts.Data
{
    /// <summary>
    /// 礼包码返回数据
    /// </summary>
    public class GiftCodeData
    {
        public string status;       // 状态码: "0" 成功, 其它见 UIGiftCode
        public string data;         // 奖励, 如 "[gold:500][car:2]"
    }

    /// <summary>
    /// Ads, statistics and gift codes. Every call goes to the ad service; the placement ids are
    /// the game's own (1001 start reward, 1003 pause, 1004 resurrection, 1005 result banner,
    /// 1006 result gold; 2003, 2005 online).
    /// </summary>
    public class RaldaZoAdsHelper
    {
        private static RaldaZoAdsHelper _Instance;

        /// <summary>
        /// Gold picked up during the current match, reported once when the match ends.
        /// </summary>
        public static int InGameGoldAdd;

        private RaldaZoAdsHelper()
        {
        }

        public static RaldaZoAdsHelper Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new RaldaZoAdsHelper();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 是否显示广告按钮: 回调值大于0时显示, 数值为奖励金币
        /// </summary>
        public void CheckIsShowAdButton(int id, Action<int> callback)
        {
            int result = AdService.CheckIsShowAdButton(id);
            if (callback != null)
                callback(result);
        }

        /// <summary>
        /// 播放视频广告: 回调(是否成功, 错误信息, 奖励)
        /// </summary>
        public void ShowVideoAd(int id, Action<bool, string, string> callback)
        {
            AdService.ShowVideoAd(id, (result, error, rewards) =>
            {
                if (callback != null)
                    callback(result, error, rewards);
            });
        }

        /// <summary>
        /// 插屏广告
        /// </summary>
        public void ShowInterstirialAd(int id)
        {
            AdService.ShowInterstitialAd(id);
        }

        /// <summary>
        /// 显示横幅广告
        /// </summary>
        public void ShowBannerView(int id)
        {
            AdService.ShowBannerView(id);
        }

        /// <summary>
        /// 关闭横幅广告
        /// </summary>
        public void CloseBannerView(int id)
        {
            AdService.CloseBannerView(id);
        }

        /// <summary>
        /// 统计金币获得: source 0 广告, 1 游戏中(extra 为模式), 2 礼包码
        /// </summary>
        public void StatisticsGoldAdd(int amount, int source, string extra)
        {
            AdService.StatisticsGoldAdd(amount, source, extra);
        }

        /// <summary>
        /// 统计金币消耗: use 0 汽车宝箱, 1 复活
        /// </summary>
        public void StatisticsGoldUse(int amount, int use)
        {
            AdService.StatisticsGoldUse(amount, use);
        }

        /// <summary>
        /// 提交礼包码
        /// </summary>
        public void SubmitGiftCode(string code, Action<GiftCodeData> callback)
        {
            GiftCodeService.Submit(code, (status, data) =>
            {
                GiftCodeData gcd = new GiftCodeData();
                gcd.status = status;
                gcd.data = data;
                Debuger.Log("[RaldaZoAdsHelper]:SubmitGiftCode status=" + status + " data=" + data);
                if (callback != null)
                    callback(gcd);
            });
        }

        /// <summary>
        /// 退出游戏
        /// </summary>
        public void Quit()
        {
            AdService.Quit();
            Application.Quit();
        }
    }
}
