/*
 * Names the stages of a game: setting it up, running it, ending it.
 */
namespace Assets.Game.Scripts.GameMode
{
    /// <summary>
    /// 游戏流程
    /// </summary>
    public enum GameFlow
    {
        InitGame,
        RunGame,
        EndGame
    }
}
