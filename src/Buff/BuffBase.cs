/*
 * Timed player effect: the constructor registers it with its player, Enter restarts the timer, and
 * Execute adds frame time until the duration is reached, then asks the player to release it.
 */
using UnityEngine;
using Assets.Game.Scripts.Player;
using System;

namespace Assets.Game.Scripts.Buff
{
	public abstract class BuffBase
	{
		protected BuffType id;
		public PlayerObject playerObject;
		protected float timer;
		protected float duration;
		public Action onExitHandler;

		public BuffBase (PlayerObject playerObject)
		{
			this.playerObject = playerObject;
			playerObject.ConstructBuff (this);
		}

		public BuffType ID{
			get{ return id; }
		}

		public float progress{
			get{ return timer / duration; }
		}

		public virtual void Enter ()
		{
			timer = 0;
		}

		public virtual void Execute (float deltaTime)
		{
			if (timer >= duration) {
				playerObject.ReleaseBuff ();
			} else {
				timer += deltaTime;
			}
		}

		public virtual void Exit ()
		{
			if (onExitHandler != null) {
				onExitHandler ();
				// Cleared after running, so a second Exit does not fire the callbacks again.
				onExitHandler = null;
			}
		}
	}
}
