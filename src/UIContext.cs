using UnityEngine;

/// <summary>
/// 用于Context修改
/// </summary>
public class UIContext : MonoBehaviour
{
    /// <summary>
    /// Holds any object on this GameObject, so callers have to cast it back to the type they
    /// stored.
    /// </summary>
    public object data;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }
}
