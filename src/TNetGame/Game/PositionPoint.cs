using UnityEngine;

namespace Assets.Game.Scripts.TNetGame.Game
{
    /// <summary>
    /// 联网地图上的位置点(出生点, 道具点)
    /// </summary>
    [System.Serializable]
    public class PositionPoint
    {
        /// <summary>
        /// 位置
        /// </summary>
        public Vector3 position;
        /// <summary>
        /// 角度
        /// </summary>
        public Vector3 angle;
        /// <summary>
        /// 随机半径
        /// </summary>
        public float radius;
        /// <summary>
        /// 权值
        /// </summary>
        public int weight;
    }
}
