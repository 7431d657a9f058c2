/*
 * Plain int constants rather than an enum, with In as 1 and Out as 0.
 */
namespace Assets.Game.Scripts.UI.TNetGame
{
    /// <summary>
    /// 场景切换幕布的方向(UISwitchScene.Play 的参数)
    /// </summary>
    public static class Panel_CurtainX
    {
        public const int In = 1;
        public const int Out = 0;
    }
}
