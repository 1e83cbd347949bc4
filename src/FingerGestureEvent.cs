/*
 * Turns FingerGestures pinch, twist and drag callbacks into scaling, rotating and moving of three
 * target GameObjects, each falling back to this component's own GameObject when unset. The pinch
 * and twist handlers keep per-gesture flags so that, with simultaneous mode off, a gesture that
 * has made a real change blocks the other. The drag handler picks one Action when the drag starts,
 * using dragMode and whether the selected object is the move target. Later updates from that same
 * finger go to the matching move, rotate or scale routine. Running totals of movement and rotation
 * let Limited motion clamp against the limits and let ResetMove undo movement. Handlers that don't
 * return early raise OnGestureActionEvent.
 */
using UnityEngine;

public class FingerGestureEvent : MonoBehaviour
{
	/// <summary>
	/// mDragAction holds one of these, chosen once when a drag starts and kept until that finger's
	/// drag ends.
	/// </summary>
	public enum Action //直接触发的事件，不会触发多个事件
	{
		None = 0,
		DragMove,
		DragScale,
		DragXYRotate,
		DragZRotate,
		PinchScale,
		TwistRotate
	}
	
	/// <summary>
	/// ComputeMoveDirection only ever yields None, Up, Down, Left or Right.
	/// </summary>
	public enum Direction
	{
		None = 0,
		Up,
		Down,
		Left,
		Right,
		Forward,
		Back
	}
	
	/// <summary>
	/// Only* modes act on any selection when supportDragUnselectionTarget is true. MoveAnd* modes
	/// move when the selection is the move target and otherwise apply their second action.
	/// </summary>
	public enum DragMode
	{
		OnlyMove,
		OnlyRotate,
		MoveAndRotate,
		OnlyScale,
		MoveAndScale,
		OnlyZRotate,
		MoveAndZRoate
	}
	
	/// <summary>
	/// Locked ignores input, Limited clamps against the running totals and the limits, and Free
	/// applies input with no clamp. For rotation, a limit of 0 makes Limited behave like Free.
	/// </summary>
	public enum Motion
	{
		Locked = 0,
		Limited = 1,
		Free = 2
	}
	
	/// <summary>
	/// Receives this component and the gesture that was just processed, whatever its phase.
	/// </summary>
	public delegate void OnGestureActionListener( FingerGestureEvent fgEvent, ContinuousGesture gesture );
	public event OnGestureActionListener OnGestureActionEvent;
	
	public Camera mainCamera;
	public Space twistRotateSpace = Space.World;
	public Space dragMoveSpace = Space.World;
	
	//--------------------
	//以下是自动生成数据
	//--------------------
	[HideInInspector][SerializeField] private GameObject mMoveTarget = null;
	[SerializeField][HideInInspector] private GameObject mRotateTarget = null;
	[SerializeField][HideInInspector] private GameObject mScaleTarget = null;
	
	/// <summary>
	/// Rotation limits are degrees in [0, 360) after the rotateLimits setter runs. The *Rotated
	/// fields hold signed running totals that the Limited branches clamp to ±limit.
	/// </summary>
	[SerializeField][HideInInspector] private float mZAxisRotateLimit = 0;
	[SerializeField][HideInInspector] private float mZAxisRotated = 0;
	[HideInInspector][SerializeField] private float mXAxisRotateLimit = 0;
	[HideInInspector][SerializeField] private float mXAxisRotated = 0;
	[HideInInspector][SerializeField] private float mYAxisRotateLimit = 0;
	[SerializeField][HideInInspector] private float mYAxisRotated = 0;
	
	/// <summary>
	/// Move limits are absolute world-unit distances. The *Moved fields hold the signed offset
	/// built up since the last reset, and ResetMove uses them.
	/// </summary>
	[HideInInspector][SerializeField] private float mXMoveLimit = 0;
	[SerializeField][HideInInspector] private float mXMoved = 0;
	[SerializeField][HideInInspector] private float mYMoveLimit = 0;
	[SerializeField][HideInInspector] private float mYMoved = 0;
	
	/// <summary>
	/// These are multiples of mOrigScaleValue.x, not absolute scales.
	/// </summary>
	[SerializeField][HideInInspector] private float mScaleMinLimit = 0.5f;
	[HideInInspector][SerializeField] private float mScaleMaxLimit = 2f;
	
