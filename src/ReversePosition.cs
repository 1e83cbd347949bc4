using UnityEngine;

/// <summary>
/// A gadget that sets its position in reverse mode.
/// </summary>
public class ReversePosition : MonoBehaviour
{
    /// <summary>
    /// The target that will be reversed as to its position.
    /// </summary>
    public Transform reverseTarget;

    /// <summary>
    /// In reverse mode?
    /// </summary>
    public bool reverseX, reverseY, reverseZ;

    void Start()
    {
    }
    
    void Update()
    {
    }

    /// <summary>
    /// Each enabled axis mirrors reverseTarget through the world origin, so a target at x 3 puts
    /// this object at x -3. Disabled axes keep this object's own value. Nothing moves without a
    /// target.
    /// </summary>
    void LateUpdate()
    {
        if (reverseTarget == null)
        {
            return;
        }
        float x = transform.position.x;
        float y = transform.position.y;
        float z = transform.position.z;
        if (reverseX)
        {
            x = -reverseTarget.position.x;
        }
        if (reverseY)
        {
            y = -reverseTarget.position.y;
        }
        if (reverseZ)
        {
            z = -reverseTarget.position.z;
        }
        transform.position = new Vector3(x, y, z);
    }
}
