/*
 * Runs the LAN game browser. Reset sets the localized texts, opens the info panel and starts
 * discovery listening, whose callbacks show or hide the load indicator and show tip messages.
 * Update calls updateBlockList about once a second, keeping one UILANBlock per address in
 * discovery.receivedDatas. Choosing a block joins that address and the create button hosts: both
 * close this UI and call UILANLobby.Reset with (false, address) or (true, empty). Exit stops
 * discovery and loads the selection scene.
 */
using System.Collections.Generic;

using ELROREL.Core;

using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.GameMode;
using Assets.Game.Scripts.LANGame;

namespace Assets.Game.Scripts.UI
{
    [UnityEngine.AddComponentMenu("Game/UI/UILAN")]
    public class UILAN : UIBase
    {
        /// <summary>
        /// “确定”文本。
        /// </summary>
        public UILabel lab_OK;
        /// <summary>
        /// “正在寻找”文本。
        /// </summary>
        public UILabel lab_Finding;
        /// <summary>
        /// “创建”文本。
        /// </summary>
        public UILabel lab_Create;
        /// <summary>
        /// 信息面板标题文本。
        /// </summary>
        public UILabel lab_InfoPanelTitle;
        /// <summary>
        /// 信息面板信息A文本。
        /// </summary>
        public UILabel lab_InfoPanelInfoA;
        /// <summary>
        /// 信息面板信息B文本。
        /// </summary>
        public UILabel lab_InfoPanelInfoB;

        /// <summary>
        /// 退出按钮（左下，绿色“<”号图标）。
        /// </summary>
        public UnityEngine.GameObject but_Exit;
        /// <summary>
        /// 信息按钮（右上，绿色“!”号图标）。
        /// </summary>
        public UnityEngine.GameObject but_Info;
        /// <summary>
        /// 创建按钮。
        /// </summary>
        public UnityEngine.GameObject but_Create;
        /// <summary>
        /// OK按钮（信息面板）。
        /// </summary>
        public UnityEngine.GameObject but_OK;

        /// <summary>
        /// 信息面板。
        /// </summary>
        public UnityEngine.GameObject pan_Info;

        /// <summary>
        /// 对战列表组件。
        /// </summary>
        public UIGrid grid;

        /// <summary>
        /// 对战项目预制。
        /// </summary>
        public UnityEngine.GameObject pre_Block;

        /// <summary>
        /// 对战项目缓存。
        /// </summary>
        private List<UILANBlock> _blocks;

        /// <summary>
        /// Seconds gathered since the last list refresh. Reset sets it to zero so a new session
        /// starts counting from the beginning.
        /// </summary>
        private float _blockUpdateTimer;

        public override void Init()
        {
            // The cache is created once in Init, and updateBlockList depends on it existing.
            _blocks = new List<UILANBlock>();

            UIEventListener.Get(but_Exit).onPress += onExitButtonPressHandler;
            UIEventListener.Get(but_Info).onPress += onInfoButtonPressHandler;
            UIEventListener.Get(but_Create).onPress += onCreateGameButtonPressHandler;
            UIEventListener.Get(but_OK).onPress += onOKButtonPressHandler;
        }

        public override void Reset()
        {
            lab_OK.text = LanguageHelper.Instance.GetString("OK");
            lab_Finding.text = LanguageHelper.Instance.GetString("FINDING...");
            lab_Create.text = LanguageHelper.Instance.GetString("CREATE");
            lab_InfoPanelTitle.text = LanguageHelper.Instance.GetString("WELCOME TO MULTIPLAYER");
            lab_InfoPanelInfoA.text = LanguageHelper.Instance.GetString("CONNECT TO THE SAME WIFI NETWORK AS YOUR FRIENDS");
            lab_InfoPanelInfoB.text = LanguageHelper.Instance.GetString("PUBLIC WIFI NETWORKS MAY HAVE DECREASED PERFORMANCE");

            pan_Info.SetActive(true);

            _blockUpdateTimer = 0;

            LANNetwork.Instance.discovery.StartListen(() =>
            {
                GlobalCore.GetUIManager.Load().Show();
            }, () =>
            {
                GlobalCore.GetUIManager.Load().Hide();
            }, (msg) =>
            {
                GlobalCore.GetUIManager.Tips(msg);
            });
        }

