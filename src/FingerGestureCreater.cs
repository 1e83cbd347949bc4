/*
 * Attaches finger-event detectors and gesture recognizers to a target GameObject, as its flags
 * select, and points every one of them at one message target. Start defaults both targets to this
 * object, ensures a ScreenRaycaster, then runs one ensure method per component kind. Each detector
 * and recognizer method disables a known component whose flag is off. Otherwise it reuses one
 * found on the target, its parents or its children, or adds one, then enables it and copies the
 * message names and selection settings. Drag and tap each fill two slots from one component type,
 * told apart by finger or tap count.
 */
using UnityEngine;

public class FingerGestureCreater : MonoBehaviour
{
    // fingerEvent
    #region fingerEvent

    // fingerDownEvent
    [Header("FingerDownEvent", order = 100)]
    public bool fingerDownEvent;
    /// <summary>
    /// Copied to the detector's SendMessageToSelection each time ensureFingerDownDetector runs with
    /// the flag on.
    /// </summary>
    public bool fingerDownSendMessageToSelection;
    public string fingerDownMessageName = "OnFingerDown";
    /// <summary>
    /// Cached once found or added, so later ensure calls skip the search and only reapply the
    /// settings.
    /// </summary>
    private FingerDownDetector mFingerDownDetector;
    /// <summary>
    /// Null until Start has run with fingerDownEvent set; the detector it returns may sit on a
    /// parent or child of the target rather than on the target itself.
    /// </summary>
    public FingerDownDetector fingerDownDetector {
        get { return mFingerDownDetector; }
    }

    // fingerHoverEvent
    [Header("FingerHoverEvent", order = 200)]
    public bool fingerHoverEvent;
    public bool fingerHoverSendMessageToSelection;
    public string fingerHoverMessageName = "OnFingerHover";
    /// <summary>
    /// Same lifecycle as mFingerDownDetector: cached on the first call with the flag on, then
    /// disabled but kept when the flag is off.
    /// </summary>
    private FingerHoverDetector mFingerHoverDetector;
    public FingerHoverDetector fingerHoverDetector {
        get { return mFingerHoverDetector; }
    }

    // fingerMotionEvent
    [Header("FingerMotionEvent", order = 300)]
    public bool fingerMotionEvent;
    public bool fingerMotionSendMessageToSelection;
    /// <summary>
    /// The motion detector takes two message names, one for moving and one for stationary fingers,
    /// and ensureFingerMotionDetector copies both.
    /// </summary>
    public string fingerMoveMessageName = "OnFingerMove";
    public string fingerStationaryMessageName = "OnFingerStationary";
    private FingerMotionDetector mFingerMotionDetector;
    public FingerMotionDetector fingerMotionDetector {
        get { return mFingerMotionDetector; }
    }

    // fingerUpEvent
    [Header("FingerUpEvent", order = 400)]
    public bool fingerUpEvent;
    public bool fingerUpSendMessageToSelection;
    public string fingerUpMessageName = "OnFingerUp";
    private FingerUpDetector mFingerUpDetector;
    public FingerUpDetector fingerUpDetector {
        get { return mFingerUpDetector; }
    }

    #endregion

    // gestureEvent
    #region gestureEvent

    // gestureDragEvent
    [Header("GestureDragEvent", order = 500)]
    public bool gestureDragEvent;
    /// <summary>
    /// gestureDragEvent drives only the one-finger drag slot, but the drag component search runs if
    /// either this flag or doubleFingersDragEvent is set.
    /// </summary>
    public string gestureDragMessageName = "OnGestureDrag";
    /// <summary>
    /// Gesture slots take a selection mode, defaulting to Raycast, rather than the bool the finger
    /// events use; it is copied to the recognizer's SendMessageToSelection.
    /// </summary>
    public GestureRecognizer.SelectionType gestureDragSendMessageToSelection = GestureRecognizer.SelectionType.Raycast;

