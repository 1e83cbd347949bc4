// Stand-in for the FingerGestures kit's finger event detectors (down, up, motion, hover) and their event objects.
using System;
using UnityEngine;

public class FingerEvent
{
	public Vector2 Position;
	public GameObject Selection;
	public RaycastHit Hit;
	public FingerGestures.Finger Finger;
}

public class FingerDownEvent : FingerEvent { }
public class FingerUpEvent : FingerEvent { }
public class FingerMotionEvent : FingerEvent { }
public class FingerHoverEvent : FingerEvent { }

public abstract class FingerEventDetector : MonoBehaviour
{
	public GameObject MessageTarget;
	public bool SendMessageToSelection;
	public ScreenRaycaster Raycaster;

	protected abstract FingerGestures.Kind DetectedKind { get; }
	protected abstract FingerEvent CreateEvent();
	protected abstract string MessageFor(FingerEvent e);

	/// <summary>
	/// A detector here fires only when FingerGestures.Deliver hands it a step of its own kind while
	/// it is enabled on an active object; unlike the real kit, it never reads touch or mouse input
	/// itself.
	/// </summary>
	internal bool Accepts(FingerGestures.Kind kind)
	{
		return kind == DetectedKind && FingerGestures.IsLive(this);
	}

	// The event is at the finger's current point, and its selection is what lies under that point.
	internal void Receive(Vector2 position, Vector2 deltaMove, FingerGestures.Finger finger)
	{
		FingerEvent e = CreateEvent();
		e.Finger = finger;
		e.Position = position + deltaMove;
		e.Selection = FingerGestures.Select(this, Raycaster, e.Position, out e.Hit);
		FingerGestures.Send(this, MessageTarget, MessageFor(e), e, e.Selection, SendMessageToSelection);
	}
}

public class FingerDownDetector : FingerEventDetector
{
	public string MessageName = "OnFingerDown";
	protected override FingerGestures.Kind DetectedKind { get { return FingerGestures.Kind.FingerDown; } }
	protected override FingerEvent CreateEvent() { return new FingerDownEvent(); }
	protected override string MessageFor(FingerEvent e) { return MessageName; }
}

public class FingerUpDetector : FingerEventDetector
{
	public string MessageName = "OnFingerUp";
	protected override FingerGestures.Kind DetectedKind { get { return FingerGestures.Kind.FingerUp; } }
	protected override FingerEvent CreateEvent() { return new FingerUpEvent(); }
	protected override string MessageFor(FingerEvent e) { return MessageName; }
}

public class FingerHoverDetector : FingerEventDetector
{
	public string MessageName = "OnFingerHover";
	protected override FingerGestures.Kind DetectedKind { get { return FingerGestures.Kind.FingerHover; } }
	protected override FingerEvent CreateEvent() { return new FingerHoverEvent(); }
	protected override string MessageFor(FingerEvent e) { return MessageName; }
}

// A finger that moved sends MoveMessageName; one that did not sends StationaryMessageName.
public class FingerMotionDetector : FingerEventDetector
{
	public string MoveMessageName = "OnFingerMove";
	public string StationaryMessageName = "OnFingerStationary";
	protected override FingerGestures.Kind DetectedKind { get { return FingerGestures.Kind.FingerMove; } }
	protected override FingerEvent CreateEvent() { return new FingerMotionEvent(); }
	protected override string MessageFor(FingerEvent e)
	{
		return e.Finger.DeltaPosition == Vector2.zero ? StationaryMessageName : MoveMessageName;
	}
}
