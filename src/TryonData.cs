/*
 * Holds a saved try-on record: image settings per slot, a list of models and a common clothes
 * model, parsed key by key from JSON.
 */
using UnityEngine;
using LitJson;

public class TryonData : BaseData
{
	public int recordId;
	public ImageInfo BACKGROUND_IMAGE;
	public ImageInfo PERSON_IMAGE;
	public ImageInfo LIMBS_IMAGE; //top clothes
	public ImageInfo HAIR_IMAGE;
	public ModelInfo[] modelList;
	public ModelInfo commonClothesModel; //common clothes

	public TryonData()
	{
	}

	/// <summary>
	/// Returns the first model in list order whose type matches, or null when the list is null,
	/// empty or has no match.
	/// </summary>
	public ModelInfo FindModelWithType(int type)
	{
		if (modelList != null && modelList.Length > 0)
		{
			foreach(ModelInfo model in modelList)
			{
				if (model.type == type)
				{
					return model;
				}
			}
		}
		return null;
	}

	public static TryonData FromJson(string json)
	{
		TryonData tryonData = new TryonData();
		JsonData jsonData = JsonMapper.ToObject (json);
		// Each known key's value is re-serialized and parsed by its own type. TOP_IMAGE and
		// LIMBS_IMAGE both fill LIMBS_IMAGE, and other keys are ignored.
		foreach (string key in jsonData.Keys) {
			if (key.Equals("recordId"))
			{
				// The explicit cast needs the JSON value to be an integer.
				tryonData.recordId = (int)jsonData[key];
			}
			else if (key.Equals("BACKGROUND_IMAGE"))
			{
				tryonData.BACKGROUND_IMAGE = ImageInfo.FromJson(jsonData[key].ToJson());
			}
			else if (key.Equals("PERSON_IMAGE"))
			{
				tryonData.PERSON_IMAGE = ImageInfo.FromJson(jsonData[key].ToJson());
			}
			else if (key.Equals("TOP_IMAGE") || key.Equals("LIMBS_IMAGE"))
			{
				tryonData.LIMBS_IMAGE = ImageInfo.FromJson(jsonData[key].ToJson());
			}
			else if (key.Equals("HAIR_IMAGE"))
			{
				tryonData.HAIR_IMAGE = ImageInfo.FromJson(jsonData[key].ToJson());
			}
			else if (key.Equals("modelList"))
			{
				tryonData.modelList = ModelInfo.ArrayFromJson(jsonData[key].ToJson());
			}
			else if (key.Equals("commonClothesModel"))
			{
				tryonData.commonClothesModel = ModelInfo.FromJson(jsonData[key].ToJson());
			}
		}
		jsonData.Clear ();
		return tryonData;
	}
}