    /// <summary>
    /// Holds index 0 of the DragRecognizers found, or a newly added one; its RequiredFingerCount is
    /// forced to 1 on every run.
    /// </summary>
    private DragRecognizer mDragRecognizer;
    public DragRecognizer gestureDragRecognizer {
        get { return mDragRecognizer; }
    }

    // doubleFingersDragEvent
    [Header("DoubleFingersDragEvent", order = 600)]
    public bool doubleFingersDragEvent;
    public string doubleFingersDragMessageName = "OnDoubleFingersDrag";
    public GestureRecognizer.SelectionType doubleFingersDragSendMessageToSelection = GestureRecognizer.SelectionType.Raycast;

    /// <summary>
    /// Second slot of the same component type as mDragRecognizer, taken from index 1 of the found
    /// array or added to the target, and always set to two fingers.
    /// </summary>
    private DragRecognizer mDoubleFingersDragRecognizer;
    public DragRecognizer doubleFingersDragRecognizer {
        get { return mDoubleFingersDragRecognizer; }
    }

    // gestureLongPressEvent
    [Header("GestureLongPressEvent", order = 700)]
    public bool gestureLongPressEvent;
    public string gestureLongPressMessageName = "OnGestureLongPress";
    public GestureRecognizer.SelectionType gestureLongPressSendMessageToSelection = GestureRecognizer.SelectionType.Raycast;

    private LongPressRecognizer mLongPressRecognizer;
    public LongPressRecognizer gestureLongPressRecognizer {
        get { return mLongPressRecognizer; }
    }

    // gesturePinchEvent
    [Header("GesturePinchEvent", order = 800)]
    public bool gesturePinchEvent;
    public string gesturePinchMessageName = "OnGesturePinch";
    public GestureRecognizer.SelectionType gesturePinchSendMessageToSelection = GestureRecognizer.SelectionType.Raycast;

    private PinchRecognizer mPinchRecognizer;
    public PinchRecognizer gesturePinchRecognizer {
        get { return mPinchRecognizer; }
    }

    // gestureTwistEvent
    [Header("GestureTwistEvent", order = 900)]
    public bool gestureTwistEvent;
    public string gestureTwistMessageName = "OnGestureTwist";
    public GestureRecognizer.SelectionType gestureTwistSendMessageToSelection = GestureRecognizer.SelectionType.Raycast;

    private TwistRecognizer mTwistRecognizer;
    public TwistRecognizer gestureTwistRecognizer {
        get { return mTwistRecognizer; }
    }

    // gestureSwipeEvent
    [Header("GestureSwipeEvent", order = 1000)]
    public bool gestureSwipeEvent;
    public string gestureSwipeMessageName = "OnGestureSwipe";
    public GestureRecognizer.SelectionType gestureSwipeSendMessageToSelection = GestureRecognizer.SelectionType.Raycast;

    private SwipeRecognizer mSwipeRecognizer;
    public SwipeRecognizer gestureSwipeRecognizer {
        get { return mSwipeRecognizer; }
    }

    // gestureTapEvent
    [Header("GestureTapEvent", order = 1100)]
    public bool gestureTapEvent;
    public string gestureTapMessageName = "OnGestureTap";
    public GestureRecognizer.SelectionType gestureTapSendMessageToSelection = GestureRecognizer.SelectionType.Raycast;

    /// <summary>
    /// First tap slot; ensureGestureTapRecognizer sets RequiredTaps to 1 on it.
    /// </summary>
    private TapRecognizer mTapRecognizer;
    public TapRecognizer gestureTapRecognizer {
        get { return mTapRecognizer; }
    }

    // gestureDoubleTapEvent
    [Header("GestureDoubleTapEvent", order = 1200)]
    public bool gestureDoubleTapEvent;
    public string gestureDoubleTapMessageName = "OnGestureDoubleTap";
    public GestureRecognizer.SelectionType gestureDoubleTapSendMessageToSelection = GestureRecognizer.SelectionType.Raycast;

