/*
 * Shows a horizontal, touch-scrolled carousel of 3D models: a dice in slot 0, then the owned cars,
 * then the not-owned ones, each group sorted by star level and spaced width apart under group.
 * Each frame Update first picks the slot at the centre, then spins the dice and owned cars, moves
 * group from finger drags with inertia, edge resistance and rebound, and finally eases scales
 * toward their targets. The selected model is lifted out of group onto this transform and reported
 * through onChangeSelectIdHandler. Reset rebuilds every model.
 */
using Assets.Game.Scripts.Model;
using Assets.Game.Scripts.Data;
using Assets.Game.Scripts.Player;
using System;
using System.Collections.Generic;
using UnityEngine;
using static ELROREL.Core.gbb;
using ELROREL.Core.Manager;

namespace Assets.Game.Scripts.UI
{
    [AddComponentMenu( "Game/UI/ScrollView" )]
    public class ScrollView3D : MonoBehaviour
    {
        /// <summary>
        /// Distance within which a rebounding group position or an eased scale snaps to its exact
        /// target.
        /// </summary>
        public const float THRESHOLD = 0.02f;
        /// <summary>
        /// Leftover drag below this many screen pixels per frame is cut to zero.
        /// </summary>
        public const float DRAG_THRESHOLD = 1f;
        private GameObject _myGameObject;
        public GameObject myGameObject
        {
            get { return _myGameObject; }
        }
        private Transform _myTransform;
        public Transform myTransform
        {
            get { return _myTransform; }
        }
        public Camera viewCamera;
        public Transform group;
        public AudioClip soundChangeSelect;

        /// <summary>
        /// Supplies the candidate car ids; ids already owned are filtered out before they become
        /// not-owned slots.
        /// </summary>
        public CarIdListModel showCarIdListModel;
        /// <summary>
        /// World-space spacing between neighbouring slots along the group's local x axis.
        /// </summary>
        public float width;
        public float rotateSpeed;
        public float smoothDrag;
        public float smoothRebound;
        public float smoothScale;
        public Vector3 scale;

        /// <summary>
        /// Slot models in display order: 0 is the dice, 1 to _ownedBoundaryIndex are owned cars,
        /// the rest are not owned.
        /// </summary>
        private Controller[] _list;
        /// <summary>
        /// Called with the selected car id (-1 for the dice) and whether the slot counts as owned.
        /// </summary>
        public Action<int, bool> onChangeSelectIdHandler;

        private int[] _ownedCarIDs;
        private int[] _notOwnedCarIDs;
        /// <summary>
        /// Equals the owned car count, which is also the slot index of the last owned car because
        /// slot 0 holds the dice.
        /// </summary>
        private int _ownedBoundaryIndex;

        void Awake()
        {
            _myGameObject = gameObject;
            _myTransform = GetComponent<Transform>();
            // The right edge is taken as the mirror of the left, so the camera is expected to be
            // centred on world x 0.
            _worldLeftBoundary = viewCamera.ScreenToWorldPoint(Vector3.zero).x;
            _worldRightBoundary = -_worldLeftBoundary;
            // Converts a screen-pixel drag into world units by dividing the visible world width by
            // the larger screen dimension.
            _screenToWorld = (_worldRightBoundary - _worldLeftBoundary) / (Screen.width > Screen.height ? Screen.width : Screen.height);
            _halfWidth = width * 0.5f;
            Reset();
        }

        private Touch _touch;
        private bool _isTouchMove = false;
        private bool _isRebound = false;
        private Vector3 _lastScreenPosition;
        private Vector3 _currentScreenPosition;
        /// <summary>
        /// Horizontal drag in pixels for the current frame; after release it keeps decaying, which
        /// gives the scroll its inertia.
        /// </summary>
        private float _deltaScreenPosition;
        /// <summary>
        /// World x of the last slot relative to the centre; negative means the list was pulled past
        /// its right end.
        /// </summary>
        private float _groupTailPosition;
        private float _groupTotalWidth;
        private float _worldLeftBoundary;
        private float _worldRightBoundary;
        private float _screenToWorld;
        private Vector3 _tempRotate;
        private int _currentSelectId;
        private float _halfWidth;
        private float _groupSelectTotalLength;

