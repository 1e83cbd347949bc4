/*
 * Defines integer codes for tryon item kinds, layering priorities and IK, plus face tags, with
 * static lookups over them. Item codes mostly sit in blocks of 16: a group base such as Type_Coat
 * (32) is followed by its variants (33–36), and GetMainType folds a variant back to its base by
 * range. GetTryonType turns an incoming name into a variant code. IsTopClothesType, IsNeedReplace
 * and getLayerPriority work from GetMainType's result, while GetIKOfType and GetFaceTag map exact
 * values. Nothing holds state.
 */
using System;
using UnityEngine;

public class Config
{
	/// <summary>
	/// Returned by GetTryonType for null, empty or unlisted names; GetMainType hands it back
	/// unchanged.
	/// </summary>
	public const int Type_Unknown = -1;
	/// <summary>
	/// Variants must stay below the next group base: GetMainType folds any value from 16 to 31 into
	/// Type_Tops.
	/// </summary>
	public const int Type_Tops = 16; 
	public const int Type_Tops_Longsleeve = 17;
	public const int Type_Tops_Shortsleeve = 18;
	public const int Type_Tops_Sleeveless = 19;
	public const int Type_Tops_Batsleeve = 20;
	public const int Type_Coat = 32;
	public const int Type_Coat_Longsleeve = 33;
	public const int Type_Coat_Shortsleeve = 34;
	public const int Type_Coat_Sleeveless = 35;
	public const int Type_Coat_Batsleeve = 36;
	public const int Type_Dress = 48;
	public const int Type_Dress_Longsleeve = 49;
	public const int Type_Dress_Shortsleeve = 50;
	public const int Type_Dress_Sleeveless = 51;
	public const int Type_Dress_Batsleeve = 52;
	/// <summary>
	/// Skirt has no variants and no GetMainType range (64–79 lies between Dress and Trousers), so
	/// it is its own main type.
	/// </summary>
	public const int Type_Skirt = 64;
	public const int Type_Trousers = 80;
	public const int Type_Trousers_Long = 81;
	public const int Type_Trousers_Short = 82;
	public const int Type_Wedding = 96;
	public const int Type_Wedding_Longsleeve = 97;
	public const int Type_Wedding_Shortsleeve = 98;
	public const int Type_Wedding_Sleeveless = 99;
	public const int Type_Wedding_Batsleeve = 100;
	/// <summary>
	/// Jumpsuit variants 113–116 have long trousers and 117–120 short, and each run is ordered
	/// long, short, sleeveless, bat sleeve.
	/// </summary>
	public const int Type_Jumpsuits = 112;
	public const int Type_Jumpsuits_Longsleeve_Longtrousers = 113;
	public const int Type_Jumpsuits_Shortsleeve_Longtrousers = 114;
	public const int Type_Jumpsuits_Sleeveless_Longtrousers = 115;
	public const int Type_Jumpsuits_Batsleeve_Longtrousers = 116;
	public const int Type_Jumpsuits_Longsleeve_Shorttrousers = 117;
	public const int Type_Jumpsuits_Shortsleeve_Shorttrousers = 118;
	public const int Type_Jumpsuits_Sleeveless_Shorttrousers = 119;
	public const int Type_Jumpsuits_Batsleeve_Shorttrousers = 120;
	/// <summary>
	/// Lies outside every GetMainType range and every switch, so apart from IsClothesType it only
	/// ever matches itself.
	/// </summary>
	public const int Type_Underclothes = 128;
	/// <summary>
	/// IsClothesType uses this value as its cut-off: every code below 256 counts as clothing.
	/// </summary>
	public const int Type_Necklace = 256;
	public const int Type_Bag = 272;
	public const int Type_Bag_Back = 273;
	public const int Type_Bag_Cross = 274;
	public const int Type_Bag_Shoulder = 275;
	public const int Type_Bag_Hand = 276;
	/// <summary>
	/// GetMainType folds 288 up to 319 into this group, which takes in Type_Watch and Type_Tuinga
	/// as well as 289–297.
	/// </summary>
	public const int Type_Ornament = 288;
	public const int Type_Earring = 289;
	public const int Type_Headwear = 290;
	public const int Type_Ring = 291;
	/// <summary>
	/// Never produced by GetTryonType; IsNeedReplace lets either couple ring and Type_Ring replace
	/// each other.
	/// </summary>
	public const int Type_CoupleRing_Male = 292;
	public const int Type_CoupleRing_FeMale = 293;
	public const int Type_Wristlet = 294;
	public const int Type_Caps = 295;
	public const int Type_Periwig = 296;
	public const int Type_Glasses = 297;
	public const int Type_Watch = 304;
	public const int Type_Tuinga = 305;
	public const int Type_TravelCase = 320;