        void Update()
        {
            // At 60 fps the refresh runs about every 61 frames. Any time beyond one second is
            // dropped because the counter goes back to 0.
            if (_blockUpdateTimer >= 1)
            {
                _blockUpdateTimer = 0;
                updateBlockList();
            }
            else
            {
                _blockUpdateTimer += UnityEngine.Time.deltaTime;
            }
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Exit).onPress -= onExitButtonPressHandler;
            UIEventListener.Get(but_Info).onPress -= onInfoButtonPressHandler;
            UIEventListener.Get(but_Create).onPress -= onCreateGameButtonPressHandler;
            UIEventListener.Get(but_OK).onPress -= onOKButtonPressHandler;
        }

        private void updateBlockList()
        {
            LANDiscovery tmpDiscovery = LANNetwork.Instance.discovery;
            UILANBlock tmpBlock = null;

            // Going backwards lets RemoveAt run inside the loop without skipping the next block. A
            // block is dropped once its address is no longer found in the discovery data.
            for (int i = _blocks.Count - 1; i >= 0; i--)
            {
                tmpBlock = _blocks[i];
                if (tmpDiscovery.GetReceivedDatasIndex(tmpBlock.address) < 0)
                {
                    // The block is taken out of the grid and the cache before it is destroyed, so
                    // neither keeps a stale reference.
                    grid.RemoveChild(tmpBlock.myTransform);
                    _blocks.RemoveAt(i);
                    UnityEngine.GameObject.Destroy(tmpBlock.myGameObject);
                }
            }
            // Only addresses not yet shown get a block. If an address appears twice in
            // receivedDatas, the first copy adds it to _blocks and isBlockContains then skips the
            // second.
            for (int i = tmpDiscovery.receivedDatas.Count - 1; i >= 0; i--)
            {
                if (!isBlockContains(tmpDiscovery.receivedDatas[i].address))
                {
                    tmpBlock = UnityEngine.GameObject.Instantiate(pre_Block).GetComponent<UILANBlock>();
                    tmpBlock.Reset(tmpDiscovery.receivedDatas[i].address, onBlockButtonPressHandler);
                    // The new block goes under the grid with unit scale, and repositionNow asks
                    // the grid to lay its children out again.
                    tmpBlock.myTransform.parent = grid.transform;
                    tmpBlock.myTransform.localScale = UnityEngine.Vector3.one;

                    grid.repositionNow = true;

                    _blocks.Add(tmpBlock);
                }
            }
        }

        /// <summary>
        /// Searches the cache linearly by exact string equality of address.
        /// </summary>
        private bool isBlockContains(string address)
        {
            for (int i = _blocks.Count - 1; i >= 0; i--)
            {
                if (_blocks[i].address.Equals(address))
                {
                    return true;
                }
            }

            return false;
        }

        private void onBlockButtonPressHandler(UILANBlock block)
        {
            GlobalCore.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
            // The lobby is opened in join mode with the chosen block's address.
            UILANLobby tmpLobby = GlobalCore.GetUIManager.OpenUI("UILANLobby").GetComponent<UILANLobby>();
            tmpLobby.Reset(false, block.address);
        }

        private void onExitButtonPressHandler(UnityEngine.GameObject go, bool state)
        {
            if (!state)
            {
                // Discovery is stopped before leaving, so listening does not carry on into the
                // selection scene.
                LANNetwork.Instance.discovery.Stop();
                GlobalCore.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                BaseGameMode.LoadSceneBySelect(false);
            }
        }

        private void onInfoButtonPressHandler(UnityEngine.GameObject go, bool state)
        {
            if (!state)
            {
                // Info and OK toggle the same panel that Reset opens at the start.
                pan_Info.SetActive(true);
            }
        }

        private void onCreateGameButtonPressHandler(UnityEngine.GameObject go, bool state)
        {
            if (!state)
            {
                GlobalCore.GetUIManager.CloseUIAndClearUIBuffer(myGameObject);
                UILANLobby tmpLobby = GlobalCore.GetUIManager.OpenUI("UILANLobby").GetComponent<UILANLobby>();
                tmpLobby.Reset(true, string.Empty);
            }
        }

        private void onOKButtonPressHandler(UnityEngine.GameObject go, bool state)
        {
            if (!state)
            {
                pan_Info.SetActive(false);
            }
        }
    }
}