    /// <summary>
    /// Second TapRecognizer, set to RequiredTaps 2; it can be a new component on the target even
    /// when the first slot came from a parent or child.
    /// </summary>
    private TapRecognizer mDoubleTapRecognizer;
    public TapRecognizer gestureDoubleTapRecognizer {
        get { return mDoubleTapRecognizer; }
    }

    #endregion

    ///////////////////////
    // attributes
    public const string LogTag = "FingerGestureCreater";
    /// <summary>
    /// Object on which components are looked up and added; Start replaces null with this
    /// GameObject, so assign it before Start to attach the components elsewhere.
    /// </summary>
    public GameObject fingerGestureCreateTarget;
    /// <summary>
    /// Every detector and recognizer gets this as its message target; it also defaults to this
    /// GameObject when null at Start.
    /// </summary>
    public GameObject eventMessageTarget;

    void Start ()
    {
        LogUtil.Log(LogTag, "Start...");

        // Defaults are applied before any ensure call, because every ensure method returns early
        // when the create target is null.
        if (fingerGestureCreateTarget == null)
        {
            fingerGestureCreateTarget = gameObject;
        }
        if (eventMessageTarget == null)
        {
            eventMessageTarget = gameObject;
        }

        // Runs regardless of the event flags, so the target gets a ScreenRaycaster even when every
        // flag is off.
        ensureScreenRaycaster();

        // Flags are read only when these calls run; changing one later has no effect until the
        // matching ensure method runs again.
        ensureFingerDownDetector();
        ensureFingerHoverDetector();
        ensureFingerMotionDetector();
        ensureFingerUpDetector();

        // This call handles both drag flags and the tap call below handles both tap flags, which
        // is why there is no separate double-finger or double-tap call.
        ensureGestureDragRecognizer();
        ensureGestureLongPressRecognizer();
        ensureGesturePinchRecognizer();
        ensureGestureTwistRecognizer();
        ensureGestureSwipeRecognizer();
        ensureGestureTapRecognizer();
    }

    void Update ()
    {

    }

    void OnDestroy()
    {
        // Only logs; the components that Start found or added stay on their objects.
        LogUtil.Log(LogTag, "OnDestroy");
    }