	/// <summary>
	/// Read by getLayerPriority through the main type. Tops and Wedding share 3, Dress and
	/// Jumpsuits share 4, and groups without an entry get 0.
	/// </summary>
	public const int Priority_Tops = 3;
	public const int Priority_Coat = 2;
	public const int Priority_Dress = 4;
	public const int Priority_Wedding = 3;
	public const int Priority_Trousers = 6;
	public const int Priority_Jumpsuits = 4;
	public const int Priority_Skirt = 5;

	/// <summary>
	/// Returned by GetIKOfType. Tops, coats and wedding wear share sleeve codes 1–4, dresses use
	/// 33–36, and jumpsuits 17–24 follow their item-code order. IK_None is never returned there.
	/// </summary>
	public const int IK_Unknown = -1;
	public const int IK_None = 0;
	public const int IK_Sleeve_Long = 1;
	public const int IK_Sleeve_Short = 2;
	public const int IK_Sleeve_Bat = 3;
	public const int IK_Sleeve_None = 4;
	public const int IK_Trousers_Long = 5; 
	public const int IK_Trousers_Short = 6; 
	public const int IK_Skirt = 7;

	public const int IK_Dress_Sleeve_Long = 33;
	public const int IK_Dress_Sleeve_Short = 34;
	public const int IK_Dress_Sleeve_Bat = 35;
	public const int IK_Dress_Sleeve_None = 36;

	public const int IK_Necklace = 16;

	public const int IK_Jumpsuits_Longsleeve_Longtrousers = 17;
	public const int IK_Jumpsuits_Shortsleeve_Longtrousers = 18;
	public const int IK_Jumpsuits_Sleeveless_Longtrousers = 19;
	public const int IK_Jumpsuits_Batsleeve_Longtrousers = 20;
	public const int IK_Jumpsuits_Longsleeve_Shorttrousers = 21;
	public const int IK_Jumpsuits_Shortsleeve_Shorttrousers = 22;
	public const int IK_Jumpsuits_Sleeveless_Shorttrousers = 23;
	public const int IK_Jumpsuits_Batsleeve_Shorttrousers = 24;

	/// <summary>
	/// 与素材中面的标识对应
	/// </summary>
	public const string Face_Front = "正面";
	public const string Face_Side = "侧面";
	public const string Face_45 = "45度";
	public const string Face_Right_Front = "右正面";
	public const string Face_Right_Side = "右侧面";
	/// <summary>
	/// GetFaceTag never returns the three right-hand tags.
	/// </summary>
	public const string Face_Right_45 = "右45度";

	/// <summary>
	/// Each path extends the one before and ends in '/', so a prefab name can be appended directly.
	/// </summary>
	public const string Prefab_Base_Path = "Prefabs/";
	public const string Prefab_UI_Path = "Prefabs/UIs/";
	public const string Prefab_UI_Items_Path = "Prefabs/UIs/Items/";


	/// <summary>
	/// Member order gives the values 0, 1 and 2 that GetFaceTag switches on.
	/// </summary>
	public enum Face {_正面=0,_侧面,_45度};

