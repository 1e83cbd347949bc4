/*
 * Holds a try-on model's files, textures and type, together with arrays of remembered position,
 * scale and rotation. LitJson converts single models or arrays of them to and from JSON.
 */
using UnityEngine;
using LitJson;

public class ModelInfo : BaseData
{
	public string url;
	public int size;
	public int filemtime;
	public string path;
	public string[] textureUrl;
	public string[] texturePath;
	public int[] textureFilemtime;
	public string name;
	public string imageUrl;
	public int imageFilemtime;
	public string id;
	public string typeName;
	public int type;
	public string faceTag;
	public int weight; //变胖程度 = 0 瘦身； = 1 正常；=2 壮实
	public string replaceId; //替换id
	public bool useAnimation;
	public string loadTag;
	public int textureLoadIndex;
	public Texture2D[] texture2DArray;

	//记忆属性
	public byte needReadRecord;
	public int layer;
	public double[] xPosition;
	public double[] yPosition;
	public double[] scaleSliderValue;
	public double[] rotateZSliderValue;
	public double[] rotateYSliderValue;
	public double[] rotateXSliderValue;

	public ModelInfo()
	{

	}

	/// <summary>
	/// Allocates the texture array on first use, sized to textureUrl, then stores at index;
	/// textureUrl must be set first, and index must be below its length.
	/// </summary>
	public void EnsureTexture2D(int index, Texture2D texture2D)
	{
		if (texture2DArray == null)
		{
			texture2DArray = new Texture2D[textureUrl.Length];
		}
		texture2DArray[index] = texture2D;
	}

	/// <summary>
	/// Assigns array references, so both models share the same arrays; a later element write
	/// through one model is seen by the other.
	/// </summary>
	public void CopyAttributes(ModelInfo other)
	{
		this.needReadRecord = other.needReadRecord;
		this.xPosition = other.xPosition;
		this.yPosition = other.yPosition;
		this.scaleSliderValue = other.scaleSliderValue;
		this.rotateZSliderValue = other.rotateZSliderValue;
		this.rotateYSliderValue = other.rotateYSliderValue;
		this.rotateXSliderValue = other.rotateXSliderValue;
	}

	/// <summary>
	/// Replaces all six arrays with new ones of the given length, every element 0.
	/// </summary>
	public void makeAttributesArray(int length)
	{
		xPosition = new double[length];
		yPosition = new double[length];
		scaleSliderValue = new double[length];
		rotateZSliderValue = new double[length];
		rotateYSliderValue = new double[length];
		rotateXSliderValue = new double[length];
	}

	public static ModelInfo FromJson(string json)
	{
		return JsonMapper.ToObject<ModelInfo>(json);
	}

	public static ModelInfo[] ArrayFromJson(string json)
	{
		return JsonMapper.ToObject<ModelInfo[]>(json);
	}

	public static string ToJson(ModelInfo info)
	{
		return JsonMapper.ToJson(info);
	}
}
