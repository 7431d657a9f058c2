// Stand-in for the NGUI UI library: UITweener and TweenPosition, run on the engine's clock when played.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public float delay;
	public int tweenGroup;
	public bool ignoreTimeScale = true;

	private float mFactor;
	private bool mForward = true;
	private bool mPlaying;
	private float mDelayLeft;

	/// Only a played tweener moves (there are no prefabs whose enabled tweeners would start by themselves).
	public bool isPlaying
	{
		get { return mPlaying && enabled && gameObject.activeInHierarchy; }
	}

	public float tweenFactor
	{
		get { return mFactor; }
	}

	public void Play(bool forward)
	{
		mForward = forward;
		mDelayLeft = delay;
		mPlaying = true;
		enabled = true;
	}

	/// Puts the tweener at the start of its current direction.
	public void ResetToBeginning()
	{
		mFactor = mForward ? 0f : 1f;
		OnUpdate(mFactor);
	}

	private void Update()
	{
		if (!mPlaying) return;
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > 0f) return;
			dt = -mDelayLeft;
			mDelayLeft = 0f;
		}
		float step = duration > 0f ? dt / duration : 1f;
		mFactor += mForward ? step : -step;
		if (mFactor > 1f) mFactor = 1f;
		if (mFactor < 0f) mFactor = 0f;
		OnUpdate(mFactor);
		if (mForward ? mFactor >= 1f : mFactor <= 0f)
		{
			mPlaying = false;
			enabled = false;
		}
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	protected override void OnUpdate(float factor)
	{
		Vector3 v = Vector3.Lerp(from, to, factor);
		if (worldSpace) transform.position = v;
		else transform.localPosition = v;
	}
}