    //////////////////////
    // attribute helper
    void ensureScreenRaycaster ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        // Only the target itself is checked, with no parent or child search, so a raycaster on a
        // parent still leads to one being added here.
        ScreenRaycaster screenRaycaster = fingerGestureCreateTarget.GetComponent<ScreenRaycaster>();
        if (screenRaycaster == null)
        {
            fingerGestureCreateTarget.AddComponent<ScreenRaycaster>();
        }
    }

    void ensureFingerDownDetector ()
    {
        // Every ensure method opens with this guard, which makes it a no-op when the target is
        // null.
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        // Disabling rather than destroying keeps the cached reference, so turning the flag back on
        // reuses the same component.
        if (!fingerDownEvent)
        {
            if (mFingerDownDetector != null)
            {
                mFingerDownDetector.enabled = false;
            }
            return;
        }

        // Search order is the target, then its parents, then its children, and a new component on
        // the target only as the last step; the first non-null result is kept.
        if (mFingerDownDetector == null)
        {
            mFingerDownDetector = fingerGestureCreateTarget.GetComponent<FingerDownDetector>();
            if (mFingerDownDetector == null)
            {
                mFingerDownDetector = fingerGestureCreateTarget.GetComponentInParent<FingerDownDetector>();
            }
            if (mFingerDownDetector == null)
            {
                mFingerDownDetector = fingerGestureCreateTarget.GetComponentInChildren<FingerDownDetector>();
            }
            if (mFingerDownDetector == null)
            {
                mFingerDownDetector = fingerGestureCreateTarget.AddComponent<FingerDownDetector>();
            }
        }

        // Settings are copied on every run, not only when the detector is first found, so edited
        // names and targets take effect on the next call.
        mFingerDownDetector.enabled = true;
        mFingerDownDetector.MessageTarget = eventMessageTarget;
        mFingerDownDetector.MessageName = fingerDownMessageName;
        mFingerDownDetector.SendMessageToSelection = fingerDownSendMessageToSelection;
    }

    void ensureFingerHoverDetector ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        if (!fingerHoverEvent)
        {
            if (mFingerHoverDetector != null)
            {
                mFingerHoverDetector.enabled = false;
            }
            return;
        }

        if (mFingerHoverDetector == null)
        {
            mFingerHoverDetector = fingerGestureCreateTarget.GetComponent<FingerHoverDetector>();
            if (mFingerHoverDetector == null)
            {
                mFingerHoverDetector = fingerGestureCreateTarget.GetComponentInParent<FingerHoverDetector>();
            }
            if (mFingerHoverDetector == null)
            {
                mFingerHoverDetector = fingerGestureCreateTarget.GetComponentInChildren<FingerHoverDetector>();
            }
            if (mFingerHoverDetector == null)
            {
                mFingerHoverDetector = fingerGestureCreateTarget.AddComponent<FingerHoverDetector>();
            }
        }

        mFingerHoverDetector.enabled = true;
        mFingerHoverDetector.MessageTarget = eventMessageTarget;
        mFingerHoverDetector.MessageName = fingerHoverMessageName;
        mFingerHoverDetector.SendMessageToSelection = fingerHoverSendMessageToSelection;
    }

    void ensureFingerMotionDetector ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        if (!fingerMotionEvent)
        {
            if (mFingerMotionDetector != null)
            {
                mFingerMotionDetector.enabled = false;
            }
            return;
        }

        if (mFingerMotionDetector == null)
        {
            mFingerMotionDetector = fingerGestureCreateTarget.GetComponent<FingerMotionDetector>();
            if (mFingerMotionDetector == null)
            {
                mFingerMotionDetector = fingerGestureCreateTarget.GetComponentInParent<FingerMotionDetector>();
            }
            if (mFingerMotionDetector == null)
            {
                mFingerMotionDetector = fingerGestureCreateTarget.GetComponentInChildren<FingerMotionDetector>();
            }
            if (mFingerMotionDetector == null)
            {
                mFingerMotionDetector = fingerGestureCreateTarget.AddComponent<FingerMotionDetector>();
            }
        }

        // Both motion message names are reapplied here along with the shared target and selection
        // flag.
        mFingerMotionDetector.enabled = true;
        mFingerMotionDetector.MessageTarget = eventMessageTarget;
        mFingerMotionDetector.MoveMessageName = fingerMoveMessageName;
        mFingerMotionDetector.StationaryMessageName = fingerStationaryMessageName;
        mFingerMotionDetector.SendMessageToSelection = fingerMotionSendMessageToSelection;
    }

    void ensureFingerUpDetector ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        if (!fingerUpEvent)
        {
            if (mFingerUpDetector != null)
            {
                mFingerUpDetector.enabled = false;
            }
            return;
        }

        if (mFingerUpDetector == null)
        {
            mFingerUpDetector = fingerGestureCreateTarget.GetComponent<FingerUpDetector>();
            if (mFingerUpDetector == null)
            {
                mFingerUpDetector = fingerGestureCreateTarget.GetComponentInParent<FingerUpDetector>();
            }
            if (mFingerUpDetector == null)
            {
                mFingerUpDetector = fingerGestureCreateTarget.GetComponentInChildren<FingerUpDetector>();
            }
            if (mFingerUpDetector == null)
            {
                mFingerUpDetector = fingerGestureCreateTarget.AddComponent<FingerUpDetector>();
            }
        }

        mFingerUpDetector.enabled = true;
        mFingerUpDetector.MessageTarget = eventMessageTarget;
        mFingerUpDetector.MessageName = fingerUpMessageName;
        mFingerUpDetector.SendMessageToSelection = fingerUpSendMessageToSelection;
    }

    /// <summary>
    /// Fills two slots from one DragRecognizer type: index 0 of whatever search succeeds becomes
    /// the one-finger slot, index 1 the two-finger slot, and any missing slot is added to the
    /// target.
    /// </summary>
    void ensureGestureDragRecognizer ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        // Both slots are disabled only when both flags are off; with either flag on, both slots
        // are filled and the unwanted one is switched off through its enabled flag below.
        if (!gestureDragEvent && !doubleFingersDragEvent)
        {
            if (mDragRecognizer != null)
            {
                mDragRecognizer.enabled = false;
            }
            if (mDoubleFingersDragRecognizer != null)
            {
                mDoubleFingersDragRecognizer.enabled = false;
            }
            return;
        }

        // This search runs on every call without checking the cached fields, and it stops at the
        // first level among target, parents and children that yields at least one component. Which
        // component lands in which slot therefore depends on what this call finds.
        DragRecognizer[] dragRecognizer = fingerGestureCreateTarget.GetComponents<DragRecognizer>();
        if (dragRecognizer == null || dragRecognizer.Length == 0)
		{
			dragRecognizer = fingerGestureCreateTarget.GetComponentsInParent<DragRecognizer>();
		}
		if (dragRecognizer == null || dragRecognizer.Length == 0)
		{
			dragRecognizer = fingerGestureCreateTarget.GetComponentsInChildren<DragRecognizer>();
		}

        // Example: the target has no DragRecognizer but its parent has one, so the parent's
        // becomes mDragRecognizer and a new one is added to the target for two fingers. With three
        // found, only the first two are configured and the third keeps its own settings.
        if (dragRecognizer == null || dragRecognizer.Length == 0)
        {
            mDragRecognizer = fingerGestureCreateTarget.AddComponent<DragRecognizer>();
            mDoubleFingersDragRecognizer = fingerGestureCreateTarget.AddComponent<DragRecognizer>();
        }
        else if (dragRecognizer.Length == 1)
        {
            mDragRecognizer = dragRecognizer[0];
            mDoubleFingersDragRecognizer = fingerGestureCreateTarget.AddComponent<DragRecognizer>();
        }
        else if (dragRecognizer.Length > 1)
        {
            mDragRecognizer = dragRecognizer[0];
            mDoubleFingersDragRecognizer = dragRecognizer[1];
        }

        // Example: with gestureDragEvent off and doubleFingersDragEvent on, this slot is still
        // configured but stays disabled, while the two-finger slot below is enabled.
        mDragRecognizer.enabled = gestureDragEvent;
        // A recognizer found on the target may have been set to two fingers; this slot is one.
        mDragRecognizer.RequiredFingerCount = 1;
        mDragRecognizer.IsExclusive = true;
        mDragRecognizer.EventMessageTarget = eventMessageTarget;
        mDragRecognizer.EventMessageName = gestureDragMessageName;
        mDragRecognizer.SendMessageToSelection = gestureDragSendMessageToSelection;

        mDoubleFingersDragRecognizer.enabled = doubleFingersDragEvent;
        // Overwrites whatever finger count a reused component had, so the second slot always needs
        // two fingers.
        mDoubleFingersDragRecognizer.RequiredFingerCount = 2;
        mDoubleFingersDragRecognizer.IsExclusive = true;
        mDoubleFingersDragRecognizer.EventMessageTarget = eventMessageTarget;
        mDoubleFingersDragRecognizer.EventMessageName = doubleFingersDragMessageName;
        mDoubleFingersDragRecognizer.SendMessageToSelection = doubleFingersDragSendMessageToSelection;

    }

    void ensureGestureLongPressRecognizer ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        if (!gestureLongPressEvent)
        {
            if (mLongPressRecognizer != null)
            {
                mLongPressRecognizer.enabled = false;
            }
            return;
        }

        // Same cached search-then-add chain as the finger detectors, skipped once a recognizer is
        // cached.
        if (mLongPressRecognizer == null)
        {
            mLongPressRecognizer = fingerGestureCreateTarget.GetComponent<LongPressRecognizer>();
            if (mLongPressRecognizer == null)
            {
                mLongPressRecognizer = fingerGestureCreateTarget.GetComponentInParent<LongPressRecognizer>();
            }
            if (mLongPressRecognizer == null)
            {
                mLongPressRecognizer = fingerGestureCreateTarget.GetComponentInChildren<LongPressRecognizer>();
            }
            if (mLongPressRecognizer == null)
            {
                mLongPressRecognizer = fingerGestureCreateTarget.AddComponent<LongPressRecognizer>();
            }
        }

        // Message target, name and selection mode are reapplied on every call, as in the detector
        // methods.
        mLongPressRecognizer.enabled = true;
        mLongPressRecognizer.EventMessageTarget = eventMessageTarget;
        mLongPressRecognizer.EventMessageName = gestureLongPressMessageName;
        mLongPressRecognizer.SendMessageToSelection = gestureLongPressSendMessageToSelection;
    }

    void ensureGesturePinchRecognizer ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        if (!gesturePinchEvent)
        {
            if (mPinchRecognizer != null)
            {
                mPinchRecognizer.enabled = false;
            }
            return;
        }

        if (mPinchRecognizer == null)
        {
            mPinchRecognizer = fingerGestureCreateTarget.GetComponent<PinchRecognizer>();
            if (mPinchRecognizer == null)
            {
                mPinchRecognizer = fingerGestureCreateTarget.GetComponentInParent<PinchRecognizer>();
            }
            if (mPinchRecognizer == null)
            {
                mPinchRecognizer = fingerGestureCreateTarget.GetComponentInChildren<PinchRecognizer>();
            }
            if (mPinchRecognizer == null)
            {
                mPinchRecognizer = fingerGestureCreateTarget.AddComponent<PinchRecognizer>();
            }
	    }

        // Enabling happens after the lookup, so a pinch recognizer disabled by an earlier call
        // with the flag off is turned back on here.
        mPinchRecognizer.enabled = true;
        mPinchRecognizer.EventMessageTarget = eventMessageTarget;
        mPinchRecognizer.EventMessageName = gesturePinchMessageName;
        mPinchRecognizer.SendMessageToSelection = gesturePinchSendMessageToSelection;
    }

    void ensureGestureTwistRecognizer ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        if (!gestureTwistEvent)
        {
            if (mTwistRecognizer != null)
            {
                mTwistRecognizer.enabled = false;
            }
            return;
        }

        if (mTwistRecognizer == null)
        {
            mTwistRecognizer = fingerGestureCreateTarget.GetComponent<TwistRecognizer>();
            if (mTwistRecognizer == null)
            {
                mTwistRecognizer = fingerGestureCreateTarget.GetComponentInParent<TwistRecognizer>();
            }
            if (mTwistRecognizer == null)
            {
                mTwistRecognizer = fingerGestureCreateTarget.GetComponentInChildren<TwistRecognizer>();
            }
            if (mTwistRecognizer == null)
            {
                mTwistRecognizer = fingerGestureCreateTarget.AddComponent<TwistRecognizer>();
            }
        }

        // A twist recognizer found on a parent or child is configured in place; nothing is added
        // to the target in that case.
        mTwistRecognizer.enabled = true;
        mTwistRecognizer.EventMessageTarget = eventMessageTarget;
        mTwistRecognizer.EventMessageName = gestureTwistMessageName;
        mTwistRecognizer.SendMessageToSelection = gestureTwistSendMessageToSelection;
    }

    void ensureGestureSwipeRecognizer ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        if (!gestureSwipeEvent)
        {
            if (mSwipeRecognizer != null)
            {
                mSwipeRecognizer.enabled = false;
            }
            return;
        }

        if (mSwipeRecognizer == null)
        {
            mSwipeRecognizer = fingerGestureCreateTarget.GetComponent<SwipeRecognizer>();
            if (mSwipeRecognizer == null)
            {
                mSwipeRecognizer = fingerGestureCreateTarget.GetComponentInParent<SwipeRecognizer>();
            }
            if (mSwipeRecognizer == null)
            {
                mSwipeRecognizer = fingerGestureCreateTarget.GetComponentInChildren<SwipeRecognizer>();
            }
            if (mSwipeRecognizer == null)
            {
                mSwipeRecognizer = fingerGestureCreateTarget.AddComponent<SwipeRecognizer>();
            }
        }

        // Same rule as the other single recognizers: enabled and given the shared message target
        // whenever gestureSwipeEvent is on.
        mSwipeRecognizer.enabled = true;
        mSwipeRecognizer.EventMessageTarget = eventMessageTarget;
        mSwipeRecognizer.EventMessageName = gestureSwipeMessageName;
        mSwipeRecognizer.SendMessageToSelection = gestureSwipeSendMessageToSelection;
    }

    /// <summary>
    /// Mirrors the drag method with TapRecognizer and tells its two slots apart by RequiredTaps
    /// instead of finger count.
    /// </summary>
    void ensureGestureTapRecognizer ()
    {
        if (fingerGestureCreateTarget == null)
        {
            return;
        }

        if (!gestureTapEvent && !gestureDoubleTapEvent)
        {
            if (mTapRecognizer != null)
            {
                mTapRecognizer.enabled = false;
            }
            if (mDoubleTapRecognizer != null)
            {
                mDoubleTapRecognizer.enabled = false;
            }
            return;
        }

        // Searched again on every call like the drag components, stopping at the first level that
        // has any TapRecognizer.
        TapRecognizer[] tapRecognizer = fingerGestureCreateTarget.GetComponents<TapRecognizer>();
        if (tapRecognizer == null || tapRecognizer.Length == 0)
        {
            tapRecognizer = fingerGestureCreateTarget.GetComponentsInParent<TapRecognizer>();
        }
        if (tapRecognizer == null || tapRecognizer.Length == 0)
        {
            tapRecognizer = fingerGestureCreateTarget.GetComponentsInChildren<TapRecognizer>();
        }

        // Example: the target already carries two TapRecognizers, so the first becomes the
        // single-tap slot and the second the double-tap slot, and nothing is added.
        if (tapRecognizer == null || tapRecognizer.Length == 0)
        {
            mTapRecognizer = fingerGestureCreateTarget.AddComponent<TapRecognizer>();
            mDoubleTapRecognizer = fingerGestureCreateTarget.AddComponent<TapRecognizer>();
        }
        else if (tapRecognizer.Length == 1)
        {
            mTapRecognizer = tapRecognizer[0];
            mDoubleTapRecognizer = fingerGestureCreateTarget.AddComponent<TapRecognizer>();
        }
        else if (tapRecognizer.Length > 1)
        {
            mTapRecognizer = tapRecognizer[0];
            mDoubleTapRecognizer = tapRecognizer[1];
        }

        // Example: with gestureTapEvent off and gestureDoubleTapEvent on, this slot is disabled
        // and the RequiredTaps 2 slot below is enabled, so only the double-tap slot is active.
        mTapRecognizer.enabled = gestureTapEvent;
        mTapRecognizer.RequiredTaps = 1;
        mTapRecognizer.EventMessageTarget = eventMessageTarget;
        mTapRecognizer.EventMessageName = gestureTapMessageName;
        mTapRecognizer.SendMessageToSelection = gestureTapSendMessageToSelection;

        mDoubleTapRecognizer.enabled = gestureDoubleTapEvent;
        // Forced on every run, so a reused component's previous tap count does not carry over.
        mDoubleTapRecognizer.RequiredTaps = 2;
        mDoubleTapRecognizer.EventMessageTarget = eventMessageTarget;
        mDoubleTapRecognizer.EventMessageName = gestureDoubleTapMessageName;
        mDoubleTapRecognizer.SendMessageToSelection = gestureDoubleTapSendMessageToSelection;
    }
}
