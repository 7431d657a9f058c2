/*
 * Shows one entry in the LAN game list. Reset(address, callback) stores the address, shows the
 * same string in its label and keeps the owner's callback. On release the block passes itself to
 * that callback, so the owner can read its address. Init subscribes the press handler on the
 * block's own GameObject, and Dispose removes it.
 */
using Assets.Game.Scripts.LANGame;

namespace Assets.Game.Scripts.UI
{
    [UnityEngine.AddComponentMenu("Game/UI/UILANBlock")]
    public class UILANBlock : UIBase
    {
        /// <summary>
        /// 对战地址。
        /// </summary>
        public string address;

        /// <summary>
        /// 对战地址显示文本（和address一样）。
        /// </summary>
        public UILabel lab_Address;

        /// <summary>
        /// 处理回调。
        /// </summary>
        public System.Action<UILANBlock> callback;

        public override void Init()
        {
            UIEventListener.Get(myGameObject).onPress += onPressHandler;
        }

        public override void Reset()
        {

        }

        /// <summary>
        /// The label always shows the same string that is stored in address, which the owner uses
        /// to compare and join.
        /// </summary>
        public void Reset(string address, System.Action<UILANBlock> callback)
        {
            this.address = address;
            this.callback = callback;
            lab_Address.text = address;
        }

        public override void Dispose()
        {
            UIEventListener.Get(myGameObject).onPress -= onPressHandler;
        }

        private void onPressHandler(UnityEngine.GameObject go, bool state)
        {
            // A release is ignored if no callback has been set, so a block created without the
            // overload does nothing when tapped.
            if (!state && callback != null)
            {
                callback(this);
            }
        }
    }
}
