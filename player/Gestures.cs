// The player's finger commands: each hands one whole gesture to FingerGestures and sets the touch as Input for one frame.
using System;
using UnityEngine;

/// <summary>
/// Turns one text command and its numbers into a touch set on Input and a gesture handed to
/// FingerGestures. Run derives the touch phase from the command before dispatching. Drag, pinch and
/// twist go through Continuous, which runs an engine frame between each phase.
/// </summary>
public static class Gestures {
	public static void Run(string command, float[] a) {
		Vector2 at = new Vector2(a[0], a[1]);
		// Only drag and move read a[2], a[3] as movement; pinch and twist read a[2] as their
		// amount, so their delta stays zero. Example: "drag" 100,50,20,0 moves from (100,50) to
		// (120,50).
		Vector2 delta = a.Length > 3 && (command == "drag" || command == "move") ? new Vector2(a[2], a[3]) : Vector2.zero;
		// Tap, doubletap and longpress have no delta, so they stay Stationary.
		TouchPhase phase = command == "down" ? TouchPhase.Began : command == "up" ? TouchPhase.Ended : delta != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary;
		Input.SetTouches(new Touch { position = at + delta, deltaPosition = delta, phase = phase, tapCount = command == "doubletap" ? 2 : 1, deltaTime = Time.deltaTime });
		switch (command) {
		case "tap": FingerGestures.Perform(FingerGestures.Kind.Tap, at, Vector2.zero, 0, 0); break;
		case "doubletap": FingerGestures.Perform(FingerGestures.Kind.DoubleTap, at, Vector2.zero, 0, 0); break;
		case "longpress": FingerGestures.Perform(FingerGestures.Kind.LongPress, at, Vector2.zero, 0, 0); break;
		// The optional fifth number is the finger count; 0 lets Deliver use one finger.
		case "drag": Continuous(FingerGestures.Kind.Drag, at, delta, 0, a.Length > 4 ? (int)a[4] : 0); break;
		case "pinch": Continuous(FingerGestures.Kind.Pinch, at, Vector2.zero, a[2], 0); break;
		case "twist": Continuous(FingerGestures.Kind.Twist, at, Vector2.zero, a[2], 0); break;
		case "down": FingerGestures.Perform(FingerGestures.Kind.FingerDown, at, Vector2.zero, 0, 0); break;
		case "move": FingerGestures.Perform(FingerGestures.Kind.FingerMove, at, delta, 0, 0); break;
		case "up": FingerGestures.Perform(FingerGestures.Kind.FingerUp, at, Vector2.zero, 0, 0); break;
		}
	}

	/// <summary>A drag, pinch or twist as a finger makes it: Started, Updated and Ended each in its own frame.</summary>
	static void Continuous(FingerGestures.Kind kind, Vector2 at, Vector2 delta, float amount, int fingers) {
		FingerGestures.Deliver(kind, ContinuousGesturePhase.Started, at, Vector2.zero, 0, fingers);
		Engine.RunFrame();
		FingerGestures.Deliver(kind, ContinuousGesturePhase.Updated, at, delta, amount, fingers);
		Engine.RunFrame();
		// The end phase is delivered at the moved point with no further change.
		FingerGestures.Deliver(kind, ContinuousGesturePhase.Ended, at + delta, Vector2.zero, 0, fingers);
	}
}
