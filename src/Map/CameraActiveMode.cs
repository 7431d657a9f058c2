/*
 * Ways the camera can move: not at all, orbiting, following the player, or close up.
 */
namespace Assets.Game.Scripts.Map
{
    /// <summary>
    /// 摄像机活动模式
    /// </summary>
    public enum CameraActiveMode
    {
        None,
        RotateAround,
        FollowPlayer,
        CloseObservation
    }
}
