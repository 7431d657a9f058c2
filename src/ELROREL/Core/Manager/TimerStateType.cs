namespace ELROREL.Core.Manager
{
    /// <summary>
    /// 计时器状态
    /// </summary>
    public enum TimerStateType
    {
        Normal,
        Stop
    }
}
