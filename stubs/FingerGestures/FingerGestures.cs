// Stand-in for the FingerGestures kit's core (FingerGestures singleton, Finger, ScreenRaycaster): whole gestures are handed in, not recognized from touches.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class FingerGestures : MonoBehaviour
{
	public enum Kind { Tap, DoubleTap, LongPress, Drag, Pinch, Twist, Swipe, FingerDown, FingerMove, FingerUp, FingerHover }

	public class Finger
	{
		public int Index;
		public Vector2 Position;
		public Vector2 PreviousPosition;
		public Vector2 DeltaPosition { get { return Position - PreviousPosition; } }
		public override string ToString() { return "Finger" + Index; }
	}

	// Distance between the two fingers when a pinch starts; Updated steps add their Delta to it.
	public const float PinchStartGap = 200f;

	static FingerGestures sInstance;
	public static FingerGestures Instance { get { return sInstance; } }

	void Awake()
	{
		if (sInstance == null)
			sInstance = this;
	}

	void OnDestroy()
	{
		if (sInstance == this)
			sInstance = null;
	}

	public static bool IsContinuous(Kind kind)
	{
		return kind == Kind.Drag || kind == Kind.Pinch || kind == Kind.Twist;
	}

	// Hands one step of a gesture or finger event to every enabled recognizer/detector of that kind on
	// active objects. position: where the fingers are before this step; deltaMove: how far they move in
	// it (drag, finger move, swipe); amount: pinch gap change in pixels or twist rotation in degrees;
	// phase: Started/Updated/Ended for drag, pinch and twist (ignored otherwise); fingerCount <= 0 means
	// the kind's natural count (2 for pinch and twist, else 1). Returns how many components received it.
	public static int Deliver(Kind kind, ContinuousGesturePhase phase, Vector2 position, Vector2 deltaMove, float amount, int fingerCount)
	{
		int n = fingerCount > 0 ? fingerCount : (kind == Kind.Pinch || kind == Kind.Twist ? 2 : 1);
		List<Finger> fingers = new List<Finger>();
		for (int i = 0; i < n; i++)
			fingers.Add(new Finger { Index = i, PreviousPosition = position, Position = position + deltaMove });
		if (IsContinuous(kind) && phase == ContinuousGesturePhase.None)
			phase = ContinuousGesturePhase.Updated;

		int received = 0;
		foreach (GestureRecognizer r in UnityEngine.Object.FindObjectsOfType<GestureRecognizer>())
		{
			if (r != null && r.Accepts(kind, n))
			{
				r.Receive(phase, position, deltaMove, amount, fingers);
				received++;
			}
		}
		foreach (FingerEventDetector d in UnityEngine.Object.FindObjectsOfType<FingerEventDetector>())
		{
			if (d == null || !d.Accepts(kind))
				continue;
			foreach (Finger f in fingers)
				d.Receive(position, deltaMove, f);
			received++;
		}
		return received;
	}

	// A whole gesture in one call: continuous kinds run Started (no change), Updated (deltaMove/amount)
	// and Ended at the end point; other kinds are delivered once.
	public static int Perform(Kind kind, Vector2 position, Vector2 deltaMove, float amount, int fingerCount)
	{
		if (!IsContinuous(kind))
			return Deliver(kind, ContinuousGesturePhase.None, position, deltaMove, amount, fingerCount);
		int n = Deliver(kind, ContinuousGesturePhase.Started, position, Vector2.zero, 0f, fingerCount);
		Deliver(kind, ContinuousGesturePhase.Updated, position, deltaMove, amount, fingerCount);
		Deliver(kind, ContinuousGesturePhase.Ended, position + deltaMove, Vector2.zero, 0f, fingerCount);
		return n;
	}

	internal static bool IsLive(Behaviour b)
	{
		return b != null && b.enabled && b.gameObject.activeInHierarchy;
	}

	// Raycasts through the component's raycaster (its own field, else a ScreenRaycaster on its object).
	internal static GameObject Select(Component owner, ScreenRaycaster raycaster, Vector2 screenPos, out RaycastHit hit)
	{
		if (raycaster == null)
			raycaster = owner.GetComponent<ScreenRaycaster>();
		if (raycaster != null && raycaster.Raycast(screenPos, out hit))
			return hit.collider.gameObject;
		hit = default(RaycastHit);
		return null;
	}

	// Sends to the message target (the owner's object when none) and, if asked, to the selection too.
	internal static void Send(Component owner, GameObject target, string message, object arg, GameObject selection, bool toSelection)
	{
		if (string.IsNullOrEmpty(message))
			return;
		if (target == null)
			target = owner.gameObject;
		target.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		if (toSelection && selection != null && selection != target)
			selection.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}
}

public class ScreenRaycaster : MonoBehaviour
{
	// Cameras tried in order; empty means Camera.main.
	public Camera[] Cameras;

	public bool Raycast(Vector2 screenPos, out RaycastHit hit)
	{
		Camera[] cams = (Cameras != null && Cameras.Length > 0) ? Cameras : new Camera[] { Camera.main };
		foreach (Camera cam in cams)
		{
			if (cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy)
				continue;
			Ray ray = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
			if (Physics.Raycast(ray, out hit, float.PositiveInfinity, Physics.DefaultRaycastLayers))
				return true;
		}
		hit = default(RaycastHit);
		return false;
	}
}