	/// <summary>
	/// 根据Android和IOS端约定的名称对cloths的类型进行重新定义
	/// </summary>
	/// <returns>The tryon type.</returns>
	/// <param name="name">Name.</param>
	public static int GetTryonType (string name)
	{
		// Rejecting null here keeps the Equals calls below from throwing.
		if (string.IsNullOrEmpty (name)) {
			return Config.Type_Unknown;
		}

		// Each test is an exact, case-sensitive ordinal match. All the literals differ, so their
		// order does not affect the result. Group bases such as Type_Tops, and both couple rings,
		// are never returned.
		if (name.Equals ("上衣长袖")) {
			return Config.Type_Tops_Longsleeve;
		}
		if (name.Equals ("上衣短袖")) {
			return Config.Type_Tops_Shortsleeve;
		}
		if (name.Equals ("上衣无袖")) {
			return Config.Type_Tops_Sleeveless;
		}
		if (name.Equals ("上衣蝙蝠袖")) {
			return Config.Type_Tops_Batsleeve;
		}

		if (name.Equals ("外套长袖")) {
			return Config.Type_Coat_Longsleeve;
		}
		if (name.Equals ("外套短袖")) {
			return Config.Type_Coat_Shortsleeve;
		}
		if (name.Equals ("外套无袖")) {
			return Config.Type_Coat_Sleeveless;
		}
		if (name.Equals ("外套蝙蝠袖")) {
			return Config.Type_Coat_Batsleeve;
		}

		if (name.Equals ("连衣裙长袖")) {
			return Config.Type_Dress_Longsleeve;
		}
		if (name.Equals ("连衣裙短袖")) {
			return Config.Type_Dress_Shortsleeve;
		}
		if (name.Equals ("连衣裙无袖")) {
			return Config.Type_Dress_Sleeveless;
		}
		if (name.Equals ("连衣裙蝙蝠袖")) {
			return Config.Type_Dress_Batsleeve;
		}

		if (name.Equals ("婚装长袖")) {
			return Config.Type_Wedding_Longsleeve;
		}
		if (name.Equals ("婚装短袖")) {
			return Config.Type_Wedding_Shortsleeve;
		}
		if (name.Equals ("婚装无袖")) {
			return Config.Type_Wedding_Sleeveless;
		}
		if (name.Equals ("婚装蝙蝠袖")) {
			return Config.Type_Wedding_Batsleeve;
		}

		if (name.Equals ("裙子")) {
			return Config.Type_Skirt;
		}

		if (name.Equals ("裤子长裤")) {
			return Config.Type_Trousers_Long;
		}
		if (name.Equals ("裤子短裤")) {
			return Config.Type_Trousers_Short;
		}

		if (name.Equals ("连体裤长袖长裤")) {
			return Config.Type_Jumpsuits_Longsleeve_Longtrousers;
		}
		if (name.Equals ("连体裤短袖长裤")) {
			return Config.Type_Jumpsuits_Shortsleeve_Longtrousers;
		}
		if (name.Equals ("连体裤无袖长裤")) {
			return Config.Type_Jumpsuits_Sleeveless_Longtrousers;
		}
		if (name.Equals ("连体裤蝙蝠袖长裤")) {
			return Config.Type_Jumpsuits_Batsleeve_Longtrousers;
		}

		if (name.Equals ("连体裤长袖短裤")) {
			return Config.Type_Jumpsuits_Longsleeve_Shorttrousers;
		}
		if (name.Equals ("连体裤短袖短裤")) {
			return Config.Type_Jumpsuits_Shortsleeve_Shorttrousers;
		}
		if (name.Equals ("连体裤无袖短裤")) {
			return Config.Type_Jumpsuits_Sleeveless_Shorttrousers;
		}
		if (name.Equals ("连体裤蝙蝠袖短裤")) {
			return Config.Type_Jumpsuits_Batsleeve_Shorttrousers;
		}
			
		if (name.Equals ("内衣")) {
			return Config.Type_Underclothes;
		}

		if (name.Equals ("包包背包")) {
			return Config.Type_Bag_Back;
		}
		if (name.Equals ("包包斜挎包")) {
			return Config.Type_Bag_Cross;
		}
		if (name.Equals ("包包单肩包")) {
			return Config.Type_Bag_Shoulder;
		}
		if (name.Equals ("包包手提包")) {
			return Config.Type_Bag_Hand;
		}
		if (name.Equals ("项链")) {
			return Config.Type_Necklace;
		}
		if (name.Equals ("耳环")) {
			return Config.Type_Earring;
		}
		if (name.Equals ("发饰")) {
			return Config.Type_Headwear;
		}
		if (name.Equals ("戒指")) {
			return Config.Type_Ring;
		}
		if (name.Equals ("腕饰")) {
			return Config.Type_Wristlet;
		}
		if (name.Equals ("帽子")) {
			return Config.Type_Caps;
		}
		if (name.Equals ("假发")) {
			return Config.Type_Periwig;
		}
		if (name.Equals ("眼镜")) {
			return Config.Type_Glasses;
		}
		if (name.Equals ("手表")) {
			return Config.Type_Watch;
		}
		// Exact matching keeps this name apart from the headwear name above, which is its prefix.
		if (name.Equals ("发饰头冠")) {
			return Config.Type_Tuinga;
		}
		if (name.Equals ("旅行箱")) {
			return Config.Type_TravelCase;
		}
		return Config.Type_Unknown;
	}

