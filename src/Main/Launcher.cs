using UnityEngine;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.RaldaZo;

namespace Assets.Game.Scripts.Main
{
    /// <summary>
    /// 启动: 挂在启动场景上, 在其它脚本读取数据前初始化各数据模块
    /// The save is read first, because the language and the other helpers may read it.
    /// </summary>
    [AddComponentMenu("Game/Main/Launcher")]
    public class Launcher : MonoBehaviour
    {
        void Awake()
        {
            GameLocalDataHelper.Instance.Read();
            LanguageHelper.Instance.Init();
            BadWordFilterHelper.Instance.Init();
            MicrophoneHelper.Instance.Init();
            RaldaZoRanklistHelper.Instance.Init();
            SocialHelper.Instance.Authenticate(false);
        }
    }
}
