using UnityEngine;

namespace Assets.Game.Scripts.Map
{
    /// <summary>
    /// 生成点
    /// </summary>
    [System.Serializable]
    public class BrushPoint
    {
        /// <summary>
        /// 位置
        /// </summary>
        public Vector3 position;
        /// <summary>
        /// 角度
        /// </summary>
        public Vector3 eulerAngles;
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
