using System.Collections.Generic;
using UnityEngine;
using ELROREL.Core.Data;
using ELROREL.Core.UI;

namespace ELROREL.Core.Manager
{
    /// <summary>
    /// UI管理器
    /// Sits on the UI root, which survives scene loads. Screens are loaded from Resources
    /// "UI/" + name, instantiated under the root and cached one per path; the prefab is kept as an
    /// Asset whose ref count follows the cached instances. The alert, confirm, tips, loading and
    /// scene-switch panels are built in code under the same root.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        private List<UIBuffer> _uiBuffers = new List<UIBuffer>();                           // 界面缓存
        private Dictionary<string, Asset> _assets = new Dictionary<string, Asset>();       // 预设资源
        private UILoad _uiLoad;                                                             // 加载等待框
        private UISwitchScene _uiSwitchScene;                                               // 切换场景幕布

        /// <summary>
        /// UI根节点
        /// </summary>
        public Transform root
        {
            get { return transform; }
        }

        void Awake()
        {
            // One root unit is one pixel of a Screen.height-high screen, as WorldPositionToUIPosition
            // assumes.
            transform.localScale = Vector3.one * (2f / Screen.height);
        }

        #region 界面
        /// <summary>
        /// 打开界面
        /// A screen already cached is activated and brought to the front instead of being loaded
        /// again, so its Init runs once and the caller's Reset re-initialises it.
        /// </summary>
        /// <param name="name">界面名(Resources/UI/下的路径)</param>
        /// <returns>界面物体, 预设不存在时为null</returns>
        public GameObject OpenUI(string name)
        {
            string path = PathData.UI_PATH + name;
            UIBuffer uiBuffer = getUIBuffer(path);
            if (uiBuffer == null)
            {
                Asset asset;
                if (!_assets.TryGetValue(path, out asset))
                {
                    GameObject prefab = Resources.Load<GameObject>(path);
                    if (prefab == null)
                    {
                        Debuger.LogWarning("[UIManager]:OpenUI not found: " + path);
                        return null;
                    }
                    asset = new Asset(path, prefab);
                    _assets.Add(path, asset);
                }
                asset.IncreaseRC();

                GameObject go = (GameObject)Object.Instantiate(asset.GetObject<GameObject>());
                go.name = name.Substring(name.LastIndexOf('/') + 1);
                go.transform.SetParent(transform, false);
                uiBuffer = new UIBuffer(path, go);
                _uiBuffers.Add(uiBuffer);
            }
            uiBuffer.buffer.SetActive(true);
            uiBuffer.buffer.transform.SetAsLastSibling();
            return uiBuffer.buffer;
        }

        /// <summary>
        /// 打开界面并获取组件
        /// </summary>
        /// <typeparam name="T">界面组件</typeparam>
        /// <param name="name">界面名(Resources/UI/下的路径)</param>
        public T OpenUI<T>(string name) where T : UnityEngine.Component
        {
            GameObject go = OpenUI(name);
            return go == null ? null : go.GetComponent<T>();
        }

        /// <summary>
        /// 关闭界面(隐藏, 保留缓存)
        /// </summary>
        public void CloseUI(GameObject ui)
        {
            if (ui == null)
                return;
            ui.SetActive(false);
        }

        /// <summary>
        /// 关闭界面并清除缓存(销毁)
        /// </summary>
        public void CloseUIAndClearUIBuffer(GameObject ui)
        {
            if (ui == null)
                return;
            for (int i = _uiBuffers.Count - 1; i >= 0; i--)
            {
                if (_uiBuffers[i].buffer == ui)
                {
                    releaseAsset(_uiBuffers[i].path);
                    _uiBuffers.RemoveAt(i);
                }
            }
            Destroy(ui);
        }

        /// <summary>
        /// 获取缓存, 已被销毁的缓存一并清除
        /// </summary>
        private UIBuffer getUIBuffer(string path)
        {
            for (int i = _uiBuffers.Count - 1; i >= 0; i--)
            {
                if (_uiBuffers[i].buffer == null)
                {
                    releaseAsset(_uiBuffers[i].path);
                    _uiBuffers.RemoveAt(i);
                }
                else if (_uiBuffers[i].path == path)
                {
                    return _uiBuffers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// 资源引用计数减少, 无引用时移除
        /// </summary>
        private void releaseAsset(string path)
        {
            Asset asset;
            if (_assets.TryGetValue(path, out asset))
            {
                asset.ReduceRC();
                if (asset.rc <= 0)
                    _assets.Remove(path);
            }
        }
        #endregion

        #region 通用面板
        /// <summary>
        /// 提示框(每次调用新建一个, 新的在最上层)
        /// </summary>
        public IUIAlert Alert()
        {
            return UIAlert.Create(transform);
        }

        /// <summary>
        /// 确认框(每次调用新建一个, 新的在最上层)
        /// </summary>
        public UIConfirm Confirm()
        {
            return UIConfirm.Create(transform);
        }

        /// <summary>
        /// 飘字提示
        /// </summary>
        public void Tips(string text)
        {
            UITips.Create(transform, text);
        }

        /// <summary>
        /// 加载等待框
        /// </summary>
        public UILoad Load()
        {
            if (_uiLoad == null)
                _uiLoad = UILoad.Create(transform);
            return _uiLoad;
        }

        /// <summary>
        /// 切换场景幕布
        /// </summary>
        public UISwitchScene SwitchScene()
        {
            if (_uiSwitchScene == null)
                _uiSwitchScene = UISwitchScene.Create(transform);
            return _uiSwitchScene;
        }
        #endregion

        #region 静态工具
        /// <summary>
        /// 世界坐标转UI坐标(UI根节点的世界空间)
        /// </summary>
        /// <param name="worldPosition">世界坐标</param>
        /// <param name="camera">观察该坐标的摄像机</param>
        public static Vector3 WorldPositionToUIPosition(Vector3 worldPosition, Camera camera)
        {
            if (camera == null)
                return Vector3.zero;
            Vector3 screen = camera.WorldToScreenPoint(worldPosition);
            float scale = 2f / Screen.height;
            return new Vector3((screen.x - Screen.width * 0.5f) * scale, (screen.y - Screen.height * 0.5f) * scale, 0f);
        }

        /// <summary>
        /// 设置物体及其所有子物体的层
        /// </summary>
        public static void SetGameObjectLayer(Transform root, int layer)
        {
            if (root == null)
                return;
            root.gameObject.layer = layer;
            for (int i = 0; i < root.childCount; i++)
            {
                SetGameObjectLayer(root.GetChild(i), layer);
            }
        }

        /// <summary>
        /// 创建子物体
        /// </summary>
        public static GameObject CreateChild(Transform parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// 创建文本
        /// </summary>
        public static UILabel CreateLabel(Transform parent, string name, string text)
        {
            UILabel label = CreateChild(parent, name).AddComponent<UILabel>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// 创建按钮(带文本 lab_名称)
        /// </summary>
        public static GameObject CreateButton(Transform parent, string name, string text)
        {
            GameObject go = CreateChild(parent, name);
            CreateLabel(go.transform, "lab_" + name.Substring(name.IndexOf('_') + 1), text);
            return go;
        }
        #endregion
    }
}
