/*
 * States of the computer-controlled car's AI, from waiting to getting out of trouble.
 */
namespace Assets.Game.Scripts.Player.Computer.State
{
    /// <summary>
    /// 电脑AI状态
    /// </summary>
    public enum StateID
    {
        Wait,
        FindItem,
        FindTarget,
        CollisionTarget,
        Insanity,
        OutTroubles
    }
}
