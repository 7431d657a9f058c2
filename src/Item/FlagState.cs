namespace Assets.Game.Scripts.Item
{
    /// <summary>
    /// 旗帜状态
    /// </summary>
    public enum FlagState
    {
        Old,
        New
    }
}
