namespace Assets.Game.Scripts.TNetGame.Enumeration
{
    /// <summary>
    /// 队伍颜色(以byte同步; 房间里的切换依赖 Red 为 0)
    /// </summary>
    public enum TNetTeamColor
    {
        Red = 0,
        Blue = 1
    }
}
