// Stand-in for NGUI's UITweener and TweenPosition: linear from→to over duration as frames pass (Time.deltaTime), then onFinished.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor;
	float mSign = 1f;

	protected void Update ()
	{
		// NGUI's UITweener also has a start delay, easing methods and an animation curve; this
		// stub starts at once and moves the factor linearly.
		float step = duration > 0f ? Time.deltaTime / duration : 1f;
		mFactor += step * mSign;
		bool finished = false;
		if (style == Style.Loop)
		{
			if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f) { mFactor = 2f - mFactor; mSign = -1f; }
			else if (mFactor < 0f) { mFactor = -mFactor; mSign = 1f; }
			mFactor = Mathf.Clamp01(mFactor);
		}
		else if (mFactor > 1f || mFactor < 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}
		OnUpdate(mFactor, finished);
		if (finished)
		{
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
	}

	// Back to the start of the current direction, sampled at once.
	public void ResetToBeginning ()
	{
		mFactor = mSign < 0f ? 1f : 0f;
		OnUpdate(mFactor, false);
	}

	public void SetOnFinished (EventDelegate del) { EventDelegate.Set(onFinished, del); }

	protected abstract void OnUpdate (float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace = false;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate (float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}
