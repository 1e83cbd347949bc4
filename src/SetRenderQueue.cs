using UnityEngine;

/// <summary>
/// A gadget that sets the rendering order by the given renderQueue.
/// </summary>
public class SetRenderQueue : MonoBehaviour
{
    /// <summary>
    /// The default value of render queue in Unity.
    /// </summary>
    public const int DefaultRenderQueue = 3000;

    /// <summary>
    /// Is this gadget including its childs?
    /// </summary>
    public bool includeChildrens = false;

    /// <summary>
    /// The render queue.
    /// </summary>
    public int renderQueue = -1;

    /// <summary>
    /// The current render queue.
    /// </summary>
    private int mRenderQueue = -1;

    void Start()
    {
	}

    void LateUpdate()
    {
        // Applies only when renderQueue is positive and differs from the last applied value, so a
        // new value takes effect on the next LateUpdate. Setting it back to -1 leaves the
        // materials unchanged.
        if (mRenderQueue != renderQueue && renderQueue > 0)
        {
            mRenderQueue = renderQueue;
            setRenderQueueImpl(GetComponent<Renderer>(), renderQueue);

            if (includeChildrens)
            {
                // GetComponentsInChildren includes this object's own renderer, so that renderer is
                // set again here.
                Renderer[] renders = GetComponentsInChildren<Renderer>();
                foreach(Renderer render in renders)
                {
                    setRenderQueueImpl(render, renderQueue);
                }
            }
        }
    }

    /// <summary>
    /// Uses renderer.material and renderer.materials, which give per-renderer material instances,
    /// so the shared material assets are not changed.
    /// </summary>
    private void setRenderQueueImpl(Renderer renderer, int renderQueue)
    {
        if (renderer != null)
        {
            if (renderer.material != null)
            {
                renderer.material.renderQueue = renderQueue;
            }

            if (renderer.materials != null)
            {
                foreach (Material material in renderer.materials)
                {
                    if (material != null)
                    {
                        material.renderQueue = renderQueue;
                    }
                }
            }
        }
    }

    void OnDestory()
    {

    }
}
