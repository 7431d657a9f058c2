using System.Collections.Generic;

namespace ELROREL.Core.Tool
{
    /// <summary>
    /// 有限状态机
    /// </summary>
    /// <typeparam name="TState">状态类型</typeparam>
    /// <typeparam name="TTransition">转换条件</typeparam>
    /// <typeparam name="TStateID">状态ID</typeparam>
    public class FSMSystem<TState, TTransition, TStateID> where TState : FSMState<TTransition, TStateID>
    {
        private List<TState> _states = new List<TState>();                 // 状态列表
        private TState _currentState;                                       // 当前状态
        private TState _globalState;                                        // 全局状态

        /// <summary>
        /// 当前状态
        /// Assigning exits the previous state and enters the new one, so a state is always
        /// entered before it first executes.
        /// </summary>
        public TState currentState
        {
            get { return _currentState; }
            set
            {
                if (_currentState != null)
                {
                    _currentState.Exit();
                }
                _currentState = value;
                if (_currentState != null)
                {
                    _currentState.Enter();
                }
            }
        }

        /// <summary>
        /// 全局状态(每帧在当前状态之前执行)
        /// </summary>
        public TState globalState
        {
            get { return _globalState; }
            set
            {
                if (_globalState != null)
                {
                    _globalState.Exit();
                }
                _globalState = value;
                if (_globalState != null)
                {
                    _globalState.Enter();
                }
            }
        }

        /// <summary>
        /// 添加状态(相同ID只保留第一个)
        /// </summary>
        public void AddState(TState state)
        {
            if (state == null || GetState(state.ID) != null)
                return;
            _states.Add(state);
        }

        /// <summary>
        /// 删除状态
        /// </summary>
        public void DeleteState(TStateID stateID)
        {
            TState state = GetState(stateID);
            if (state != null)
                _states.Remove(state);
        }

        /// <summary>
        /// 获取状态
        /// </summary>
        public TState GetState(TStateID stateID)
        {
            for (int i = 0; i < _states.Count; i++)
            {
                if (EqualityComparer<TStateID>.Default.Equals(_states[i].ID, stateID))
                    return _states[i];
            }
            return null;
        }

        /// <summary>
        /// 更新: 先全局状态, 再当前状态
        /// </summary>
        public void Update(float deltaTime)
        {
            if (_globalState != null)
            {
                _globalState.Execute(deltaTime);
            }
            if (_currentState != null)
            {
                _currentState.Execute(deltaTime);
            }
        }

        /// <summary>
        /// 执行转换
        /// A transition the current state does not list is ignored.
        /// </summary>
        public void PerformTransition(TTransition transition)
        {
            if (_currentState == null)
                return;
            TStateID stateID;
            if (!_currentState.GetOutputState(transition, out stateID))
                return;
            ChangeCurrentState(stateID);
        }

        /// <summary>
        /// 切换当前状态
        /// Changing to the state already current exits and enters it again.
        /// </summary>
        public void ChangeCurrentState(TStateID stateID)
        {
            TState state = GetState(stateID);
            if (state == null)
                return;
            currentState = state;
        }

        /// <summary>
        /// 消息处理: 先当前状态, 未处理再交给全局状态
        /// </summary>
        /// <returns>是否处理</returns>
        public bool MessageHandler(FSMMessage message)
        {
            if (_currentState != null && _currentState.MessageHandler(message))
                return true;
            if (_globalState != null && _globalState.MessageHandler(message))
                return true;
            return false;
        }
    }
}
