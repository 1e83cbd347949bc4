using UnityEngine;
using LitJson;

/// <summary>
/// Bounds are given by a centre point plus width and height, not by corners.
/// </summary>
public class RectBounds : BaseData
{
	public double centerX;
	public double centerY;
	public double width;
	public double height;

	public RectBounds() 
	{
	}

	public static RectBounds FromJson(string json)
	{
		RectBounds theInfo = JsonMapper.ToObject<RectBounds>(json);
		return theInfo;
	}

	public static string ToJson(RectBounds info)
	{
		string json = JsonMapper.ToJson(info);
		return json;
	}
}
