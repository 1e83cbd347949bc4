/*
 * Swaps a renderer's main texture for a render texture and re-renders the original into it through
 * a brightness, saturation and contrast shader. LateUpdate checks at most every 0.3 seconds,
 * clamps the three amounts to 0–2 and blits only when one has changed. OnDestroy frees the
 * material and render texture this component created.
 */
using UnityEngine;

public class ChangeBSC : MonoBehaviour
{
    public Shader curShader;
	public float brightnessAmount = 1; //亮度
	public float saturationAmount = 1; //饱和度
	public float contrastAmount = 1; //对比度
	
	/// <summary>
	/// Starting at -1, below the clamped range, makes the first check always differ, so one render
	/// always happens.
	/// </summary>
	private float _brightnessAmount = -1;
	private float _saturationAmount = -1;
	private float _contrastAmount = -1;
	private Material bscMat;
	/// <summary>
	/// Starts at the full period so the very first LateUpdate passes the check.
	/// </summary>
	private float deltaTime = 0.3f;
	private Texture2D baseTexture;
	private	Material baseMaterial;
	private RenderTexture aimTexture;
	
	private void Start()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			enabled = false;
			return;
		}
		
		if (curShader == null)
		{
			curShader = Shader.Find("Custom/BSC_Effect");
		}
		if (curShader == null || !curShader.isSupported)
		{
			enabled = false;
			return;
		}
			
		Renderer render = GetComponent<Renderer>();
		if(null == render)
		{
			enabled = false;
			return;
		}
			
		baseMaterial = render.material;
		// The cast needs the main texture to be a Texture2D; the render texture takes its width
		// and height.
		baseTexture = (Texture2D)(render.material.mainTexture);
			
		aimTexture = new RenderTexture(baseTexture.width, baseTexture.height, 0);
		aimTexture.wrapMode = TextureWrapMode.Repeat;
		baseMaterial.mainTexture = aimTexture;
		bscMat = new Material(curShader);
		bscMat.mainTexture = baseTexture;
	}

	public void Reset()
	{
		brightnessAmount = 1;
		saturationAmount = 1;
		contrastAmount = 1;
	}
	
	void PassImage()
	{
		bscMat.SetFloat("_BrightnessAmount", brightnessAmount);
		bscMat.SetFloat("_SaturationAmount", saturationAmount);
		bscMat.SetFloat("_ContrastAmount", contrastAmount);
		Graphics.Blit(baseTexture, aimTexture, bscMat);
	}
	
	private void LateUpdate()
	{
		deltaTime += Time.deltaTime;
		if (deltaTime < 0.3f)
		{
			return;
		}
		// Subtracting rather than zeroing keeps the 0.3-second cadence when a frame overshoots,
		// e.g. 0.35 leaves 0.05.
		deltaTime -= 0.3f;
		
		brightnessAmount = Mathf.Clamp(brightnessAmount, 0, 2);
		saturationAmount = Mathf.Clamp(saturationAmount, 0, 2);
		contrastAmount = Mathf.Clamp(contrastAmount, 0, 2);
		
		if(brightnessAmount != _brightnessAmount 
			|| saturationAmount != _saturationAmount 
			|| contrastAmount != _contrastAmount)
		{
			_brightnessAmount = brightnessAmount;
			_saturationAmount = saturationAmount;
			_contrastAmount = contrastAmount;
			PassImage();
		}
	}
	
	private void OnDestroy()
	{
		if (bscMat != null)
		{
			DestroyImmediate(bscMat);
		}
		if (aimTexture != null)
		{
			DestroyImmediate(aimTexture);
		}
	}
}
