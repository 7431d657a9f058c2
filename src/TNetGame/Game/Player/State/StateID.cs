/*
 * States of a network car, synced as a byte; NullState comes first, with value 0.
 */
namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    /// <summary>
    /// 联网载具状态(以byte同步)
    /// </summary>
    public enum StateID
    {
        NullState,
        Global,
        Idle,
        Movement,
        Air,
        Overturn,
        Frozen,
        Death
    }
}
