/*
 * Builds an act record from a JSON object key by key, handing each known sub-object to ImageInfo
 * or ModelInfo to parse.
 */
using UnityEngine;
using LitJson;
using Random = UnityEngine.Random;

public class ActData : BaseData
{
	public string actId;
	public ImageInfo BACKGROUND_IMAGE;
	public ImageInfo PERSON_IMAGE;
	public ImageInfo LIMBS_IMAGE; //top clothes
	public ImageInfo HAIR_IMAGE;
	public ModelInfo modelInfo;

	public ActData()
	{
	}

	public static ActData FromJson(string json)
	{
		ActData actData = new ActData();
		JsonData jsonData = JsonMapper.ToObject (json);
		// Each matched value is turned back into JSON text and parsed again by the field's own
		// type. Unlisted keys are skipped, so actId stays null here. If both TOP_IMAGE and
		// LIMBS_IMAGE occur, the later one in key order wins.
		foreach (string key in jsonData.Keys) {
			if (key.Equals("BACKGROUND_IMAGE"))
			{
				actData.BACKGROUND_IMAGE = ImageInfo.FromJson(jsonData[key].ToJson());
			}
			else if (key.Equals("PERSON_IMAGE"))
			{
				actData.PERSON_IMAGE = ImageInfo.FromJson(jsonData[key].ToJson());
			}
			else if (key.Equals("TOP_IMAGE") || key.Equals("LIMBS_IMAGE"))
			{
				actData.LIMBS_IMAGE = ImageInfo.FromJson(jsonData[key].ToJson());
			}
			else if (key.Equals("HAIR_IMAGE"))
			{
				actData.HAIR_IMAGE = ImageInfo.FromJson(jsonData[key].ToJson());
			}
			else if (key.Equals("modelInfo"))
			{
				actData.modelInfo = ModelInfo.FromJson(jsonData[key].ToJson());
			}
		}
		jsonData.Clear ();
		return actData;
	}
}