	/// <summary>
	/// Holds the target's world scale, captured when scaleTarget is assigned. ResetScale restores
	/// it, and doTargetScale clamps against it.
	/// </summary>
	[SerializeField][HideInInspector] private Vector3 mOrigScaleValue = Vector3.one;
	
	/// <summary>
	/// mPinching spans Started to the end of the gesture. mPinchStarted is only set once a non-zero
	/// update arrives, and that flag is what blocks twist. mLastPinchingGap is the previous gap,
	/// used to compute the ratio for each step.
	/// </summary>
	private bool mPinching = false;
	private bool mPinchStarted = false;
	private float mLastPinchingGap = 0;
	
	private bool mTwisting = false;
	private bool mTwistStarted = false;
	
	/// <summary>
	/// mDragFingerIndex is -1 when no drag is active. Only phases from this finger are acted on
	/// after Started.
	/// </summary>
	private bool mDraging = false;
	private int mDragFingerIndex = -1;
	private Action mDragAction = Action.DragMove;
	
	//用于使Pinch and Twist gesture能可以共存
	public bool supportPinchAndTwistSimultaneous = true;
	
	public bool usePinchScale = true; //使用Pinch gesture来对物体进行缩放
	public Motion scaleMotion = Motion.Free;
	/// <summary>
	/// Multiplies the ratio of every pinch update and every drag-scale step, so any value other
	/// than 1 compounds across updates.
	/// </summary>
	public float scaleFactor = 1f;
	
	public bool useTwistRotate = true; //使用Twist gesture来对物体进行旋转
	public Motion twistRotateMotion = Motion.Free;
	
	public bool useDragGesture = true;
	public DragMode dragMode = DragMode.MoveAndRotate;
	public bool supportDragUnselectionTarget = true; //是否不管选中的是什么都执行move操作
	public Motion dragMoveMotion = Motion.Free;
	
	public Motion dragXAxisRotateMotion = Motion.Free;
	public Space dragXAxisRotateSpace = Space.Self;
	public Motion dragYAxisRotateMotion = Motion.Free;
	public Space dragYAxisRotateSpace = Space.Self;
	
	// Gets the current log output tag
	public string LogTag
	{
		// Uses the runtime type name, so a subclass logs under its own name.
		get { return GetType().Name; }
	}
	
	/// <summary>
	/// Target of the 2-fingers manipulations
	/// </summary>
	public GameObject moveTarget
	{
		// Changing the target zeroes the move totals, so limits are measured from the new target's
		// current position.
		set
		{
			if( mMoveTarget != value )
			{
				mMoveTarget = value;
				ResetMovedValue();
			}
		}
		
		get { return mMoveTarget; }
	}
	
	public GameObject rotateTarget
	{
		set
		{
			if( mRotateTarget != value )
			{
				mRotateTarget = value;
				ResetRotatedValue();
			}
		}
		
		get { return mRotateTarget; }
	}
	
	public GameObject scaleTarget
	{
		set
		{
			// Captures the new target's world scale as the baseline for limits and for ResetScale.
			if( mScaleTarget != value )
			{
				mScaleTarget = value;
				
				mOrigScaleValue = mScaleTarget.transform.lossyScale;
			}
		}
		
		get { return mScaleTarget; }
	}
	
	public Vector2 moveLimits
	{
		set
		{
			// Stored as absolute values. For example, setting (-3, 2) gives a symmetric ±3 on X
			// and ±2 on Y.
			if( mXMoveLimit != Mathf.Abs( value.x ) )
			{
				mXMoveLimit = Mathf.Abs( value.x );
			}
			
			if( mYMoveLimit != Mathf.Abs( value.y ) )
			{
				mYMoveLimit = Mathf.Abs( value.y );
			}
		}
		
		get
		{
			return new Vector2( mXMoveLimit,
			                   mYMoveLimit );
		}
	}
	
	public Vector2 scaleLimits
	{
		set
		{
			// Zero components are ignored and keep the previous value, and the pair is swapped if
			// min exceeds max. For example, with current (0.5, 2), setting (3, 0) gives min 3 and
			// max 2, which are swapped to (2, 3).
			if( mScaleMinLimit != Mathf.Abs( value.x ) && value.x != 0 )
			{
				mScaleMinLimit = Mathf.Abs( value.x );
			}
			
			if( mScaleMaxLimit != Mathf.Abs( value.y ) && value.y != 0 )
			{
				mScaleMaxLimit = Mathf.Abs( value.y );
			}
			
			if( mScaleMinLimit > mScaleMaxLimit )
			{
				float temp = mScaleMinLimit;
				mScaleMinLimit = mScaleMaxLimit;
				mScaleMaxLimit = temp;
			}
		}
		
		get
		{
			return new Vector2( mScaleMinLimit,
			                   mScaleMaxLimit );
		}
	}
	
