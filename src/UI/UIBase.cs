/*
 * Base for UI panels. Awake caches the GameObject and Transform and then calls Init, and OnDestroy
 * calls Dispose. Reset is left for callers to invoke, and Show and Hide toggle the object's active
 * state.
 */
using UnityEngine;

namespace Assets.Game.Scripts.UI
{
    public abstract class UIBase : MonoBehaviour
    {
        private GameObject _myGameObject;
        public GameObject myGameObject { get { return _myGameObject; } }

        private Transform _myTransform;
        public Transform myTransform { get { return _myTransform; } }


        private void Awake()
        {
            // These are cached before Init, so subclasses can use myGameObject and myTransform
            // inside it.
            _myGameObject = gameObject;
            _myTransform = GetComponent<Transform>();
            Init();
        }

        public virtual void Show()
        {
            _myGameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            _myGameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            Dispose();
        }


        public abstract void Init();
        public abstract void Reset();
        public abstract void Dispose();
    }
}
