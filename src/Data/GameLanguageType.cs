namespace Assets.Game.Scripts.Data
{
    /// <summary>
    /// 游戏语言
    /// </summary>
    public enum GameLanguageType
    {
        en = 1,
        cn = 2
    }
}
