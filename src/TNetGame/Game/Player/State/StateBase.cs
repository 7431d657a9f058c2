/*
 * Common base for player states, holding the TNetPlayer that each state reads and drives through
 * transitions.
 */
using ELROREL.Core.Tool;

namespace Assets.Game.Scripts.TNetGame.Game.Player.State
{
    public abstract class StateBase : FSMState<TransitionID, StateID>
    {
        public TNetPlayer tnetPlayer;
        public StateBase(TNetPlayer tnetPlayer) : base() { this.tnetPlayer = tnetPlayer; }
    }
}
