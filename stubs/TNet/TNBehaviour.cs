// Stand-in for the TNet networking library: TNBehaviour, a script base class with its object's TNObject.
using UnityEngine;

namespace TNet
{
    [RequireComponent(typeof(TNObject))]
    public abstract class TNBehaviour : MonoBehaviour
    {
        private TNObject _tno;

        public TNObject tno
        {
            get
            {
                if (_tno == null)
                {
                    _tno = GetComponent<TNObject>();
                    if (_tno == null) _tno = GetComponentInParent<TNObject>();
                }
                return _tno;
            }
        }
    }
}