        void Update()
        {
            checkSelectItem();
            rotateItem();
            scrollGroup();
            scaleItem();
        }

        public void Reset(int selectCarID=-1)
        {
            clearList();
            // No slot is selected in the new list yet, so the first check lifts, scales and sounds
            // the centred slot, slot 0 (the dice) included.
            _currentSelectId = -1;
            createList();
            // Distance from the first to the last slot, so at rest group x lies between 0 and
            // -_groupTotalWidth.
            _groupTotalWidth = (_list.Length - 1) * width;
            _groupSelectTotalLength = _list.Length * width;

            // Unknown ids and the default -1 map to slot 0, the dice. Example: width 2, 3 owned
            // and 2 not owned; selecting the second not-owned id gives slot 5 and group x -10,
            // putting that car at the centre.
            int index = getIndex(selectCarID);
            group.localPosition = new Vector3(-(index * width), 0, 0);
        }

        public int Count()
        {
            return _list == null ? 0 : _list.Length;
        }


        private void createList()
        {
            // Must run first: it sets _ownedBoundaryIndex, which setItem reads to grey out
            // not-owned cars.
            createOwnedAndNotOwnedCarIDs();
            _list = new Controller[_ownedCarIDs.Length + _notOwnedCarIDs.Length + 1];
            //添加第一个累子
            _list[0] = (Instantiate(GlobalRes.Instance.Prefab_Dice) as GameObject).GetComponent<Controller>();
            setItem(0, _list[0]);

            //添加已拥有的汽车
            for (int i = 0; i < _ownedCarIDs.Length; i++)
            {
                int c = i + 1;
                _list[c] = (Instantiate(GlobalRes.Instance.GetCarModel(_ownedCarIDs[i]).prefab) as GameObject).GetComponent<Controller>();
                setItem(c, _list[c]);
            }

            //添加未拥有的汽车
            for (int i = 0; i < _notOwnedCarIDs.Length; i++)
            {
                int c = i + _ownedCarIDs.Length + 1;
                _list[c] = (Instantiate(GlobalRes.Instance.GetCarModel(_notOwnedCarIDs[i]).prefab) as GameObject).GetComponent<Controller>();
                setItem(c, _list[c]);
            }
        }

        private void clearList()
        {
            //清空列表
            if (_list != null)
            {
                for (int i = 0; i < _list.Length; i++)
                {
                    // Going through myGameObject also reaches the selected model, which sits under
                    // this transform rather than under group.
                    Destroy(_list[i].myGameObject);
                }

                _list = null;
            }
        }

        private void setItem(int index, Controller controller)
        {
            // Turns the instantiated car into a display model only: no gravity, kinematic body,
            // collider off, gameplay children removed.
            UIManager.SetGameObjectLayer(controller.myTransform, LayerMask.NameToLayer("NGUI3D"));
            controller.myRigidbody.useGravity = false;
            controller.myRigidbody.isKinematic = true;
            controller.GetComponent<Collider>().enabled = false;
            Transform collisionTransform = controller.myTransform.Find("collision");
            if (collisionTransform != null) { Destroy(collisionTransform.gameObject); }

            Transform effectTransform = controller.myTransform.Find("effect");
            if (effectTransform != null) { Destroy(effectTransform.gameObject); }

            // Unlike collision and effect, triggerpoint is not null-checked, so every prefab shown
            // here needs that child.
            Destroy(controller.myTransform.Find("triggerpoint").gameObject);

            for (int i = 0; i < controller.exhausts.Length; i++) { Destroy(controller.exhausts[i].gameObject); }
            // An empty array leaves later loops over exhausts with no destroyed entries.
            controller.exhausts = new ParticleSystem[0];

            controller.myTransform.parent = group;
            controller.myTransform.localScale = Vector3.one;
            // Slot index sits at index * width inside group, turned 135 degrees about y.
            controller.myTransform.localPosition = new Vector3(index * width, 0, 0);
            controller.myTransform.localRotation = Quaternion.Euler(new Vector3(0, 135, 0));

            //载入尚未拥有的汽车材质，并把贴图灰度
            if (index > _ownedBoundaryIndex)
            {
                controller.carRenderer.material.shader = GlobalRes.Instance.Shader_Decoloration;
            }
        }

