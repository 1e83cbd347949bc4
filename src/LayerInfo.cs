/*
 * Pairs a model's data with the scene objects created for it, ordered by the model's layer number.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class LayerInfo : BaseData, System.IComparable
{
	public ModelInfo model;
	public List<GameObject> tryonObjects = new List<GameObject>();

	public LayerInfo()
	{
	}

	/// <summary>
	/// Lower layer sorts first; anything not exactly a LayerInfo compares as equal.
	/// </summary>
	public int CompareTo(object obj) {
		if(obj.GetType() == typeof(LayerInfo)) {
			LayerInfo otherLayerInfo = obj as LayerInfo;
			if (this.model.layer == otherLayerInfo.model.layer) {
				return 0;
			} else if (this.model.layer < otherLayerInfo.model.layer) {
				return -1;
			} else if (this.model.layer > otherLayerInfo.model.layer) {
				return 1;
			}
		}
		return 0;
	}
}
