/*
 * Events that move the computer AI between its states, such as finding an item or target, getting
 * stuck, finishing a path, or recovering.
 */
namespace Assets.Game.Scripts.Player.Computer.State
{
    /// <summary>
    /// 电脑AI状态转换
    /// </summary>
    public enum TransitionID
    {
        Insanity,
        NullTarget,
        DiscoveryItem,
        DiscoveryTarget,
        InTheTroubles,
        FollowPathComplete,
        NotFindPath,
        NeedRest,
        CanCollision,
        ContinueFind,
        Recovery
    }
}