        private void rotateItem()
        {
            _tempRotate = Vector3.zero;
            _tempRotate.y = rotateSpeed * Time.deltaTime;
            // Inclusive bound: spins the dice and every owned car by rotateSpeed degrees per
            // second, leaving not-owned cars still.
            for (int i = 0; i <= _ownedBoundaryIndex; i++)
            {
                _list[i].myTransform.Rotate(_tempRotate);
            }
        }

        private void scrollGroup()
        {
            if (Input.touchCount > 0)
            {
                // Follows the same finger as last frame; if that finger is gone, the stored touch
                // is reused unchanged.
                _touch = getTouch(_touch);
                if (_touch.phase == TouchPhase.Began)
                {
                    _isTouchMove = true;
                    _lastScreenPosition = _currentScreenPosition = _touch.position;
                }
                else if (_touch.phase == TouchPhase.Moved || _touch.phase == TouchPhase.Stationary)
                {
                    _isTouchMove = true;
                    _currentScreenPosition = _touch.position;
                    // Pixels moved since last frame; a Stationary frame yields 0, which stops the
                    // list under a resting finger.
                    _deltaScreenPosition = _currentScreenPosition.x - _lastScreenPosition.x;
                    _lastScreenPosition = _currentScreenPosition;
                }
                else if (_touch.phase == TouchPhase.Ended)
                {
                    // The last delta is kept, so a released flick coasts and decays below.
                    _isTouchMove = false;
                }
                else if (_touch.phase == TouchPhase.Canceled)
                {
                    _isTouchMove = false;
                    // Switches tracking to the first current touch.
                    _touch = Input.GetTouch(0);
                }
            }

            _groupTailPosition = group.localPosition.x + _groupTotalWidth;
            if (!_isTouchMove)
            {
                // Once released, an overshoot at either end starts the rebound; any touching frame
                // cancels it on the next line.
                if (group.localPosition.x > 0 || _groupTailPosition < 0)
                {
                    _isRebound = true;
                }
            }

            if (_isTouchMove) { _isRebound = false; }

            if (_isRebound)
            {
                if (Mathf.Approximately(group.localPosition.x, 0) || Mathf.Approximately(_groupTailPosition, 0))
                {
                    _isRebound = false;
                }
                else
                {
                    if (group.localPosition.x > 0)
                    {
                        // Eases back toward x 0 at smoothRebound per second and snaps once within
                        // THRESHOLD.
                        group.localPosition = new Vector3(Mathf.Lerp(group.localPosition.x, 0, smoothRebound * Time.deltaTime), 0, 0);
                        if (group.localPosition.x < THRESHOLD) { group.localPosition = Vector3.zero; }
                    }
                    else if (_groupTailPosition < 0)
                    {
                        // Eases the last slot back to the centre, recomputing the tail so the snap
                        // test uses the new position.
                        group.localPosition = new Vector3(Mathf.Lerp(group.localPosition.x, -_groupTotalWidth, smoothRebound * Time.deltaTime), 0, 0);
                        _groupTailPosition = group.localPosition.x + _groupTotalWidth;
                        if (Mathf.Abs(_groupTailPosition) < THRESHOLD) { group.localPosition = new Vector3(-_groupTotalWidth, 0, 0); }
                    }
                }
            }
            else
            {
                // While overshooting, further outward drag is damped by how far the overshoot
                // reaches toward the screen edge. Example: right boundary 5 and group x 2.5 halve
                // the delta; at 5 or beyond it becomes 0.
                if (_deltaScreenPosition > 0 && group.localPosition.x > 0)
                {
                    _deltaScreenPosition *= (_worldRightBoundary - (group.localPosition.x > _worldRightBoundary ? _worldRightBoundary : group.localPosition.x)) / _worldRightBoundary;
                }
                else if (_deltaScreenPosition < 0 && _groupTailPosition < 0)
                {
                    // Mirror case with the negative left boundary: tail -2.5 against boundary -5
                    // gives (-5 + 2.5) / -5 = 0.5.
                    _deltaScreenPosition *= (_worldLeftBoundary - (_groupTailPosition < _worldLeftBoundary ? _worldLeftBoundary : _groupTailPosition)) / _worldLeftBoundary;
                }
            }

            if (!Mathf.Approximately(_deltaScreenPosition, 0))
            {
                group.localPosition = new Vector3(group.localPosition.x + _deltaScreenPosition * _screenToWorld, 0, 0);
                // Decays the leftover drag every frame so a flick slows down after release.
                _deltaScreenPosition = Mathf.Lerp(_deltaScreenPosition, 0, smoothDrag * Time.deltaTime);
                if (Mathf.Abs(_deltaScreenPosition) < DRAG_THRESHOLD) { _deltaScreenPosition = 0; }
            }

            // Cleared every frame, so it is true only in frames where a tracked touch Began, Moved
            // or was Stationary.
            _isTouchMove = false;
        }

