/*
 * Describes one image layer: file fields that identify the image, and placement fields that
 * position and scale it. LitJson maps both to and from JSON by field name.
 */
using UnityEngine;
using LitJson;

public class ImageInfo : BaseData 
{
	public string url;
	public int width; //原始图片width
	public int height; //原始图片height
	public int size;
	public int filemtime;
	public string path;
	public string tag;

	//设置项
	public byte needReadRecord;
	public double xPosition; //图片位置 x
	public double yPosition; //图片位置 y
	public double localScale = 1; //图片自身缩放
	public double childXScale = 1; //图片中衣服的X轴缩放
	public double childYScale = 1; //图片中衣服的Y轴缩放

	public ImageInfo()
	{
	}

	/// <summary>
	/// Copies only the file fields, leaving placement untouched.
	/// </summary>
	public void CopyFrom(ImageInfo other)
	{
		this.url = other.url;
		this.width = other.width;
		this.height = other.height;
		this.size = other.size;
		this.filemtime = other.filemtime;
		this.tag = other.tag;
		this.path = other.path;
	}

	/// <summary>
	/// Copies placement except childXScale and childYScale, which keep their own values.
	/// </summary>
	public void CopyAttributes(ImageInfo other)
	{
		this.needReadRecord = other.needReadRecord;
		this.xPosition = other.xPosition;
		this.yPosition = other.yPosition;
		this.localScale = other.localScale;
	}

	public static ImageInfo FromJson(string json)
	{
		return JsonMapper.ToObject<ImageInfo>(json);
	}

	public static string ToJson(ImageInfo info)
	{
		return JsonMapper.ToJson(info);
	}
}
