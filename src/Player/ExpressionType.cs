/*
 * Kinds of expression a player shows: bored, angry or panicked.
 */
namespace Assets.Game.Scripts.Player
{
    /// <summary>
    /// 表情类型
    /// </summary>
    public enum ExpressionType
    {
        Bored,
        Angry,
        Panic
    }
}
