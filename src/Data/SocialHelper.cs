/*
 * Lazily created singleton around Unity's Social API for sign-in and score upload, plus a
 * leaderboard opener. The same calls are made on iPhone and on every other platform; the platform
 * check only picks which callback logs the boolean result, tagged IOS or Android.
 */
using Assets.Game.Scripts.UI;
using UnityEngine;
using static ELROREL.Core.gbb;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.Data
{
    public class SocialHelper
    {
        static SocialHelper _Instance;

        private SocialHelper( ) { }

        public static SocialHelper Instance
        {
            get
            {
                if( _Instance == null )
                {
                    _Instance = new SocialHelper( );
                }
                return _Instance;
            }
        }

        /// <summary>
        /// 验证游戏中心登录状态
        /// </summary>
        public void Authenticate( bool enableLog )
        {
            // The platform's answer is only logged, by the handler of the platform.
            if( Application.platform == RuntimePlatform.IPhonePlayer )
            {
                Social.localUser.Authenticate( onIOSAuthenticateHandler );
            }
            else
            {
                Social.localUser.Authenticate( onAndroidAuthenticateHandler );
            }
        }

        /// <summary>
        /// 验证回调
        /// </summary>
        private void onIOSAuthenticateHandler( bool result )
        {
            // The handlers keep no state, so a failed sign-in has no effect here beyond this log
            // line.
            ELROREL.Core.Debuger.Log( "[SocialHelper IOS]: Authenticate result = " + result );
        }

        /// <summary>
        /// 验证回调
        /// </summary>
        private void onAndroidAuthenticateHandler( bool result )
        {
            ELROREL.Core.Debuger.Log( "[SocialHelper Android]: Authenticate result = " + result );
        }

        /// <summary>
        /// 上传分数
        /// </summary>
        public void ReportScore( long score , string board )
        {
            // board goes to Social.ReportScore as the leaderboard ID, and the success flag only
            // reaches the log.
            if( Application.platform == RuntimePlatform.IPhonePlayer )
            {
                Social.ReportScore( score , board , onIOSReportScoreHandler );
            }
            else
            {
                Social.ReportScore( score , board , onAndroidReportScoreHandler );
            }
        }

        /// <summary>
        /// ReportScore回调
        /// </summary>
        private void onIOSReportScoreHandler( bool result )
        {
            ELROREL.Core.Debuger.Log( "[SocialHelper IOS]: ReportScore result = " + result );
        }

        /// <summary>
        /// ReportScore回调
        /// </summary>
        private void onAndroidReportScoreHandler( bool result )
        {
            ELROREL.Core.Debuger.Log( "[SocialHelper Android]: ReportScore result = " + result );
        }

        /// <summary>
        /// 展示排行榜
        /// </summary>
        public void ShowLeaderBoard( )
        {
            ELROREL.Core.Debuger.Log( "[SocialHelper]: ShowLeaderBoard" );
            // Shows the game's own UIRanklist through the UI manager rather than the platform's
            // leaderboard view, then calls Reset on the opened screen.
            UIRanklist ui = ELROREL.Core.gbb.GetUIManager.OpenUI<UIRanklist>( "UIRanklist" );
            ui.Reset();
        }
    }
}
