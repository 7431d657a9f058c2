using System.Collections.Generic;

namespace ELROREL.Core.Tool
{
    /// <summary>
    /// 状态基类
    /// </summary>
    /// <typeparam name="TTransition">转换条件</typeparam>
    /// <typeparam name="TStateID">状态ID</typeparam>
    public abstract class FSMState<TTransition, TStateID>
    {
        protected TStateID id;                                              // 状态ID

        private Dictionary<TTransition, TStateID> _map = new Dictionary<TTransition, TStateID>();    // 转换表

        /// <summary>
        /// 状态ID
        /// </summary>
        public TStateID ID
        {
            get { return id; }
        }

        /// <summary>
        /// 添加转换(同一条件再次添加时覆盖)
        /// </summary>
        /// <param name="transition">转换条件</param>
        /// <param name="stateID">目标状态ID</param>
        public void AddTransition(TTransition transition, TStateID stateID)
        {
            _map[transition] = stateID;
        }

        /// <summary>
        /// 删除转换
        /// </summary>
        /// <param name="transition">转换条件</param>
        public void DeleteTransition(TTransition transition)
        {
            _map.Remove(transition);
        }

        /// <summary>
        /// 获取转换后的状态ID
        /// </summary>
        /// <param name="transition">转换条件</param>
        /// <param name="stateID">目标状态ID</param>
        /// <returns>是否存在该转换</returns>
        public bool GetOutputState(TTransition transition, out TStateID stateID)
        {
            return _map.TryGetValue(transition, out stateID);
        }

        /// <summary>
        /// 进入状态
        /// </summary>
        public virtual void Enter()
        {
        }

        /// <summary>
        /// 执行状态
        /// </summary>
        public virtual void Execute(float deltaTime)
        {
        }

        /// <summary>
        /// 退出状态
        /// </summary>
        public virtual void Exit()
        {
        }

        /// <summary>
        /// 消息处理
        /// </summary>
        /// <returns>是否处理</returns>
        public virtual bool MessageHandler(FSMMessage message)
        {
            return false;
        }
    }
}
