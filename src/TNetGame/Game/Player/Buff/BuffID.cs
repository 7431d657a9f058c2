/*
 * Buff kinds of a network car, synced as a byte; None means no buff.
 */
namespace Assets.Game.Scripts.TNetGame.Game.Player.Buff
{
    /// <summary>
    /// 联网载具的状态类型(以byte同步)
    /// </summary>
    public enum BuffID
    {
        None,
        Power,
        Giant,
        Frozen,
        Reverse,
        Fan
    }
}
