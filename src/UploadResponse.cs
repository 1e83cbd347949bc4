/*
 * Maps an upload reply from JSON; resultCode stays -1 when the reply omits it.
 */
using UnityEngine;
using LitJson;

public class UploadResponse : BaseData 
{
	public int code;
	public int resultCode = -1; // 0为成功
	public string error;
	public string datas;
	
	public UploadResponse()
	{
	}

	public static UploadResponse FromJson(string json)
	{
		return JsonMapper.ToObject<UploadResponse>(json);
	}
}
