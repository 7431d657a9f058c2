namespace Assets.Game.Scripts
{
    /// <summary>
    /// 操控模式(Button 与 Joystick 对应 GameLocalData.controlMode 的 0 与 1)
    /// </summary>
    public enum ControlMode
    {
        Button = 0,
        Joystick = 1,
        Keyboard = 2
    }
}
