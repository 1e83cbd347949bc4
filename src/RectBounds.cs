/*
 * Holds a rectangle as center and size, mapped to and from JSON by LitJson on matching field
 * names.
 */
using UnityEngine;
using LitJson;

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
		return JsonMapper.ToObject<RectBounds>(json);
	}

	public static string ToJson(RectBounds info)
	{
		return JsonMapper.ToJson(info);
	}
}