	public static int GetMainType (int type)
	{
		// Each test is a half-open range [base, next base). For example, 99 satisfies 96 ≤ 99 <
		// 112 and returns Type_Wedding.
		if (type >= Config.Type_Tops && type < Config.Type_Coat) {
			return Config.Type_Tops;
		}
		if (type >= Config.Type_Coat && type < Config.Type_Dress) {
			return Config.Type_Coat;
		}
		if (type >= Config.Type_Dress && type < Config.Type_Skirt) {
			return Config.Type_Dress;
		}

		if (type >= Config.Type_Trousers && type < Config.Type_Wedding) {
			return Config.Type_Trousers;
		}

		if (type >= Config.Type_Wedding && type < Config.Type_Jumpsuits) {
			return Config.Type_Wedding;
		}

		// The strict > lets 112 skip this branch, but the final return gives back 112, so
		// Type_Jumpsuits still maps to itself.
		if (type > Config.Type_Jumpsuits && type < Config.Type_Underclothes) {
			return Config.Type_Jumpsuits;
		}

		if (type >= Config.Type_Bag && type < Config.Type_Ornament) {
			return Config.Type_Bag;
		}

		if (type >= Config.Type_Ornament && type < Config.Type_TravelCase) {
			return Config.Type_Ornament;
		}

		// Codes outside every range, such as Type_Unknown, Skirt, Underclothes, Necklace and
		// TravelCase, are their own main type.
		return type;
	}

	public static bool IsClothesType (int type)
	{
		// Type_Unknown (-1) and any other negative value also pass this test.
		if (type < Type_Necklace) {
			return true;
		}
		return false;
	}

	public static bool IsTopClothesType (int type)
	{
		// Any variant of Tops, Coat, Dress, Wedding or Jumpsuits returns true; skirts, trousers,
		// underclothes and accessories return false.
		int mainType = GetMainType (type);
		switch (mainType) {
		case Config.Type_Tops:
		case Config.Type_Coat:
		case Config.Type_Dress:
		case Config.Type_Wedding:
		case Config.Type_Jumpsuits:
			return true;
		default:
			return false;
		}
	}

	public static bool IsNeedReplace (int type, int targetType)
	{
		// Equality is checked first. It is the only rule for bags, underclothes and ornaments
		// other than rings, since the switch below has no case for them.
		if (type == targetType) {
			return true;
		}

		// Rings work both ways, but two different couple rings do not replace each other: both
		// fold to Type_Ornament, which the switch ignores.
		if (type == Config.Type_Ring) {
			if (targetType == Config.Type_CoupleRing_Male || targetType == Config.Type_CoupleRing_FeMale) {
				return true;
			}
		} else if (targetType == Config.Type_Ring) {
			if (type == Config.Type_CoupleRing_Male || type == Config.Type_CoupleRing_FeMale) {
				return true;
			}
		}

		// Example: type 50 (a dress) against target 115 (a jumpsuit) gives 48 and 112, which the
		// Dress/Jumpsuits case accepts.
		var mainType = GetMainType (type);
		var mainTargetType = GetMainType (targetType);
		// Each case pairs its groups both ways, so swapping type and targetType gives the same
		// answer.
		switch (mainTargetType) {
		case Config.Type_Tops:
			{ // 替换上衣
              // 与上装
				if (mainType == Config.Type_Tops) {
					return true;
				}
				break;
			}
		case Config.Type_Coat:
		case Config.Type_Wedding:
			{ // 替换外套类
              // 与其它外套类
				if (mainType == Config.Type_Coat || mainType == Config.Type_Wedding) {
					return true;
				}
				break;
			}
		case Config.Type_Skirt:
		case Config.Type_Trousers:
			{ // 替换下装
              // 与裤子、裙子
				if (mainType == Config.Type_Trousers || mainType == Config.Type_Skirt) {
					return true;
				}
				break;
			}
		case Config.Type_Dress:
		case Config.Type_Jumpsuits:
			{ // 替换连衣
              // 裙与其它连衣裙、连体服
				if (mainType == Config.Type_Dress || mainType == Config.Type_Jumpsuits) {
					return true;
				}
				break;
			}
		}
		return false;
	}

