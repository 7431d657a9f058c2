/*
 * Gives global access to managers that are created lazily on first use. The manager holder and the
 * UI root are each created on first access and marked DontDestroyOnLoad, so they outlive scene
 * loads; the sound manager is added to that holder on first access, and the time manager comes
 * straight from TimeManager.Instance. The gbb and velvator classes forward every member unchanged
 * to GlobalCore, so all three names reach the same objects.
 */
using UnityEngine;
using ELROREL.Core.Manager;
using ELROREL.Core.Sound;

namespace ELROREL.Core
{
    /// <summary>
    /// 全局访问入口
    /// </summary>
    public static class GlobalCore
    {
        private static GameObject _managerObject;
        private static UIManager _uiManager;
        private static SoundManager _soundManager;

        /// <summary>
        /// 管理器挂载对象(切换场景不销毁)
        /// </summary>
        public static GameObject ManagerObject
        {
            get
            {
                // Unity's overloaded == makes a destroyed holder compare equal to null, so a
                // holder destroyed by other code is rebuilt on the next access.
                if (_managerObject == null)
                {
                    _managerObject = new GameObject("ManagerObject");
                    Object.DontDestroyOnLoad(_managerObject);
                }
                return _managerObject;
            }
        }

        /// <summary>
        /// 计时器管理器
        /// </summary>
        public static TimeManager GetTimeManager
        {
            get { return TimeManager.Instance; }
        }

        /// <summary>
        /// UI管理器(挂在切换场景不销毁的UI根节点上)
        /// </summary>
        public static UIManager GetUIManager
        {
            get
            {
                if (_uiManager == null)
                {
                    GameObject root = new GameObject("UIRoot");
                    Object.DontDestroyOnLoad(root);
                    // AddComponent on an active object runs UIManager's Awake at once, so the
                    // root's scale is set from Screen.height before the manager is returned.
                    _uiManager = root.AddComponent<UIManager>();
                }
                return _uiManager;
            }
        }

        /// <summary>
        /// 声音管理器
        /// </summary>
        public static SoundManager GetSoundManager
        {
            get
            {
                if (_soundManager == null)
                {
                    // If the holder was destroyed and rebuilt, the cached sound manager compares
                    // equal to null too, so a new one goes on the new holder.
                    _soundManager = ManagerObject.AddComponent<SoundManager>();
                }
                return _soundManager;
            }
        }

        /// <summary>
        /// 随机音调
        /// </summary>
        public static float GetRandomPitch(float range = 0.1f)
        {
            // The float overload of Random.Range includes both ends: the default 0.1 gives a pitch
            // between 0.9 and 1.1.
            return Random.Range(1f - range, 1f + range);
        }
    }

    /// <summary>
    /// GlobalCore 的别名
    /// </summary>
    public static class gbb
    {
        public static GameObject ManagerObject { get { return GlobalCore.ManagerObject; } }
        public static TimeManager GetTimeManager { get { return GlobalCore.GetTimeManager; } }
        public static UIManager GetUIManager { get { return GlobalCore.GetUIManager; } }
        public static SoundManager GetSoundManager { get { return GlobalCore.GetSoundManager; } }
        public static float GetRandomPitch(float range = 0.1f) { return GlobalCore.GetRandomPitch(range); }
    }

    /// <summary>
    /// GlobalCore 的别名
    /// </summary>
    public static class velvator
    {
        public static GameObject ManagerObject { get { return GlobalCore.ManagerObject; } }
        public static TimeManager GetTimeManager { get { return GlobalCore.GetTimeManager; } }
        public static UIManager GetUIManager { get { return GlobalCore.GetUIManager; } }
        public static SoundManager GetSoundManager { get { return GlobalCore.GetSoundManager; } }
        public static float GetRandomPitch(float range = 0.1f) { return GlobalCore.GetRandomPitch(range); }
    }
}