	public Vector3 rotateLimits
	{
		set
		{
			// Each axis is stored as abs(value) % 360. For example, -400 becomes 40.
			if( mXAxisRotateLimit != value.x )
			{
				mXAxisRotateLimit = Mathf.Abs( value.x ) % 360 ;
			}
			
			if( mYAxisRotateLimit != value.y )
			{
				mYAxisRotateLimit = Mathf.Abs( value.y ) % 360 ;
			}
			
			if( mZAxisRotateLimit != value.z )
			{
				mZAxisRotateLimit = Mathf.Abs( value.z ) % 360 ;
			}
		}
		
		get
		{
			return new Vector3( mXAxisRotateLimit,
			                   mYAxisRotateLimit,
			                   mZAxisRotateLimit );
		}
	}
	
	void Start()
	{
		// Filling the targets here goes through the property setters, so the scale baseline is
		// captured and the move and rotate totals are zeroed before the first gesture.
		ensureCamera();
		
		ensureMoveTarget();
		ensureRotateTarget();
		ensureScaleTarget();
	}
	
	// Update called every frame
	void Update()
	{
		// Re-resolves the camera only while the field is null.
		ensureCamera();
		
		if( !FingerGestures.Instance )
		{
			return;
		}
	}
	
	void OnDisable()
	{
		
	}
	
	private void ensureCamera()
	{
		if( mainCamera == null )
		{
			// Camera.main returns null when no enabled camera is tagged MainCamera.
			mainCamera = Camera.main;
		}
	}
	
	/// <summary>
	/// These helpers assign through the public properties, so the fallback also runs the setter
	/// side effects: totals reset and scale baseline captured.
	/// </summary>
	private void ensureMoveTarget()
	{
		if( moveTarget == null )
		{
			moveTarget = this.gameObject;
		}
	}
	
	private void ensureScaleTarget()
	{
		if( scaleTarget == null )
		{
			scaleTarget = this.gameObject;
		}
	}
	
	private void ensureRotateTarget()
	{
		if( rotateTarget == null )
		{
			rotateTarget = this.gameObject;
		}
	}
	
	private void notifyGestureAction( ContinuousGesture gesture )
	{
		// The null check lets the event fire with no subscribers without error.
		if( OnGestureActionEvent != null )
		{
			OnGestureActionEvent( this, gesture );
		}
	}
	
	public void ResetScale()
	{
		ensureScaleTarget();
		// Detaching makes localScale equal world scale, so the stored world baseline can be
		// written directly. Reattaching with Unity's default keeps that world scale.
		Transform origParent = mScaleTarget.transform.parent;
		mScaleTarget.transform.parent = null;
		mScaleTarget.transform.localScale = mOrigScaleValue;
		mScaleTarget.transform.parent = origParent;
	}
	
	public void ResetMove()
	{
		ensureMoveTarget();
		// Moves back by the recorded offset in the same space used for dragging. Movement on an
		// axis whose Limited limit is 0 is not recorded, so it is not undone.
		mMoveTarget.transform.Translate( -mXMoved, -mYMoved, 0, dragMoveSpace );
		ResetMovedValue();
	}
	
	public void ResetMovedValue()
	{
		mXMoved = 0;
		mYMoved = 0;
	}
	
	public void ResetRotatedValue()
	{
		mXAxisRotated = 0;
		mYAxisRotated = 0;
		mZAxisRotated = 0;
	}
	
	private void resetDragXYRotatedValue()
	{
		mXAxisRotated = 0;
		mYAxisRotated = 0;
	}
	
	private void resetTwistRotatedValue()
	{
		mZAxisRotated = 0;
	}

	public void OnFingerDown(FingerDownEvent e)
	{
		
	}
	
	public void OnFingerUp( FingerUpEvent e )
	{
		
	}
	
	public void OnFingerMove( FingerMotionEvent e )
	{
		
	}
	
