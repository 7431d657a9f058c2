/*
 * Coin spawned by GoldJar. Each physics step it homes in on its person while first arcing upward.
 * Within 1 unit it credits one gold through ItemManager and destroys itself.
 */
using UnityEngine;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.Item
{
    [AddComponentMenu("Game/Item/Gold")]
    public class Gold : ExtensionMonoBehaviour
    {
        #region Fields
        [HideInInspector]
        public Player.Person.Person person;
        private Vector3 _position;

        public float speed = 20;
        public float upward = 40;
        #endregion

        #region MonoBehaviour
        private void FixedUpdate()
        {
            if (BaseGameMode.Instance == null || BaseGameMode.Instance.isPause)
                return;

            // Speed grows by 20 per second, so starting from 20 it reaches 40 after one second of
            // flight.
            speed += Time.deltaTime * 20;

            // person must be assigned before the first FixedUpdate; GoldJar.CreateGold sets it
            // right after Instantiate.
            _position = Vector3.MoveTowards(myTransform.position, person.controller.myRigidbody.position, speed * Time.deltaTime);

            // The upward boost drops by 20 per second. Starting from 40, it adds lift for about 2
            // seconds, most of it at the start.
            if (upward > 0)
            {
                upward -= Time.deltaTime * 20;
                _position.y += upward * Time.deltaTime;
            }

            myTransform.position = _position;

            if (Vector3.Distance(myTransform.position, person.controller.myRigidbody.position) < 1)
            {
                ItemManager.Instance.GetGold(person, myTransform.position);
                Destroy(myGameObject);
            }
        }
        #endregion
    }
}
