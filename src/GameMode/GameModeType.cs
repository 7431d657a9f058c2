namespace Assets.Game.Scripts.GameMode
{
    /// <summary>
    /// 游戏模式(与 UIClassicMode.SelectGameModeId 的编号一致, 0 为随机)
    /// </summary>
    public enum GameModeType
    {
        Random = 0,
        EndlessMode = 1,
        OccupyMode = 2,
        DestroyMode = 3,
        CollectionMode = 4
    }
}