	/// <summary>
	/// Started records the finger gap. Each Updated with a non-zero Delta scales by gap / previous
	/// gap, and any other phase clears the state. For example, a gap going from 100 to 120 scales
	/// by 1.2 × scaleFactor.
	/// </summary>
	public void OnGesturePinch( PinchGesture gesture )
	{
		if(!usePinchScale)
		{
			return;
		}
		
		// When simultaneous mode is off, whichever gesture produced a real change first blocks the
		// other until it ends; the other's end still passes, so its state is cleared.
		if(!supportPinchAndTwistSimultaneous &&
		   mTwistStarted && gesture.Phase != ContinuousGesturePhase.Ended)
		{
			return;
		}
		else if( scaleMotion == Motion.Locked )
		{
			return;
		}
		
		if(gesture.Phase == ContinuousGesturePhase.Started)
		{
			LogUtil.Log( LogTag, "Pinch gesture started, gesture.Gap=" + gesture.Gap );
			mPinching = true;
			mLastPinchingGap = gesture.Gap;
		}
		else if(gesture.Phase == ContinuousGesturePhase.Updated)
		{
			// ignore no-change updates
			if( mPinching )
			{
				if( gesture.Delta == 0 )
					return;
				
				mPinchStarted = true;
				// Guards the division. The gap is 0 before Started and after the end, and a
				// Started gap of 0 means no update ever scales.
				if (mLastPinchingGap >0){
					float scale = gesture.Gap / mLastPinchingGap * scaleFactor;
					mLastPinchingGap = gesture.Gap;
					
					ensureScaleTarget();
					doTargetScale( mScaleTarget.transform, scale );
				}
			}
		}
		else if(mPinching)
		{
			LogUtil.Log( LogTag, "Pinch gesture ended." );
			
			mLastPinchingGap = 0;
			mPinching = false;
			mPinchStarted = false;
		}
		
		// Also reached for Started and for updates that arrive while not pinching.
		notifyGestureAction( gesture );
	}
	
	/// <summary>
	/// Mirrors the pinch handler. Here mTwistStarted is the flag that blocks pinch, and
	/// DeltaRotation is passed to Transform.Rotate as degrees about Z.
	/// </summary>
	public void OnGestureTwist( TwistGesture gesture )
	{
		if( !useTwistRotate )
		{
			return;
		}
		
		if( !supportPinchAndTwistSimultaneous &&
		  mPinchStarted && gesture.Phase != ContinuousGesturePhase.Ended )
		{
			return;
		}
		else if( twistRotateMotion == Motion.Locked )
		{
			return;
		}
		
		if(gesture.Phase == ContinuousGesturePhase.Started)
		{
			LogUtil.Log( LogTag, "Twist gesture started" );
			
			mTwisting = true;
		}
		else if( gesture.Phase == ContinuousGesturePhase.Updated )
		{
			if( mTwisting )
			{
				// ignore no-change updates
				if( gesture.DeltaRotation == 0 )
					return;
				
				mTwistStarted = true;
				
				ensureRotateTarget();
				twistRotate( mRotateTarget.transform, gesture.DeltaRotation );
			}
		}
		else if(mTwisting)
		{
			// mZAxisRotated is shared with drag Z-rotation and is never reset here, so it reports
			// the running total rather than this gesture's total.
			LogUtil.Log( LogTag, "Twist gesture ended. Total rotation: " + mZAxisRotated );
			
			mTwisting = false;
			mTwistStarted = false;
		}
		
		notifyGestureAction( gesture );
	}
	
