// Stand-in for the DOTween tweening library: Transform.DOShakePosition, OnComplete and DOTween.IsTweening.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal float elapsed;
		internal TweenCallback onComplete;

		/// Applies the tween at its elapsed time; done is true on its last step.
		internal abstract void Apply(bool done);
	}

	public abstract class Tweener : Tween
	{
	}

	public static class DOTween
	{
		private static readonly List<Tween> sActive = new List<Tween>();
		private static DOTweenRunner sRunner;

		/// Whether a tween on this target is running.
		public static bool IsTweening(object targetOrId)
		{
			if (sRunner == null) sActive.Clear();
			for (int i = 0; i < sActive.Count; i++)
			{
				if (ReferenceEquals(sActive[i].target, targetOrId)) return true;
			}
			return false;
		}

		internal static void Add(Tween t)
		{
			// Tweens are run by a hidden object kept across scenes; it is made again after Engine.Reset destroyed it.
			if (sRunner == null)
			{
				sActive.Clear();
				GameObject go = new GameObject("[DOTween]");
				Object.DontDestroyOnLoad(go);
				sRunner = go.AddComponent<DOTweenRunner>();
			}
			sActive.Add(t);
		}

		internal static void Tick(float dt)
		{
			Tween[] copy = sActive.ToArray();
			for (int i = 0; i < copy.Length; i++)
			{
				Tween t = copy[i];
				Object unityTarget = t.target as Object;
				if (t.target is Object && unityTarget == null)
				{
					sActive.Remove(t);
					continue;
				}
				t.elapsed += dt;
				bool done = t.elapsed >= t.duration;
				t.Apply(done);
				if (done)
				{
					sActive.Remove(t);
					if (t.onComplete != null) t.onComplete();
				}
			}
		}
	}

	internal class DOTweenRunner : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Tick(Time.deltaTime);
		}
	}

	internal class ShakePositionTweener : Tweener
	{
		internal Transform transform;
		internal Vector3 start;
		internal float strength;
		internal bool snapping;
		internal bool fadeOut;

		internal override void Apply(bool done)
		{
			if (done)
			{
				transform.localPosition = start;
				return;
			}
			float s = fadeOut && duration > 0f ? strength * (1f - elapsed / duration) : strength;
			Vector3 offset = new Vector3(UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s), UnityEngine.Random.Range(-s, s));
			if (snapping) offset = new Vector3((float)System.Math.Round(offset.x), (float)System.Math.Round(offset.y), (float)System.Math.Round(offset.z));
			transform.localPosition = start + offset;
		}
	}

	public static class ShortcutExtensions
	{
		/// Shakes the local position with random offsets (fading if fadeOut) for duration seconds of scaled time,
		/// then puts it back where it started. vibrato and randomness are accepted and not used.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			ShakePositionTweener t = new ShakePositionTweener();
			t.target = target;
			t.transform = target;
			t.duration = duration;
			t.start = target.localPosition;
			t.strength = strength;
			t.snapping = snapping;
			t.fadeOut = fadeOut;
			DOTween.Add(t);
			return t;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}
}
