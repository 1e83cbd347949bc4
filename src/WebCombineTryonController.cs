/*
 * Takes JSON strings for images and models, parses them and passes them to the base try-on
 * controller. Where the last try-on record has a match, it restores that saved placement.
 * UpdateActData must come first, because LoadImage and AddModel restore placement only while
 * mTryonData is set.
 */
using UnityEngine;

public class WebCombineTryonController : CombineTryonController
{
	private TryonData mTryonData;
	// Use this for initialization
	protected new void Start()
	{
		base.Start();
	}

	public void UpdateActData(string json)
	{
		LogUtil.Log(LogTag, "UpdateActData: \n"+json);
		mTryonData = TryonData.FromJson(json);
		LogUtil.Log(LogTag, "UpdateActData: \n"+mTryonData.ToString());

		// A missing image in the record removes that slot's current image.
		if (mTryonData.LIMBS_IMAGE != null)
		{
			UpdateImageData(mTryonData.LIMBS_IMAGE);
		}
		else
		{
			RemoveImage(TAG_LIMBS_IMAGE);
		}

		if (mTryonData.HAIR_IMAGE != null)
		{
			UpdateImageData(mTryonData.HAIR_IMAGE);
		}
		else
		{
			RemoveImage(TAG_HAIR_IMAGE);
		}

		// Each existing layer is updated from every record model of the same type, keyed by the
		// layer's current model id.
		if (mLayerList.Count > 0 && mTryonData != null && mTryonData.modelList != null)
		{
			foreach(LayerInfo layer in mLayerList)
			{
				foreach(ModelInfo model in mTryonData.modelList)
				{
					if (layer.model.type == model.type)
					{
						UpdateModelData(layer.model.id, model);
					}
				}
			}
		}
	}

	public void LoadImage(string json)
	{
		LogUtil.Log(LogTag, "LoadImage: json= \n"+json);
		ImageInfo imageInfo = ImageInfo.FromJson(json);
		if (mTryonData != null)
		{
			// The image's tag picks the record slot. On a match, its position, scale and record
			// flag are copied, and needReadRecord is then forced to 1.
			if (imageInfo.tag.Equals(TAG_BACKGROUND_IMAGE) && mTryonData.BACKGROUND_IMAGE != null)
			{
				imageInfo.CopyAttributes(mTryonData.BACKGROUND_IMAGE);
				imageInfo.needReadRecord = 1;
			}
			else if (imageInfo.tag.Equals(TAG_PERSON_IMAGE) && mTryonData.PERSON_IMAGE != null)
			{
				imageInfo.CopyAttributes(mTryonData.PERSON_IMAGE);
				imageInfo.needReadRecord = 1;
			}
			else if (imageInfo.tag.Equals(TAG_LIMBS_IMAGE) && mTryonData.LIMBS_IMAGE != null)
			{
				imageInfo.CopyAttributes(mTryonData.LIMBS_IMAGE);
				imageInfo.needReadRecord = 1;
			}
			else if (imageInfo.tag.Equals(TAG_HAIR_IMAGE) && mTryonData.HAIR_IMAGE != null)
			{
				imageInfo.CopyAttributes(mTryonData.HAIR_IMAGE);
				imageInfo.needReadRecord = 1;
			}
		}
		LoadImage(imageInfo);
	}

	public void AddModel(string json)
	{
		LogUtil.Log(LogTag, "AddModel: json= \n"+json);
		ModelInfo modelInfo = ModelInfo.FromJson(json);
		// The type number comes from the type name through Config; the record match below compares
		// on this number.
		modelInfo.type = Config.GetTryonType(modelInfo.typeName);

		if (mTryonData != null && mTryonData.modelList != null)
		{
			foreach(ModelInfo model in mTryonData.modelList)
			{
				if (model.type == modelInfo.type)
				{
					modelInfo.CopyAttributes(model);
					modelInfo.needReadRecord = 1;
					// Only the first record model of that type supplies attributes.
					break;
				}
			}
		}
		AddModel(modelInfo);
	}

	public new void RemoveModel(string id)
	{
		base.RemoveModel(id);
	}

	public void RemoveAllModels(string tag)
	{
		RemoveAllModels();
	}

	public new void InterchangeModelLayer(string id1, string id2)
	{
		base.InterchangeModelLayer(id1, id2);
	}

	public void CaptureScreenShot(string url) {
		LogUtil.Log(LogTag, "CaptureScreenShot: "+url);
		StartCaptureScreenshot(url);
	}

	/// <summary>
	/// Because these overrides have empty bodies, the base handlers for long press, drag,
	/// two-finger drag, twist and pinch do not run.
	/// </summary>
	protected override void OnGestureLongPress(LongPressGesture gesture)
	{

	}

	protected override void OnGestureDrag(DragGesture gesture)
    {
    }

	protected override void OnDoubleFingersDrag(DragGesture gesture)
    {
    }

	protected override void OnGestureTwist(TwistGesture gesture)
    {
    }

	protected override void OnGesturePinch(PinchGesture gesture)
    {
    }
}