	//一定要返回True，以便让FingerEvent正确处理该gesture
	public bool OnGestureDrag( DragGesture gesture )
	{
		// Drags are refused while a pinch or twist is in progress.
		if( !useDragGesture )
		{
			return false;
		}
		
		if( mPinching ||
		   mTwisting )
		{
			return false;
		}
		
		// The first finger's Index identifies the drag, and later phases from other fingers are
		// ignored.
		FingerGestures.Finger fingerEvent = gesture.Fingers[ 0 ];
		
		if( gesture.Phase == ContinuousGesturePhase.Started )
		{
			bool handled = false;
			
			switch( dragMode )
			{
			case DragMode.OnlyMove:
				ensureMoveTarget();
				Transform moveTransform = mMoveTarget.transform;
				if( gesture.Selection == moveTransform.gameObject ||
				   supportDragUnselectionTarget == true )
				{
					handled = true;
					mDragAction = Action.DragMove;
				}
				break;
				
			case DragMode.OnlyRotate:
				ensureRotateTarget();
				Transform rotateTransform = mRotateTarget.transform;
				if( gesture.Selection == rotateTransform.gameObject ||
				   supportDragUnselectionTarget == true )
				{
					handled = true;
					mDragAction = Action.DragXYRotate;
				}
				break;
				
			case DragMode.MoveAndRotate:
				ensureMoveTarget();
				moveTransform = mMoveTarget.transform;
				// The else-if is the exact complement, so every Started drag in this mode is
				// handled and supportDragUnselectionTarget is not consulted.
				if( gesture.Selection == moveTransform.gameObject )
				{
					handled = true;
					mDragAction = Action.DragMove;
				}
				else if( gesture.Selection != moveTransform.gameObject )
				{
					handled = true;
					mDragAction = Action.DragXYRotate;
				}
				break;
				
			case DragMode.OnlyScale:
				ensureMoveTarget();
				moveTransform = mMoveTarget.transform;
				// The selection is compared with the move target here, while the scaling itself is
				// applied to scaleTarget.
				if( gesture.Selection == moveTransform.gameObject ||
				   supportDragUnselectionTarget == true )
				{
					handled = true;
					mDragAction = Action.DragScale;
				}
				break;
				
			case DragMode.MoveAndScale:
				ensureMoveTarget();
				moveTransform = mMoveTarget.transform;
				if( gesture.Selection == moveTransform.gameObject )
				{
					handled = true;
					mDragAction = Action.DragMove;
				}
				else if( gesture.Selection != moveTransform.gameObject )
				{
					handled = true;
					mDragAction = Action.DragScale;
				}
				break;
				
			case DragMode.OnlyZRotate:
				ensureRotateTarget();
				rotateTransform = mRotateTarget.transform;
				if( gesture.Selection == rotateTransform.gameObject ||
				   supportDragUnselectionTarget == true )
				{
					handled = true;
					mDragAction = Action.DragZRotate;
				}
				break;
				
			case DragMode.MoveAndZRoate:
				ensureMoveTarget();
				moveTransform = mMoveTarget.transform;
				if( gesture.Selection == moveTransform.gameObject )
				{
					handled = true;
					mDragAction = Action.DragMove;
				}
				else if( gesture.Selection != moveTransform.gameObject )
				{
					handled = true;
					mDragAction = Action.DragZRotate;
				}
				break;
			}
			
			// When no action is chosen, mDragFingerIndex is left unchanged, so later phases from
			// this finger do nothing unless it matches an earlier drag.
			if( !handled )
				return false;
			
			LogUtil.Log( LogTag, "Started dragging with finger " + fingerEvent + "; mDragAction=" + mDragAction );
			mDragFingerIndex = fingerEvent.Index;
			mDraging = true;

			notifyGestureAction( gesture );
			return true;
		}
		else if( fingerEvent.Index == mDragFingerIndex )
		{
			if( gesture.Phase == ContinuousGesturePhase.Updated )
			{
				// ignore no-change updates
				if( gesture.DeltaMove == Vector2.zero )
				{
					return false;
				}
				
				switch( mDragAction )
				{
				case Action.DragMove:
					ensureMoveTarget();
					dragMove( mMoveTarget.transform, gesture.DeltaMove );
					break;
				case Action.DragXYRotate:
					ensureRotateTarget();
					dragXYRotate( mRotateTarget.transform, gesture.DeltaMove );
					break;
				case Action.DragScale:
					ensureScaleTarget();
					dragScale( mScaleTarget.transform, gesture.DeltaMove );
					break;
				case Action.DragZRotate:
					ensureRotateTarget();
					dragZRotate( mRotateTarget.transform, gesture.DeltaMove );
					break;
				}
				
				notifyGestureAction( gesture );
				return true;
			}
			else
			{
				LogUtil.Log( LogTag, "Stopped dragging with finger " + fingerEvent );
				
				mDragFingerIndex = -1;
				mDraging = false;
				
				notifyGestureAction( gesture );
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// In Limited mode with a non-zero limit, the running total is wrapped by C#'s sign-keeping %
	/// and then clamped to ±limit. For example, with limit 90, total 80 and rotation +20, the
	/// rotation is cut to 10 and the total becomes 90, after which further positive input returns
	/// early. Otherwise the rotation is added unchecked.
	/// </summary>
	private void twistRotate( Transform target, float rotation )
	{
		if( twistRotateMotion == Motion.Limited &&
		   mZAxisRotateLimit != 0 )
		{
			mZAxisRotated = mZAxisRotated % 360 ;
			
			if( rotation > 0 )
			{
				if( mZAxisRotated >= mZAxisRotateLimit )
				{
					return;
				}
				else if( mZAxisRotated + rotation > mZAxisRotateLimit )
				{
					rotation = mZAxisRotateLimit - mZAxisRotated;
				}
			}
			else
			{
				if( mZAxisRotated <= -mZAxisRotateLimit )
				{
					return;
				}
				else if( mZAxisRotated + rotation < -mZAxisRotateLimit )
				{
					rotation = -mZAxisRotateLimit - mZAxisRotated;
				}
			}
			
			mZAxisRotated += rotation;
			
			target.Rotate( 0, 0, rotation, twistRotateSpace );
		}
		else
		{
			mZAxisRotated += rotation;
			
			target.Rotate( 0, 0, rotation, twistRotateSpace );
		}
	}
	
	/// <summary>
	/// Lets callers drive a move directly with a screen-space delta, without a gesture.
	/// </summary>
	public void DragMove( Vector2 screenMove )
	{
		ensureMoveTarget();
		dragMove( mMoveTarget.transform, screenMove );
	}
	
	private void dragMove( Transform target,
	                       Vector2 screenMove )
	{
		ensureCamera();
		
		if( dragMoveMotion == Motion.Locked )
		{
			return;
		}
		
		// The depth passed to ScreenToWorldSize is the z difference between target and camera, not
		// their straight-line distance.
		float distance = target.position.z - mainCamera.transform.position.z;
		Vector2 worldMove = U3DUtils.ScreenToWorldSize( mainCamera, screenMove, distance );
		if( dragMoveMotion == Motion.Free )
		{
			mXMoved += worldMove.x;
			mYMoved += worldMove.y;
			target.Translate( worldMove.x, worldMove.y, 0, dragMoveSpace );
		}
		else if( dragMoveMotion == Motion.Limited )
		{
			float xMoveDelta = worldMove.x;
			float yMoveDelta = worldMove.y;
			
			// A limit of 0 leaves this axis unclamped and unrecorded. For example, with limit 5,
			// moved 4 and delta 3, the delta becomes 1 and moved becomes 5.
			if( mXMoveLimit > 0 )
			{
				if( xMoveDelta > 0 )
				{
					if( mXMoved >= mXMoveLimit )
					{
						xMoveDelta = 0;
					}
					else if( mXMoved + xMoveDelta > mXMoveLimit )
					{
						xMoveDelta = mXMoveLimit - mXMoved;
					}
				}
				else if( xMoveDelta < 0 )
				{
					if( mXMoved <= -mXMoveLimit )
					{
						xMoveDelta = 0;
					}
					else if( mXMoved + xMoveDelta < -mXMoveLimit )
					{
						xMoveDelta = -mXMoveLimit - mXMoved;
					}
				}
				
				mXMoved += xMoveDelta;
			}
			
			// Same clamp for Y, using mYMoveLimit and mYMoved.
			if( mYMoveLimit > 0 )
			{
				if( yMoveDelta > 0 )
				{
					if( mYMoved >= mYMoveLimit )
					{
						yMoveDelta = 0;
					}
					else if( mYMoved + yMoveDelta > mYMoveLimit )
					{
						yMoveDelta = mYMoveLimit - mYMoved;
					}
				}
				else if( yMoveDelta < 0 )
				{
					if( mYMoved <= -mYMoveLimit )
					{
						yMoveDelta = 0;
					}
					else if( mYMoved + yMoveDelta < -mYMoveLimit )
					{
						yMoveDelta = -mYMoveLimit - mYMoved;
					}
				}
				
				mYMoved += yMoveDelta;
			}
			
			target.Translate( xMoveDelta, yMoveDelta, 0, dragMoveSpace );
		}
	}
	
	public void DragScale( Vector2 screenMove )
	{
		ensureScaleTarget();
		dragScale( mScaleTarget.transform, screenMove );
	}
	
	/// <summary>
	/// The step size is drag length divided by the shorter screen side. Down or Left shrinks and Up
	/// or Right grows. For example, on a 1080×1920 screen an upward move of 108 pixels gives 0.1,
	/// so the scale is 1.1 × scaleFactor. A zero move gives None and changes nothing.
	/// </summary>
	private void dragScale( Transform target,
	                        Vector2 screenMove )
	{
		if( scaleMotion == Motion.Locked )
		{
			return;
		}
		
		Direction direction = ComputeMoveDirection( screenMove, true );
		
		int intendedDeltaLength = Mathf.Min( Screen.width, Screen.height );
		var screenDragDistance = Vector2.Distance (Vector2.zero, screenMove);
		float scale = screenDragDistance / intendedDeltaLength;
		
		Transform origParent = target.parent;
		target.parent = null;
		
		switch (direction)
		{
		case Direction.Down:
		case Direction.Left:
			scale = (1 - scale) * scaleFactor;
			doTargetScale( target, scale );
			break;
			
		case Direction.Up:
		case Direction.Right:
			scale = (1 + scale) * scaleFactor;
			doTargetScale( target, scale );
			break;
		}
		
		target.parent = origParent;
	}
	
	/// <summary>
	/// The target is detached so that lossyScale and localScale match. Limited clamps only the X
	/// component of world scale to [min, max] × mOrigScaleValue.x and applies the same factor to
	/// every axis, so proportions are kept. For example, with baseline 1, limits 0.5 to 2, current
	/// 1.8 and scale 1.2, the expected 2.16 is over 2, so the scale becomes 2 / 1.8 and the result
	/// is exactly 2.
	/// </summary>
	private void doTargetScale( Transform target, float scale )
	{
		Transform origParent = target.parent;
		target.parent = null;
		
		if( scaleMotion == Motion.Limited )
		{
			Vector3 expectedScale = target.lossyScale * scale;
			float minValidScaleValue = mScaleMinLimit * mOrigScaleValue.x;
			float maxValidScaleValue = mScaleMaxLimit * mOrigScaleValue.x;
			
			if( expectedScale.x < minValidScaleValue )
			{
				scale = minValidScaleValue / target.lossyScale.x;
				expectedScale = target.lossyScale * scale;
			}
			else if( expectedScale.x > maxValidScaleValue )
			{
				scale = maxValidScaleValue / target.lossyScale.x;
				expectedScale = target.lossyScale * scale;
			}
			
			target.localScale = expectedScale;
		}
		else if( scaleMotion == Motion.Free )
		{
			// Free multiplies while detached, so the change is relative to world scale.
			target.localScale *= scale;
		}
		
		target.parent = origParent;
	}
	
	
	public void DragXYRotate( Vector2 screenMove )
	{
		ensureRotateTarget();
		dragXYRotate( mRotateTarget.transform, screenMove );
	}
	
	/// <summary>
	/// Degrees are drag length / shorter screen side × 360, so 108 pixels on a 1080-pixel side
	/// gives 36°. Up turns +X, Down turns −X, Left turns +Y and Right turns −Y. Passing
	/// containEquals false makes an exact x == y move, such as (5, 5), give None, while (5, −5)
	/// still counts as Right.
	/// </summary>
	private void dragXYRotate( Transform target,
	                       Vector2 screenMove )
	{
		Direction direction = ComputeMoveDirection( screenMove, false );
		
		var screenMoveDelta = Vector2.Distance(Vector2.zero, screenMove);
		int intendedDeltaLength = Mathf.Min( Screen.width, Screen.height );
		float rotation = screenMoveDelta / intendedDeltaLength * 360;
		
		switch (direction)
		{
		case Direction.Up:
		{
			if( dragXAxisRotateMotion == Motion.Locked )
			{
				return;
			}
			else if( dragXAxisRotateMotion == Motion.Limited &&
			   mXAxisRotateLimit != 0 )
			{
				// Wrapping keeps the total inside (−360, 360) before it is compared with the
				// limit.
				mXAxisRotated = mXAxisRotated % 360 ;
				if( mXAxisRotated >= mXAxisRotateLimit )
				{
					return;
				}
				
				float realRotation = rotation;
				if( mXAxisRotated + realRotation > mXAxisRotateLimit )
				{
					realRotation = mXAxisRotateLimit - mXAxisRotated;
				}
				
				mXAxisRotated += realRotation;
				target.Rotate( realRotation, 0, 0, dragXAxisRotateSpace );
			}
			else
			{
				mXAxisRotated += rotation;
				
				target.Rotate( rotation, 0, 0, dragXAxisRotateSpace );
			}
			
			break;
		}
			
		case Direction.Down:
		{
			if( dragXAxisRotateMotion == Motion.Locked )
			{
				return;
			}
			else if( dragXAxisRotateMotion == Motion.Limited &&
			   mXAxisRotateLimit != 0 )
			{
				mXAxisRotated = mXAxisRotated % 360 ;
				if( mXAxisRotated <= -mXAxisRotateLimit )
				{
					return;
				}
				
				float realRotation = rotation;
				// Clips so the total doesn't drop below −limit. For example, with limit 30, total
				// −25 and rotation 10, realRotation becomes 30 + (−25) = 5 and the total becomes
				// −30.
				if( mXAxisRotated - realRotation < -mXAxisRotateLimit )
				{
					realRotation = mXAxisRotateLimit + mXAxisRotated;
				}
				
				mXAxisRotated -= realRotation;
				
				target.Rotate( -realRotation, 0, 0, dragXAxisRotateSpace );
			}
			else
			{
				mXAxisRotated -= rotation;
				
				target.Rotate( -rotation, 0, 0, dragXAxisRotateSpace );
			}
			
			break;
		}
			
		// Horizontal drags turn about Y, and Left adds to the total.
		case Direction.Left:
		{
			if( dragYAxisRotateMotion == Motion.Locked )
			{
				return;
			}
			else if( dragYAxisRotateMotion == Motion.Limited &&
			   mYAxisRotateLimit != 0 )
			{
				mYAxisRotated = mYAxisRotated % 360 ;
				if( mYAxisRotated >= mYAxisRotateLimit )
				{
					return;
				}
				
				float realRotation = rotation;
				
				if( mYAxisRotated + realRotation > mYAxisRotateLimit )
				{
					realRotation = mYAxisRotateLimit - mYAxisRotated;
				}
				
				mYAxisRotated += realRotation;
				
				target.Rotate( 0, realRotation, 0, dragYAxisRotateSpace );
			}
			else
			{
				mYAxisRotated += rotation;
				
				target.Rotate( 0, rotation, 0, dragYAxisRotateSpace );
			}
			
			break;
		}
			
		case Direction.Right:
		{
			if( dragYAxisRotateMotion == Motion.Locked )
			{
				return;
			}
			else if( dragYAxisRotateMotion == Motion.Limited &&
			   mYAxisRotateLimit != 0 )
			{
				mYAxisRotated = mYAxisRotated % 360 ;
				if( mYAxisRotated <= -mYAxisRotateLimit )
				{
					return;
				}
				
				float realRotation = rotation;
				
				// Same clip as the Down case, applied to the Y total.
				if( mYAxisRotated - realRotation < -mYAxisRotateLimit )
				{
					realRotation = mYAxisRotateLimit + mYAxisRotated;
				}
				
				mYAxisRotated -= realRotation;
				
				target.Rotate( 0, -realRotation, 0, dragYAxisRotateSpace );
			}
			else
			{
				mYAxisRotated -= rotation;
				
				target.Rotate( 0, -rotation, 0, dragYAxisRotateSpace );
			}
			
			break;
		}
		}
	}
	
	public void DragZRotate( Vector2 screenMove )
	{
		ensureRotateTarget();
		dragZRotate( mRotateTarget.transform, screenMove );
	}
	
	/// <summary>
	/// Up or Left turns positive and Down or Right turns negative. Routing through twistRotate
	/// means the twist Z total and Z limit are shared with twist gestures.
	/// </summary>
	private void dragZRotate( Transform target,
	                          Vector2 screenMove )
	{
		Direction direction = ComputeMoveDirection( screenMove, true );
		
		var screenMoveDelta = Vector2.Distance(Vector2.zero, screenMove);
		int intendedDeltaLength = Mathf.Min( Screen.width, Screen.height );
		float rotation = screenMoveDelta / intendedDeltaLength * 360;
		
		switch (direction)
		{
		case Direction.Up:
		case Direction.Left:
			twistRotate( target, rotation );
			break;
			
		case Direction.Down:
		case Direction.Right:
			twistRotate( target, -rotation );
			break;
		}
	}

	/// <summary>
	/// The axis with the larger absolute component wins, and ties go to horizontal. A zero vector
	/// returns None. With containEquals false, any move whose x equals y, including zero, returns
	/// None.
	/// </summary>
	public static Direction ComputeMoveDirection( Vector2 screenMove,
	                                              bool containEquals )
	{
		if( !containEquals &&
			screenMove.x == screenMove.y )
		{
			return Direction.None;
		}

		if( Mathf.Abs (screenMove.x) >= Mathf.Abs (screenMove.y) )
		{
			if (screenMove.x > 0)
			{
				return Direction.Right;
			}
			else if( screenMove.x < 0 )
			{
				return Direction.Left;
			}
		}
		else
		{
			if (screenMove.y > 0)
			{
				return Direction.Up;
			}
			else if( screenMove.y < 0 )
			{
				return Direction.Down;
			}
		}

		return Direction.None;
	}
}
