using UnityEngine;

/// <summary>
/// A gadget that moves a target transform so that it is attracted by an NGUI widget with a gravity of any direction around.
/// </summary>
public class GravityInNGUIWidget : MonoBehaviour
{
    public const string LogTag = "GravityInNGUIWidget";

    public enum Gravity
    {
        TopLeft,
        TopCenter,
        TopRight,
        LeftCenter,
        Center,
        RightCenter,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    /// <summary>
    /// 重力目标。
    /// </summary>
    public Transform gravityTarget;

    /// <summary>
    /// 目标UI组件。
    /// </summary>
    public UIWidget uiWidget;

    /// <summary>
    /// 重力类型。
    /// </summary>
    public Gravity gravity = Gravity.Center;

    /// <summary>
    /// 左边距。
    /// </summary>
    public int marginLeft;

    /// <summary>
    /// 上边距。
    /// </summary>
    public int marginTop;

    /// <summary>
    /// 右边距。
    /// </summary>
    public int marginRight;

    /// <summary>
    /// 下边距。
    /// </summary>
    public int marginBottom;

    // Use this for initialization
    void Start()
    {
        if (gravityTarget == null)
        {
            gravityTarget = transform;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Runs in LateUpdate so the widget's size and transform are final for this frame before the
    /// target is placed.
    /// </summary>
    void LateUpdate()
    {
        if (uiWidget == null)
        {
            return;
        }

        // The offset is in the widget's local units, measured from its centre. For example, a
        // 200x100 widget with TopRight and zero margins gives (100, 50). Integer division
        // truncates odd sizes, so a width of 201 also gives 100. Each margin moves the target in
        // from its own side.
        Vector2 offset;
        switch (gravity)
        {
            case Gravity.TopLeft:
                offset = new Vector2(-uiWidget.width / 2 + marginLeft, uiWidget.height / 2 - marginTop); break;
            case Gravity.TopCenter:
                offset = new Vector2(0, uiWidget.height / 2 - marginTop); break;
            case Gravity.TopRight:
                offset = new Vector2(uiWidget.width / 2 - marginRight, uiWidget.height / 2 - marginTop); break;
            case Gravity.LeftCenter:
                offset = new Vector2(-uiWidget.width / 2 + marginLeft, 0); break;
            case Gravity.RightCenter:
                offset = new Vector2(uiWidget.width / 2 - marginRight, 0); break;
            case Gravity.BottomLeft:
                offset = new Vector2(-uiWidget.width / 2 + marginLeft, -uiWidget.height / 2 + marginBottom); break;
            case Gravity.BottomCenter:
                offset = new Vector2(0, -uiWidget.height / 2 + marginBottom); break;
            case Gravity.BottomRight:
                offset = new Vector2(uiWidget.width / 2 - marginRight, -uiWidget.height / 2 + marginBottom); break;
            default:
                offset = Vector2.zero; break;
        }

        // Multiplying by lossyScale turns the local offset into world units, e.g. (100, 50) at
        // scale 0.01 becomes (1, 0.5).
        offset = new Vector2(offset.x * uiWidget.transform.lossyScale.x, offset.y * uiWidget.transform.lossyScale.y);
        // The target keeps its own z, so only its x and y follow the widget.
        gravityTarget.position = new Vector3(uiWidget.transform.position.x + offset.x, uiWidget.transform.position.y + offset.y, gravityTarget.position.z);
        // When the widget is rotated about z, the placed point is swung around the widget centre
        // by the same angle. The rotation assigned below then replaces whatever orientation this
        // call left on the target.
        if (!Mathf.Approximately(uiWidget.transform.eulerAngles.z, 0))
        {
            gravityTarget.RotateAround(uiWidget.transform.position, Vector3.forward, uiWidget.transform.eulerAngles.z);
        }
        gravityTarget.rotation = uiWidget.transform.rotation;
    }

}
