namespace ELROREL.Core.Tool
{
    /// <summary>
    /// 状态机消息
    /// </summary>
    public class FSMMessage
    {
        public int id;                  // 消息ID
        public object sender;           // 发送者

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="id">消息ID</param>
        /// <param name="sender">发送者</param>
        public FSMMessage(int id, object sender)
        {
            this.id = id;
            this.sender = sender;
        }
    }
}
