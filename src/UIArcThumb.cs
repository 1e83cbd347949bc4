/*
 * Moves a thumb sprite along a circular arc to follow a progress bar. On start the thumb is
 * re-parented under the bar. In LateUpdate, whenever the bar's value differs from the cached one,
 * the value is mapped linearly from startAngle to endAngle and turned into a point at radius from
 * centreOffset in the bar's local space.
 */
using UnityEngine;

public class UIArcThumb : MonoBehaviour
{
    public const string LogTag = "UIArcThumb";

    public enum ArcFill
    {
        Radial90,
        Radial180,
        Radial360
    }

    public enum Direction
    {
        Clockwise,
        AntiClockwise
    }

    public UIProgressBar progressBar;
    public Vector2 centreOffset;
    public UISprite arcThumb;
    public float startAngle;
    public Direction direction;
    /// <summary>
    /// Starting at -1 makes the first LateUpdate place the thumb unless the bar's value is exactly
    /// -1.
    /// </summary>
    public float progressValue = -1;

    public float radius = 100;

    public float endAngle = 180;

    // Use this for initialization
    void Start()
    {
        Reset();
    }

    public void Reset()
    {
        // Reset arc thumb's position.
        if (arcThumb != null)
        {
            arcThumb.SetAnchor(null);
            // progressBar must be set whenever arcThumb is, since the position written later is
            // local to the bar.
            arcThumb.transform.parent = progressBar.transform;
        }        
    }

    // Update is called once per frame
    void Update()
    {

    }

    void LateUpdate()
    {
        if (progressBar == null || arcThumb == null)
        {
            return;
        }

        if (progressBar.value != progressValue)
        {
            progressValue = progressBar.value;

            // x uses sine and y cosine, so 0 degrees points up and 90 points right. With start 0,
            // end 180, value 0.5 and radius 100, the angle is 90 and the point is (100, 0) before
            // centreOffset is added.
            float angle = progressValue * (endAngle-startAngle) + startAngle;
            LogUtil.Log(LogTag, "progressValue=" + progressValue + "; angle=" + angle);

            float x = Mathf.Sin(angle * Mathf.Deg2Rad) * radius;
            float y = Mathf.Cos(angle * Mathf.Deg2Rad) * radius;

            LogUtil.Log(LogTag, "x=" + x + "; y=" + y);

            x = centreOffset.x + x;
            y = centreOffset.y + y;
            arcThumb.transform.localPosition = new Vector2(x, y);

        }
    }
}
