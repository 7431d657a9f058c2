namespace Assets.Game.Scripts.UI
{
    /// <summary>
    /// 商店打开类型
    /// </summary>
    public enum UIShopOpenType
    {
        Gold,
        Car
    }
}
