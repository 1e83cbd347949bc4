/*
 * Cycles a texture array on a renderer's material, one frame per interval of real time. It can
 * stop, and optionally destroy itself, after a set number of full passes.
 */
using UnityEngine;

public class AnimatorTexture : MonoBehaviour
{
	/// <summary>
	/// Seconds between frames, measured with Time.realtimeSinceStartup, so time scale does not slow
	/// it; Update forces it positive each frame.
	/// </summary>
	public float frameInterval = 0.1f;
    public Renderer targetRenderer;
    public string targetTextureName;
    public Texture[] textures;
	/// <summary>
	/// Zero or less loops forever.
	/// </summary>
	public int loopCount;
    public bool autoDestory;

    private int mCurrentFrame;
	private int mCurrenLoopCount;
    private float mCurrentTime;

    // Use this for initialization
    void Start()
    {
        if (targetRenderer == null)
        {
            targetRenderer = this.GetComponent<Renderer>();
        }
        mCurrentFrame = 0;
		mCurrenLoopCount = 0;
        mCurrentTime = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (targetRenderer == null)
        {
            return;
        }

        if (textures == null || textures.Length == 0)
        {
            return;
        }

        // Example: with loopCount 2 and four textures, eight frames are drawn and the counter
        // reaches 2. From then on the component stops, or is destroyed if autoDestory is set.
        if (loopCount > 0 && mCurrenLoopCount >= loopCount)
        {
            if (autoDestory)
            {
                U3DUtils.DestroyInRoot(transform);
            }
            return;
        }

        frameInterval = Mathf.Abs(frameInterval);
        if (mCurrentFrame < textures.Length)
        {
            float curTime = Time.realtimeSinceStartup;
            if (curTime - mCurrentTime > frameInterval)
            {
                if (string.IsNullOrEmpty(targetTextureName))
                {
                    targetRenderer.material.mainTexture = textures[mCurrentFrame];
                }
                else
                {
                    targetRenderer.material.SetTexture(targetTextureName, textures[mCurrentFrame]);
                }
                mCurrentTime = curTime;
                mCurrentFrame++;

				if (mCurrentFrame == textures.Length)
				{
					mCurrentFrame = 0;
					mCurrenLoopCount ++;
				}
            }
        }
    }
}
