// Stand-in for the NGUI UI library: UIPlayTween, which plays a group of tweeners and runs onFinished once when they end.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public enum Trigger { Manual, OnClick, OnPress }

	/// The object whose tweeners play; this object when null.
	public GameObject tweenTarget;
	public int tweenGroup;
	public bool includeChildren;
	public bool resetOnPlay;
	/// What else than a Play call starts it: a click or a press on this object.
	public Trigger trigger = Trigger.Manual;
	[System.NonSerialized] public List<EventDelegate> onFinished = new List<EventDelegate>();

	private readonly List<UITweener> mTweeners = new List<UITweener>();
	private bool mPlaying;
	private int mPlayFrame;

	/// Plays the active tweeners of the group on the target; onFinished runs once when all have ended, on the
	/// next frame at the earliest (so a group with no tweeners finishes on the next frame).
	public void Play(bool forward)
	{
		GameObject go = tweenTarget != null ? tweenTarget : gameObject;
		UITweener[] tweeners = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		mTweeners.Clear();
		for (int i = 0; i < tweeners.Length; i++)
		{
			UITweener tw = tweeners[i];
			if (tw.tweenGroup != tweenGroup || !tw.gameObject.activeInHierarchy) continue;
			tw.Play(forward);
			if (resetOnPlay) tw.ResetToBeginning();
			mTweeners.Add(tw);
		}
		mPlaying = true;
		mPlayFrame = Time.frameCount;
	}

	private void Update()
	{
		if (!mPlaying || Time.frameCount <= mPlayFrame) return;
		for (int i = 0; i < mTweeners.Count; i++)
		{
			if (mTweeners[i] != null && mTweeners[i].isPlaying) return;
		}
		mPlaying = false;
		mTweeners.Clear();
		EventDelegate.Execute(onFinished);
	}

	private void OnClick()
	{
		if (trigger == Trigger.OnClick) Play(true);
	}

	private void OnPress(bool isPressed)
	{
		if (trigger == Trigger.OnPress && isPressed) Play(true);
	}
}
