namespace Assets.Game.Scripts.TNetGame.Game.Player.Buff
{
    /// <summary>
    /// Base for the buffs of a network car. Every client runs Enter and Exit for the effects;
    /// only the owner counts the duration and clears the buff, which then reaches the others.
    /// </summary>
    public abstract class BuffBase
    {
        protected BuffID id;
        protected float timer;
        protected float duration;
        public TNetPlayer tnetPlayer;

        public BuffBase(TNetPlayer tnetPlayer)
        {
            this.tnetPlayer = tnetPlayer;
        }

        public BuffID ID
        {
            get { return id; }
        }

        public virtual void Enter()
        {
            timer = 0f;
        }

        public virtual void Execute(float deltaTime)
        {
            if (tnetPlayer.IsMine())
            {
                if (timer >= duration) tnetPlayer.SetCurrentBuffID(BuffID.None);
                else timer += deltaTime;
            }
        }

        public abstract void Exit();
    }
}
