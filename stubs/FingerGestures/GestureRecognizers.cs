// Stand-in for the FingerGestures kit's gesture recognizers and gesture objects (tap, long press, drag, pinch, twist, swipe).
using System;
using System.Collections.Generic;
using UnityEngine;

public class Gesture
{
	public Vector2 Position;
	public GameObject Selection;
	public RaycastHit Hit;
	public List<FingerGestures.Finger> Fingers = new List<FingerGestures.Finger>();
}

public class ContinuousGesture : Gesture
{
	public ContinuousGesturePhase Phase;
}

public class TapGesture : Gesture { }
public class LongPressGesture : Gesture { }

/// <summary>
/// The kit's SwipeGesture also reports the swipe's direction and velocity; this stub's SwipeGesture
/// has only the fields every Gesture has.
/// </summary>
public class SwipeGesture : Gesture { }

public class DragGesture : ContinuousGesture
{
	public Vector2 DeltaMove;
}

public class PinchGesture : ContinuousGesture
{
	public float Delta;
	public float Gap = FingerGestures.PinchStartGap;
}

public class TwistGesture : ContinuousGesture
{
	public float DeltaRotation;
}

public abstract class GestureRecognizer : MonoBehaviour
{
	public enum SelectionType { None, Raycast }

	public GameObject EventMessageTarget;
	public string EventMessageName;
	public SelectionType SendMessageToSelection = SelectionType.Raycast;
	public int RequiredFingerCount = 1;
	// Exclusive: only exactly RequiredFingerCount fingers; otherwise at least that many.
	public bool IsExclusive;
	public ScreenRaycaster Raycaster;

	// The continuous gesture in progress (between Started and Ended).
	Gesture mCurrent;

	protected abstract bool Recognizes(FingerGestures.Kind kind);
	protected abstract Gesture CreateGesture();
	protected virtual void Step(Gesture g, ContinuousGesturePhase phase, Vector2 deltaMove, float amount) { }

	internal bool Accepts(FingerGestures.Kind kind, int fingerCount)
	{
		if (!FingerGestures.IsLive(this) || !Recognizes(kind))
			return false;
		return IsExclusive ? fingerCount == RequiredFingerCount : fingerCount >= RequiredFingerCount;
	}

	internal void Receive(ContinuousGesturePhase phase, Vector2 position, Vector2 deltaMove, float amount, List<FingerGestures.Finger> fingers)
	{
		Gesture g = phase == ContinuousGesturePhase.Started ? null : mCurrent;
		if (g == null)
		{
			// A new gesture keeps what was under its starting point as its selection.
			g = CreateGesture();
			g.Selection = FingerGestures.Select(this, Raycaster, position, out g.Hit);
		}
		g.Position = position + deltaMove;
		g.Fingers = fingers;
		ContinuousGesture c = g as ContinuousGesture;
		if (c != null)
			c.Phase = phase;
		Step(g, phase, deltaMove, amount);
		mCurrent = (c != null && phase != ContinuousGesturePhase.Ended) ? g : null;
		FingerGestures.Send(this, EventMessageTarget, EventMessageName, g, g.Selection, SendMessageToSelection == SelectionType.Raycast);
	}
}

public class TapRecognizer : GestureRecognizer
{
	public int RequiredTaps = 1;

	protected override bool Recognizes(FingerGestures.Kind kind)
	{
		return (kind == FingerGestures.Kind.Tap && RequiredTaps == 1) || (kind == FingerGestures.Kind.DoubleTap && RequiredTaps == 2);
	}
	protected override Gesture CreateGesture() { return new TapGesture(); }
}

public class LongPressRecognizer : GestureRecognizer
{
	protected override bool Recognizes(FingerGestures.Kind kind) { return kind == FingerGestures.Kind.LongPress; }
	protected override Gesture CreateGesture() { return new LongPressGesture(); }
}

public class SwipeRecognizer : GestureRecognizer
{
	protected override bool Recognizes(FingerGestures.Kind kind) { return kind == FingerGestures.Kind.Swipe; }
	protected override Gesture CreateGesture() { return new SwipeGesture(); }
}

public class DragRecognizer : GestureRecognizer
{
	protected override bool Recognizes(FingerGestures.Kind kind) { return kind == FingerGestures.Kind.Drag; }
	protected override Gesture CreateGesture() { return new DragGesture(); }
	protected override void Step(Gesture g, ContinuousGesturePhase phase, Vector2 deltaMove, float amount)
	{
		((DragGesture)g).DeltaMove = deltaMove;
	}
}

public class PinchRecognizer : GestureRecognizer
{
	public PinchRecognizer() { RequiredFingerCount = 2; }
	protected override bool Recognizes(FingerGestures.Kind kind) { return kind == FingerGestures.Kind.Pinch; }
	protected override Gesture CreateGesture() { return new PinchGesture(); }
	protected override void Step(Gesture g, ContinuousGesturePhase phase, Vector2 deltaMove, float amount)
	{
		PinchGesture p = (PinchGesture)g;
		p.Delta = amount;
		p.Gap = Mathf.Max(0f, p.Gap + amount);
	}
}

public class TwistRecognizer : GestureRecognizer
{
	public TwistRecognizer() { RequiredFingerCount = 2; }
	protected override bool Recognizes(FingerGestures.Kind kind) { return kind == FingerGestures.Kind.Twist; }
	protected override Gesture CreateGesture() { return new TwistGesture(); }
	protected override void Step(Gesture g, ContinuousGesturePhase phase, Vector2 deltaMove, float amount)
	{
		((TwistGesture)g).DeltaRotation = amount;
	}
}
