/*
 * How a path repeats: restarting from its start, or going back and forth.
 */
namespace Assets.Game.Scripts.Map.Group.Steering
{
    /// <summary>
    /// 路径循环模式
    /// </summary>
    public enum LoopMode
    {
        Loop,
        PingPong
    }
}
