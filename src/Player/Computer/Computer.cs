/*
 * AI opponent driven by a state machine of six states: wait, find item, find target, collision
 * target, insanity and out of troubles. FixedTick advances the machine. Init builds every state
 * with its transitions and must run before FixedTick, Reset, PerformTransition or
 * EnterReverseBuff, because they all use the machine it creates. States read the timing fields and
 * the target held here, call PerformTransition to move on, and use GetTarget to choose whom to
 * chase. While a gold jar is attached, hitting the Person makes the jar produce gold.
 */
using UnityEngine;

using ELROREL.Core.Tool;

using Assets.Game.Scripts.Player.Person;
using Assets.Game.Scripts.UI;
using Assets.Game.Scripts.Player.Computer.State;
using UnityEngine.AI;
using Assets.Game.Scripts.Item;
using System.Collections.Generic;
using Assets.Game.Scripts.GameMode;

namespace Assets.Game.Scripts.Player.Computer
{
    public class Computer : PlayerObject
    {
        private FSMSystem<AIStateBase, TransitionID, StateID> _fsmSystem;

        /// <summary>
        /// While this is set, collisions with a Person call its CreateGold for that Person.
        /// </summary>
        public GoldJar goldJar;
        /// <summary>
        /// Set through SetTarget. CollisionTargetState reads it every step and leaves when it is
        /// null or can no longer be collided with.
        /// </summary>
        public PlayerObject target;

        /// <summary>
        /// Min/max pairs, in seconds, from which states draw random durations. CollisionTargetState
        /// draws its chase length from the collision pair, which at 3 and 3 always gives 3 seconds.
        /// </summary>
        public float waitMinTime = 2f;
        public float waitMaxTime = 6f;
        public float findMinTime = 10f;
        public float findMaxTime = 15f;
        public float collisionMinTime = 3f;
        public float collisionMaxTime = 3f;

        public bool isNeedDiscoveryItem;

        private WaitState _wait;
        private FindItemState _findItem;
        private FindTargetState _findTarget;
        private CollisionTargetState _collisionTarget;
        private InsanityState _insanity;
        private OutTroublesState _outTroubles;

        public FSMSystem<AIStateBase, TransitionID, StateID> fsmSystem
        {
            get
            {
                return _fsmSystem;
            }
        }

        /// <summary>
        /// Static, so it applies to every Computer at once. When true, GetTarget returns only the
        /// Person, and only if that Person can be collided with.
        /// </summary>
        public static bool AllComputerTargetIsPerson = false;

        public override void Init()
        {
            _fsmSystem = new FSMSystem<AIStateBase, TransitionID, StateID>();

            _wait = new WaitState(this);
            // Every state receives an Insanity transition, so the message sent by EnterReverseBuff
            // can lead to Insanity from any of them. Wait also maps NullTarget back to itself.
            _wait.AddTransition(TransitionID.Insanity, StateID.Insanity);
            _wait.AddTransition(TransitionID.NullTarget, StateID.Wait);
            _wait.AddTransition(TransitionID.DiscoveryItem, StateID.FindItem);
            _wait.AddTransition(TransitionID.DiscoveryTarget, StateID.FindTarget);
            _wait.AddTransition(TransitionID.InTheTroubles, StateID.OutTroubles);

            _findItem = new FindItemState(this);
            _findItem.AddTransition(TransitionID.Insanity, StateID.Insanity);
            _findItem.AddTransition(TransitionID.NullTarget, StateID.Wait);
            _findItem.AddTransition(TransitionID.FollowPathComplete, StateID.Wait);
            _findItem.AddTransition(TransitionID.NotFindPath, StateID.Wait);

            _findTarget = new FindTargetState(this);
            _findTarget.AddTransition(TransitionID.Insanity, StateID.Insanity);
            _findTarget.AddTransition(TransitionID.NullTarget, StateID.Wait);
            _findTarget.AddTransition(TransitionID.NeedRest, StateID.Wait);
            _findTarget.AddTransition(TransitionID.NotFindPath, StateID.Wait);
            // CanCollision is the only way into CollisionTarget, and that state's ContinueFind
            // leads back here.
            _findTarget.AddTransition(TransitionID.CanCollision, StateID.CollisionTarget);

            _collisionTarget = new CollisionTargetState(this);
            _collisionTarget.AddTransition(TransitionID.Insanity, StateID.Insanity);
            _collisionTarget.AddTransition(TransitionID.NullTarget, StateID.Wait);
            _collisionTarget.AddTransition(TransitionID.NeedRest, StateID.Wait);
            _collisionTarget.AddTransition(TransitionID.ContinueFind, StateID.FindTarget);

            _insanity = new InsanityState(this);
            // Insanity maps to itself so that it can be entered again while already active.
            // Recovery returns to Wait.
            _insanity.AddTransition(TransitionID.Insanity, StateID.Insanity);
            _insanity.AddTransition(TransitionID.Recovery, StateID.Wait);

            _outTroubles = new OutTroublesState(this);
            _outTroubles.AddTransition(TransitionID.Insanity, StateID.Insanity);
            _outTroubles.AddTransition(TransitionID.Recovery, StateID.Wait);

            _fsmSystem.AddState(_wait);
            _fsmSystem.AddState(_findItem);
            _fsmSystem.AddState(_findTarget);
            _fsmSystem.AddState(_collisionTarget);
            _fsmSystem.AddState(_insanity);
            _fsmSystem.AddState(_outTroubles);

            // Wait is the starting state.
            _fsmSystem.currentState = _wait;
        }

        public override void FixedTick(float deltaTime)
        {
            _fsmSystem.Update(deltaTime);
        }

        public override void Reset()
        {
            base.Reset();
            // After the base reset, the machine is set straight back to Wait rather than moved
            // there by a transition.
            _fsmSystem.currentState = _wait;
        }

        public override void SetCollisionEnter(Collision col)
        {
            if (goldJar != null)
            {
                PlayerObject po = PlayerObject.GetPlayerObjectFromCollision(col);
                if (po != null)
                {
                    if (po is Person.Person)
                    {
                        goldJar.CreateGold(po as Person.Person);
                    }
                }
            }
        }

        public override void OnScream()
        {
            base.OnScream();
            // About an 80% chance of showing the panic expression on each scream.
            if (Random.value < 0.8f)
            {
                PlayExpression(ExpressionType.Panic);
            }
        }

        public void PerformTransition(TransitionID tid)
        {
            _fsmSystem.PerformTransition(tid);
        }

        public void SetTarget(PlayerObject target)
        {
            this.target = target;
        }

        public PlayerObject GetTarget()
        {
            PlayerObject result = null;

            if (AllComputerTargetIsPerson)
            {
                if (BaseGameMode.Instance.person != null)
                {
                    if (BaseGameMode.Instance.person.IsCanCollision())
                    {
                        result = BaseGameMode.Instance.person;
                    }
                }
                return result;
            }

            // Every player that can be collided with is a candidate. This Computer is removed so
            // it never chases itself, and one of the rest is picked uniformly. The result is null
            // when no candidate remains.
            List<PlayerObject> players = BaseGameMode.Instance.GetCanCollisionPlayers();
            if (players.Contains(this))
            {
                players.Remove(this);
            }

            if (players.Count > 0)
            {
                result = players[Random.Range(0, players.Count)];
            }

            return result;
        }

        public override void EnterReverseBuff()
        {
            base.EnterReverseBuff();
            // Message id 0 is the message CollisionTargetState answers with an Insanity
            // transition.
            _fsmSystem.MessageHandler(new FSMMessage(0, this));
        }

    }
}
