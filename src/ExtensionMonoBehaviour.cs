/*
 * Abstract base component that caches its own GameObject and Transform on first access, so
 * subclasses can read myGameObject and myTransform without repeating the lookup.
 */
using UnityEngine;

namespace Assets.Game.Scripts
{
    public abstract class ExtensionMonoBehaviour : MonoBehaviour
    {
        private GameObject _myGameObject;
        public GameObject myGameObject
        {
            get
            {
                if( _myGameObject == null )
                {
                    _myGameObject = gameObject;
                }
                return _myGameObject;
            }
        }

        private Transform _myTransform;
        public Transform myTransform
        {
            get
            {
                if( _myTransform == null )
                {
                    _myTransform = GetComponent<Transform>( );
                }
                return _myTransform;
            }
        }
    }
}
