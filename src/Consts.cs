/*
 * Collects string constants that the program uses as keys: scene names, layer and tag names,
 * UI-state and control-state values, erasure targets, material labels, and a long run of attribute
 * labels named for image adjustments, rotations and body-part sizes. The class is sealed and holds
 * only const fields, so each value is copied into every caller at compile time. Lookups see only
 * the text, and some values differ from their constant names or repeat across groups.
 */
using UnityEngine;

public sealed class Consts
{
	//
	// Identifier
	//
	public const string Identifier_File = "file";
	public const string Identifier_Http = "http";

	//
	// Scene
	//
	public const string Scene_Opening = "Opening";
	public const string Scene_Waiting = "Waiting";
	public const string Scene_CombineTryOn = "CombineTryOn";
	public const string Scene_WebCombineTryOn = "WebCombineTryOn";
	/// <summary>
	/// Same text as LayerName_3DShow; the two are told apart only by where they are used.
	/// </summary>
	public const string Scene_3DShow = "3DShow";

	//
	// GameObject Layer Name
	//
	public const string LayerName_Default = "Default";
	public const string LayerName_Model = "Model";
	/// <summary>
	/// Tools.EnsureTryonObjectComponents writes this value into a TryonObjectManager's layerName
	/// for items from the 3D show.
	/// </summary>
	public const string LayerName_3DShow = "3DShow";
	public const string LayerName_Invisible = "Invisible";
	public const string LayerName_Erasure = "Erasure";
	public const string LayerName_UI = "UI";

	/// <summary>
	/// Same text as LayerName_Model.
	/// </summary>
	public const string TagName_Model = "Model";
	public const string TagName_3DShowCamera = "3DShowCamera";
	public const string TagName_UICamera = "UICamera";
	public const string TagName_BackgroundCamera = "BackgroundCamera";
	public const string TagName_ModelClothes = "ModelClothes";
	public const string TagName_ModelOther = "ModelOther";
	public const string TagName_ModelClothesCamera = "ModelClothesCamera";
	public const string TagName_ModelOtherCamera = "ModelOtherCamera";

	//
	// UI State
	//
	public const string UISTATE_NORMAL = "NORMAL";
	public const string UISTATE_ACTION = "ACTION";
	public const string UISTATE_IK = "IK";
	public const string UISTATE_TONING = "TONING";
	public const string UISTATE_ERASURE = "ERASURE";
	public const string UISTATE_SETTING = "SETTING";
	public const string UISTATE_XYROTATE = "XYROTATE";
	/// <summary>
	/// Its text is "SHOW3DPLAY", not the constant's name, so anything comparing UI states by text
	/// must use that value.
	/// </summary>
	public const string UISTATE_3DSHOW = "SHOW3DPLAY";

	//
	// tryon control state
	//
	public const string CONTROL_FREE = "control_free";
	/// <summary>
	/// Control values are lower case with a control_ prefix, while UI states are upper case, so the
	/// two sets never share a value.
	/// </summary>
	public const string CONTROL_MOVE = "control_move";
	public const string CONTROL_SCALE = "control_scale";
	public const string CONTROL_ZAXIS_ROTATE = "control_zaxis_rotate";
    public const string CONTROL_XAXIS_ROTATE = "control_xaxis_rotate";
    public const string CONTROL_YAXIS_ROTATE = "control_yaxis_rotate";

	//
	// Erasure
	//
	public const string ERASURE_TARGET_CLOTHES = "CLOTHES";
	/// <summary>
	/// Both erasure targets are upper-case words that no other constant here uses.
	/// </summary>
	public const string ERASURE_TARGET_OTHER = "OTHER";

	//
	// Material
	//
	public const string MATERIAL_WHITE_KGOLD = "K白";
	/// <summary>
	/// The three material labels share the K prefix and differ only in their last character.
	/// </summary>
	public const string MATERIAL_RED_KGOLD = "K红";
	public const string MATERIAL_YELLOW_KGOLD = "K黄";


	/// <summary>
	/// From here on, attribute labels come in left/right pairs wherever the name carries _l or _r,
	/// and every label's text is distinct.
	/// </summary>
	public const string attr_alpha = "透明度";
	public const string attr_brightness = "亮度";
	public const string attr_saturation = "饱和度";
	public const string attr_contrast = "对比度";

	public const string attr_scale = "缩放";
	public const string attr_z_rotate = "水平旋转";
	public const string attr_y_rotate = "纵向旋转";
    public const string attr_x_rotate = "横向旋转";

	/// <summary>
	/// The numbered body2 and body3 keys sit beside the unnumbered attr_body_rotate and
	/// attr_body_length as separate labels.
	/// </summary>
	public const string attr_body3_rotate = "弯腰3";
	public const string attr_body2_rotate = "弯腰2";
	public const string attr_body2_length = "腰长2";

	public const string attr_body_rotate = "弯腰";
	public const string attr_body_length = "腰长";

	public const string attr_neck_width = "颈宽";
	public const string attr_neck_height = "颈高";
	public const string attr_neck_rotate = "颈部旋转";

	public const string attr_shoulder_l_width = "左肩宽";
	public const string attr_shoulder_r_width = "右肩宽";

	public const string attr_shoulder_l_height = "左肩高";
	public const string attr_shoulder_r_height = "右肩高";

	public const string attr_shoulder_l_rotate = "左肩旋转";
	public const string attr_shoulder_r_rotate = "右肩旋转";

	public const string attr_chest_width = "胸围";

	public const string attr_waist_width = "腰围";

	public const string attr_nates_l_width = "左臀围";
	public const string attr_nates_r_width = "右臀围";

	public const string attr_upperarm_l_rotate = "左臂旋转";
	public const string attr_upperarm_r_rotate = "右臂旋转";
	public const string attr_upperarm_l_length = "左上臂长";
	public const string attr_upperarm_r_length = "右上臂长";

	public const string attr_forearm_l_rotate = "左前臂旋转";
	public const string attr_forearm_r_rotate = "右前臂旋转";
	public const string attr_forearm_l_length = "左前臂长";
	public const string attr_forearm_r_length = "右前臂长";

	public const string attr_arm_l_width = "左臂宽";
	public const string attr_arm_r_width = "右臂宽";

	public const string attr_forearm_l_width = "左前臂宽";
	public const string attr_forearm_r_width = "右前臂宽";

	public const string attr_wrist_l_width = "左袖口宽";
	public const string attr_wrist_r_width = "右袖口宽";
		
	public const string attr_thigh_l_width = "左腿宽";
	public const string attr_thigh_r_width = "右腿宽";

	public const string attr_crus_l_width = "左小腿宽";
	public const string attr_crus_r_width = "右小腿宽";

	public const string attr_foot_l_width = "左裤脚宽";
	public const string attr_foot_r_width = "右裤脚宽";

	public const string attr_thigh_l_rotate = "左腿旋转";
	public const string attr_thigh_r_rotate = "右腿旋转";
	public const string attr_thigh_l_length = "左大腿长度";
	public const string attr_thigh_r_length = "右大腿长度";

	public const string attr_crus_l_rotate = "左小腿旋转";
	public const string attr_crus_r_rotate = "右小腿旋转";
	public const string attr_crus_l_length = "左小腿长度";
	public const string attr_crus_r_length = "右小腿长度";

	/// <summary>
	/// The only attribute label named for an accessory rather than a body part or image setting.
	/// </summary>
	public const string attr_necklace_width = "项链开口宽";
}
