using System;
using UnityEngine.SceneManagement;

namespace ELROREL.Core.Tool
{
    /// <summary>
    /// 场景加载
    /// </summary>
    public static class LoadHelper
    {
        /// <summary>
        /// 加载场景
        /// The scene is built at the end of the current frame; onLoaded runs once it is built,
        /// when the scene manager reports that scene as loaded.
        /// </summary>
        /// <param name="scene">场景名</param>
        /// <param name="onLoaded">加载完成回调</param>
        public static void LoadScene(string scene, Action onLoaded = null)
        {
            if (onLoaded != null)
            {
                LoadWaiter waiter = new LoadWaiter();
                waiter.scene = scene;
                waiter.onLoaded = onLoaded;
                SceneManager.sceneLoaded += waiter.OnSceneLoaded;
            }
            SceneManager.LoadScene(scene);
        }

        /// <summary>
        /// 等待某个场景加载完成, 回调一次
        /// </summary>
        private class LoadWaiter
        {
            public string scene;
            public Action onLoaded;

            public void OnSceneLoaded(Scene loaded, LoadSceneMode mode)
            {
                if (loaded.name != scene)
                    return;
                SceneManager.sceneLoaded -= OnSceneLoaded;
                onLoaded();
            }
        }
    }
}
