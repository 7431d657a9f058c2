namespace Assets.Game.Scripts.Player.Person
{
    /// <summary>
    /// 操控信息
    /// </summary>
    public struct ControlInfo
    {
        /// <summary>
        /// 前进力
        /// </summary>
        public float forward;
        /// <summary>
        /// 转向力
        /// </summary>
        public float steering;
    }
}
