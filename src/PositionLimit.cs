/*
 * Moves a target after each frame's updates so that the bounding box of the first collider on it
 * or its children stays over the visible area. Whenever an edge of that box falls inside the
 * matching screen edge, the target is shifted by the gap.
 */
using UnityEngine;

/// <summary>
/// A gadget that keeps the screen bound covered by the target.
/// </summary>
public class PositionLimit : MonoBehaviour
{
    public string LogTag { get { return GetType().Name; } }

    /// <summary>
    /// The target that will be kept covering the screen bound.
    /// </summary>
    public Transform target;
    
    void Start()
    {
        if (target == null)
        {
            target = transform;
        }
    }
    
    void Update()
    {
        
    }

    void LateUpdate()
    {
        //keep the screen bound covered by the target
        Collider collider = target.GetComponentInChildren<Collider>();
        // Bounds are world-space and axis-aligned, so the centre plus or minus half the size gives
        // the box's edges.
        float halfWidth = collider.bounds.size.x / 2;
        float leftBound = collider.bounds.center.x - halfWidth;
        float rightBound = collider.bounds.center.x + halfWidth;
        float halfHeight = collider.bounds.size.y / 2;
        float topBound = collider.bounds.center.y + halfHeight;
        float bottomBound = collider.bounds.center.y - halfHeight;

        // U3DUtils.ScreenToWorldSize turns the screen's pixel size into a world width and height
        // for Camera.main; the edges are then placed around the world origin, not around the
        // camera.
        Vector2 screenWorldSize = U3DUtils.ScreenToWorldSize(Camera.main, new Vector2(Screen.width, Screen.height), 0);
        float halfWorldWidth = screenWorldSize.x / 2;
        float leftEdge = -halfWorldWidth;
        float rightEdge = halfWorldWidth;
        float halfWorldHeight = screenWorldSize.y / 2;
        float bottomEdge = -halfWorldHeight;
        float topEdge = halfWorldHeight;

        // At most one horizontal correction runs per frame: with bounds -4..6 and edges -5..5, the
        // left bound -4 lies inside, so the target moves by -1 and then spans -5..5.
        if (leftBound > leftEdge)
        {
            target.Translate(leftEdge - leftBound, 0, 0);
        }
        else if (rightBound < rightEdge)
        {
            target.Translate(rightEdge - rightBound, 0, 0);
        }

        // Vertical correction follows the same rule; Translate moves along the target's own axes,
        // so these shifts match the world axes only while the target is unrotated.
        if (topBound < topEdge)
        {
            target.Translate(0, topEdge - topBound, 0);
        }
        else if (bottomBound > bottomEdge)
        {
            target.Translate(0, bottomEdge - bottomBound, 0);
        }
    }
}
