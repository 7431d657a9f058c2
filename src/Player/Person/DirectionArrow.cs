/*
 * Shows an arrow attached to a human player's car only while the car is on the ground and the game
 * is not paused.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Player.Person {
    [AddComponentMenu("Game/Player/Person/DirectionArrow")]
    public class DirectionArrow : ExtensionMonoBehaviour {

        public GameObject arrow;

        public Person person;

        private void Update() {
            if (person == null) {
                return;
            }
            if (person.isOnTheGround && !GameMode.BaseGameMode.Instance.isPause) {
                arrow.SetActive(true);
            } else {
                arrow.SetActive(false);
            }
        }

        /// <summary>
        /// Parenting to the car with an identity local transform makes the arrow move and turn with
        /// it. Update does nothing until this call sets person.
        /// </summary>
        public void SetPerson(Person person) {
            this.person = person;
            myTransform.SetParent(person.controller.myTransform);
            myTransform.localScale = Vector3.one;
            myTransform.localPosition = Vector3.zero;
            myTransform.localRotation = Quaternion.identity;
        }
    }
}
