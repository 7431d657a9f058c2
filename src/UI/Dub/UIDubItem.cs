/*
 * Represents one recorded dub in a list. Reset binds it to its owning UIDub and an AudioClip and
 * shows the clip's name, and the play and delete buttons hand this item back to that owner. Init
 * subscribes the press handlers and Dispose removes them.
 */
using UnityEngine;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI.Dub
{
    [AddComponentMenu( "Game/UI/Dub/UIDubItem" )]
    public class UIDubItem : UIBase
    {
        public UIDub uiDub;
        public AudioClip audioClip;
        public GameObject but_Play;
        public GameObject but_Delete;
        public UILabel lab_Name;

        public override void Init()
        {
            // Named handlers let Dispose unsubscribe the same delegates.
            UIEventListener.Get(but_Play).onPress += onPlayButtonPressHandler;
            UIEventListener.Get(but_Delete).onPress += onDeleteButtonPressHandler;
        }

        public override void Reset()
        {
        }

        public void Reset(UIDub uiDub, AudioClip audioClip)
        {
            this.uiDub = uiDub;
            this.audioClip = audioClip;
            lab_Name.text = audioClip.name;
        }

        public override void Dispose()
        {
            UIEventListener.Get(but_Play).onPress -= onPlayButtonPressHandler;
            UIEventListener.Get(but_Delete).onPress -= onDeleteButtonPressHandler;
        }

        private void onPlayButtonPressHandler(GameObject go, bool state)
        {
            // Acts on release (state false), and only once Reset has bound an owner.
            if (state == false&&uiDub!=null)
            {
                uiDub.PlayDub(this);
            }
        }

        private void onDeleteButtonPressHandler(GameObject go, bool state)
        {
            if (state == false && uiDub != null)
            {
                uiDub.DeleteDub(this);
            }
        }
    }
}
