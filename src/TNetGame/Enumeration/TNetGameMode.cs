namespace Assets.Game.Scripts.TNetGame.Enumeration
{
    /// <summary>
    /// 联网游戏模式(以byte同步; 0 混战, 1 团队)
    /// </summary>
    public enum TNetGameMode
    {
        MeleeMode = 0,
        TeamMode = 1
    }
}
