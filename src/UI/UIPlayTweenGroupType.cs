namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// 动画组(UIPlayTween.tweenGroup 的值; In 为默认组 0)
    /// </summary>
    public static class UIPlayTweenGroupType
    {
        public const int In = 0;
        public const int Out = 1;
    }
}
