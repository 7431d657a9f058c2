/*
 * Jar attached to a computer that scatters gold whenever CreateGold is called. It lives up to 20
 * seconds and removes itself early if its computer is gone. On timeout it also clears the
 * computer's goldJar reference.
 */
using UnityEngine;
using Assets.Game.Scripts.Player.Computer;
using Assets.Game.Scripts.Player;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.Item
{
    [AddComponentMenu("Game/Item/GoldJar")]

    public class GoldJar : ExtensionMonoBehaviour
    {
        #region Fields
        [HideInInspector]
        public Computer computer;
        private float _lifeTimer;
        #endregion

        #region MonoBehaviour
        private void Awake()
        {
            _lifeTimer = 0;
        }

        private void FixedUpdate()
        {
            if (BaseGameMode.Instance.isPause)
                return;

            if (computer == null)
            {
                Destroy(myGameObject);
                return;
            }

            // Each CreateGold adds 2 seconds to the timer, so three calls on a fresh jar leave
            // about 14 seconds of remaining life.
            if (_lifeTimer > 20)
            {
                computer.goldJar = null;
                Destroy(myGameObject);
                return;
            }

            _lifeTimer += Time.deltaTime;
        }
        #endregion

        #region Methods
        public void CreateGold(Player.Person.Person person)
        {
            Vector3 outPoint = myTransform.position;
            // Points from the person toward the jar at 1.6 units per step, so the coins spread out
            // away from the person. If both positions match, normalizing gives zero and every coin
            // starts at the jar.
            Vector3 dirPerPoint = (myTransform.position - person.controller.myRigidbody.position).normalized * 1.6f;

            Vector3 position = Vector3.zero;
            for (int i = 0; i < 5; i++)
            {
                position = outPoint + dirPerPoint * i;
                // Five coins at i = 0..4, reaching up to 6.4 units out, each jittered by up to 1
                // unit on every axis.
                position += new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));

                Instantiate(GlobalRes.Instance.Prefab_Gold, position, Quaternion.identity).GetComponent<Gold>().person = person;
            }

            _lifeTimer += 2;
        }
        #endregion
    }
}
