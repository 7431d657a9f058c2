/*
 * Events that move a network car between states: leaving the boundary, freezing, thawing, moving
 * or resting.
 */
namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    /// <summary>
    /// 联网载具状态转换
    /// </summary>
    public enum TransitionID
    {
        OutTheBoundary,
        Frozen,
        Thaw,
        MovingOnTheGround,
        SleepingOnTheGround,
        MovingInTheAir,
        SleepingInTheAir
    }
}
