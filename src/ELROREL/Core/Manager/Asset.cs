using UnityEngine;

using ELROREL.Core.Manager;

namespace ELROREL.Core.Manager
{
    /// <summary>
    /// 资源
    /// </summary>
    public class Asset
    {
        /// <summary>
        /// rc starts at 0 and changes only through IncreaseRC and ReduceRC. Nothing here keeps it
        /// from going below zero.
        /// </summary>
        public int rc;              // 引用记数
        public string path;         // 路径
        public Object obj;          // 资源物体

        public Asset(string path, Object obj)
        {
            this.rc = 0;
            this.path = path;
            this.obj = obj;
        }

        /// <summary>
        /// 引用计数增加
        /// </summary>
        public void IncreaseRC()
        {
            this.rc += 1;
        }

        /// <summary>
        /// 引用计数减少
        /// </summary>
        public void ReduceRC()
        {
            this.rc -= 1;
        }

        /// <summary>
        /// 获取对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetObject<T>() where T : Object
        {
            // Returns null when obj is not a T.
            return obj as T;
        }
    }
}
