using UnityEngine;

namespace ELROREL.Core.Manager
{
    /// <summary>
    /// UIPanel缓存
    /// </summary>
    public class UIBuffer
    {
        /// <summary>
        /// path identifies which UI prefab the cached panel was made from, and buffer holds that
        /// instance for reuse.
        /// </summary>
        public string path;                                                 // 路径
        public GameObject buffer;                                           // 缓存UIPanel

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="buffer">缓存</param>
        public UIBuffer(string path, GameObject buffer)
        {
            this.path = path;
            this.buffer = buffer;
        }
    }
}
