/*
 * Destroys the GameObject it sits on `time` seconds after Awake; set `time` before Awake runs.
 */
using UnityEngine;

namespace ELROREL.Component
{
    /// <summary>
    /// 生命周期组件
    /// </summary>
	[AddComponentMenu("ELROREL/Component/LifeTimer")]
    public class LifeTimer : MonoBehaviour
    {
        public float time;  // 存在时间

        void Awake()
        {
            Destroy(gameObject, time);
        }
    }
}