	public static int getLayerPriority(int type)
	{
		// Example: 82 folds to Type_Trousers and gives 6. Skirt reaches its case because
		// GetMainType returns 64 unchanged.
		int mainType = GetMainType (type);
		switch (mainType) {
			case Type_Tops:
				return Priority_Tops;
			case Type_Coat:
				return Priority_Coat;
			case Type_Dress:
				return Priority_Dress;
			case Type_Wedding:
				return Priority_Wedding;
			case Type_Trousers:
				return Priority_Trousers;
			case Type_Jumpsuits:
				return Priority_Jumpsuits;
			case Type_Skirt:
				return Priority_Skirt; 
		}
		return 0;
	}

	public static int GetIKOfType(int type){
		// Matches exact codes only, so group bases such as Type_Tops (16), and every bag, ornament
		// and underclothes code, fall through to IK_Unknown.
		switch (type) {
				// 连衣裙
			case Type_Dress_Longsleeve:
				return IK_Dress_Sleeve_Long;
			case Type_Dress_Batsleeve:
				return IK_Dress_Sleeve_Bat;
			case Type_Dress_Shortsleeve:
				return IK_Dress_Sleeve_Short;
			case Type_Dress_Sleeveless:
				return IK_Dress_Sleeve_None;

				// 婚纱
			case Type_Wedding_Longsleeve:
			case Type_Tops_Longsleeve:
			case Type_Coat_Longsleeve:
				return IK_Sleeve_Long;
			case Type_Wedding_Shortsleeve:
			case Type_Tops_Shortsleeve:
			case Type_Coat_Shortsleeve:
				return IK_Sleeve_Short;
			case Type_Wedding_Batsleeve:
			case Type_Tops_Batsleeve:
			case Type_Coat_Batsleeve:
				return IK_Sleeve_Bat;
			case Type_Wedding_Sleeveless:
			case Type_Tops_Sleeveless:
			case Type_Coat_Sleeveless:
				return IK_Sleeve_None;

			case Config.Type_Trousers_Long:
				return IK_Trousers_Long;
			case Config.Type_Trousers_Short:
				return IK_Trousers_Short;

			case Config.Type_Jumpsuits_Longsleeve_Longtrousers:
				return IK_Jumpsuits_Longsleeve_Longtrousers;
			case Config.Type_Jumpsuits_Shortsleeve_Longtrousers:
				return IK_Jumpsuits_Shortsleeve_Longtrousers;
			case Config.Type_Jumpsuits_Batsleeve_Longtrousers:
				return IK_Jumpsuits_Batsleeve_Longtrousers;
			case Config.Type_Jumpsuits_Sleeveless_Longtrousers:
				return IK_Jumpsuits_Sleeveless_Longtrousers;

			case Config.Type_Jumpsuits_Longsleeve_Shorttrousers:
				return IK_Jumpsuits_Longsleeve_Shorttrousers;
			case Config.Type_Jumpsuits_Shortsleeve_Shorttrousers:
				return IK_Jumpsuits_Shortsleeve_Shorttrousers;
			case Config.Type_Jumpsuits_Batsleeve_Shorttrousers:
				return IK_Jumpsuits_Batsleeve_Shorttrousers;
			case Config.Type_Jumpsuits_Sleeveless_Shorttrousers:
				return IK_Jumpsuits_Sleeveless_Shorttrousers;

			case Config.Type_Skirt:
				return IK_Skirt;

			case Config.Type_Necklace:
				return IK_Necklace;
		}

		return IK_Unknown;
	}

	public static string GetFaceTag(Face face){
		// Values cast into Face outside 0–2 fall through to Face_Front.
		switch (face) {
		case Face._正面:
			return Face_Front;
		case Face._侧面:
			return Face_Side;
		case Face._45度:
			return Face_45;
		}
		return Face_Front;
	}
}