        private Touch getTouch(Touch touch)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.touches[i].fingerId == touch.fingerId)
                {
                    return Input.touches[i];
                }
            }

            return touch;
        }

        private void checkSelectItem()
        {
            // Adds half a slot so the centre picks the slot whose cell contains it. Example: width
            // 2 and group x -5 give localX 6 and slot 3.
            float localX = -group.localPosition.x + _halfWidth;
            // localX exactly n * width gives index n, which changeSelectId ignores as out of
            // range.
            if (localX >= 0 && localX <= _groupSelectTotalLength)
            {
                changeSelectId((int)(localX / width));
            }
            else
            {
                changeSelectId(-1);
            }
        }

        private void changeSelectId(int id)
        {
            // Runs only on a change, so the callback and sound fire once per newly centred slot.
            if (_currentSelectId != id)
            {
                if (_currentSelectId >= 0 && _currentSelectId < _list.Length)
                {
                    // Returns the old selection to its slot position inside group on the normal
                    // layer.
                    _list[_currentSelectId].myTransform.parent = group;
                    _list[_currentSelectId].myTransform.localPosition = new Vector3(_currentSelectId * width, 0, 0);
                    UIManager.SetGameObjectLayer(_list[_currentSelectId].myTransform, LayerMask.NameToLayer("NGUI3D"));
                }

                _currentSelectId = id;
                if (_currentSelectId >= 0 && _currentSelectId < _list.Length)
                {
                    // The new selection moves under this transform at its origin, so it stays
                    // centred and does not scroll with group, and is drawn on the NGUI3DTop layer.
                    _list[_currentSelectId].myTransform.parent = myTransform;
                    _list[_currentSelectId].myTransform.localPosition = Vector3.zero;
                    UIManager.SetGameObjectLayer(_list[_currentSelectId].myTransform, LayerMask.NameToLayer("NGUI3DTop"));

                    if (onChangeSelectIdHandler != null)
                    {
                        // Slot 0 reports car id -1 with owned true, since 0 is within the owned
                        // bound.
                        onChangeSelectIdHandler(getCarID(_currentSelectId), _currentSelectId <= _ownedBoundaryIndex);
                    }
                    GetSoundManager.PlayEF(soundChangeSelect, 1f, 1f);
                }
            }
        }

        private void scaleItem()
        {
            if (_currentSelectId >= 0 && _currentSelectId < _list.Length)
            {
                // Only the x component is compared, so scale is treated as uniform.
                if (!Mathf.Approximately(_list[_currentSelectId].myTransform.localScale.x, scale.x))
                {
                    _list[_currentSelectId].myTransform.localScale = Vector3.Lerp(_list[_currentSelectId].myTransform.localScale, scale, smoothScale * Time.deltaTime);
                    if (Mathf.Abs(_list[_currentSelectId].myTransform.localScale.x - scale.x) < THRESHOLD)
                    {
                        _list[_currentSelectId].myTransform.localScale = scale;
                    }
                }
            }

            // Every other slot eases back to unit scale.
            for (int i = 0; i < _list.Length; i++)
            {
                if (i != _currentSelectId)
                {
                    if (!Mathf.Approximately(_list[i].myTransform.localScale.x, 1))
                    {
                        _list[i].myTransform.localScale = Vector3.Lerp(_list[i].myTransform.localScale, Vector3.one, smoothScale * Time.deltaTime);
                        if (Mathf.Abs(_list[i].myTransform.localScale.x - 1) < THRESHOLD)
                        {
                            _list[i].myTransform.localScale = Vector3.one;
                        }
                    }
                }
            }
        }

        private void createOwnedAndNotOwnedCarIDs()
        {
            #region 创建已经拥有的汽车
            List<int> ownedList = new List<int>(GameLocalDataHelper.Instance.data.ownedCarIDs.ToArray());
            // Ascending star level; List.Sort is not stable, so cars with equal star levels have
            // no fixed order.
            ownedList.Sort(CompareCarStarLevel);
            #endregion

            #region 创建购买的汽车
            List<int> notOwnedList = new List<int>();
            for (int i = 0; i < showCarIdListModel.ids.Length; i++)
            {
                // Keeps only ids not already owned, so no car gets two slots.
                if (!GameLocalDataHelper.Instance.data.ownedCarIDs.Contains(showCarIdListModel.ids[i]))
                {
                    notOwnedList.Add(showCarIdListModel.ids[i]);
                }
            }
            notOwnedList.Sort(CompareCarStarLevel);
            #endregion
            _ownedCarIDs = ownedList.ToArray();
            _notOwnedCarIDs = notOwnedList.ToArray();

            _ownedBoundaryIndex = _ownedCarIDs.Length;
        }

        private int getCarID(int index)
        {
            // Slot 0, the dice, matches neither range and returns -1.
            if (index > 0 && index <= _ownedCarIDs.Length) { return _ownedCarIDs[index - 1]; }
            if (index > _ownedCarIDs.Length && index <= GlobalRes.Instance.CarModels.Length) { return _notOwnedCarIDs[index - _ownedCarIDs.Length - 1]; }
            return -1;
        }

        private int getIndex(int selectCarID)
        {
            int index = getListIndex(selectCarID, _ownedCarIDs);
            // Adds 1 for the dice slot; not-owned positions also skip every owned slot.
            if (index != -1) { return index + 1; }
            else
            {
                index = getListIndex(selectCarID, _notOwnedCarIDs);
                if (index != -1) { return index + 1 + _ownedCarIDs.Length; }
            }
            return 0;
        }

        private int getListIndex(int id, int[] list)
        {
            for (int i = 0; i < list.Length; i++)
            {
                if (list[i] == id) { return i; }
            }
            return -1;
        }

        public static int CompareCarStarLevel(int a, int b)
        {
            CarModel aCarModel = GlobalRes.Instance.GetCarModel(a);
            CarModel bCarModel = GlobalRes.Instance.GetCarModel(b);
            // A missing model compares equal to anything.
            if (aCarModel == null || bCarModel == null) { return 0; }
            if (aCarModel.starLevel > bCarModel.starLevel) { return 1; }
            if (aCarModel.starLevel < bCarModel.starLevel) { return -1; }
            return 0;
        }

        void OnDestroy() { }
    }
}
