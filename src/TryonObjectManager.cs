/*
 * Drives one try-on item in the scene. Once Start has found the item's named bones and recorded
 * its first pose, LateUpdate applies a set of slider values to the item and its bones on every
 * frame. The public slider and image fields are the shared state. Setters, host percentages, touch
 * gestures and IK mark drags only write those fields. LateUpdate clamps each field to -1..1,
 * compares it with a private mirror, applies changed values to transforms or shader values, and
 * reports them back to the host as percentages through PlatformMessageHandler. OpenIK builds line
 * renderers and draggable marks bound to bones, LateUpdate redraws the lines each frame, and
 * CloseIK removes them. ReadFrom and ChangeMaterialTo run as coroutines that wait for Start to
 * finish, and ReadFrom also waits for LateUpdate to take over each value it sets.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TryonObjectManager : MonoBehaviour {

	/// <summary>
	/// Tag passed to every LogUtil call in this class.
	/// </summary>
	public const string LogTag = "TryonObjectManager";

	/// <summary>
	/// Sent with CallOnModelMaterialChanged when a material swap goes through, and logged in Start.
	/// </summary>
	public String id;
	public String replaceId;
	/// <summary>
	/// Layer that Start sets on the whole item hierarchy. While a stored pose is being read, read
	/// sets it instead, after the pose is in place.
	/// </summary>
	public String layerName = Consts.LayerName_Default;
	public LayerInfo layer;
	public GameObject effect;
	/// <summary>
	/// Item type code, -1 until set. Config turns it into the IK bone set used by OpenIK and
	/// LateUpdate, and into the main type used by InitParamsRange. It also decides whether the
	/// scale and rotation sliders are copied into CombineTryonController.CommonClothesModel.
	/// </summary>
	public int type = -1;
	public bool useAnimation = false;
	/// <summary>
	/// Callback signature for the add and remove animations. It receives tryonObject once the alpha
	/// ramp has ended.
	/// </summary>
	public delegate void onAnimationFinished(GameObject tryonObject);
	/// <summary>
	/// Filled in Start with the Shader.Find result for each entry of defaultShaderNames, at the
	/// same index, so the renderer loop can look a shader up by the index of its name.
	/// </summary>
	public Shader[] defaultShaders;
	/// <summary>
	/// Shader names Start looks for on the item's renderers. A renderer whose shader has exactly
	/// one of these names is given the shader object found under that same name.
	/// </summary>
	public string[] defaultShaderNames = new string[] {
		"Gamegic/Transparent/Glass Reflection CubeMap", 
		"Reflective/Bumped Specular Diffuse", 
		"Legacy Shaders/Transparent/Cutout/Soft Edge Unlit",
		"Particles/Alpha Blended",
		"Crystal Glass/Single Pass Transparency",
		"Crystal Glass/Opacity",
		"Crystal Glass/Rainbow"
	};
	/// <summary>
	/// Every Renderer under tryonObject, collected once in Start. Image values and material swaps
	/// only reach these, so renderers added later are not affected.
	/// </summary>
	public Renderer[] childrenRenderers;
	public Texture imageTexture;
	/// <summary>
	/// Materials used for the three material tags handled by changeMaterialToImpl. A tag whose
	/// material is unset is logged and ignored.
	/// </summary>
	public Material Material_White_KGold;
	public Material Material_Red_KGold;
	public Material Material_Yellow_KGold;

	/// <summary>
	/// The item's local X and Y at start or after a read; Reset and ResetPosition move back here.
	/// Assigning a Vector3 to this Vector2 drops Z, and both resets keep the item's current Z.
	/// </summary>
	public Vector2 OriginPosition = Vector2.zero;
	/// <summary>
	/// Root of the item whose transform and bones are driven. Start falls back to this component's
	/// own GameObject when it is unset.
	/// </summary>
	public GameObject tryonObject;
	/// <summary>
	/// First child whose name contains "shadow", ignoring case. LateUpdate turns it to follow only
	/// the item's Z angle.
	/// </summary>
	public Transform shadow;

	/// <summary>
	/// Bones found by exact name under tryonObject in Start. Any of them can be null when the model
	/// lacks that name. The move, rotate, scale and depth helpers skip a null bone, but the IK drag
	/// helpers read bone positions directly.
	/// </summary>
	public Transform body3;
	public Transform body2;
	public Transform body;
	public Transform collar;
	public Transform collar_end;
	public Transform chestL;
	public Transform chestR;
	public Transform waistL;
	public Transform waistR;
	public Transform natesL;
	public Transform natesR;
	public Transform shoulderL;
	public Transform shoulderR;
	public Transform upperarmL;
	public Transform upperarmR;
	public Transform forearmL;
	public Transform forearmR;
	public Transform handL;
	public Transform handR;
	public Transform thighL;
	public Transform thighR;
	public Transform crusL;
	public Transform crusR;
	public Transform footL;
	public Transform footR;
	public Transform neckupL;
	public Transform neckupR;

	/// <summary>
	/// The item's local scale at Start; the scale slider multiplies this value and never the
	/// current scale.
	/// </summary>
	private Vector3 OriginScale = Vector3.one;
	/// <summary>
	/// World Euler angles at Start. Each rotation slider sets its own axis as an offset from this
	/// value.
	/// </summary>
	private Vector3 OriginRotation = Vector3.zero;

	/// <summary>
	/// Starting local scale of the collar: width is its Y axis and height its X axis, the same axes
	/// the neck sliders write later.
	/// </summary>
	private float neckWidthOriginScale = 1.0f;
	private float neckHeightOriginScale = 1.0f;

	/// <summary>
	/// Starting local Y scale of each limb bone, which the matching width slider multiplies. A
	/// value stays 1 when its bone is not found.
	/// </summary>
	private float armLWidthOriginScale = 1.0f;
	private float armRWidthOriginScale = 1.0f;
	private float forearmLWidthOriginScale = 1.0f;
	private float forearmRWidthOriginScale = 1.0f;
	private float wristLWidthOriginScale = 1.0f;
	private float wristRWidthOriginScale = 1.0f;

	private float thighLWidthOriginScale = 1.0f;
	private float thighRWidthOriginScale = 1.0f;
	private float crusLWidthOriginScale = 1.0f;
	private float crusRWidthOriginScale = 1.0f;
	private float footLWidthOriginScale = 1.0f;
	private float footRWidthOriginScale = 1.0f;

	/// <summary>
	/// Values sent to every child material. Callers set the public value, and the m-prefixed copy
	/// holds what LateUpdate last applied. Brightness, saturation and contrast rest at 1, which
	/// maps to 50 percent on their 0..2 range.
	/// </summary>
	public float imageAlphaAmount = 0.0f;
	private float mImageAlphaAmount = 0.0f;
	public float imageBrightnessAmount = 1.0f;
	private float mImageBrightnessAmount = 1.0f;
	public float imageSaturationAmount = 1.0f;
	private float mImageSaturationAmount = 1.0f;
	public float imageContrastAmount = 1.0f;
	private float mImageContrastAmount = 1.0f;

	/// <summary>
	/// Each slider pair below follows one pattern: a public value in -1..1 that anyone may write,
	/// and a private mirror that LateUpdate updates when it applies a change. A factor is the
	/// degrees or local units reached at slider ±1. A limit is the scale reached at slider -1 and
	/// +1.
	/// </summary>
	public float scaleSliderValue = 0.0f;
	private float mScaleSliderValue = 0.0f;
	/// <summary>
	/// Scale reached at slider -1 and +1. InitParamsRange widens it to 0.1..5 for necklaces and
	/// ornaments.
	/// </summary>
	public Vector2 ScaleLimit = new Vector2(0.5f, 2.0f);
	/// <summary>
	/// Current scale factor. It is set from the slider on a change and then recomputed every frame
	/// from lossyScale.
	/// </summary>
	private float mScaleValue = 1.0f;

	public float rotateZSliderValue = 0.0f;
	private float mRotateZSliderValue = 0.0f;
	/// <summary>
	/// Degrees the item turns about Z at slider ±1. The Y and X factors below default to 60.
	/// </summary>
	public float rotateZFactor = 180.0f;
	public float rotateYSliderValue = 0.0f;
	private float mRotateYSliderValue = 0.0f;
	public float rotateYFactor = 60.0f;
	public float rotateXSliderValue = 0.0f;
	private float mRotateXSliderValue = 0.0f;
	public float rotateXFactor = 60.0f;

	/// <summary>
	/// Body3, body2 and body turn about their local Z by slider × 45 degrees at most, with the sign
	/// set in LateUpdate.
	/// </summary>
	public float body3RotateSliderValue = 0.0f;
	private float mBody3RotateSliderValue = 0.0f;
	public float body3RotateFactor = 45.0f;

	public float body2RotateSliderValue = 0.0f;
	private float mBody2RotateSliderValue = 0.0f;
	public float body2RotateFactor = 45.0f;
	public float bodyRotateSliderValue = 0.0f;
	private float mBodyRotateSliderValue = 0.0f;
	public float bodyRotateFactor = 45.0f;
	public float body2LengthSliderValue = 0.0f;
	private float mBody2LengthSliderValue = 0.0f;
	/// <summary>
	/// Local units body2 moves along its parent's +Y at slider 1, so slider 0.5 moves it by 0.02.
	/// </summary>
	public float body2LengthFactor = 0.04f;
	public float bodyLengthSliderValue = 0.0f;
	private float mBodyLengthSliderValue = 0.0f;
	public float bodyLengthFactor = 0.04f;

	public float neckWidthSliderValue = 0.0f;
	private float mNeckWidthSliderValue = 0.0f;
	/// <summary>
	/// Collar Y-scale multiplier at neck width slider -1 and +1. The height limit below does the
	/// same for the collar's X.
	/// </summary>
	public Vector2 neckWidthScaleLimit = new Vector2(0.5f, 2.0f);
	public float neckHeightSliderValue = 0.0f;
	private float mNeckHeightSliderValue = 0.0f;
	public Vector2 neckHeightScaleLimit = new Vector2(0.5f, 2.0f);
	public float neckRotateSliderValue = 0.0f;
	private float mNeckRotateSliderValue = 0.0f;
	public float neckRotateFactor = 45.0f;
	public float chestWidthSliderValue = 0.0f;
	private float mChestWidthSliderValue = 0.0f;
	/// <summary>
	/// Local units each chest bone moves along X at slider 1. The waist, hip, shoulder width and
	/// shoulder height factors below work the same way.
	/// </summary>
	public float chestWidthFactor = 0.04f;
	public float waistWidthSliderValue = 0.0f;
	private float mWaistWidthSliderValue = 0.0f;
	public float waistWidthFactor = 0.04f;
	public float natesLWidthSliderValue = 0.0f;
	private float mNatesLWidthSliderValue = 0.0f;
	public float natesRWidthSliderValue = 0.0f;
	private float mNatesRWidthSliderValue = 0.0f;
	public float natesWidthFactor = 0.04f;
	public float shoulderLWidthSliderValue = 0.0f;
	private float mShoulderLWidthSliderValue = 0.0f;
	public float shoulderRWidthSliderValue = 0.0f;
	private float mShoulderRWidthSliderValue = 0.0f;
	public float shoulderWidthFactor = 0.04f;
	public float shoulderLHeightSliderValue = 0.0f;
	private float mShoulderLHeightSliderValue = 0.0f;
	public float shoulderRHeightSliderValue = 0.0f;
	private float mShoulderRHeightSliderValue = 0.0f;
	public float shoulderHeightFactor = 0.04f;
	public float shoulderLRotateSliderValue = 0.0f;
	private float mShoulderLRotateSliderValue = 0.0f;
	public float shoulderRRotateSliderValue = 0.0f;
	private float mShoulderRRotateSliderValue = 0.0f;
	public float shoulderRotateFactor = 45.0f;

	public float upperarmLRotateSliderValue = 0.0f;
	private float mUpperarmLRotateSliderValue = 0.0f;
	public float upperarmRRotateSliderValue = 0.0f;
	private float mUpperarmRRotateSliderValue = 0.0f;
	/// <summary>
	/// Degrees the upper arm turns at slider ±1. It is larger than the shoulder's 45, so an
	/// upper-arm drag reaches a wider angle before the clamp.
	/// </summary>
	public float upperarmRotateFactor = 90.0f;
	public float upperarmLLengthSliderValue = 0.0f;
	private float mUpperarmLLengthSliderValue = 0.0f;
	public float upperarmRLengthSliderValue = 0.0f;
	private float mUpperarmRLengthSliderValue = 0.0f;
	/// <summary>
	/// Local units the forearm moves along its own offset from its parent at upper-arm length
	/// slider 1.
	/// </summary>
	public float upperarmLengthFactor = 0.1f;

	public float forearmLLengthSliderValue = 0.0f;
	private float mForearmLLengthSliderValue = 0.0f;
	public float forearmRLengthSliderValue = 0.0f;
	private float mForearmRLengthSliderValue = 0.0f;
	public float forearmLengthFactor = 0.1f;
	public float forearmLRotateSliderValue = 0.0f;
	private float mForearmLRotateSliderValue = 0.0f;
	public float forearmRRotateSliderValue = 0.0f;
	private float mForearmRRotateSliderValue = 0.0f;
	/// <summary>
	/// Degrees the forearm turns at slider ±1, a half turn at the ends.
	/// </summary>
	public float forearmRotateFactor = 180.0f;

	public float armLWidthSliderValue = 0.0f;
	private float mArmLWidthSliderValue = 0.0f;
	public float armRWidthSliderValue = 0.0f;
	private float mArmRWidthSliderValue = 0.0f;
	/// <summary>
	/// Upper-arm Y-scale multiplier at arm width slider -1 and +1. For example, slider 0.5 gives
	/// 1.5 times the starting scale.
	/// </summary>
	public Vector2 armWidthScaleLimit = new Vector2(0.5f, 2.0f);
	public float forearmLWidthSliderValue = 0.0f;
	private float mForearmLWidthSliderValue = 0.0f;
	public float forearmRWidthSliderValue = 0.0f;
	private float mForearmRWidthSliderValue = 0.0f;
	public Vector2 forearmWidthScaleLimit = new Vector2(0.5f, 2.0f);
	public float wristLWidthSliderValue = 0.0f;
	private float mWristLWidthSliderValue = 0.0f;
	public float wristRWidthSliderValue = 0.0f;
	private float mWristRWidthSliderValue = 0.0f;
	public Vector2 wristWidthScaleLimit = new Vector2(0.5f, 2.0f);

	public float thighLWidthSliderValue = 0.0f;
	private float mThighLWidthSliderValue = 0.0f;
	public float thighRWidthSliderValue = 0.0f;
	private float mThighRWidthSliderValue = 0.0f;
	public Vector2 thighWidthScaleLimit = new Vector2(0.5f, 2.0f);
	public float crusLWidthSliderValue = 0.0f;
	private float mCrusLWidthSliderValue = 0.0f;
	public float crusRWidthSliderValue = 0.0f;
	private float mCrusRWidthSliderValue = 0.0f;
	public Vector2 crusWidthScaleLimit = new Vector2(0.5f, 2.0f);
	public float footLWidthSliderValue = 0.0f;
	private float mFootLWidthSliderValue = 0.0f;
	public float footRWidthSliderValue = 0.0f;
	private float mFootRWidthSliderValue = 0.0f;
	public Vector2 footWidthScaleLimit = new Vector2(0.5f, 2.0f);
	
	public float thighLRotateSliderValue = 0.0f;
	private float mThighLRotateSliderValue = 0.0f;
	public float thighRRotateSliderValue = 0.0f;
	private float mThighRRotateSliderValue = 0.0f;
	/// <summary>
	/// Degrees the thigh turns at slider ±1. The crus factor below allows 120.
	/// </summary>
	public float thighRotateFactor = 45.0f;

	public float thighLLengthSliderValue = 0.0f;
	private float mThighLLengthSliderValue = 0.0f;
	public float thighRLengthSliderValue = 0.0f;
	private float mThighRLengthSliderValue = 0.0f;
	/// <summary>
	/// Local units the crus bone moves along its own offset at thigh length slider 1. The crus
	/// length factor below moves the foot in the same way.
	/// </summary>
	public float thighLengthFactor = 0.1f;

	public float crusLRotateSliderValue = 0.0f;
	private float mCrusLRotateSliderValue = 0.0f;
	public float crusRRotateSliderValue = 0.0f;
	private float mCrusRRotateSliderValue = 0.0f;
	public float crusRotateFactor = 120.0f;

	public float crusLLengthSliderValue = 0.0f;
	private float mCrusLLengthSliderValue = 0.0f;
	public float crusRLengthSliderValue = 0.0f;
	private float mCrusRLengthSliderValue = 0.0f;
	public float crusLengthFactor = 0.1f;

	public float necklaceWidthSliderValue = 0.0f;
	private float mNecklaceWidthSliderValue = 0.0f;
	/// <summary>
	/// Local units each neck-up bone moves along X at slider 1.
	/// </summary>
	public float necklaceWidthFactor = 0.1f;

	/// <summary>
	/// Which side of the item in Z each upper arm or thigh sits on. True puts the bone 0.1 below
	/// the item's Z, and false puts it 0.1 beyond. The public values are toggled by the
	/// Change*IKDepth methods and applied on every LateUpdate, and the private copies record the
	/// last applied value.
	/// </summary>
	public bool ikLeftArmDepthAbove = true;
	private bool mIkLeftArmDepthAbove = false;
	public bool ikRightArmDepthAbove = true;
	private bool mIkRightArmDepthAbove = false;
	public bool ikLeftLegDepthAbove = true;
	private bool mIkLeftLegDepthAbove = false;
	public bool ikRightLegDepthAbove = true;
	private bool mIkRightLegDepthAbove = false;

	/// <summary>
	/// Set at the end of Start. The read and material coroutines wait on it.
	/// </summary>
	private bool isStarted = false;
	/// <summary>
	/// True between OpenIK and CloseIK. Outside that span the finger handlers and line drawing do
	/// nothing.
	/// </summary>
	private bool isIKState = false;
	/// <summary>
	/// Mark picked by the current finger press, or null when no draggable mark was hit.
	/// </summary>
	private GameObject touchedTarget = null;

	/// <summary>
	/// True from ReadFrom until the stored pose has been applied. While it is set, Start leaves the
	/// layer change to read.
	/// </summary>
	private bool mIsReading = false;
	public bool IsReading{
		get{ return mIsReading; }
	}

	/// <summary>
	/// IK overlay objects created by OpenIK and destroyed by CloseIK; which of them exist depends
	/// on the item's IK bone set. Marks follow bones in X and Y, and the lines join the marks.
	/// </summary>
	private LineRenderer BodyLine;
	private LineRenderer ShoulderLLine;
	private LineRenderer ShoulderRLine;
	private LineRenderer ArmLLine;
	private LineRenderer ArmRLine;

	private GameObject body3Mark;
	private GameObject body2Mark;
	private GameObject bodyMark;
	private GameObject collarMark;
	private GameObject upperarmLMark;
	private GameObject upperarmRMark;
	private GameObject forearmLMark;
	private GameObject forearmRMark;
	private GameObject handLMark;
	private GameObject handRMark;

	private LineRenderer LegLLine;
	private LineRenderer LegRLine;
	private GameObject thighLMark;
	private GameObject thighRMark;
	private GameObject crusLMark;
	private GameObject crusRMark;
	private GameObject footLMark;
	private GameObject footRMark;

	private LineRenderer NecklaceLine;
	private GameObject neckupLMark;
	private GameObject neckupRMark;
	private GameObject neckBottomMark;

	/// <summary>
	/// Prepares the item once. It records the first pose, finds the bones by name and stores their
	/// starting scales, restores listed shaders and applies the white K-gold tag. It then zeroes
	/// every slider, so the first LateUpdate starts from the recorded pose.
	/// </summary>
	public void Start() {
		if (tryonObject == null) {
			tryonObject = gameObject;
		}
		LogUtil.Log(LogTag, "find: " + tryonObject + "; id=" + id + "; type=" + type);

		// Each Shader.Find result is stored at the index of its name, which the renderer loop
		// below relies on.
		if (defaultShaderNames != null && defaultShaderNames.Length > 0) {
			defaultShaders = new Shader[defaultShaderNames.Length];
			for (int i = 0; i < defaultShaderNames.Length; ++i) {
				defaultShaders[i] = Shader.Find(defaultShaderNames[i]);
			}
		}

		// Read before Reset so that every slider's zero position equals the pose the item was
		// placed in.
		OriginPosition = tryonObject.transform.localPosition;
		LogUtil.Log(LogTag, "find OriginPosition=" + LogUtil.GetVector3Text(OriginPosition));
		OriginScale = tryonObject.transform.localScale;
		LogUtil.Log(LogTag, "find OriginScale=" + LogUtil.GetVector3Text(OriginScale));
		OriginRotation = tryonObject.transform.rotation.eulerAngles;
		LogUtil.Log(LogTag, "find OriginRotation=" + LogUtil.GetVector3Text(OriginRotation));

		// Only the shadow uses a contains-ignore-case search. Every bone below must match its name
		// exactly.
		shadow = U3DUtils.FindChildRecursivelyContainsIgnoreCaseName(tryonObject.transform, "shadow");
		LogUtil.Log(LogTag, "find shadow: " + shadow);

		body3 = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "body3");
		LogUtil.Log(LogTag, "find body3: " + body3);
		body2 = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "body2");
		LogUtil.Log(LogTag, "find body2: " + body2);
		body = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "body");
		LogUtil.Log(LogTag, "find body: " + body);
		
		collar = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "collar");
		LogUtil.Log(LogTag, "find collar: " + collar);
		// Collar width comes from Y and height from X, the axes the neck width and neck height
		// sliders later scale.
		if (collar != null) {
			neckWidthOriginScale = collar.localScale.y;
			neckHeightOriginScale = collar.localScale.x;
		}
		collar_end = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "collar-end");
		LogUtil.Log(LogTag, "find collar_end: " + collar_end);

		chestL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "chest-L");
		LogUtil.Log(LogTag, "find chestL: " + chestL);
		chestR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "chest-R");
		LogUtil.Log(LogTag, "find body: " + body);
		
		waistL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "waist-L");
		LogUtil.Log(LogTag, "find waistL: " + waistL);
		waistR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "waist-R");
		LogUtil.Log(LogTag, "find waistR: " + waistR);
		
		natesL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "nates-L");
		LogUtil.Log(LogTag, "find natesL: " + natesL);
		natesR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "nates-R");
		LogUtil.Log(LogTag, "find natesR: " + natesR);

		shoulderL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "shoulder-L");
		LogUtil.Log(LogTag, "find shoulderL: " + shoulderL);
		shoulderR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "shoulder-R");
		LogUtil.Log(LogTag, "find shoulderR: " + shoulderR);
		
		upperarmL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "arm_upper-L");
		LogUtil.Log(LogTag, "find upperarmL: " + upperarmL);
		// Each limb's width slider scales only local Y, so only that axis is recorded.
		if (upperarmL != null) {
			armLWidthOriginScale = upperarmL.localScale.y;
		}
		upperarmR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "arm_upper-R");
		LogUtil.Log(LogTag, "find upperarmR: " + upperarmR);
		if (upperarmR != null) {
			armRWidthOriginScale = upperarmR.localScale.y;
		}
		forearmL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "arm_front-L");
		LogUtil.Log(LogTag, "find forearmL: " + forearmL);
		if (forearmL != null) {
			forearmLWidthOriginScale = forearmL.localScale.y;
		}
		forearmR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "arm_front-R");
		LogUtil.Log(LogTag, "find forearmR: " + forearmR);
		if (forearmR != null) {
			forearmRWidthOriginScale = forearmR.localScale.y;
		}
		handL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "hand-L");
		LogUtil.Log(LogTag, "find handL: " + handL);
		if (handL != null) {
			wristLWidthOriginScale = handL.localScale.y;
		}
		handR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "hand-R");
		LogUtil.Log(LogTag, "find handR: " + handR);
		if (handR != null) {
			wristRWidthOriginScale = handR.localScale.y;
		}

		neckupL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "neckup-L");
		LogUtil.Log(LogTag, "find neckupL: " + neckupL);
		neckupR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "neckup-R");
		LogUtil.Log(LogTag, "find neckupR: " + neckupR);

		thighL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "thigh-L");
		LogUtil.Log(LogTag, "find thighL: " + thighL);
		if (thighL != null) {
			thighLWidthOriginScale = thighL.localScale.y;
		}
		thighR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "thigh-R");
		LogUtil.Log(LogTag, "find thighR: " + thighR);
		if (thighR != null) {
			thighRWidthOriginScale = thighR.localScale.y;
		}
		crusL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "crus-L");
		LogUtil.Log(LogTag, "find crusL: " + crusL);
		if (crusL != null) {
			crusLWidthOriginScale = crusL.localScale.y;
		}
		crusR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "crus-R");
		LogUtil.Log(LogTag, "find crusR: " + crusR);
		if (crusR != null) {
			crusRWidthOriginScale = crusR.localScale.y;
		}
		footL = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "foot-L");
		LogUtil.Log(LogTag, "find footL: " + footL);
		if (footL != null) {
			footLWidthOriginScale = footL.localScale.y;
		}
		footR = U3DUtils.FindChildRecursivelyEqualsName(tryonObject.transform, "foot-R");
		LogUtil.Log(LogTag, "find footR: " + footR);
		if (footR != null) {
			footRWidthOriginScale = footR.localScale.y;
		}
		
		// GetComponentsInChildren also returns tryonObject's own renderer. Reading r.material
		// gives each renderer its own material instance, so the shader swap and the later SetFloat
		// calls affect this item only.
		childrenRenderers = tryonObject.GetComponentsInChildren<Renderer>();
		if (childrenRenderers != null && childrenRenderers.Length > 0) {
			foreach (Renderer r in childrenRenderers) {
				String mn = r.material.name;
				String sn = r.material.shader.name;
				if (defaultShaderNames != null && defaultShaderNames.Length > 0) {
					for (int i = 0; i < defaultShaderNames.Length; ++i) {
						// Shader names are compared exactly and case-sensitively.
						if (sn.Equals(defaultShaderNames[i])) {
							r.material.shader = defaultShaders[i];
						}
					}
				}
			}
			// Runs only when the item has renderers. It replaces the materials whose names match
			// the patterns in changeMaterialToImpl and notifies the host.
			changeMaterialToImpl(Consts.MATERIAL_WHITE_KGOLD);
		}

		// Must run before the first LateUpdate applies the scale slider, because it may change
		// ScaleLimit.
		InitParamsRange();

		// Reset only sets fields, except for X and Y; the bones and the other transform values
		// change on the next LateUpdate.
		Reset();

		// Clears any overlay left from before and hides the depth buttons. Each upper arm and
		// thigh is then pinned in Z to its default side.
		CloseIK();
		updateLeftArmIKDepth();
		updateRightArmIKDepth();
		updateLeftLegIKDepth();
		updateRightLegIKDepth();

		// While ReadFrom is in progress, read sets the layer itself once the stored pose is
		// applied.
		if (!mIsReading) {
			U3DUtils.SetLayerRecursively(tryonObject.transform, layerName);
		}

		isStarted = true;
		LogUtil.Log(LogTag, "OnStarted..." + Time.realtimeSinceStartup);
	}

	/// <summary>
	/// Removes the IK lines, marks and buttons so they do not outlive the item.
	/// </summary>
	void OnDestroy() {
		LogUtil.Log(LogTag, "OnDestroy...");
		CloseIK();
	}
	
	/// <summary>
	/// Empty; all per-frame work runs in LateUpdate.
	/// </summary>
	void Update() {
	}

	/// <summary>
	/// Per-frame work in this order: redraw the IK lines from the marks' current positions, apply
	/// every slider or image value that differs from its mirror, pin the arm and leg depths, then
	/// align the shadow. A value written anywhere else takes effect here, at most one frame later.
	/// </summary>
	void LateUpdate() {
		if (isIKState) {
			try {
				// The IK bone set decides how many marks each line joins. A set not listed in a
				// switch leaves that line's points as they were.
				int bones = Config.GetIKOfType(type);
				if (BodyLine != null) {
					// Trousers and skirts draw only the lower spine from body2 to body. All other
					// sets join collar, body3, body2 and body.
					switch (bones) {
						case Config.IK_Trousers_Long:
						case Config.IK_Trousers_Short:
						case Config.IK_Skirt:
							BodyLine.SetVertexCount(2);
							BodyLine.SetPosition(0, body2Mark.transform.position);
							BodyLine.SetPosition(1, bodyMark.transform.position);
							break;
						default:
							BodyLine.SetVertexCount(4);
							BodyLine.SetPosition(0, collarMark.transform.position);
							BodyLine.SetPosition(1, body3Mark.transform.position);
							BodyLine.SetPosition(2, body2Mark.transform.position);
							BodyLine.SetPosition(3, bodyMark.transform.position);
							break;
					}
				}

				// Each shoulder line is a triangle from body3 through the upper-arm mark to body2.
				if (ShoulderLLine != null) {
					ShoulderLLine.SetVertexCount(3);
					ShoulderLLine.SetPosition(0, body3Mark.transform.position);
					ShoulderLLine.SetPosition(1, upperarmLMark.transform.position);
					ShoulderLLine.SetPosition(2, body2Mark.transform.position);
				}
				if (ShoulderRLine != null) {
					ShoulderRLine.SetVertexCount(3);
					ShoulderRLine.SetPosition(0, body3Mark.transform.position);
					ShoulderRLine.SetPosition(1, upperarmRMark.transform.position);
					ShoulderRLine.SetPosition(2, body2Mark.transform.position);
				}

				// Long and bat sleeves reach the hand mark. Short sleeves stop at the forearm
				// mark, and sleeveless sets have no arm line.
				if (ArmLLine != null) {
					switch (bones) {
						case Config.IK_Jumpsuits_Longsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Batsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Longsleeve_Shorttrousers:
						case Config.IK_Jumpsuits_Batsleeve_Shorttrousers:
						case Config.IK_Sleeve_Long:
						case Config.IK_Sleeve_Bat:
						case Config.IK_Dress_Sleeve_Long:
						case Config.IK_Dress_Sleeve_Bat:
							ArmLLine.SetVertexCount(3);
							ArmLLine.SetPosition(0, handLMark.transform.position);
							ArmLLine.SetPosition(1, forearmLMark.transform.position);
							ArmLLine.SetPosition(2, upperarmLMark.transform.position);
							break;
						case Config.IK_Jumpsuits_Shortsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Shortsleeve_Shorttrousers:
						case Config.IK_Sleeve_Short:
						case Config.IK_Dress_Sleeve_Short:
							ArmLLine.SetVertexCount(2);
							ArmLLine.SetPosition(0, forearmLMark.transform.position);
							ArmLLine.SetPosition(1, upperarmLMark.transform.position);
							break;
					}
				}
				
				if (ArmRLine != null) {
					switch (bones) {
						case Config.IK_Jumpsuits_Longsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Batsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Longsleeve_Shorttrousers:
						case Config.IK_Jumpsuits_Batsleeve_Shorttrousers:
						case Config.IK_Sleeve_Long:
						case Config.IK_Sleeve_Bat:
						case Config.IK_Dress_Sleeve_Long:
						case Config.IK_Dress_Sleeve_Bat:
							ArmRLine.SetVertexCount(3);
							ArmRLine.SetPosition(0, handRMark.transform.position);
							ArmRLine.SetPosition(1, forearmRMark.transform.position);
							ArmRLine.SetPosition(2, upperarmRMark.transform.position);
							break;
						case Config.IK_Jumpsuits_Shortsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Shortsleeve_Shorttrousers:
						case Config.IK_Sleeve_Short:
						case Config.IK_Dress_Sleeve_Short:
							ArmRLine.SetVertexCount(2);
							ArmRLine.SetPosition(0, forearmRMark.transform.position);
							ArmRLine.SetPosition(1, upperarmRMark.transform.position);
							break;
					}
				}

				// Tops, skirts and dresses draw only thigh to body. Short trousers add the crus
				// mark, and long trousers add the foot mark as well.
				if (LegLLine != null) {
					switch (bones) {
						case Config.IK_Sleeve_Long:
						case Config.IK_Sleeve_Short:
						case Config.IK_Sleeve_Bat:
						case Config.IK_Sleeve_None:
						case Config.IK_Skirt:
						case Config.IK_Dress_Sleeve_Long:
						case Config.IK_Dress_Sleeve_Short:
						case Config.IK_Dress_Sleeve_Bat:
						case Config.IK_Dress_Sleeve_None:
							LegLLine.SetVertexCount(2);
							LegLLine.SetPosition(0, thighLMark.transform.position);
							LegLLine.SetPosition(1, bodyMark.transform.position);
							break;
						case Config.IK_Trousers_Short:
						case Config.IK_Jumpsuits_Longsleeve_Shorttrousers:
						case Config.IK_Jumpsuits_Shortsleeve_Shorttrousers:
						case Config.IK_Jumpsuits_Sleeveless_Shorttrousers:
						case Config.IK_Jumpsuits_Batsleeve_Shorttrousers:
							LegLLine.SetVertexCount(3);
							LegLLine.SetPosition(0, crusLMark.transform.position);
							LegLLine.SetPosition(1, thighLMark.transform.position);
							LegLLine.SetPosition(2, bodyMark.transform.position);
							break;
						case Config.IK_Trousers_Long:
						case Config.IK_Jumpsuits_Longsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Shortsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Sleeveless_Longtrousers:
						case Config.IK_Jumpsuits_Batsleeve_Longtrousers:
							LegLLine.SetVertexCount(4);
							LegLLine.SetPosition(0, footLMark.transform.position);
							LegLLine.SetPosition(1, crusLMark.transform.position);
							LegLLine.SetPosition(2, thighLMark.transform.position);
							LegLLine.SetPosition(3, bodyMark.transform.position);
							break;
					}
				}
				
				if (LegRLine != null) {
					switch (bones) {
						case Config.IK_Sleeve_Long:
						case Config.IK_Sleeve_Short:
						case Config.IK_Sleeve_Bat:
						case Config.IK_Sleeve_None:
						case Config.IK_Skirt:
						case Config.IK_Dress_Sleeve_Long:
						case Config.IK_Dress_Sleeve_Short:
						case Config.IK_Dress_Sleeve_Bat:
						case Config.IK_Dress_Sleeve_None:
							LegRLine.SetVertexCount(2);
							LegRLine.SetPosition(0, thighRMark.transform.position);
							LegRLine.SetPosition(1, bodyMark.transform.position);
							break;
						case Config.IK_Trousers_Short:
						case Config.IK_Jumpsuits_Longsleeve_Shorttrousers:
						case Config.IK_Jumpsuits_Shortsleeve_Shorttrousers:
						case Config.IK_Jumpsuits_Sleeveless_Shorttrousers:
						case Config.IK_Jumpsuits_Batsleeve_Shorttrousers:
							LegRLine.SetVertexCount(3);
							LegRLine.SetPosition(0, crusRMark.transform.position);
							LegRLine.SetPosition(1, thighRMark.transform.position);
							LegRLine.SetPosition(2, bodyMark.transform.position);
							break;
						case Config.IK_Trousers_Long:
						case Config.IK_Jumpsuits_Longsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Shortsleeve_Longtrousers:
						case Config.IK_Jumpsuits_Sleeveless_Longtrousers:
						case Config.IK_Jumpsuits_Batsleeve_Longtrousers:
							LegRLine.SetVertexCount(4);
							LegRLine.SetPosition(0, footRMark.transform.position);
							LegRLine.SetPosition(1, crusRMark.transform.position);
							LegRLine.SetPosition(2, thighRMark.transform.position);
							LegRLine.SetPosition(3, bodyMark.transform.position);
							break;
					}
				}

				// The necklace line is a V from the left neck-up mark down to the bottom mark and
				// up to the right one.
				if (NecklaceLine != null) {
					NecklaceLine.SetVertexCount(3);
					NecklaceLine.SetPosition(0, neckupLMark.transform.position);
					NecklaceLine.SetPosition(1, neckBottomMark.transform.position);
					NecklaceLine.SetPosition(2, neckupRMark.transform.position);
				}

			} catch (Exception ex) {
				// An exception here, such as a mark that no longer exists, is logged and ends the
				// line drawing for this frame only; the slider work below still runs.
				LogUtil.LogException(ex);
			}
		}
		


		if (tryonObject != null) {
			// Clamping writes back into the public field, so an out-of-range value from a gesture
			// or a caller settles within -1..1.
			scaleSliderValue = clampSliderValue(scaleSliderValue);
			if (mScaleSliderValue != scaleSliderValue) {
				mScaleSliderValue = scaleSliderValue;
				// With ScaleLimit 0.5..2, slider 0.5 gives 1.5 and slider -0.5 gives 0.75. The
				// result multiplies OriginScale, so repeated changes do not compound.
				mScaleValue = convertSliderToScale(mScaleSliderValue, ScaleLimit);
				tryonObject.transform.localScale = OriginScale * mScaleValue;

				// Clothes types also copy the value into the first entry of the shared clothes
				// model.
				if (Config.IsClothesType(type)) {
					CombineTryonController.CommonClothesModel.scaleSliderValue[0] = scaleSliderValue;
				}

				// The host receives the slider as a percent; for example, slider 0.5 reports 75.
				notifyTryonObjectAttributeChanged(Consts.attr_scale, mScaleSliderValue);
			}
			// Recomputed on every frame from the world scale, so it also includes any scale from
			// parent transforms.
			mScaleValue = tryonObject.transform.lossyScale.x / OriginScale.x;

			rotateZSliderValue = clampSliderValue(rotateZSliderValue);
			if (mRotateZSliderValue != rotateZSliderValue) {
				mRotateZSliderValue = rotateZSliderValue;
				// Slider 0.5 with factor 180 gives 90 degrees, so Z becomes the starting Z minus
				// 90. The other two axes keep their current world values.
				float rotateAngle = mRotateZSliderValue * rotateZFactor;
				Vector3 r = tryonObject.transform.rotation.eulerAngles;
				tryonObject.transform.rotation = Quaternion.Euler(
					r.x, r.y, OriginRotation.z - rotateAngle);

				if (Config.IsClothesType(type)) {
					CombineTryonController.CommonClothesModel.rotateZSliderValue[0] = rotateZSliderValue;
				}

				notifyTryonObjectAttributeChanged(Consts.attr_z_rotate, mRotateZSliderValue);
			}
			rotateYSliderValue = clampSliderValue(rotateYSliderValue);
			if (mRotateYSliderValue != rotateYSliderValue) {
				mRotateYSliderValue = rotateYSliderValue;
				// Y subtracts its angle from the start value while X below adds its angle. With
				// the default factors of 60, slider 0.5 turns Y by -30 and X by +30 from the
				// start.
				float rotateAngle = mRotateYSliderValue * rotateYFactor;
				Vector3 r = tryonObject.transform.rotation.eulerAngles;
				tryonObject.transform.rotation = Quaternion.Euler(
					r.x, OriginRotation.y - rotateAngle, r.z);

				if (Config.IsClothesType(type)) {
					CombineTryonController.CommonClothesModel.rotateYSliderValue[0] = rotateYSliderValue;
				}

				notifyTryonObjectAttributeChanged(Consts.attr_y_rotate, mRotateYSliderValue);
			}
			rotateXSliderValue = clampSliderValue(rotateXSliderValue);
			if (mRotateXSliderValue != rotateXSliderValue) {
				mRotateXSliderValue = rotateXSliderValue;
				float rotateAngle = mRotateXSliderValue * rotateXFactor;
				Vector3 r = tryonObject.transform.rotation.eulerAngles;
				tryonObject.transform.rotation = Quaternion.Euler(
					OriginRotation.x + rotateAngle, r.y, r.z);

				if (Config.IsClothesType(type)) {
					CombineTryonController.CommonClothesModel.rotateXSliderValue[0] = rotateXSliderValue;
				}

				notifyTryonObjectAttributeChanged(Consts.attr_x_rotate, mRotateXSliderValue);
			}

			// The image amounts go to every child material as shader values once one of them changes.
			if (mImageAlphaAmount != imageAlphaAmount || mImageBrightnessAmount != imageBrightnessAmount ||
				mImageSaturationAmount != imageSaturationAmount || mImageContrastAmount != imageContrastAmount) {
				// All four mirrors are refreshed together, so a change to any one value re-sends
				// all four to every material.
				mImageAlphaAmount = imageAlphaAmount;
				mImageBrightnessAmount = imageBrightnessAmount;
				mImageSaturationAmount = imageSaturationAmount;
				mImageContrastAmount = imageContrastAmount;
				foreach (Renderer r in childrenRenderers) {
					r.material.SetFloat("_AlphaAmount", mImageAlphaAmount);
					r.material.SetFloat("_BrightnessAmount", mImageBrightnessAmount);
					r.material.SetFloat("_SaturationAmount", mImageSaturationAmount);
					r.material.SetFloat("_ContrastAmount", mImageContrastAmount);
				}
			}

			// Body sliders turn, move or widen their bones from each bone's first pose. A length or
			// width slider moves the bone its IK mark follows, along that bone, as the drags measure
			// it. The spine and the right side turn clockwise for a positive slider, as the item's Z
			// slider does; the left side and the neck, whose drags count the other way round in
			// changeIKRotateSlider, turn anticlockwise, so each handle follows the finger.
			if (bodySliderChanged(Consts.attr_body3_rotate, ref body3RotateSliderValue, ref mBody3RotateSliderValue)) {
				rotateBone(body3, -mBody3RotateSliderValue * body3RotateFactor);
			}
			if (bodySliderChanged(Consts.attr_body2_rotate, ref body2RotateSliderValue, ref mBody2RotateSliderValue)) {
				rotateBone(body2, -mBody2RotateSliderValue * body2RotateFactor);
			}
			if (bodySliderChanged(Consts.attr_body_rotate, ref bodyRotateSliderValue, ref mBodyRotateSliderValue)) {
				rotateBone(body, -mBodyRotateSliderValue * bodyRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_body2_length, ref body2LengthSliderValue, ref mBody2LengthSliderValue)) {
				// Length sliders move body2 and body along their parent's +Y from their starting
				// positions; slider 1 moves 0.04 units and slider -1 moves -0.04.
				moveBone(body2, Vector3.up, mBody2LengthSliderValue * body2LengthFactor);
			}
			if (bodySliderChanged(Consts.attr_body_length, ref bodyLengthSliderValue, ref mBodyLengthSliderValue)) {
				moveBone(body, Vector3.up, mBodyLengthSliderValue * bodyLengthFactor);
			}
			if (bodySliderChanged(Consts.attr_neck_width, ref neckWidthSliderValue, ref mNeckWidthSliderValue)) {
				// Width scales the collar's Y and height scales its X, each from the value Start
				// recorded. With the default limits, slider -1 halves the axis and slider 1
				// doubles it.
				scaleBone(collar, 1, neckWidthOriginScale * convertSliderToScale(mNeckWidthSliderValue, neckWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_neck_height, ref neckHeightSliderValue, ref mNeckHeightSliderValue)) {
				scaleBone(collar, 0, neckHeightOriginScale * convertSliderToScale(mNeckHeightSliderValue, neckHeightScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_neck_rotate, ref neckRotateSliderValue, ref mNeckRotateSliderValue)) {
				// The neck turns by +slider × 45 degrees, the opposite sign from the spine above.
				rotateBone(collar, mNeckRotateSliderValue * neckRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_chest_width, ref chestWidthSliderValue, ref mChestWidthSliderValue)) {
				// Both chest bones move the same distance from their starting positions, chest-L
				// along +X and chest-R along -X, in their parents' space; slider 1 moves each by
				// 0.04. The waist pair below works the same way.
				moveBone(chestL, Vector3.right, mChestWidthSliderValue * chestWidthFactor);
				moveBone(chestR, Vector3.left, mChestWidthSliderValue * chestWidthFactor);
			}
			if (bodySliderChanged(Consts.attr_waist_width, ref waistWidthSliderValue, ref mWaistWidthSliderValue)) {
				moveBone(waistL, Vector3.right, mWaistWidthSliderValue * waistWidthFactor);
				moveBone(waistR, Vector3.left, mWaistWidthSliderValue * waistWidthFactor);
			}
			if (bodySliderChanged(Consts.attr_necklace_width, ref necklaceWidthSliderValue, ref mNecklaceWidthSliderValue)) {
				// Slider 1 moves neck-up-L 0.1 units along +X and neck-up-R 0.1 units along -X.
				moveBone(neckupL, Vector3.right, mNecklaceWidthSliderValue * necklaceWidthFactor);
				moveBone(neckupR, Vector3.left, mNecklaceWidthSliderValue * necklaceWidthFactor);
			}
			if (bodySliderChanged(Consts.attr_nates_l_width, ref natesLWidthSliderValue, ref mNatesLWidthSliderValue)) {
				// A zero direction moves the thigh along its own offset from its parent. For
				// example, offset (0.3, -0.4) and slider 1 move it by 0.04 × (0.6, -0.8).
				moveBone(thighL, Vector3.zero, mNatesLWidthSliderValue * natesWidthFactor);
			}
			if (bodySliderChanged(Consts.attr_nates_r_width, ref natesRWidthSliderValue, ref mNatesRWidthSliderValue)) {
				moveBone(thighR, Vector3.zero, mNatesRWidthSliderValue * natesWidthFactor);
			}
			if (bodySliderChanged(Consts.attr_shoulder_l_width, ref shoulderLWidthSliderValue, ref mShoulderLWidthSliderValue)) {
				// Shoulder width moves the upper-arm bone along its own offset, which is also the
				// point the upper-arm IK mark follows.
				moveBone(upperarmL, Vector3.zero, mShoulderLWidthSliderValue * shoulderWidthFactor);
			}
			if (bodySliderChanged(Consts.attr_shoulder_r_width, ref shoulderRWidthSliderValue, ref mShoulderRWidthSliderValue)) {
				moveBone(upperarmR, Vector3.zero, mShoulderRWidthSliderValue * shoulderWidthFactor);
			}
			if (bodySliderChanged(Consts.attr_shoulder_l_height, ref shoulderLHeightSliderValue, ref mShoulderLHeightSliderValue)) {
				// Shoulder height moves the shoulder bone along its parent's +Y.
				moveBone(shoulderL, Vector3.up, mShoulderLHeightSliderValue * shoulderHeightFactor);
			}
			if (bodySliderChanged(Consts.attr_shoulder_r_height, ref shoulderRHeightSliderValue, ref mShoulderRHeightSliderValue)) {
				moveBone(shoulderR, Vector3.up, mShoulderRHeightSliderValue * shoulderHeightFactor);
			}
			if (bodySliderChanged(Consts.attr_shoulder_l_rotate, ref shoulderLRotateSliderValue, ref mShoulderLRotateSliderValue)) {
				// Left-side bones turn by +slider × factor and right-side bones by -slider ×
				// factor. This pairs with the opposite signs changeIKRotateSlider uses for each
				// side.
				rotateBone(shoulderL, mShoulderLRotateSliderValue * shoulderRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_shoulder_r_rotate, ref shoulderRRotateSliderValue, ref mShoulderRRotateSliderValue)) {
				rotateBone(shoulderR, -mShoulderRRotateSliderValue * shoulderRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_upperarm_l_rotate, ref upperarmLRotateSliderValue, ref mUpperarmLRotateSliderValue)) {
				rotateBone(upperarmL, mUpperarmLRotateSliderValue * upperarmRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_upperarm_r_rotate, ref upperarmRRotateSliderValue, ref mUpperarmRRotateSliderValue)) {
				rotateBone(upperarmR, -mUpperarmRRotateSliderValue * upperarmRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_upperarm_l_length, ref upperarmLLengthSliderValue, ref mUpperarmLLengthSliderValue)) {
				// Upper-arm length moves the forearm bone along its own offset from its parent;
				// slider 1 adds 0.1 units.
				moveBone(forearmL, Vector3.zero, mUpperarmLLengthSliderValue * upperarmLengthFactor);
			}
			if (bodySliderChanged(Consts.attr_upperarm_r_length, ref upperarmRLengthSliderValue, ref mUpperarmRLengthSliderValue)) {
				moveBone(forearmR, Vector3.zero, mUpperarmRLengthSliderValue * upperarmLengthFactor);
			}
			if (bodySliderChanged(Consts.attr_forearm_l_length, ref forearmLLengthSliderValue, ref mForearmLLengthSliderValue)) {
				// Forearm length moves the hand bone in the same way.
				moveBone(handL, Vector3.zero, mForearmLLengthSliderValue * forearmLengthFactor);
			}
			if (bodySliderChanged(Consts.attr_forearm_r_length, ref forearmRLengthSliderValue, ref mForearmRLengthSliderValue)) {
				moveBone(handR, Vector3.zero, mForearmRLengthSliderValue * forearmLengthFactor);
			}
			if (bodySliderChanged(Consts.attr_forearm_l_rotate, ref forearmLRotateSliderValue, ref mForearmLRotateSliderValue)) {
				rotateBone(forearmL, mForearmLRotateSliderValue * forearmRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_forearm_r_rotate, ref forearmRRotateSliderValue, ref mForearmRRotateSliderValue)) {
				rotateBone(forearmR, -mForearmRRotateSliderValue * forearmRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_arm_l_width, ref armLWidthSliderValue, ref mArmLWidthSliderValue)) {
				// Arm width scales the upper arm's local Y. For example, a starting Y of 1.2 and
				// slider 0.5 give 1.8.
				scaleBone(upperarmL, 1, armLWidthOriginScale * convertSliderToScale(mArmLWidthSliderValue, armWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_arm_r_width, ref armRWidthSliderValue, ref mArmRWidthSliderValue)) {
				scaleBone(upperarmR, 1, armRWidthOriginScale * convertSliderToScale(mArmRWidthSliderValue, armWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_forearm_l_width, ref forearmLWidthSliderValue, ref mForearmLWidthSliderValue)) {
				scaleBone(forearmL, 1, forearmLWidthOriginScale * convertSliderToScale(mForearmLWidthSliderValue, forearmWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_forearm_r_width, ref forearmRWidthSliderValue, ref mForearmRWidthSliderValue)) {
				scaleBone(forearmR, 1, forearmRWidthOriginScale * convertSliderToScale(mForearmRWidthSliderValue, forearmWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_wrist_l_width, ref wristLWidthSliderValue, ref mWristLWidthSliderValue)) {
				// Wrist width scales the hand bone's local Y.
				scaleBone(handL, 1, wristLWidthOriginScale * convertSliderToScale(mWristLWidthSliderValue, wristWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_wrist_r_width, ref wristRWidthSliderValue, ref mWristRWidthSliderValue)) {
				scaleBone(handR, 1, wristRWidthOriginScale * convertSliderToScale(mWristRWidthSliderValue, wristWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_thigh_l_width, ref thighLWidthSliderValue, ref mThighLWidthSliderValue)) {
				scaleBone(thighL, 1, thighLWidthOriginScale * convertSliderToScale(mThighLWidthSliderValue, thighWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_thigh_r_width, ref thighRWidthSliderValue, ref mThighRWidthSliderValue)) {
				scaleBone(thighR, 1, thighRWidthOriginScale * convertSliderToScale(mThighRWidthSliderValue, thighWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_crus_l_width, ref crusLWidthSliderValue, ref mCrusLWidthSliderValue)) {
				scaleBone(crusL, 1, crusLWidthOriginScale * convertSliderToScale(mCrusLWidthSliderValue, crusWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_crus_r_width, ref crusRWidthSliderValue, ref mCrusRWidthSliderValue)) {
				scaleBone(crusR, 1, crusRWidthOriginScale * convertSliderToScale(mCrusRWidthSliderValue, crusWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_foot_l_width, ref footLWidthSliderValue, ref mFootLWidthSliderValue)) {
				scaleBone(footL, 1, footLWidthOriginScale * convertSliderToScale(mFootLWidthSliderValue, footWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_foot_r_width, ref footRWidthSliderValue, ref mFootRWidthSliderValue)) {
				scaleBone(footR, 1, footRWidthOriginScale * convertSliderToScale(mFootRWidthSliderValue, footWidthScaleLimit));
			}
			if (bodySliderChanged(Consts.attr_thigh_l_rotate, ref thighLRotateSliderValue, ref mThighLRotateSliderValue)) {
				rotateBone(thighL, mThighLRotateSliderValue * thighRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_thigh_r_rotate, ref thighRRotateSliderValue, ref mThighRRotateSliderValue)) {
				rotateBone(thighR, -mThighRRotateSliderValue * thighRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_thigh_l_length, ref thighLLengthSliderValue, ref mThighLLengthSliderValue)) {
				// Thigh length moves the crus bone along its own offset, and crus length below
				// moves the foot.
				moveBone(crusL, Vector3.zero, mThighLLengthSliderValue * thighLengthFactor);
			}
			if (bodySliderChanged(Consts.attr_thigh_r_length, ref thighRLengthSliderValue, ref mThighRLengthSliderValue)) {
				moveBone(crusR, Vector3.zero, mThighRLengthSliderValue * thighLengthFactor);
			}
			if (bodySliderChanged(Consts.attr_crus_l_rotate, ref crusLRotateSliderValue, ref mCrusLRotateSliderValue)) {
				rotateBone(crusL, mCrusLRotateSliderValue * crusRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_crus_r_rotate, ref crusRRotateSliderValue, ref mCrusRRotateSliderValue)) {
				rotateBone(crusR, -mCrusRRotateSliderValue * crusRotateFactor);
			}
			if (bodySliderChanged(Consts.attr_crus_l_length, ref crusLLengthSliderValue, ref mCrusLLengthSliderValue)) {
				moveBone(footL, Vector3.zero, mCrusLLengthSliderValue * crusLengthFactor);
			}
			if (bodySliderChanged(Consts.attr_crus_r_length, ref crusRLengthSliderValue, ref mCrusRLengthSliderValue)) {
				moveBone(footR, Vector3.zero, mCrusRLengthSliderValue * crusLengthFactor);
			}
		}
		
		// Runs on every frame after the sliders, so the upper arms and thighs stay 0.1 on their
		// chosen side of the item's Z even after the item itself moves in Z.
		updateLeftArmIKDepth();
		updateRightArmIKDepth();
		updateLeftLegIKDepth();
		updateRightLegIKDepth();

		// The shadow takes only the item's world Z angle and then turns 90 degrees about its local
		// -X axis, so the item's X and Y rotations do not tilt it.
		if (shadow != null) {
			float angle = tryonObject.transform.rotation.eulerAngles.z;
			shadow.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
			shadow.Rotate(Vector3.left, 90, Space.Self);
		}
	}
	
	/// <summary>
	/// Fades the image alpha from 1 to 0 over about one second of real time, then calls back with
	/// tryonObject. LateUpdate passes each new value to the materials.
	/// </summary>
	public void StartAddAnimation(onAnimationFinished callback) {
		StartCoroutine(addAnimationCoroutine(callback));
	}
	private IEnumerator addAnimationCoroutine(onAnimationFinished callback) {
		float timestamp = Time.realtimeSinceStartup;
		imageAlphaAmount = 1.0f;
		
		// Waiting to the end of the frame gives LateUpdate a chance to apply alpha 1 before the
		// ramp starts.
		yield return new WaitForEndOfFrame();
		
		while (imageAlphaAmount > 0.0f) {
			// Alpha is 1 minus the elapsed seconds, so 0.25 s in gives 0.75. The loop stops on the
			// first frame that reaches 0, so the last value is at or below 0. Real time is used,
			// so Time.timeScale does not slow the ramp.
			imageAlphaAmount = 1.0f - (Time.realtimeSinceStartup - timestamp);
			yield return new WaitForEndOfFrame();
		}
		LogUtil.Log(LogTag, "addAnimation finished.");
		
		if (callback != null) {
			callback(tryonObject);
		}
	}
	
	/// <summary>
	/// Raises the image alpha from 0 to 1 over about one second of real time, then calls back with
	/// tryonObject.
	/// </summary>
	public void StartRemoveAnimation(onAnimationFinished callback) {
		StartCoroutine(removeAnimationCoroutine(callback));
	}
	private IEnumerator removeAnimationCoroutine(onAnimationFinished callback) {
		float timestamp = Time.realtimeSinceStartup;
		imageAlphaAmount = 0.0f;
		
		yield return new WaitForEndOfFrame();
		
		while (imageAlphaAmount < 1.0f) {
			// Alpha equals the elapsed seconds. The loop stops on the first value at or above 1,
			// so the last value may slightly exceed 1.
			imageAlphaAmount = (Time.realtimeSinceStartup - timestamp);
			yield return new WaitForEndOfFrame();
		}
		LogUtil.Log(LogTag, "removeAnimation finished.");
		
		if (callback != null) {
			callback(tryonObject);
		}
	}

	/// <summary>
	/// Reports one attribute to the host as a percent. Image attributes ignore value and read their
	/// public field: alpha is mapped over 0..1 and the others over 0..2, so brightness 1.0 gives
	/// 50. Every other attribute treats value as a slider, so -1 gives 0, 0 gives 50 and 1 gives
	/// 100. Nothing is sent when no PlatformMessageHandler exists.
	/// </summary>
	private void notifyTryonObjectAttributeChanged(String attr, float value) {
		if (PlatformMessageHandler.instance != null) {
			float percent = 0;
			switch (attr) {
			case Consts.attr_alpha:
				percent = convertAmountToPercent(imageAlphaAmount, 0, 1);
				break;
			case Consts.attr_brightness:
				percent = convertAmountToPercent(imageBrightnessAmount, 0, 2);
				break;
			case Consts.attr_saturation:
				percent = convertAmountToPercent(imageSaturationAmount, 0, 2);
				break;
			case Consts.attr_contrast:
				percent = convertAmountToPercent(imageContrastAmount, 0, 2);
				break;
			default:
				percent = convertSliderToPercent(value);
				break;
			}
			PlatformMessageHandler.instance.CallOnTryonObjectAttributeChanged(attr, percent);
		}
	}

	/// <summary>
	/// Sends the current public value of one attribute on request, rather than waiting for a
	/// change. A value written since the last LateUpdate is sent before clamping, so slider 1.2
	/// would report 110. An unknown name sends nothing.
	/// </summary>
	public void NotifyTryonObjectAttribute(String attr) {
		switch (attr) {
		case Consts.attr_alpha:
			notifyTryonObjectAttributeChanged(attr, imageAlphaAmount);
			break;
		case Consts.attr_brightness:
			notifyTryonObjectAttributeChanged(attr, imageBrightnessAmount);
			break;
		case Consts.attr_saturation:
			notifyTryonObjectAttributeChanged(attr, imageSaturationAmount);
			break;
		case Consts.attr_contrast:
			notifyTryonObjectAttributeChanged(attr, imageContrastAmount);
			break;

		case Consts.attr_scale:
			notifyTryonObjectAttributeChanged(attr, scaleSliderValue);
			break;

		case Consts.attr_z_rotate:
			notifyTryonObjectAttributeChanged(attr, rotateZSliderValue);
			break;
		case Consts.attr_y_rotate:
			notifyTryonObjectAttributeChanged(attr, rotateYSliderValue);
			break;
		case Consts.attr_x_rotate:
			notifyTryonObjectAttributeChanged(attr, rotateXSliderValue);
			break;

		case Consts.attr_body3_rotate:
			notifyTryonObjectAttributeChanged(attr, body3RotateSliderValue);
			break;
		case Consts.attr_body2_rotate:
			notifyTryonObjectAttributeChanged(attr, body2RotateSliderValue);
			break;
		case Consts.attr_body_rotate:
			notifyTryonObjectAttributeChanged(attr, bodyRotateSliderValue);
			break;
         case Consts.attr_body2_length:
			notifyTryonObjectAttributeChanged(attr, body2LengthSliderValue);
			break;
		case Consts.attr_body_length:
			notifyTryonObjectAttributeChanged(attr, bodyLengthSliderValue);
			break;

		case Consts.attr_neck_width:
			notifyTryonObjectAttributeChanged(attr, neckWidthSliderValue);
			break;
		case Consts.attr_neck_height:
			notifyTryonObjectAttributeChanged(attr, neckHeightSliderValue);
			break;
		case Consts.attr_neck_rotate:
			notifyTryonObjectAttributeChanged(attr, neckRotateSliderValue);
			break;

		case Consts.attr_shoulder_l_width:
			notifyTryonObjectAttributeChanged(attr, shoulderLWidthSliderValue);
			break;
		case Consts.attr_shoulder_r_width:
			notifyTryonObjectAttributeChanged(attr, shoulderRWidthSliderValue);
			break;
		case Consts.attr_shoulder_l_height:
			notifyTryonObjectAttributeChanged(attr, shoulderLHeightSliderValue);
			break;
	    case Consts.attr_shoulder_r_height:
			notifyTryonObjectAttributeChanged(attr, shoulderRHeightSliderValue);
			break;
		case Consts.attr_shoulder_l_rotate:
			notifyTryonObjectAttributeChanged(attr, shoulderLRotateSliderValue);
			break;
		case Consts.attr_shoulder_r_rotate:
			notifyTryonObjectAttributeChanged(attr, shoulderRRotateSliderValue);
			break;

        case Consts.attr_chest_width:
			notifyTryonObjectAttributeChanged(attr, chestWidthSliderValue);
			break;
        case Consts.attr_waist_width:
			notifyTryonObjectAttributeChanged(attr, waistWidthSliderValue);
			break;
        case Consts.attr_nates_l_width:
			notifyTryonObjectAttributeChanged(attr, natesLWidthSliderValue);
			break;
        case Consts.attr_nates_r_width:
			notifyTryonObjectAttributeChanged(attr, natesRWidthSliderValue);
			break;

        case Consts.attr_arm_l_width:
			notifyTryonObjectAttributeChanged(attr, armLWidthSliderValue);
			break;
        case Consts.attr_arm_r_width:
			notifyTryonObjectAttributeChanged(attr, armRWidthSliderValue);
			break;
        case Consts.attr_forearm_l_width:
			notifyTryonObjectAttributeChanged(attr, forearmLWidthSliderValue);
			break;
        case Consts.attr_forearm_r_width:
			notifyTryonObjectAttributeChanged(attr, forearmRWidthSliderValue);
			break;
        case Consts.attr_wrist_l_width:
			notifyTryonObjectAttributeChanged(attr, wristLWidthSliderValue);
			break;
        case Consts.attr_wrist_r_width:
			notifyTryonObjectAttributeChanged(attr, wristRWidthSliderValue);
			break;

        case Consts.attr_upperarm_l_length:
			notifyTryonObjectAttributeChanged(attr, upperarmLLengthSliderValue);
			break;
        case Consts.attr_upperarm_r_length:
			notifyTryonObjectAttributeChanged(attr, upperarmRLengthSliderValue);
			break;
        case Consts.attr_upperarm_l_rotate:
			notifyTryonObjectAttributeChanged(attr, upperarmLRotateSliderValue);
			break;
        case Consts.attr_upperarm_r_rotate:
			notifyTryonObjectAttributeChanged(attr, upperarmRRotateSliderValue);
			break;
        case Consts.attr_forearm_l_length:
			notifyTryonObjectAttributeChanged(attr, forearmLLengthSliderValue);
			break;
        case Consts.attr_forearm_r_length:
			notifyTryonObjectAttributeChanged(attr, forearmRLengthSliderValue);
			break;
        case Consts.attr_forearm_l_rotate:
			notifyTryonObjectAttributeChanged(attr, forearmLRotateSliderValue);
			break;
        case Consts.attr_forearm_r_rotate:
			notifyTryonObjectAttributeChanged(attr, forearmRRotateSliderValue);
			break;

        case Consts.attr_thigh_l_width:
			notifyTryonObjectAttributeChanged(attr, thighLWidthSliderValue);
			break;
        case Consts.attr_thigh_r_width:
			notifyTryonObjectAttributeChanged(attr, thighRWidthSliderValue);
			break;
        case Consts.attr_crus_l_width:
			notifyTryonObjectAttributeChanged(attr, crusLWidthSliderValue);
			break;
        case Consts.attr_crus_r_width:
			notifyTryonObjectAttributeChanged(attr, crusRWidthSliderValue);
			break;
        case Consts.attr_foot_l_width:
			notifyTryonObjectAttributeChanged(attr, footLWidthSliderValue);
			break;
        case Consts.attr_foot_r_width:
			notifyTryonObjectAttributeChanged(attr, footRWidthSliderValue);
			break;

        case Consts.attr_thigh_l_rotate:
			notifyTryonObjectAttributeChanged(attr, thighLRotateSliderValue);
			break;
        case Consts.attr_thigh_r_rotate:
			notifyTryonObjectAttributeChanged(attr, thighRRotateSliderValue);
			break;
        case Consts.attr_thigh_l_length:
			notifyTryonObjectAttributeChanged(attr, thighLLengthSliderValue);
			break;
        case Consts.attr_thigh_r_length:
			notifyTryonObjectAttributeChanged(attr, thighRLengthSliderValue);
			break;
        case Consts.attr_crus_l_rotate:
			notifyTryonObjectAttributeChanged(attr, crusLRotateSliderValue);
			break;
        case Consts.attr_crus_r_rotate:
			notifyTryonObjectAttributeChanged(attr, crusRRotateSliderValue);
			break;
        case Consts.attr_crus_l_length:
			notifyTryonObjectAttributeChanged(attr, crusLLengthSliderValue);
			break;
		case Consts.attr_crus_r_length:
			notifyTryonObjectAttributeChanged(attr, crusRLengthSliderValue);
			break;
		case Consts.attr_necklace_width:
			notifyTryonObjectAttributeChanged(attr, necklaceWidthSliderValue);
			break;
		}
	}
	
	/// <summary>
	/// Only necklaces and ornaments get a different range; other types keep the current ScaleLimit.
	/// For necklaces and ornaments, slider 1 scales the item to 5 times its start and slider -1 to
	/// 0.1 times.
	/// </summary>
	public void InitParamsRange() {
		int mainType = Config.GetMainType(type);
		switch (mainType) {
		case Config.Type_Necklace:
		case Config.Type_Ornament:
			ScaleLimit = new Vector2(0.1f, 5.0f);
			break;
		}
	}

	/// <summary>
	/// Returns the item to its recorded pose through the sliders. X and Y go straight back to
	/// OriginPosition, while scale, rotations, body and image values are set to their rest values
	/// and applied by the next LateUpdate. Bone moves and turns start from stored origins and
	/// widths from recorded scales, so zero restores each bone exactly.
	/// </summary>
	public void Reset() {
		tryonObject.transform.localPosition = 
			new Vector3(OriginPosition.x, OriginPosition.y, tryonObject.transform.localPosition.z);

		//此处不需要将alpha的值设置为1.0
		imageBrightnessAmount = 1.0f;
		imageContrastAmount = 1.0f;
		imageSaturationAmount = 1.0f;
		
		scaleSliderValue = 0.0f;
		rotateZSliderValue = 0.0f;
		rotateYSliderValue = 0.0f;
		rotateXSliderValue = 0.0f;
		
		body3RotateSliderValue = 0.0f;
		body2RotateSliderValue = 0.0f;
		bodyRotateSliderValue = 0.0f;
		body2LengthSliderValue = 0.0f;
		bodyLengthSliderValue = 0.0f;
		
		neckWidthSliderValue = 0.0f;
		neckHeightSliderValue = 0.0f;
		neckRotateSliderValue = 0.0f;
		chestWidthSliderValue = 0.0f;
		waistWidthSliderValue = 0.0f;
		natesLWidthSliderValue = 0.0f;
		natesRWidthSliderValue = 0.0f;
		shoulderLWidthSliderValue = 0.0f;
		shoulderRWidthSliderValue = 0.0f;
		shoulderLHeightSliderValue = 0.0f;
		shoulderRHeightSliderValue = 0.0f;
		shoulderLRotateSliderValue = 0.0f;
		shoulderRRotateSliderValue = 0.0f;
		
		upperarmLRotateSliderValue = 0.0f;
		upperarmRRotateSliderValue = 0.0f;
		upperarmLLengthSliderValue = 0.0f;
		upperarmRLengthSliderValue = 0.0f;
		forearmLLengthSliderValue = 0.0f;
		forearmRLengthSliderValue = 0.0f;
		forearmLRotateSliderValue = 0.0f;
		forearmRRotateSliderValue = 0.0f;
		
		armLWidthSliderValue = 0.0f;
		armRWidthSliderValue = 0.0f;
		forearmLWidthSliderValue = 0.0f;
		forearmRWidthSliderValue = 0.0f;
		wristLWidthSliderValue = 0.0f;
		wristRWidthSliderValue = 0.0f;
		
		thighLWidthSliderValue = 0.0f;
		thighRWidthSliderValue = 0.0f;
		crusLWidthSliderValue = 0.0f;
		crusRWidthSliderValue = 0.0f;
		footLWidthSliderValue = 0.0f;
		footRWidthSliderValue = 0.0f;
		
		thighLRotateSliderValue = 0.0f;
		thighRRotateSliderValue = 0.0f;
		crusLRotateSliderValue = 0.0f;
		crusRRotateSliderValue = 0.0f;
		
		thighLLengthSliderValue = 0.0f;
		thighRLengthSliderValue = 0.0f;
		crusLLengthSliderValue = 0.0f;
		crusRLengthSliderValue = 0.0f;

		necklaceWidthSliderValue = 0.0f;
	}

	/// <summary>
	/// 参数调整-“复位位”
	/// </summary>
	public void ResetPosition() {
		// Only X and Y come from OriginPosition; Z keeps its current value.
		tryonObject.transform.localPosition = 
			new Vector3(OriginPosition.x, OriginPosition.y, tryonObject.transform.localPosition.z);
	}
	/// <summary>
	/// 参数调整-“复位缩放”
	/// </summary>
	public void ResetScale() {
		// Takes effect in the next LateUpdate, which also reports the change to the host, because
		// the mirror then differs.
		scaleSliderValue = 0.0f;
	}
	/// <summary>
	/// 参数调整-“复位旋转”
	/// </summary>
	public void ResetRotate() {
		// The three axes reset together; LateUpdate rebuilds each one from OriginRotation.
		rotateZSliderValue = 0.0f;		
		rotateYSliderValue = 0.0f;		
		rotateXSliderValue = 0.0f;
	}
	/// <summary>
	/// 参数调整-“复位调色”
	/// </summary>
	public void ResetImage() {
		//此处不需要将alpha的值设置为1.0
		imageBrightnessAmount = 1.0f;
		// The values go to the materials on the next LateUpdate, because the image mirrors then
		// differ.
		imageContrastAmount = 1.0f;
		imageSaturationAmount = 1.0f;
	}

	/// <summary>
	/// Copies only what WriteTo stores (X and Y position, the scale slider and the three rotation
	/// sliders) through a one-entry ModelInfo; body and image values are not copied. The copy lands
	/// later, because ReadFrom runs as a coroutine.
	/// </summary>
	public void CopyFrom(TryonObjectManager other) {
		if (other == null) {
			LogUtil.LogWarning(LogTag, "CopyFrom other is null.");
			return;
		}

		ModelInfo model = new ModelInfo();
		model.makeAttributesArray(1);
		// makeAttributesArray(1) sizes the arrays for a single entry, so index 0 is the only slot.
		other.WriteTo(model, 0);
		ReadFrom(model, 0);
	}

	public void ReadFrom (ModelInfo model, int index) {
		try {
			// IsReading is set before the coroutine's first wait, so callers see it at once.
			mIsReading = true;
			StartCoroutine(read(model, index));
		} catch (Exception ex) {
			LogUtil.LogException(ex);
		}
	}

	/// <summary>
	/// Applies one stored entry in stages. Each stage waits until LateUpdate has taken over the
	/// values, and only then does it move the item to its layer and clear IsReading.
	/// </summary>
	private IEnumerator read(ModelInfo model, int index) {
		LogUtil.Log(LogTag, "read from model prepare: index=" + index);

		mIsReading = true;
		float timestamp = Time.realtimeSinceStartup;
		// Waiting for Start keeps Start's Reset from zeroing the sliders set below.
		while (!isStarted) {
			yield return new WaitForEndOfFrame();
		}

		LogUtil.Log(LogTag, "read from model start: index=" + index);

		float x = 0;
		// A missing array leaves that coordinate at 0.
		if (model.xPosition != null) {
			x = Convert.ToSingle(model.xPosition[index]);
		}
		float y = 0;
		if (model.yPosition != null) {
			y = Convert.ToSingle(model.yPosition[index]);
		}
		tryonObject.transform.localPosition =
			new Vector3(x, y, tryonObject.transform.localPosition.z);
		// The read position becomes the new rest position, so Reset and ResetPosition return here
		// afterwards.
		OriginPosition = tryonObject.transform.localPosition;

		if (model.scaleSliderValue != null) {
			scaleSliderValue = Convert.ToSingle(model.scaleSliderValue[index]);
		}
		// The loop ends on the frame LateUpdate mirrors the slider. An out-of-range stored value
		// also ends it, because the clamp rewrites the public field to match the mirror.
		while (mScaleSliderValue != scaleSliderValue) {
			yield return new WaitForEndOfFrame();
		}

		if (model.rotateZSliderValue != null) {
			rotateZSliderValue = Convert.ToSingle(model.rotateZSliderValue[index]);
		}
		if (model.rotateYSliderValue != null) {
			rotateYSliderValue = Convert.ToSingle(model.rotateYSliderValue[index]);
		}
		if (model.rotateXSliderValue != null) {
			rotateXSliderValue = Convert.ToSingle(model.rotateXSliderValue[index]);
		}
		// All three rotation mirrors must match before reading continues.
		while (mRotateXSliderValue != rotateXSliderValue ||
			mRotateYSliderValue != rotateYSliderValue ||
			mRotateZSliderValue != rotateZSliderValue) {
			yield return new WaitForEndOfFrame();
		}

		// Elapsed time since read began, including the waits for Start and LateUpdate.
		timestamp = Time.realtimeSinceStartup - timestamp;
		LogUtil.Log(LogTag, "read from model finished: time=" + timestamp);

		// Start skipped this step while reading, so the item joins its layer only once the stored
		// pose is in place.
		U3DUtils.SetLayerRecursively(tryonObject.transform, layerName);

		mIsReading = false;
	}

	/// <summary>
	/// Stores X and Y position and the public scale and rotation sliders at index, then returns the
	/// same model. The model's arrays must already hold that index.
	/// </summary>
	public ModelInfo WriteTo(ModelInfo model, int index) {
		LogUtil.Log(LogTag, "WriteTo: " + index + "; " + isStarted + "; " + tryonObject);
		model.xPosition[index] = tryonObject.transform.localPosition.x;
		model.yPosition[index] = tryonObject.transform.localPosition.y;
		model.scaleSliderValue[index] = scaleSliderValue;
		model.rotateZSliderValue[index] = rotateZSliderValue;
		model.rotateYSliderValue[index] = rotateYSliderValue;
		model.rotateXSliderValue[index] = rotateXSliderValue;
		return model;
	}

	/// <summary>
	/// Builds the IK overlay for the item's bone set: line renderers, marks bound to bones and,
	/// where the set has limbs, depth buttons placed beside the upper arms or shins. Existing
	/// overlay objects are reused. The null checks also treat destroyed objects as missing, because
	/// Unity's == reports them as null. The method then reports screen bounds to the host and turns
	/// on IK handling.
	/// </summary>
	public void OpenIK() {
		int bones = Config.GetIKOfType(type);
		LogUtil.Log(LogTag, "OpenIK, bones=" + bones);

		//close all
		CombineTryonController.instance.BtnIKArmDepthUpL.gameObject.SetActive(false);
		// All eight depth buttons start hidden. Only the cases below that bind buttons show one of
		// each pair again.
		CombineTryonController.instance.BtnIKArmDepthUpR.gameObject.SetActive(false);
		CombineTryonController.instance.BtnIKArmDepthDownL.gameObject.SetActive(false);
		CombineTryonController.instance.BtnIKArmDepthDownR.gameObject.SetActive(false);
		CombineTryonController.instance.BtnIKLegDepthUpL.gameObject.SetActive(false);
		CombineTryonController.instance.BtnIKLegDepthUpR.gameObject.SetActive(false);
		CombineTryonController.instance.BtnIKLegDepthDownL.gameObject.SetActive(false);
		CombineTryonController.instance.BtnIKLegDepthDownR.gameObject.SetActive(false);

		switch (bones) {
			// Necklace: only the two neck-up marks can be dragged. The bottom mark on body has its
			// collider off and just anchors the line.
			case Config.IK_Necklace:
				if (NecklaceLine == null) {
					NecklaceLine = makeLineRenderer("NecklaceLine");
				}
				if (neckupLMark == null) {
					neckupLMark = makeBonesMark("neckupLMark", true, neckupL);
				}
				if (neckupRMark == null) {
					neckupRMark = makeBonesMark("neckupRMark", true, neckupR);
				}
				if (neckBottomMark == null) {
					neckBottomMark = makeBonesMark("neckBottomMark", false, body);
				}
				break;
			// Dresses build the same overlay as tops. The None variant skips the arm lines and
			// forearm marks, and only long and bat sleeves get hand marks.
			case Config.IK_Dress_Sleeve_Long:
			case Config.IK_Dress_Sleeve_Short:
			case Config.IK_Dress_Sleeve_Bat:
			case Config.IK_Dress_Sleeve_None:
				//init
				if (BodyLine == null) {
					BodyLine = makeLineRenderer("BodyLine");
				}
				if (ShoulderLLine == null) {
					ShoulderLLine = makeLineRenderer("ShoulderLLine");
				}
				if (ShoulderRLine == null) {
					ShoulderRLine = makeLineRenderer("ShoulderRLine");
				}
				if (LegLLine == null) {
					LegLLine = makeLineRenderer("LegLLine");
				}
				if (LegRLine == null) {
					LegRLine = makeLineRenderer("LegRLine");
				}
				if (bones != Config.IK_Dress_Sleeve_None) {
					if (ArmLLine == null) {
						ArmLLine = makeLineRenderer("ArmLLine");
					}
					if (ArmRLine == null) {
						ArmRLine = makeLineRenderer("ArmRLine");
					}
				}
				if (body3Mark == null) {
					body3Mark = makeBonesMark("body3Mark", true, body3);
				}
				if (body2Mark == null) {
					body2Mark = makeBonesMark("body2Mark", true, body2);
				}
				if (bodyMark == null) {
					bodyMark = makeBonesMark("bodyMark", true, body);
				}
				if (collarMark == null) {
					collarMark = makeBonesMark("collarMark", true, collar_end);
				}
				if (thighLMark == null) {
					thighLMark = makeBonesMark("thighLMark", true, thighL);
				}
				if (thighRMark == null) {
					thighRMark = makeBonesMark("thighRMark", true, thighR);
				}

				if (bones == Config.IK_Dress_Sleeve_Long || 
					bones == Config.IK_Dress_Sleeve_Bat) {
					if (handLMark == null) {
						handLMark = makeBonesMark("handLMark", true, handL);
					}
					if (handRMark == null) {
						handRMark = makeBonesMark("handRMark", true, handR);
					}
				}
				if (bones != Config.IK_Dress_Sleeve_None) {
					if (forearmLMark == null) {
						forearmLMark = makeBonesMark("forearmLMark", true, forearmL);
					}
					if (forearmRMark == null) {
						forearmRMark = makeBonesMark("forearmRMark", true, forearmR);
					}
				}
				if (upperarmLMark == null) {
					upperarmLMark = makeBonesMark("upperarmLMark", true, upperarmL);
				}
				if (upperarmRMark == null) {
					upperarmRMark = makeBonesMark("upperarmRMark", true, upperarmR);
				}

				//open ik armdepth btns
				BindAroundToTarget atr;
				// Left buttons sit 0.15 to the right of the left upper arm and right buttons 0.15
				// to the left of the right one. Reset on the bind component runs before bindAround
				// is switched on.
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthUpL.gameObject);
				atr.bindTarget = upperarmL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;

				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthDownL.gameObject);
				atr.bindTarget = upperarmL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;

				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthUpR.gameObject);
				atr.bindTarget = upperarmR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;

				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthDownR.gameObject);
				atr.bindTarget = upperarmR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;

				// Shows one button of each pair, chosen by the current depth side.
				showLeftArmIKButton();
				showRightArmIKButton();
				break;
			case Config.IK_Sleeve_Long:
			case Config.IK_Sleeve_Short:
			case Config.IK_Sleeve_Bat:
			case Config.IK_Sleeve_None:
				//init
				if (BodyLine == null) {
					BodyLine = makeLineRenderer("BodyLine");
				}
				if (ShoulderLLine == null) {
					ShoulderLLine = makeLineRenderer("ShoulderLLine");
				}
				if (ShoulderRLine == null) {
					ShoulderRLine = makeLineRenderer("ShoulderRLine");
				}
				if (LegLLine == null) {
					LegLLine = makeLineRenderer("LegLLine");
				}
				if (LegRLine == null) {
					LegRLine = makeLineRenderer("LegRLine");
				}
				if (bones != Config.IK_Sleeve_None) {
					if (ArmLLine == null) {
						ArmLLine = makeLineRenderer("ArmLLine");
					}
					if (ArmRLine == null) {
						ArmRLine = makeLineRenderer("ArmRLine");
					}
				}
				if (body3Mark == null) {
					body3Mark = makeBonesMark("body3Mark", true, body3);
				}
				if (body2Mark == null) {
					body2Mark = makeBonesMark("body2Mark", true, body2);
				}
				if (bodyMark == null) {
					bodyMark = makeBonesMark("bodyMark", true, body);
				}
				if (collarMark == null) {
					collarMark = makeBonesMark("collarMark", true, collar_end);
				}
				if (thighLMark == null) {
					thighLMark = makeBonesMark("thighLMark", true, thighL);
				}
				if (thighRMark == null) {
					thighRMark = makeBonesMark("thighRMark", true, thighR);
				}
				
				if (bones == Config.IK_Sleeve_Long || 
					bones == Config.IK_Sleeve_Bat) {
					if (handLMark == null) {
						handLMark = makeBonesMark("handLMark", true, handL);
					}
					if (handRMark == null) {
						handRMark = makeBonesMark("handRMark", true, handR);
					}
				}
				if (bones != Config.IK_Sleeve_None) {
					if (forearmLMark == null) {
						forearmLMark = makeBonesMark("forearmLMark", true, forearmL);
					}
					if (forearmRMark == null) {
						forearmRMark = makeBonesMark("forearmRMark", true, forearmR);
					}
				}
				if (upperarmLMark == null) {
					upperarmLMark = makeBonesMark("upperarmLMark", true, upperarmL);
				}
				if (upperarmRMark == null) {
					upperarmRMark = makeBonesMark("upperarmRMark", true, upperarmR);
				}
				
				//open ik armdepth btns
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthUpL.gameObject);
				atr.bindTarget = upperarmL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthDownL.gameObject);
				atr.bindTarget = upperarmL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthUpR.gameObject);
				atr.bindTarget = upperarmR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthDownR.gameObject);
				atr.bindTarget = upperarmR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				showLeftArmIKButton();
				showRightArmIKButton();
				break;
			// Skirts get lines and marks but no depth buttons, so only spine and hip handles
			// appear.
			case Config.IK_Skirt:
				if (BodyLine == null) {
					BodyLine = makeLineRenderer("BodyLine");
				}
				if (LegLLine == null) {
					LegLLine = makeLineRenderer("LegLLine");
				}
				if (LegRLine == null) {
					LegRLine = makeLineRenderer("LegRLine");
				}
				
				if (body2Mark == null) {
					body2Mark = makeBonesMark("body2Mark", true, body2);
				}
				if (bodyMark == null) {
					bodyMark = makeBonesMark("bodyMark", true, body);
				}
				if (thighLMark == null) {
					thighLMark = makeBonesMark("thighLMark", true, thighL);
				}
				if (thighRMark == null) {
					thighRMark = makeBonesMark("thighRMark", true, thighR);
				}
				break;
			// Trousers get leg depth buttons bound to the shins, and long trousers add foot marks.
			case Config.IK_Trousers_Long:
			case Config.IK_Trousers_Short:
				if (BodyLine == null) {
					BodyLine = makeLineRenderer("BodyLine");
				}
				if (LegLLine == null) {
					LegLLine = makeLineRenderer("LegLLine");
				}
				if (LegRLine == null) {
					LegRLine = makeLineRenderer("LegRLine");
				}
				
				if (body2Mark == null) {
					body2Mark = makeBonesMark("body2Mark", true, body2);
				}
				if (bodyMark == null) {
					bodyMark = makeBonesMark("bodyMark", true, body);
				}
				if (thighLMark == null) {
					thighLMark = makeBonesMark("thighLMark", true, thighL);
				}
				if (thighRMark == null) {
					thighRMark = makeBonesMark("thighRMark", true, thighR);
				}
				if (crusLMark == null) {
					crusLMark = makeBonesMark("crusLMark", true, crusL);
				}
				if (crusRMark == null) {
					crusRMark = makeBonesMark("crusRMark", true, crusR);
				}
				if (bones == Config.IK_Trousers_Long) {
					if (footLMark == null) {
						footLMark = makeBonesMark("footLMark", true, footL);
					}
					if (footRMark == null) {
						footRMark = makeBonesMark("footRMark", true, footR);
					}
				}

				//open ik leg btns
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKLegDepthUpL.gameObject);
				atr.bindTarget = crusL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKLegDepthDownL.gameObject);
				atr.bindTarget = crusL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKLegDepthUpR.gameObject);
				atr.bindTarget = crusR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKLegDepthDownR.gameObject);
				atr.bindTarget = crusR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				showLeftLegIKButton();
				showRightLegIKButton();
				break;
			// Jumpsuits combine the top and trouser rules. Sleeveless sets skip arm lines and
			// forearm marks, long and bat sleeves add hands, and long trousers add feet. Both the
			// arm and the leg buttons are shown.
			case Config.IK_Jumpsuits_Longsleeve_Longtrousers:
			case Config.IK_Jumpsuits_Shortsleeve_Longtrousers:
			case Config.IK_Jumpsuits_Sleeveless_Longtrousers:
			case Config.IK_Jumpsuits_Batsleeve_Longtrousers:
			case Config.IK_Jumpsuits_Longsleeve_Shorttrousers:
			case Config.IK_Jumpsuits_Shortsleeve_Shorttrousers:
			case Config.IK_Jumpsuits_Sleeveless_Shorttrousers:
			case Config.IK_Jumpsuits_Batsleeve_Shorttrousers:
				//init
				if (BodyLine == null) {
					BodyLine = makeLineRenderer("BodyLine");
				}
				if (ShoulderLLine == null) {
					ShoulderLLine = makeLineRenderer("ShoulderLLine");
				}
				if (ShoulderRLine == null) {
					ShoulderRLine = makeLineRenderer("ShoulderRLine");
				}
				switch (bones) {
					case Config.IK_Jumpsuits_Sleeveless_Longtrousers:
					case Config.IK_Jumpsuits_Sleeveless_Shorttrousers:
						break;
					default:
						if (ArmLLine == null) {
							ArmLLine = makeLineRenderer("ArmLLine");
						}
						if (ArmRLine == null) {
							ArmRLine = makeLineRenderer("ArmRLine");
						}
						break;
				}
				if (LegLLine == null) {
					LegLLine = makeLineRenderer("LegLLine");
				}
				if (LegRLine == null) {
					LegRLine = makeLineRenderer("LegRLine");
				}
				
				if (body3Mark == null) {
					body3Mark = makeBonesMark("body3Mark", true, body3);
				}
				if (body2Mark == null) {
					body2Mark = makeBonesMark("body2Mark", true, body2);
				}
				if (bodyMark == null) {
					bodyMark = makeBonesMark("bodyMark", true, body);
				}
				if (collarMark == null) {
					collarMark = makeBonesMark("collarMark", true, collar_end);
				}
				
				switch (bones) {
					case Config.IK_Jumpsuits_Longsleeve_Longtrousers:
					case Config.IK_Jumpsuits_Batsleeve_Longtrousers:
					case Config.IK_Jumpsuits_Longsleeve_Shorttrousers:
					case Config.IK_Jumpsuits_Batsleeve_Shorttrousers:
						if (handLMark == null) {
							handLMark = makeBonesMark("handLMark", true, handL);
						}
						if (handRMark == null) {
							handRMark = makeBonesMark("handRMark", true, handR);
						}
						break;
				}
				switch (bones) {
					case Config.IK_Jumpsuits_Sleeveless_Longtrousers:
					case Config.IK_Jumpsuits_Sleeveless_Shorttrousers:
						break;
					default:
						if (forearmLMark == null) {
							forearmLMark = makeBonesMark("forearmLMark", true, forearmL);
						}
						if (forearmRMark == null) {
							forearmRMark = makeBonesMark("forearmRMark", true, forearmR);
						}
						break;
				}
				if (upperarmLMark == null) {
					upperarmLMark = makeBonesMark("upperarmLMark", true, upperarmL);
				}
				if (upperarmRMark == null) {
					upperarmRMark = makeBonesMark("upperarmRMark", true, upperarmR);
				}
				
				if (thighLMark == null) {
					thighLMark = makeBonesMark("thighLMark", true, thighL);
				}
				if (thighRMark == null) {
					thighRMark = makeBonesMark("thighRMark", true, thighR);
				}
				if (crusLMark == null) {
					crusLMark = makeBonesMark("crusLMark", true, crusL);
				}
				if (crusRMark == null) {
					crusRMark = makeBonesMark("crusRMark", true, crusR);
				}
				switch (bones) {
					case Config.IK_Jumpsuits_Longsleeve_Longtrousers:
					case Config.IK_Jumpsuits_Shortsleeve_Longtrousers:
					case Config.IK_Jumpsuits_Sleeveless_Longtrousers:
					case Config.IK_Jumpsuits_Batsleeve_Longtrousers:
						if (footLMark == null) {
							footLMark = makeBonesMark("footLMark", true, footL);
						}
						if (footRMark == null) {
							footRMark = makeBonesMark("footRMark", true, footR);
						}
						break;
				}

				//open ik armdepth btns
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthUpL.gameObject);
				atr.bindTarget = upperarmL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthDownL.gameObject);
				atr.bindTarget = upperarmL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthUpR.gameObject);
				atr.bindTarget = upperarmR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKArmDepthDownR.gameObject);
				atr.bindTarget = upperarmR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;

				//open ik leg btns
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKLegDepthUpL.gameObject);
				atr.bindTarget = crusL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKLegDepthDownL.gameObject);
				atr.bindTarget = crusL;
				atr.positionOffset = new Vector2(0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKLegDepthUpR.gameObject);
				atr.bindTarget = crusR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				atr = Tools.EnsureBindAroundToTargetComponent(CombineTryonController.instance.BtnIKLegDepthDownR.gameObject);
				atr.bindTarget = crusR;
				atr.positionOffset = new Vector2(-0.15f, 0.0f);
				atr.Reset();
				atr.bindAround = true;
				
				showLeftArmIKButton();
				showRightArmIKButton();
				showLeftLegIKButton();
				showRightLegIKButton();
				break;
		}

		// Bounds are measured by a coroutine after the end of the frame. A bone set matched by no
		// case still reaches here, so IK handling turns on with no overlay.
		StartCoroutine(notifyOnIKBounds());
		isIKState = true;
	}

	/// <summary>
	/// Sends the host two screen rectangles, the item's collider and one visible right-side depth
	/// button, both measured with uiCamera. Each measured object needs a Collider.
	/// </summary>
	private IEnumerator notifyOnIKBounds() {
		yield return new WaitForEndOfFrame();
		
		LogUtil.Log(LogTag, "Screen Size=" + Screen.width + "x" + Screen.height);
		
		Camera camera = CombineTryonController.instance.uiCamera;
		Vector3 center = camera.WorldToScreenPoint(tryonObject.GetComponent<Collider>().bounds.center);
		LogUtil.Log(LogTag, "body center=" + LogUtil.GetVector3Text(center));
		Vector3 size = U3DUtils.WorldToScreenSize(camera, tryonObject.GetComponent<Collider>().bounds.size);
		LogUtil.Log(LogTag, "body size=" + LogUtil.GetVector3Text(size));
		
		RectBounds bodyBounds = new RectBounds();
		bodyBounds.centerX = center.x;
		bodyBounds.centerY = center.y;
		bodyBounds.width = size.x;
		bodyBounds.height = size.y;
		
		yield return new WaitForEndOfFrame();

		// Right-side buttons are checked in order: arm up, arm down, leg up, leg down. When none
		// is active, as for skirts and necklaces, the button rectangle repeats the body's center
		// and size.
		if (CombineTryonController.instance.BtnIKArmDepthUpR.gameObject.activeSelf) {
			center = camera.WorldToScreenPoint(CombineTryonController.instance.BtnIKArmDepthUpR.transform.GetComponent<Collider>().bounds.center);
			size = U3DUtils.WorldToScreenSize(camera, CombineTryonController.instance.BtnIKArmDepthUpR.gameObject.GetComponent<Collider>().bounds.size);
		} else if (CombineTryonController.instance.BtnIKArmDepthDownR.gameObject.activeSelf) {
			center = camera.WorldToScreenPoint(CombineTryonController.instance.BtnIKArmDepthDownR.transform.GetComponent<Collider>().bounds.center);
			size = U3DUtils.WorldToScreenSize(camera, CombineTryonController.instance.BtnIKArmDepthDownR.gameObject.GetComponent<Collider>().bounds.size);
		} else if (CombineTryonController.instance.BtnIKLegDepthUpR.gameObject.activeSelf) {
			center = camera.WorldToScreenPoint(CombineTryonController.instance.BtnIKLegDepthUpR.transform.GetComponent<Collider>().bounds.center);
			size = U3DUtils.WorldToScreenSize(camera, CombineTryonController.instance.BtnIKLegDepthUpR.gameObject.GetComponent<Collider>().bounds.size);
		} else if (CombineTryonController.instance.BtnIKLegDepthDownR.gameObject.activeSelf) {
			center = camera.WorldToScreenPoint(CombineTryonController.instance.BtnIKLegDepthDownR.transform.GetComponent<Collider>().bounds.center);
			size = U3DUtils.WorldToScreenSize(camera, CombineTryonController.instance.BtnIKLegDepthDownR.gameObject.GetComponent<Collider>().bounds.size);
		}
		LogUtil.Log(LogTag, "btn center=" + LogUtil.GetVector3Text(center));
		LogUtil.Log(LogTag, "btn size=" + LogUtil.GetVector3Text(size));
		
		RectBounds btnBounds = new RectBounds();
		btnBounds.centerX = center.x;
		btnBounds.centerY = center.y;
		btnBounds.width = size.x;
		btnBounds.height = size.y;
		
		if (PlatformMessageHandler.instance != null) {
			PlatformMessageHandler.instance.CallOnIKBounds(bodyBounds, btnBounds);
		}
	}

	/// <summary>
	/// Destroys every overlay object that exists and hides all eight depth buttons. The fields keep
	/// their references, but once destroyed those objects compare equal to null. The controller
	/// checks let this run from OnDestroy even when the controller is gone.
	/// </summary>
	public void CloseIK() {
		LogUtil.Log(LogTag, "CloseIK...");

		if (BodyLine != null) {
			// Each line renderer lives on its own instantiated GameObject, so the whole object is
			// destroyed rather than just the component.
			Destroy(BodyLine.gameObject);
		}
		if (ShoulderLLine != null) {
			Destroy(ShoulderLLine.gameObject);
		}
		if (ShoulderRLine != null) {
			Destroy(ShoulderRLine.gameObject);
		}
		if (ArmLLine != null) {
			Destroy(ArmLLine.gameObject);
		}
		if (ArmRLine != null) {
			Destroy(ArmRLine.gameObject);
		}
		if (body3Mark != null) {
			Destroy(body3Mark);
		}
		if (body2Mark != null) {
			Destroy(body2Mark);
		}
		if (bodyMark != null) {
			Destroy(bodyMark);
		}
		if (collarMark != null) {
			Destroy(collarMark);
		}
		if (handLMark != null) {
			Destroy(handLMark);
		}
		if (handRMark != null) {
			Destroy(handRMark);
		}
		if (forearmLMark != null) {
			Destroy(forearmLMark);
		}
		if (forearmRMark != null) {
			Destroy(forearmRMark);
		}
		if (upperarmLMark != null) {
			Destroy(upperarmLMark);
		}
		if (upperarmRMark != null) {
			Destroy(upperarmRMark);
		}

		if (LegLLine != null) {
			Destroy(LegLLine.gameObject);
		}
		if (LegRLine != null) {
			Destroy(LegRLine.gameObject);
		}
		if (footLMark != null) {
			Destroy(footLMark);
		}
		if (footRMark != null) {
			Destroy(footRMark);
		}
		if (crusLMark != null) {
			Destroy(crusLMark);
		}
		if (crusRMark != null) {
			Destroy(crusRMark);
		}
		if (thighLMark != null) {
			Destroy(thighLMark);
		}
		if (thighRMark != null) {
			Destroy(thighRMark);
		}

		if (NecklaceLine != null) {
			Destroy(NecklaceLine.gameObject);
		}
		if (neckupLMark != null) {
			Destroy(neckupLMark);
		}
		if (neckupRMark != null) {
			Destroy(neckupRMark);
		}
		if (neckBottomMark != null) {
			Destroy(neckBottomMark);
		}

		if (CombineTryonController.instance != null) {
			if (CombineTryonController.instance.BtnIKArmDepthUpL != null) {
				CombineTryonController.instance.BtnIKArmDepthUpL.gameObject.SetActive(false);
			}
			if (CombineTryonController.instance.BtnIKArmDepthUpR != null) {
				CombineTryonController.instance.BtnIKArmDepthUpR.gameObject.SetActive(false);
			}
			if (CombineTryonController.instance.BtnIKArmDepthDownL != null) {
				CombineTryonController.instance.BtnIKArmDepthDownL.gameObject.SetActive(false);
			}
			if (CombineTryonController.instance.BtnIKArmDepthDownR != null) {
				CombineTryonController.instance.BtnIKArmDepthDownR.gameObject.SetActive(false);
			}
			if (CombineTryonController.instance.BtnIKLegDepthUpL != null) {
				CombineTryonController.instance.BtnIKLegDepthUpL.gameObject.SetActive(false);
			}
			if (CombineTryonController.instance.BtnIKLegDepthUpR != null) {
				CombineTryonController.instance.BtnIKLegDepthUpR.gameObject.SetActive(false);
			}
			if (CombineTryonController.instance.BtnIKLegDepthDownL != null) {
				CombineTryonController.instance.BtnIKLegDepthDownL.gameObject.SetActive(false);
			}
			if (CombineTryonController.instance.BtnIKLegDepthDownR != null) {
				CombineTryonController.instance.BtnIKLegDepthDownR.gameObject.SetActive(false);
			}
		}

		isIKState = false;
	}

	/// <summary>
	/// Instantiates the LineRenderer prefab from Resources, names it after the item, places it at
	/// the top layer depth on the UI layer and returns its component.
	/// </summary>
	private LineRenderer makeLineRenderer(String name) {
		GameObject line = Instantiate(Resources.Load("Prefabs/LineRenderer")) as GameObject;
		line.name = tryonObject.name + "_" + name;
		line.transform.position = new Vector3(0, 0, CombineTryonController.TopLayerDepth);
		U3DUtils.SetLayerRecursively(line.transform, Consts.LayerName_UI);
		return line.GetComponent<LineRenderer>();
	}

	/// <summary>
	/// Instantiates a mark and sets whether touches can hit its collider. It puts the mark on the
	/// UI layer at the top layer depth and asks BindToTarget to follow the bone's X and Y.
	/// </summary>
	private GameObject makeBonesMark(String name, bool colliderEnabled, Transform bindTarget) {
		GameObject mark = Instantiate(Resources.Load("Prefabs/BonesMark")) as GameObject;
		mark.name = tryonObject.name + "_" + name;
		mark.transform.position = new Vector3(0, 0, CombineTryonController.TopLayerDepth);
		mark.GetComponent<Collider>().enabled = colliderEnabled;
		U3DUtils.SetLayerRecursively(mark.transform, Consts.LayerName_UI);

		BindToTarget btr = 
			Tools.EnsureBindToTargetComponent(mark);
		btr.bindPositionTarget = bindTarget;
		btr.bindXPosition = true;
		btr.bindYPosition = true;
		return mark;
	}

	/// <summary>
	/// Picks the mark the finger landed on. neckBottomMark and any other selection clear the pick,
	/// so they cannot be dragged.
	/// </summary>
	public void OnFingerDown(FingerDownEvent e) {
		if (!isIKState) {
			return;
		}

		if (e.Selection == body3Mark) {
			touchedTarget = body3Mark;
		} else if (e.Selection == body2Mark) {
			touchedTarget = body2Mark;
		} else if (e.Selection == bodyMark) {
			touchedTarget = bodyMark;
		} else if (e.Selection == collarMark) {
			touchedTarget = collarMark;
		} else if (e.Selection == upperarmLMark) {
			touchedTarget = upperarmLMark;
		} else if (e.Selection == upperarmRMark) {
			touchedTarget = upperarmRMark;
		} else if (e.Selection == handLMark) {
			touchedTarget = handLMark;
		} else if (e.Selection == handRMark) {
			touchedTarget = handRMark;
		} else if (e.Selection == forearmLMark) {
			touchedTarget = forearmLMark;
		} else if (e.Selection == forearmRMark) {
			touchedTarget = forearmRMark;
		} else if (e.Selection == footLMark) {
			touchedTarget = footLMark;
		} else if (e.Selection == footRMark) {
			touchedTarget = footRMark;
		} else if (e.Selection == thighLMark) {
			touchedTarget = thighLMark;
		} else if (e.Selection == thighRMark) {
			touchedTarget = thighRMark;
		} else if (e.Selection == crusLMark) {
			touchedTarget = crusLMark;
		} else if (e.Selection == crusRMark) {
			touchedTarget = crusRMark;
		} else if (e.Selection == neckupLMark) {
			touchedTarget = neckupLMark;
		} else if (e.Selection == neckupRMark) {
			touchedTarget = neckupRMark;
		} else {
			touchedTarget = null;
		}
	}

	public void OnFingerUp(FingerUpEvent e) {
		if (!isIKState) {
			return;
		}

		// Ends the drag; later moves do nothing until a new press hits a mark.
		touchedTarget = null;
	}

	/// <summary>
	/// Turns finger motion into slider changes for the picked mark. Spine and neck-up marks use the
	/// raw screen delta, and every other mark goes through dragIKPoint.
	/// </summary>
	public void OnFingerMove(FingerMotionEvent e) {
		if (!isIKState) {
			return;
		}

		if (touchedTarget != null) {
			Vector2 move = e.Finger.DeltaPosition;
			Vector2 worldMove = U3DUtils.ScreenToWorldSize(Camera.main, move, 0);
			if (touchedTarget == body3Mark) {
				FingerGestureEvent.Direction moveDirection =
					FingerGestureEvent.ComputeMoveDirection(move, true);
				switch (moveDirection) {
					case FingerGestureEvent.Direction.Left:
					case FingerGestureEvent.Direction.Right:
						// A full screen width of motion changes the slider by 2, its whole range;
						// on a width of 1080, 54 pixels add 0.1. On body3, vertical motion also
						// rotates, and it is also divided by the width.
						body3RotateSliderValue += convertScreenMoveToSlider(move.x, Screen.width);
						break;
					case FingerGestureEvent.Direction.Up:
					case FingerGestureEvent.Direction.Down:
						body3RotateSliderValue += convertScreenMoveToSlider(move.y, Screen.width);
						break;
				}
			} else if (touchedTarget == body2Mark) {
				FingerGestureEvent.Direction moveDirection =
					FingerGestureEvent.ComputeMoveDirection(move, true);
				switch (moveDirection) {
					case FingerGestureEvent.Direction.Left:
					case FingerGestureEvent.Direction.Right:
						body2RotateSliderValue += convertScreenMoveToSlider(move.x, Screen.width);
						break;
					case FingerGestureEvent.Direction.Up:
					case FingerGestureEvent.Direction.Down:
						// On body2 and body, sideways motion rotates and vertical motion changes
						// length, both scaled by the screen width.
						body2LengthSliderValue += convertScreenMoveToSlider(move.y, Screen.width);
						break;
				}
			} else if (touchedTarget == bodyMark) {
				FingerGestureEvent.Direction moveDirection =
					FingerGestureEvent.ComputeMoveDirection(move, true);
				switch (moveDirection) {
					case FingerGestureEvent.Direction.Left:
					case FingerGestureEvent.Direction.Right:
						bodyRotateSliderValue += convertScreenMoveToSlider(move.x, Screen.width);
						break;
					case FingerGestureEvent.Direction.Up:
					case FingerGestureEvent.Direction.Down:
						bodyLengthSliderValue += convertScreenMoveToSlider(move.y, Screen.width);
						break;
				}
			} else if (touchedTarget == neckupLMark) {
				// Moving the left mark right or the right mark left raises the same slider by the
				// same amount.
				necklaceWidthSliderValue += convertScreenMoveToSlider(move.x, Screen.width);
			} else if (touchedTarget == neckupRMark) {
				necklaceWidthSliderValue -= convertScreenMoveToSlider(move.x, Screen.width);
			} else {
				dragIKPoint(e.Finger, touchedTarget);
			}
		}
	}

	/// <summary>
	/// Splits one finger step into a turn about the bone's upper joint and a change of length along
	/// the bone. Both finger points are moved to the joint's Z, so only screen-plane motion counts.
	/// </summary>
	private void dragIKPoint(FingerGestures.Finger finger, GameObject touchedTarget) {
		Vector3 previousPosition = Camera.main.ScreenToWorldPoint(finger.PreviousPosition);
		Vector3 position = Camera.main.ScreenToWorldPoint(finger.Position);

		Vector3 upperPoint = getUpperPoint(touchedTarget);
		previousPosition = new Vector3(previousPosition.x, previousPosition.y, upperPoint.z);
		position = new Vector3(position.x, position.y, upperPoint.z);

		Vector3 handBefore = previousPosition - upperPoint;
		Vector3 handAfter = position - upperPoint;

		// Through changeIKRotateSlider and LateUpdate, the bone ends up turned by minus half this
		// angle: an angle of 10 turns it by -5 degrees, until the slider clamp stops it.
		float angle = U3DUtils.ComputeCrossAngle(handBefore, handAfter);
		if (!Mathf.Approximately(angle, 0f)) {
			changeIKRotateSlider(touchedTarget, angle);
		}

		Vector3 bonesDirection = getBonesDirection(touchedTarget, upperPoint);
		// Lengths are measured along the line from the upper joint to the bone the mark follows.
		// Magnitudes carry no sign, so a point past the joint still reads as a positive length.
		Vector3 p1 = Vector3.Project(handBefore, bonesDirection.normalized);
		Vector3 p2 = Vector3.Project(handAfter, bonesDirection.normalized);
		float length1 = p1.magnitude;
		float length2 = p2.magnitude;
		LogUtil.Log(LogTag, "length1=" + length1 + "; length2=" + length2);
		
		// For example, 0.30 before and 0.34 after gives 0.04. For a forearm mark that adds 0.2 to
		// the upper-arm length slider, which moves the forearm 0.02 units, half the finger's
		// projected motion.
		if (!Mathf.Approximately(length1, length2)) {
			float length = length2 - length1;
			changeIKLenghtSlider(touchedTarget, length);
		}
	}

	/// <summary>
	/// Joint each mark turns about: the start of the segment that ends at the mark's bone. Unlisted
	/// marks get the origin.
	/// </summary>
	private Vector3 getUpperPoint(GameObject touchedTarget) {
		if (touchedTarget == collarMark) {
			return collar.position;
		} else if (touchedTarget == upperarmLMark) {
			return shoulderL.position;
		} else if (touchedTarget == upperarmRMark) {
			return shoulderR.position;
		} else if (touchedTarget == forearmLMark) {
			return upperarmL.position;
		} else if (touchedTarget == forearmRMark) {
			return upperarmR.position;
		} else if (touchedTarget == handLMark) {
			return forearmL.position;
		} else if (touchedTarget == handRMark) {
			return forearmR.position;
		} else if (touchedTarget == thighLMark) {
			return natesL.position;
		} else if (touchedTarget == thighRMark) {
			return natesR.position;
		} else if (touchedTarget == crusLMark) {
			return thighL.position;
		} else if (touchedTarget == crusRMark) {
			return thighR.position;
		} else if (touchedTarget == footLMark) {
			return crusL.position;
		} else if (touchedTarget == footRMark) {
			return crusR.position;
		} else {
			return Vector3.zero;
		}
	}

	/// <summary>
	/// Vector from that joint to the bone the mark follows; the collar mark uses collar_end.
	/// Unlisted marks get zero.
	/// </summary>
	private Vector3 getBonesDirection(GameObject touchedTarget, Vector3 upperPoint) {
		if (touchedTarget == collarMark) {
			return collar_end.position - upperPoint;
		} else if (touchedTarget == upperarmLMark) {
			return upperarmL.position - upperPoint;
		} else if (touchedTarget == upperarmRMark) {
			return upperarmR.position - upperPoint;
		} else if (touchedTarget == forearmLMark) {
			return forearmL.position - upperPoint;
		} else if (touchedTarget == forearmRMark) {
			return forearmR.position - upperPoint;
		} else if (touchedTarget == handLMark) {
			return handL.position - upperPoint;
		} else if (touchedTarget == handRMark) {
			return handR.position - upperPoint;
		} else if (touchedTarget == thighLMark) {
			return thighL.position - upperPoint;
		} else if (touchedTarget == thighRMark) {
			return thighR.position - upperPoint;
		} else if (touchedTarget == crusLMark) {
			return crusL.position - upperPoint;
		} else if (touchedTarget == crusRMark) {
			return crusR.position - upperPoint;
		} else if (touchedTarget == footLMark) {
			return footL.position - upperPoint;
		} else if (touchedTarget == footRMark) {
			return footR.position - upperPoint;
		} else {
			return Vector3.zero;
		}
	}

	/// <summary>
	/// Left-side marks and the collar negate the angle and right-side marks do not, which cancels
	/// the opposite signs LateUpdate uses for each side. Each delta is halved and divided by the
	/// bone's factor, so it lands in slider units.
	/// </summary>
	private void changeIKRotateSlider(GameObject touchedTarget, float angle) {
		float sensitivity = 0.5f;
		LogUtil.Log(LogTag, "changeIKRotateSlider: " + touchedTarget + " angle=" + angle + "; sensitivity=" + sensitivity);
		if (touchedTarget == collarMark) {
			// Collar example: angle 9 gives -0.1, and LateUpdate turns the collar by -0.1 × 45 =
			// -4.5 degrees.
			float deltaSlider = (-angle / neckRotateFactor) * sensitivity;
			neckRotateSliderValue += deltaSlider;
		} else if (touchedTarget == upperarmLMark) {
			float deltaSlider = (-angle / shoulderRotateFactor) * sensitivity;
			shoulderLRotateSliderValue += deltaSlider;
		} else if (touchedTarget == upperarmRMark) {
			float deltaSlider = (angle / shoulderRotateFactor) * sensitivity;
			shoulderRRotateSliderValue += deltaSlider;
		} else if (touchedTarget == forearmLMark) {
			float deltaSlider = (-angle / upperarmRotateFactor) * sensitivity;
			upperarmLRotateSliderValue += deltaSlider;
		} else if (touchedTarget == forearmRMark) {
			float deltaSlider = (angle / upperarmRotateFactor) * sensitivity;
			upperarmRRotateSliderValue += deltaSlider;
		} else if (touchedTarget == handLMark) {
			float deltaSlider = (-angle / forearmRotateFactor) * sensitivity;
			forearmLRotateSliderValue += deltaSlider;
		} else if (touchedTarget == handRMark) {
			float deltaSlider = (angle / forearmRotateFactor) * sensitivity;
			forearmRRotateSliderValue += deltaSlider;
		} else if (touchedTarget == crusLMark) {
			float deltaSlider = (-angle / thighRotateFactor) * sensitivity;
			thighLRotateSliderValue += deltaSlider;
		} else if (touchedTarget == crusRMark) {
			float deltaSlider = (angle / thighRotateFactor) * sensitivity;
			thighRRotateSliderValue += deltaSlider;
		} else if (touchedTarget == footLMark) {
			float deltaSlider = (-angle / crusRotateFactor) * sensitivity;
			crusLRotateSliderValue += deltaSlider;
		} else if (touchedTarget == footRMark) {
			float deltaSlider = (angle / crusRotateFactor) * sensitivity;
			crusRRotateSliderValue += deltaSlider;
		}
	}

	/// <summary>
	/// Turns a length change into the slider of the bone that moves that mark. The collar drives
	/// neck height and divides by 0.5 without the sensitivity. The other marks halve the length and
	/// divide by the move factor, so the bone moves half the length.
	/// </summary>
	private void changeIKLenghtSlider(GameObject touchedTarget, float length) {
		float sensitivity = 0.5f;
		LogUtil.Log(LogTag, "changeIKLenghtSlider: " + touchedTarget + " length=" + length + "; sensitivity=" + sensitivity);
		if (touchedTarget == collarMark) {
			// Collar example: length 0.05 adds 0.1 to neck height, which scales the collar's X to
			// 1.1 times its start with the default limits.
			float deltaSlider = length / 0.5f;
			neckHeightSliderValue += deltaSlider;
		} else if (touchedTarget == upperarmLMark) {
			// Shoulder example: length 0.02 gives l = 0.01 and a slider step of 0.25, which moves
			// the upper arm 0.01 units.
			float l = (sensitivity * length);
			float deltaSlider = l / shoulderWidthFactor;
			shoulderLWidthSliderValue += deltaSlider;
		} else if (touchedTarget == upperarmRMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / shoulderWidthFactor;
			shoulderRWidthSliderValue += deltaSlider;
		} else if (touchedTarget == forearmLMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / upperarmLengthFactor;
			upperarmLLengthSliderValue += deltaSlider;
		} else if (touchedTarget == forearmRMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / upperarmLengthFactor;
			upperarmRLengthSliderValue += deltaSlider;
		} else if (touchedTarget == handLMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / forearmLengthFactor;
			forearmLLengthSliderValue += deltaSlider;
		} else if (touchedTarget == handRMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / forearmLengthFactor;
			forearmRLengthSliderValue += deltaSlider;
		} else if (touchedTarget == thighLMark) {
			// Thigh marks drive the hip sliders, which move each thigh bone along its own offset.
			float l = (sensitivity * length);
			float deltaSlider = l / natesWidthFactor;
			natesLWidthSliderValue += deltaSlider;
		} else if (touchedTarget == thighRMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / natesWidthFactor;
			natesRWidthSliderValue += deltaSlider;
		} else if (touchedTarget == crusLMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / thighLengthFactor;
			thighLLengthSliderValue += deltaSlider;
		} else if (touchedTarget == crusRMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / thighLengthFactor;
			thighRLengthSliderValue += deltaSlider;
		} else if (touchedTarget == footLMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / crusLengthFactor;
			crusLLengthSliderValue += deltaSlider;
		} else if (touchedTarget == footRMark) {
			float l = (sensitivity * length);
			float deltaSlider = l / crusLengthFactor;
			crusRLengthSliderValue += deltaSlider;
		}
	}

	//B pinch缩放
	public void PinchScale(PinchGesture gesture) {
		// Only the Updated phase changes the scale. Delta is divided by the shorter screen side,
		// so pinching by 108 pixels on a 1080 by 1920 screen adds 0.2.
		if (gesture.Phase == ContinuousGesturePhase.Started) {

		} else if (gesture.Phase == ContinuousGesturePhase.Updated) {
			if (gesture.Delta == 0) {
				return;
			}
			//+放大 -缩小
			float minLength = Mathf.Min(Screen.width, Screen.height);
			scaleSliderValue += convertScreenMoveToSlider(gesture.Delta, minLength);
		} else {
			
		}
	}
	
	/// <summary>
	/// Uses whichever axis ComputeMoveDirection reports. A drag across the full shorter side spans
	/// the whole slider range, and any other direction value changes nothing.
	/// </summary>
	public void DragScale(Vector2 screenMove) {
		FingerGestureEvent.Direction direction =
			FingerGestureEvent.ComputeMoveDirection(screenMove, false);
		float minLength = Mathf.Min(Screen.width, Screen.height);
		switch (direction) {
			case FingerGestureEvent.Direction.Left:
			case FingerGestureEvent.Direction.Right:
				scaleSliderValue += convertScreenMoveToSlider(screenMove.x, minLength);
				break;
			case FingerGestureEvent.Direction.Up:
			case FingerGestureEvent.Direction.Down:
				scaleSliderValue += convertScreenMoveToSlider(screenMove.y, minLength);
				break;
		}
	}

	/// <summary>
	/// Sideways drags turn about Y and vertical drags about X. With factor 60, a drag of half the
	/// shorter side moves the slider by 1 and turns 60 degrees.
	/// </summary>
	public void DragXYRotate(Vector2 screenMove) {
		FingerGestureEvent.Direction direction =
			FingerGestureEvent.ComputeMoveDirection(screenMove, false);
		float minLength = Mathf.Min(Screen.width, Screen.height);
		switch (direction) {
			case FingerGestureEvent.Direction.Left:
			case FingerGestureEvent.Direction.Right:
				rotateYSliderValue += convertScreenMoveToSlider(screenMove.x, minLength);
				break;
			case FingerGestureEvent.Direction.Up:
			case FingerGestureEvent.Direction.Down:
				rotateXSliderValue += convertScreenMoveToSlider(screenMove.y, minLength);
				break;
		}
	}

	/// <summary>
	/// A twist of 20 degrees lowers the slider by 20/360, and LateUpdate then raises Z by 10
	/// degrees. The item turns half the twist, with the twist's sign.
	/// </summary>
	public void TwistRotate(TwistGesture gesture) {
		if (gesture.Phase == ContinuousGesturePhase.Updated) {
			if (gesture.DeltaRotation == 0) {
				return;
			}
			float deltaSlider = gesture.DeltaRotation / (2 * rotateZFactor);
			rotateZSliderValue -= deltaSlider;
		}
	}
	
	/// <summary>
	/// Screen-axis variant: motion on either axis adds to the Z slider, with the same shorter-side
	/// scaling as DragScale.
	/// </summary>
	public void DragZRotate(Vector2 screenMove) {
		FingerGestureEvent.Direction direction =
			FingerGestureEvent.ComputeMoveDirection(screenMove, false);
		float minLength = Mathf.Min(Screen.width, Screen.height);
		switch (direction) {
			case FingerGestureEvent.Direction.Left:
			case FingerGestureEvent.Direction.Right:
				rotateZSliderValue += convertScreenMoveToSlider(screenMove.x, minLength);
				break;
			case FingerGestureEvent.Direction.Up:
			case FingerGestureEvent.Direction.Down:
				rotateZSliderValue += convertScreenMoveToSlider(screenMove.y, minLength);
				break;
		}
	}

	/// <summary>
	/// The angle is measured about the item's pivot. Dividing by rotateZFactor makes the slider
	/// change match it, so an angle of 5 lowers Z by 5 degrees.
	/// </summary>
	public void DragZRotate(FingerGestures.Finger finger) {
		Vector3 previousPosition = Camera.main.ScreenToWorldPoint(finger.PreviousPosition);
		Vector3 position = Camera.main.ScreenToWorldPoint(finger.Position);
		// Both finger points are put at the item's Z, so the angle only uses screen-plane motion.
		previousPosition = new Vector3(previousPosition.x, previousPosition.y, tryonObject.transform.position.z);
		position = new Vector3(position.x, position.y, tryonObject.transform.position.z);

		Vector3 start = previousPosition - tryonObject.transform.position;
		Vector3 end = position - tryonObject.transform.position;
		float angle = U3DUtils.ComputeCrossAngle(start, end);
		LogUtil.Log(LogTag, "DragZRotate: angle=" + angle);
		if (angle == 0) {
			return;
		}

		float deltaSlider = angle / rotateZFactor;
		rotateZSliderValue += deltaSlider;
	}

	/// <summary>
	/// Flips the side and swaps the visible button. The bone's Z follows on the next LateUpdate.
	/// </summary>
	public void ChangeLeftArmIKDepth() {
		ikLeftArmDepthAbove = !ikLeftArmDepthAbove;
		LogUtil.Log(LogTag, "ChangeLeftArmIKDepth to: " + ikLeftArmDepthAbove);
		showLeftArmIKButton();
	}
	public void ChangeRightArmIKDepth() {
		ikRightArmDepthAbove = !ikRightArmDepthAbove;
		LogUtil.Log(LogTag, "ChangeRightArmIKDepth to: " + ikRightArmDepthAbove);
		showRightArmIKButton();
	}
	public void ChangeLeftLegIKDepth() {
		ikLeftLegDepthAbove = !ikLeftLegDepthAbove;
		LogUtil.Log(LogTag, "ChangeLeftLegIKDepth to: " + ikLeftLegDepthAbove);
		showLeftLegIKButton();
	}
	public void ChangeRightLegIKDepth() {
		ikRightLegDepthAbove = !ikRightLegDepthAbove;
		LogUtil.Log(LogTag, "ChangeRightLegIKDepth to: " + ikRightLegDepthAbove);
		showRightLegIKButton();
	}

	/// <summary>
	/// When the bone is on the lower-Z side the Down button is shown, otherwise the Up one, so
	/// exactly one of the pair is active afterwards.
	/// </summary>
	private void showLeftArmIKButton() {
		if (ikLeftArmDepthAbove) {
			CombineTryonController.instance.BtnIKArmDepthUpL.gameObject.SetActive(false);
			CombineTryonController.instance.BtnIKArmDepthDownL.gameObject.SetActive(true);
		} else {
			CombineTryonController.instance.BtnIKArmDepthUpL.gameObject.SetActive(true);
			CombineTryonController.instance.BtnIKArmDepthDownL.gameObject.SetActive(false);
		}
	}

	private void showRightArmIKButton() {
		if (ikRightArmDepthAbove) {
			CombineTryonController.instance.BtnIKArmDepthUpR.gameObject.SetActive(false);
			CombineTryonController.instance.BtnIKArmDepthDownR.gameObject.SetActive(true);
		} else {
			CombineTryonController.instance.BtnIKArmDepthUpR.gameObject.SetActive(true);
			CombineTryonController.instance.BtnIKArmDepthDownR.gameObject.SetActive(false);
		}
	}
	private void showLeftLegIKButton() {
		if (ikLeftLegDepthAbove) {
			CombineTryonController.instance.BtnIKLegDepthUpL.gameObject.SetActive(false);
			CombineTryonController.instance.BtnIKLegDepthDownL.gameObject.SetActive(true);
		} else {
			CombineTryonController.instance.BtnIKLegDepthUpL.gameObject.SetActive(true);
			CombineTryonController.instance.BtnIKLegDepthDownL.gameObject.SetActive(false);
		}
	}
	private void showRightLegIKButton() {
		if (ikRightLegDepthAbove) {
			CombineTryonController.instance.BtnIKLegDepthUpR.gameObject.SetActive(false);
			CombineTryonController.instance.BtnIKLegDepthDownR.gameObject.SetActive(true);
		} else {
			CombineTryonController.instance.BtnIKLegDepthUpR.gameObject.SetActive(true);
			CombineTryonController.instance.BtnIKLegDepthDownR.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Pins the upper arm's world Z 0.1 below the item's Z when the flag is set, or 0.1 beyond it
	/// otherwise, keeping X and Y. A missing bone is skipped. The three methods below do the same
	/// for the other upper arm and the thighs.
	/// </summary>
	private void updateLeftArmIKDepth() {
		mIkLeftArmDepthAbove = ikLeftArmDepthAbove;
		if (upperarmL != null) {
			if (mIkLeftArmDepthAbove) {
				float d = tryonObject.transform.position.z - 0.1f;
				upperarmL.position = new Vector3(upperarmL.position.x, upperarmL.position.y, d);
			} else {
				float d = tryonObject.transform.position.z + 0.1f;
				upperarmL.position = new Vector3(upperarmL.position.x, upperarmL.position.y, d);
			}
		}
	}
	private void updateRightArmIKDepth() {
		mIkRightArmDepthAbove = ikRightArmDepthAbove;
		if (upperarmR != null) {
			if (mIkRightArmDepthAbove) {
				float d = tryonObject.transform.position.z - 0.1f;
				upperarmR.position = new Vector3(upperarmR.position.x, upperarmR.position.y, d);
			} else {
				float d = tryonObject.transform.position.z + 0.1f;
				upperarmR.position = new Vector3(upperarmR.position.x, upperarmR.position.y, d);
			}
		}
	}
	private void updateLeftLegIKDepth() {
		mIkLeftLegDepthAbove = ikLeftLegDepthAbove;
		if (thighL != null) {
			if (mIkLeftLegDepthAbove) {
				float d = tryonObject.transform.position.z - 0.1f;
				thighL.position = new Vector3(thighL.position.x, thighL.position.y, d);
			} else {
				float d = tryonObject.transform.position.z + 0.1f;
				thighL.position = new Vector3(thighL.position.x, thighL.position.y, d);
			}
		}
	}
	private void updateRightLegIKDepth() {
		mIkRightLegDepthAbove = ikRightLegDepthAbove;
		if (thighR != null) {
			if (mIkRightLegDepthAbove) {
				float d = tryonObject.transform.position.z - 0.1f;
				thighR.position = new Vector3(thighR.position.x, thighR.position.y, d);
			} else {
				float d = tryonObject.transform.position.z + 0.1f;
				thighR.position = new Vector3(thighR.position.x, thighR.position.y, d);
			}
		}
	}

	/// <summary>
	/// Routes a host percent to the matching setter. Each setter clamps to 0..100 and converts, so
	/// 25 percent becomes slider -0.5, or 0.5 for image values on 0..2. Unknown names are ignored,
	/// and necklace width is converted inline.
	/// </summary>
	public void SetAttributePercentValue(String attr, float percent) {
		switch (attr) {
		case Consts.attr_alpha:
			SetImageAlphaByPercent(percent);
			break;
		case Consts.attr_brightness:
			SetImageBrightnessByPercent(percent);
			break;
		case Consts.attr_saturation:
			SetImageSaturationByPercent(percent);
			break;
		case Consts.attr_contrast:
			SetImageContrastByPercent(percent);
			break;
		case Consts.attr_scale:
			SetScalePercentValue(percent);
			break;
		case Consts.attr_z_rotate:
			SetRotateZPercentValue(percent);
			break;
		case Consts.attr_y_rotate:
			SetRotateYPercentValue(percent);
			break;
		case Consts.attr_x_rotate:
			SetRotateXPercentValue(percent);
			break;
		case Consts.attr_body3_rotate:
			SetBody3RotatePercentValue(percent);
			break;
		case Consts.attr_body2_rotate:
			SetBody2RotatePercentValue(percent);
			break;
		case Consts.attr_body_rotate:
			SetBodyRotatePercentValue(percent);
			break;
         case Consts.attr_body2_length:
			SetBody2LengthPercentValue(percent);
			break;
		case Consts.attr_body_length:
			SetBodyLengthPercentValue(percent);
			break;
		case Consts.attr_neck_width:
			SetNeckWidthPercentValue(percent);
			break;
		case Consts.attr_neck_height:
			SetNeckHeightPercentValue(percent);
			break;
		case Consts.attr_neck_rotate:
			SetNeckRotatePercentValue(percent);
			break;

		case Consts.attr_shoulder_l_width:
			SetShoulderLWidthPercentValue(percent);
			break;
		case Consts.attr_shoulder_r_width:
			SetShoulderRWidthPercentValue(percent);
			break;
		case Consts.attr_shoulder_l_height:
			SetShoulderLHeightPercentValue(percent);
			break;
		case Consts.attr_shoulder_r_height:
			SetShoulderRHeightPercentValue(percent);
			break;
		case Consts.attr_shoulder_l_rotate:
			SetShoudlerLRotatePercentValue(percent);
			break;
		case Consts.attr_shoulder_r_rotate:
			SetShoudlerRRotatePercentValue(percent);
			break;

        case Consts.attr_chest_width:
			SetChestWidthPercentValue(percent);
			break;
        case Consts.attr_waist_width:
			SetWaistWidthPercentValue(percent);
			break;
        case Consts.attr_nates_l_width:
			SetNatesLWidthPercentValue(percent);
			break;
        case Consts.attr_nates_r_width:
			SetNatesRWidthPercentValue(percent);
			break;

        case Consts.attr_arm_l_width:
			SetArmLWidthPercentValue(percent);
			break;
        case Consts.attr_arm_r_width:
			SetArmRWidthPercentValue(percent);
			break;
        case Consts.attr_forearm_l_width:
			SetForearmLWidthPercentValue(percent);
			break;
        case Consts.attr_forearm_r_width:
			SetForearmRWidthPercentValue(percent);
			break;
        case Consts.attr_wrist_l_width:
			SetWristLWidthPercentValue(percent);
			break;
        case Consts.attr_wrist_r_width:
			SetWristRWidthPercentValue(percent);
			break;

        case Consts.attr_upperarm_l_length:
			SetUpperarmLLengthPercentValue(percent);
			break;
        case Consts.attr_upperarm_r_length:
			SetUpperarmRLengthPercentValue(percent);
			break;
        case Consts.attr_upperarm_l_rotate:
			SetUpperarmLRotatePercentValue(percent);
			break;
        case Consts.attr_upperarm_r_rotate:
			SetUpperarmRRotatePercentValue(percent);
			break;
        case Consts.attr_forearm_l_length:
			SetForearmLLengthPercentValue(percent);
			break;
        case Consts.attr_forearm_r_length:
			SetForearmRLengthPercentValue(percent);
			break;
        case Consts.attr_forearm_l_rotate:
			SetForearmLRotatePercentValue(percent);
			break;
        case Consts.attr_forearm_r_rotate:
			SetForearmRRotatePercentValue(percent);
			break;

        case Consts.attr_thigh_l_width:
			SetThighLWidthPercentValue(percent);
			break;
        case Consts.attr_thigh_r_width:
			SetThighRWidthPercentValue(percent);
			break;
        case Consts.attr_crus_l_width:
			SetCrusLWidthPercentValue(percent);
			break;
        case Consts.attr_crus_r_width:
			SetCrusRWidthPercentValue(percent);
			break;
        case Consts.attr_foot_l_width:
			SetFootLWidthPercentValue(percent);
			break;
        case Consts.attr_foot_r_width:
			SetFootRWidthPercentValue(percent);
			break;

        case Consts.attr_thigh_l_rotate:
			SetThighLRotatePercentValue(percent);
			break;
        case Consts.attr_thigh_r_rotate:
			SetThighRRotatePercentValue(percent);
			break;
        case Consts.attr_thigh_l_length:
			SetThighLLengthPercentValue(percent);
			break;
        case Consts.attr_thigh_r_length:
			SetThighRLengthPercentValue(percent);
			break;
        case Consts.attr_crus_l_rotate:
			SetCrusLRotatePercentValue(percent);
			break;
        case Consts.attr_crus_r_rotate:
			SetCrusRRotatePercentValue(percent);
			break;
        case Consts.attr_crus_l_length:
			SetCrusLLengthPercentValue(percent);
			break;
        case Consts.attr_crus_r_length:
			SetCrusRLengthPercentValue(percent);
			break;
		case Consts.attr_necklace_width:
			necklaceWidthSliderValue = convertPercentToSlider(clampPercentValue(percent));
			break;
		}
	}

	/// <summary>
	/// Alpha alone is clamped to 0..1 here. The brightness, saturation and contrast setters below
	/// store any value they receive.
	/// </summary>
	public void SetImageAlphaAmount(float amount) {
		amount = Mathf.Clamp(amount, 0.0f, 1.0f);
		LogUtil.Log(LogTag, "SetImageAlphaAmount: " + amount);
		imageAlphaAmount = amount;
	}
	public void SetImageAlphaByPercent(float percent) {
		percent = Mathf.Clamp(percent, 0.0f, 100.0f);
		SetImageAlphaAmount(convertPercentToAmount(percent, 0, 1));
	}
	public void SetImageBrightnessAmount(float amount) {
		LogUtil.Log(LogTag, "SetImageBrightnessAmount: " + amount);
		imageBrightnessAmount = amount;
	}
	public void SetImageBrightnessByPercent(float percent) {
		percent = Mathf.Clamp(percent, 0.0f, 100.0f);
		// Percent maps linearly onto 0..2, so 50 gives 1.0 and 75 gives 1.5.
		SetImageBrightnessAmount(convertPercentToAmount(percent, 0, 2));
	}
	public void SetImageSaturationAmount(float amount) {
		LogUtil.Log(LogTag, "SetImageSaturationAmount: " + amount);
		imageSaturationAmount = amount;
	}
	public void SetImageSaturationByPercent(float percent) {
		percent = Mathf.Clamp(percent, 0.0f, 100.0f);
		SetImageSaturationAmount(convertPercentToAmount(percent, 0, 2));
	}
	public void SetImageContrastAmount(float amount) {
		LogUtil.Log(LogTag, "SetImageContrastAmount: " + amount);
		imageContrastAmount = amount;
	}
	public void SetImageContrastByPercent(float percent) {
		percent = Mathf.Clamp(percent, 0.0f, 100.0f);
		SetImageContrastAmount(convertPercentToAmount(percent, 0, 2));
	}

	/// <summary>
	/// Every slider is kept within -1..1, the range the conversions below are built on.
	/// </summary>
	private float clampSliderValue(float slider) {
		return Mathf.Clamp(slider, -1.0f, 1.0f);
	}

	private float clampSliderValue(float slider, float min, float max) {
		return Mathf.Clamp(slider, min, max);
	}

	private float clampPercentValue(float percent) {
		return Mathf.Clamp(percent, 0.0f, 100.0f);
	}

	/// <summary>
	/// Clamps a body slider and, when it differs from its mirror, takes it over and tells the host.
	/// </summary>
	private bool bodySliderChanged(String attr, ref float slider, ref float mirror) {
		slider = clampSliderValue(slider);
		if (mirror == slider) {
			return false;
		}
		mirror = slider;
		notifyTryonObjectAttributeChanged(attr, mirror);
		return true;
	}

	/// <summary>
	/// Bone poses as they were before their first change; every change starts from these, so
	/// changes never compound and slider 0 restores the bone.
	/// </summary>
	private Dictionary<Transform, Vector3> boneOriginPositions = new Dictionary<Transform, Vector3>();
	private Dictionary<Transform, Quaternion> boneOriginRotations = new Dictionary<Transform, Quaternion>();

	/// <summary>
	/// Turns the bone about its own local Z to an absolute angle from its first rotation, so angle
	/// 0 restores that rotation. The first call for a bone records it.
	/// </summary>
	private void rotateBone(Transform bone, float angle) {
		if (bone == null) {
			return;
		}
		if (!boneOriginRotations.ContainsKey(bone)) {
			boneOriginRotations[bone] = bone.localRotation;
		}
		bone.localRotation = boneOriginRotations[bone] * Quaternion.Euler(0, 0, angle);
	}

	/// <summary>
	/// A zero direction moves the bone along its own offset from its parent in the X-Y plane.
	/// </summary>
	private void moveBone(Transform bone, Vector3 direction, float distance) {
		if (bone == null) {
			return;
		}
		// The origin is recorded on first use, so distance is measured from the bone's starting
		// local position. The direction is in the parent's space.
		if (!boneOriginPositions.ContainsKey(bone)) {
			boneOriginPositions[bone] = bone.localPosition;
		}
		Vector3 origin = boneOriginPositions[bone];
		// When the offset's X and Y are both zero, normalized yields zero and the bone does not
		// move.
		if (direction == Vector3.zero) {
			direction = new Vector3(origin.x, origin.y, 0).normalized;
		}
		bone.localPosition = origin + direction * distance;
	}

	/// <summary>
	/// Overwrites one axis of the local scale with an absolute value; 0 is X and 1 is Y. Callers
	/// pass origin scale times factor, so repeated calls do not compound.
	/// </summary>
	private void scaleBone(Transform bone, int axis, float scale) {
		if (bone == null) {
			return;
		}
		Vector3 s = bone.localScale;
		s[axis] = scale;
		bone.localScale = s;
	}

	//参数映射
	private float convertScreenMoveToSlider(float move, float maxLength) {
		// Moving across the full maxLength changes a slider by 2, the width of its -1..1 range, so
		// 270 pixels out of 1080 give 0.5.
		return move / maxLength * 2;
	}
	
	/// <summary>
	/// Piecewise linear around 1: positive sliders rise to max at 1 and negative ones fall to min
	/// at -1. With limits 0.5 and 2, slider 0.5 gives 1.5 and -0.5 gives 0.75. The order of the
	/// limit's two values does not matter.
	/// </summary>
	private float convertSliderToScale(float slider, Vector2 limit) {
		float min = Mathf.Min(limit.x, limit.y);
		float max = Mathf.Max(limit.x, limit.y);
		float scale = 1.0f;
		if (slider > 0) {
			scale = 1 + (slider * (max - 1));
		} else if (slider < 0) {
			scale = min + (slider + 1) * Mathf.Abs(min - 1);
		}
		return scale;
	}
	
	/// <summary>
	/// Maps -1..1 onto min..max degrees in two halves around 0, so limits (-30, 60) give 30 at
	/// slider 0.5 and -15 at -0.5.
	/// </summary>
	private float convertSliderToAngle(float slider, Vector2 limit) {
		float min = Mathf.Min(limit.x, limit.y);
		float max = Mathf.Max(limit.x, limit.y);
		float angle = 0;
		if (slider > 0) {
			angle = slider * max;
		} else if (slider < 0) {
			angle = -Mathf.Abs(slider) * Mathf.Abs(min);
		}
		return angle;
	}
	
	/// <summary>
	/// Inverse of convertSliderToAngle for the same limits: 30 gives 0.5 and -15 gives -0.5. Angles
	/// close to zero return 0.
	/// </summary>
	private float convertAngleToSlider(float angle, Vector2 limit) {
		if (Mathf.Approximately(angle, 0f)) {
			return 0;
		}
		float min = Mathf.Min(limit.x, limit.y);
		float max = Mathf.Max(limit.x, limit.y);
		if (angle > 0) {
			return angle / max;
		} else if (angle < 0) {
			return -Mathf.Abs(angle) / Mathf.Abs(min);
		}
		return 0;
	}

	//B 标准 百分比 convert slider 
	private float convertPercentToSlider(float percent) {
        // 0 percent gives -1, 50 gives 0 and 100 gives 1.
        return  -1 + ((percent / 50) * 1);
	}
	private float convertPercentToAmount(float percent, float start, float end) {
		// Linear: 25 percent on 0..2 gives 0.5.
		return start + (percent / 100.0f) * (end - start);
	}
	
	private float convertSliderToPercent(float slider) {
		// Inverse of convertPercentToSlider, so slider -0.5 gives 25.
		return 50 + (50 * slider);
	}
	private float convertAmountToPercent(float amount, float start, float end) {
		// (1.5 - 0) × 100 / 2 = 75. Callers here pass ranges of 0..1 and 0..2, so the divisor is
		// never zero.
		return (amount - start) * 100 / (end - start);
	}

	//attributes

	//scale
	public void SetScaleSliderValue(float slider) {
		// Slider setters only clamp and store. LateUpdate applies the value and notifies the host,
		// and only when it differs from what was last applied.
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetScaleSliderValue: " + slider);
		scaleSliderValue = slider;
	}
	public void SetScalePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetScalePercentValue: " + percent);
		// Percent setters clamp to 0..100 first, so 120 percent becomes slider 1.
		SetScaleSliderValue(convertPercentToSlider(percent));
	}
	//rotateZ
	public void SetRotateZSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetRotateZSliderValue: " + slider);
		rotateZSliderValue = slider;
	}
	public void SetRotateZPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetRotateZPercentValue: " + percent);
		SetRotateZSliderValue(convertPercentToSlider(percent));
	}
	//rotateY
	public void SetRotateYSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetRotateYSliderValue: " + slider);
		rotateYSliderValue = slider;
	}
	public void SetRotateYPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetRotateYPercentValue: " + percent);
		SetRotateYSliderValue(convertPercentToSlider(percent));
	}
	//rotateX
	public void SetRotateXSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetRotateXSliderValue: " + slider);
		rotateXSliderValue = slider;
	}
	public void SetRotateXPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetRotateXPercentValue: " + percent);
		SetRotateXSliderValue(convertPercentToSlider(percent));
	}

	//body3 rotation
	public void SetBody3RotateSliderValue(float slider) {
		// In LateUpdate, body3 turns about its local Z by -slider × 45 degrees, so slider 0.5
		// gives -22.5.
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetBody3RotateSliderValue: " + slider);
		body3RotateSliderValue = slider;
	}
	public void SetBody3RotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetBody3RotatePercentValue: " + percent);
		SetBody3RotateSliderValue(convertPercentToSlider(percent));
	}

	//body2 rotation
	public void SetBody2RotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetBody2RotateSliderValue: " + slider);
		body2RotateSliderValue = slider;
	}
	public void SetBody2RotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetBody2RotatePercentValue: " + percent);
		SetBody2RotateSliderValue(convertPercentToSlider(percent));
	}
	public void SetBodyRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetBodyRotateSliderValue: " + slider);
		bodyRotateSliderValue = slider;
	}
	public void SetBodyRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetBodyRotatePercentValue: " + percent);
		SetBodyRotateSliderValue(convertPercentToSlider(percent));
	}
	//body2 length
    //腰长2
	public void SetBody2LengthSliderValue(float slider) {
		// Body2 moves along its parent's +Y by slider × 0.04 local units.
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetBodyLengthSliderValue: " + slider);
		body2LengthSliderValue = slider;
	}
	public void SetBody2LengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetBodyLengthPercentValue: " + percent);
		SetBody2LengthSliderValue(convertPercentToSlider(percent));
	}
    //body length 腰长
	public void SetBodyLengthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetBodyLengthSliderValue: " + slider);
		bodyLengthSliderValue = slider;
	}
	public void SetBodyLengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetBodyLengthPercentValue: " + percent);
		SetBodyLengthSliderValue(convertPercentToSlider(percent));
	}
	
	/// <summary>
	/// Scales the collar's Y from its recorded start, from 0.5 times at slider -1 to 2 times at
	/// slider 1.
	/// </summary>
	public void SetNeckWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetNeckWidthSliderValue: " + slider);
		neckWidthSliderValue = slider;
	}
	public void SetNeckWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetNeckWidthPercentValue: " + percent);
		SetNeckWidthSliderValue(convertPercentToSlider(percent));
	}
	public void SetNeckHeightSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetNeckHeightSliderValue: " + slider);
		neckHeightSliderValue = slider;
	}
	public void SetNeckHeightPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetNeckHeightPercentValue: " + percent);
		SetNeckHeightSliderValue(convertPercentToSlider(percent));
	}
	/// <summary>
	/// The collar turns by +slider × 45 degrees.
	/// </summary>
	public void SetNeckRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetNeckRotateSliderValue: " + slider);
		neckRotateSliderValue = slider;
	}
	public void SetNeckRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		SetNeckRotateSliderValue(convertPercentToSlider(percent));
	}

	/// <summary>
	/// Moves chest-L along +X and chest-R along -X by slider × 0.04 each.
	/// </summary>
	public void SetChestWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetChestWidthSliderValue: " + slider);
		chestWidthSliderValue = slider;
	}
	public void SetChestWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetChestWidthPercentValue: " + percent);
		SetChestWidthSliderValue(convertPercentToSlider(percent));
	}
	public void SetWaistWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetWaistWidthSliderValue: " + slider);
		waistWidthSliderValue = slider;
	}
	public void SetWaistWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetWaistWidthPercentValue: " + percent);
		SetWaistWidthSliderValue(convertPercentToSlider(percent));
	}
	/// <summary>
	/// Moves the left thigh bone along its own offset by slider × 0.04.
	/// </summary>
	public void SetNatesLWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetNatesLWidthSliderValue: " + slider);
		natesLWidthSliderValue = slider;
	}
	public void SetNatesLWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetNatesLWidthPercentValue: " + percent);
		SetNatesLWidthSliderValue(convertPercentToSlider(percent));
	}
	public void SetNatesRWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetNatesRWidthSliderValue: " + slider);
		natesRWidthSliderValue = slider;
	}
	public void SetNatesRWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetNatesRWidthPercentValue: " + percent);
		SetNatesRWidthSliderValue(convertPercentToSlider(percent));
	}
	/// <summary>
	/// Moves the left upper arm along its own offset by slider × 0.04.
	/// </summary>
	public void SetShoulderLWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetShoulderLWidthSliderValue: " + slider);
		shoulderLWidthSliderValue = slider;
	}
	public void SetShoulderLWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetShoulderLWidthPercentValue: " + percent);
		SetShoulderLWidthSliderValue(convertPercentToSlider(percent));
	}
	public void SetShoulderRWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetShoulderRWidthSliderValue: " + slider);
		shoulderRWidthSliderValue = slider;
	}
	public void SetShoulderRWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetShoulderRWidthPercentValue: " + percent);
		SetShoulderRWidthSliderValue(convertPercentToSlider(percent));
	}
	/// <summary>
	/// Moves the left shoulder along its parent's +Y by slider × 0.04.
	/// </summary>
	public void SetShoulderLHeightSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetShoulderLHeightSliderValue: " + slider);
		shoulderLHeightSliderValue = slider;
	}
	public void SetShoulderLHeightPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetShoulderLHeightPercentValue: " + percent);
		SetShoulderLHeightSliderValue(convertPercentToSlider(percent));
	}
	public void SetShoulderRHeightSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetShoulderRHeightSliderValue: " + slider);
		shoulderRHeightSliderValue = slider;
	}
	public void SetShoulderRHeightPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetShoulderRHeightPercentValue: " + percent);
		SetShoulderRHeightSliderValue(convertPercentToSlider(percent));
	}
	/// <summary>
	/// The left shoulder turns by +slider × 45 degrees and the right one by -slider × 45.
	/// </summary>
	public void SetShoulderLRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetShoulderLRotateSliderValue: " + slider);
		shoulderLRotateSliderValue = slider;
	}
	public void SetShoudlerLRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetShoudlerLRotatePercentValue: " + percent);
		SetShoulderLRotateSliderValue(convertPercentToSlider(percent));
	}
	public void SetShoulderRRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetShoulderRRotateSliderValue: " + slider);
		shoulderRRotateSliderValue = slider;
	}
	public void SetShoudlerRRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetShoudlerRRotatePercentValue: " + percent);
		SetShoulderRRotateSliderValue(convertPercentToSlider(percent));
	}

	/// <summary>
	/// The left upper arm turns by +slider × 90 degrees.
	/// </summary>
	public void SetUpperarmLRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetUpperarmLRotateSliderValue: " + slider);
		upperarmLRotateSliderValue = slider;
	}
	public void SetUpperarmLRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetUpperarmLRotatePercentValue: " + percent);
		SetUpperarmLRotateSliderValue(convertPercentToSlider(percent));
	}
	public void SetUpperarmRRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetUpperarmRRotateSliderValue: " + slider);
		upperarmRRotateSliderValue = slider;
	}
	public void SetUpperarmRRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetUpperarmRRotatePercentValue: " + percent);
		SetUpperarmRRotateSliderValue(convertPercentToSlider(percent));
	}
	/// <summary>
	/// Moves the left forearm bone along its own offset by slider × 0.1.
	/// </summary>
	public void SetUpperarmLLengthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetUpperarmLLengthSliderValue: " + slider);
		upperarmLLengthSliderValue = slider;
	}
	public void SetUpperarmLLengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetUpperarmLLengthPercentValue: " + percent);
		SetUpperarmLLengthSliderValue(convertPercentToSlider(percent));
	}
	public void SetUpperarmRLengthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetUpperarmRLengthSliderValue: " + slider);
		upperarmRLengthSliderValue = slider;
	}
	public void SetUpperarmRLengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetUpperarmRLengthPercentValue: " + percent);
		SetUpperarmRLengthSliderValue(convertPercentToSlider(percent));
	}

	/// <summary>
	/// Moves the left hand bone along its own offset by slider × 0.1.
	/// </summary>
	public void SetForearmLLengthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetForearmLLengthSliderValue: " + slider);
		forearmLLengthSliderValue = slider;
	}
	public void SetForearmLLengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetForearmLLengthPercentValue: " + percent);
		SetForearmLLengthSliderValue(convertPercentToSlider(percent));
	}
	public void SetForearmRLengthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetForearmRLengthSliderValue: " + slider);
		forearmRLengthSliderValue = slider;
	}
	public void SetForearmRLengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetForearmRLengthPercentValue: " + percent);
		SetForearmRLengthSliderValue(convertPercentToSlider(percent));
	}
	
	/// <summary>
	/// At slider 1 the left forearm turns a half turn, 180 degrees.
	/// </summary>
	public void SetForearmLRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetForearmLRotateSliderValue: " + slider);
		forearmLRotateSliderValue = slider;
	}
	public void SetForearmLRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetForearmLRotatePercentValue: " + percent);
		SetForearmLRotateSliderValue(convertPercentToSlider(percent));
	}
	public void SetForearmRRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetForearmRRotateSliderValue: " + slider);
		forearmRRotateSliderValue = slider;
	}
	public void SetForearmRRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetForearmRRotatePercentValue: " + percent);
		SetForearmRRotateSliderValue(convertPercentToSlider(percent));
	}
	
	/// <summary>
	/// Scales the left upper arm's Y from its recorded start, within 0.5..2 times.
	/// </summary>
	public void SetArmLWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetArmLWidthSliderValue: " + slider);
		armLWidthSliderValue = slider;
	}
	public void SetArmLWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetArmLWidthPercentValue: " + percent);
		SetArmLWidthSliderValue(convertPercentToSlider(percent));
	}
	public void SetArmRWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetArmRWidthSliderValue: " + slider);
		armRWidthSliderValue = slider;
	}
	public void SetArmRWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetArmRWidthPercentValue: " + percent);
		SetArmRWidthSliderValue(convertPercentToSlider(percent));
	}
	
	
	/// <summary>
	/// Scales the left forearm's Y from its recorded start, within 0.5..2 times.
	/// </summary>
	public void SetForearmLWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetForearmLWidthSliderValue: " + slider);
		forearmLWidthSliderValue = slider;
	}
	public void SetForearmLWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetForearmLWidthPercentValue: " + percent);
		SetForearmLWidthSliderValue(convertPercentToSlider(percent));
	}
	public void SetForearmRWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetForearmRWidthSliderValue: " + slider);
		forearmRWidthSliderValue = slider;
	}
	public void SetForearmRWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetForearmRWidthPercentValue: " + percent);
		SetForearmRWidthSliderValue(convertPercentToSlider(percent));
	}
	
	/// <summary>
	/// Scales the left hand bone's Y from its recorded start, within 0.5..2 times.
	/// </summary>
	public void SetWristLWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetWristLWidthSliderValue: " + slider);
		wristLWidthSliderValue = slider;
	}
	public void SetWristLWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetWristLWidthPercentValue: " + percent);
		SetWristLWidthSliderValue(convertPercentToSlider(percent));
	}
	public void SetWristRWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetWristRWidthSliderValue: " + slider);
		wristRWidthSliderValue = slider;
	}
	public void SetWristRWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetWristRWidthPercentValue: " + percent);
		SetWristRWidthSliderValue(convertPercentToSlider(percent));
	}

	/// <summary>
	/// Scales the left thigh's Y from its recorded start, within 0.5..2 times.
	/// </summary>
	public void SetThighLWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetThighLWidthSliderValue: " + slider);
		thighLWidthSliderValue = slider;
	}
	public void SetThighLWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetThighLWidthPercentValue: " + percent);
		SetThighLWidthSliderValue(convertPercentToSlider(percent));
	}
	public void SetThighRWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetThighRWidthSliderValue: " + slider);
		thighRWidthSliderValue = slider;
	}
	public void SetThighRWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetThighRWidthPercentValue: " + percent);
		SetThighRWidthSliderValue(convertPercentToSlider(percent));
	}

	/// <summary>
	/// Scales the left crus bone's Y from its recorded start, within 0.5..2 times.
	/// </summary>
	public void SetCrusLWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetCrusLWidthSliderValue: " + slider);
		crusLWidthSliderValue = slider;
	}
	public void SetCrusLWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetCrusLWidthPercentValue: " + percent);
		SetCrusLWidthSliderValue(convertPercentToSlider(percent));
	}
	public void SetCrusRWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetCrusRWidthSliderValue: " + slider);
		crusRWidthSliderValue = slider;
	}
	public void SetCrusRWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetCrusRWidthPercentValue: " + percent);
		SetCrusRWidthSliderValue(convertPercentToSlider(percent));
	}

	/// <summary>
	/// Scales the left foot bone's Y from its recorded start, within 0.5..2 times.
	/// </summary>
	public void SetFootLWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetFootLWidthSliderValue: " + slider);
		footLWidthSliderValue = slider;
	}
	public void SetFootLWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetFootLWidthPercentValue: " + percent);
		SetFootLWidthSliderValue(convertPercentToSlider(percent));
	}

	public void SetFootRWidthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetFootRWidthSliderValue: " + slider);
		footRWidthSliderValue = slider;
	}
	public void SetFootRWidthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetFootRWidthPercentValue: " + percent);
		SetFootRWidthSliderValue(convertPercentToSlider(percent));
	}

	/// <summary>
	/// The left thigh turns by +slider × 45 degrees.
	/// </summary>
	public void SetThighLRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetThighLRotateSliderValue: " + slider);
		thighLRotateSliderValue = slider;
	}
	public void SetThighLRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetThighLRotatePercentValue: " + percent);
		SetThighLRotateSliderValue(convertPercentToSlider(percent));
	}
	public void SetThighRRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetThighRRotateSliderValue: " + slider);
		thighRRotateSliderValue = slider;
	}
	public void SetThighRRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetThighRRotatePercentValue: " + percent);
		SetThighRRotateSliderValue(convertPercentToSlider(percent));
	}

	/// <summary>
	/// Moves the left crus bone along its own offset by slider × 0.1.
	/// </summary>
	public void SetThighLLengthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetThighLLengthSliderValue: " + slider);
		thighLLengthSliderValue = slider;
	}
	public void SetThighLLengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetThighLLengthPercentValue: " + percent);
		SetThighLLengthSliderValue(convertPercentToSlider(percent));
	}
	public void SetThighRLengthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetThighRLengthSliderValue: " + slider);
		thighRLengthSliderValue = slider;
	}
	public void SetThighRLengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetThighRLengthPercentValue: " + percent);
		SetThighRLengthSliderValue(convertPercentToSlider(percent));
	}

	/// <summary>
	/// The left crus turns by +slider × 120 degrees.
	/// </summary>
	public void SetCrusLRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetCrusLRotateSliderValue: " + slider);
		crusLRotateSliderValue = slider;
	}
	public void SetCrusLRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetCrusLRotatePercentValue: " + percent);
		SetCrusLRotateSliderValue(convertPercentToSlider(percent));
	}
	public void SetCrusRRotateSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetCrusRRotateSliderValue: " + slider);
		crusRRotateSliderValue = slider;
	}
	public void SetCrusRRotatePercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetCrusRRotatePercentValue: " + percent);
		SetCrusRRotateSliderValue(convertPercentToSlider(percent));
	}
	
	/// <summary>
	/// Moves the left foot bone along its own offset by slider × 0.1.
	/// </summary>
	public void SetCrusLLengthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetCrusLLengthSliderValue: " + slider);
		crusLLengthSliderValue = slider;
	}
	public void SetCrusLLengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetCrusLLengthPercentValue: " + percent);
		SetCrusLLengthSliderValue(convertPercentToSlider(percent));
	}
	public void SetCrusRLengthSliderValue(float slider) {
		slider = clampSliderValue(slider);
		LogUtil.Log(LogTag, "SetCrusRLengthSliderValue: " + slider);
		crusRLengthSliderValue = slider;
	}
	public void SetCrusRLengthPercentValue(float percent) {
		percent = clampPercentValue(percent);
		LogUtil.Log(LogTag, "SetCrusRLengthPercentValue: " + percent);
		SetCrusRLengthSliderValue(convertPercentToSlider(percent));
	}

	//change material
	private void changeMaterialToImpl(String materialTag) {
		// Swaps the material on matching renderers for one of three tags, then tells the host. A
		// renderer matches when its current material name contains one of the listed fragments or
		// starts with "material". An empty tag, no renderers, an unknown tag or an unset material
		// for the tag changes nothing and sends nothing.
		LogUtil.Log(LogTag, "changeMaterialTo: " + materialTag);
		if (String.IsNullOrEmpty(materialTag) ||
			childrenRenderers == null || childrenRenderers.Length == 0) {
			return;
		}
		if (materialTag.Equals(Consts.MATERIAL_WHITE_KGOLD)) {
			if (Material_White_KGold == null) {
				LogUtil.LogWarning(LogTag, "the Material_White_KGold is null, return.");
				return;
			}
			foreach (Renderer childRenderer in childrenRenderers) {
				String materialName = childRenderer.material.name;
				if (materialName.Contains("B17-show") || 
				    materialName.Contains("B17-skin") ||
				    materialName.Contains("test_for-3d") || 
				    materialName.Contains("Six_face_forshow") || 
				    materialName.Contains("_kgold") ||
				    materialName.StartsWith("material")) {
					// Every matching renderer is given the same material field for this tag.
					childRenderer.material = Material_White_KGold;
					LogUtil.Log(LogTag, "change " + childRenderer.gameObject.name + " material to " + Material_White_KGold);
				}
			}

			if (PlatformMessageHandler.instance != null) {
				PlatformMessageHandler.instance.CallOnModelMaterialChanged(id, materialTag);
			}
		} else if (materialTag.Equals(Consts.MATERIAL_RED_KGOLD)) {
			if (Material_Red_KGold == null) {
				LogUtil.LogWarning(LogTag, "the Material_Red_KGold is null, return.");
				return;
			}
			foreach (Renderer childRenderer in childrenRenderers) {
				String materialName = childRenderer.material.name;
				if (materialName.Contains("B17-show") || 
				    materialName.Contains("B17-skin") ||
				    materialName.Contains("test_for-3d") || 
				    materialName.Contains("Six_face_forshow") || 
				    materialName.Contains("_kgold") ||
				    materialName.StartsWith("material")) {
					childRenderer.material = Material_Red_KGold;
					LogUtil.Log(LogTag, "change " + childRenderer.gameObject.name + " material to " + Material_Red_KGold);
				}
			}

			if (PlatformMessageHandler.instance != null) {
				PlatformMessageHandler.instance.CallOnModelMaterialChanged(id, materialTag);
			}
		} else if (materialTag.Equals(Consts.MATERIAL_YELLOW_KGOLD)) {
			if (Material_Yellow_KGold == null) {
				LogUtil.LogWarning(LogTag, "the Material_Yellow_KGold is null, return.");
				return;
			}
			foreach (Renderer childRenderer in childrenRenderers) {
				String materialName = childRenderer.material.name;
				if (materialName.Contains("B17-show") || 
				    materialName.Contains("B17-skin") ||
				    materialName.Contains("test_for-3d") || 
				    materialName.Contains("Six_face_forshow") || 
				    materialName.Contains("_kgold") ||
				    materialName.StartsWith("material")) {
					childRenderer.material = Material_Yellow_KGold;
					LogUtil.Log(LogTag, "change " + childRenderer.gameObject.name + " material to " + Material_Yellow_KGold);
				}
			}

			if (PlatformMessageHandler.instance != null) {
				PlatformMessageHandler.instance.CallOnModelMaterialChanged(id, materialTag);
			}
		}
	}
	/// <summary>
	/// Waits for Start, which collects childrenRenderers and applies the default tag, so a tag sent
	/// earlier is applied after that rather than being dropped.
	/// </summary>
	private IEnumerator changeMaterialTo(String materialTag) {
		while (!isStarted) {
			yield return new WaitForEndOfFrame();
		}
		changeMaterialToImpl(materialTag);
	}
	public void ChangeMaterialTo(String materialTag) {
		// When Start has already finished, the coroutine does not yield and the swap happens
		// within this call.
		StartCoroutine(changeMaterialTo(materialTag));
	}
}
