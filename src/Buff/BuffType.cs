/*
 * Lists the buff states, with None first as the default value zero.
 */
namespace Assets.Game.Scripts.Buff
{
    /// <summary>
    /// 状态类型
    /// </summary>
    public enum BuffType
    {
        None,
        Power,
        Frozen,
        Giant,
        Reverse,
        Fan
    }
}
