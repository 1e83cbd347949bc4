/*
 * Static helpers for Unity scene objects. They merge a model's skinned meshes into one renderer on
 * a clone, walk transform hierarchies to set layers, renderers or active state, and find children
 * by exact, case-insensitive, substring or tag match. They also convert sizes between screen and
 * world space, capture render targets as PNG or JPG bytes, prefix URL schemes, and build a chain
 * of downscaled blurred render textures. The recursive finders are built on the single-level ones,
 * so a match rule changed in one carries over to its recursive counterpart. The render-texture
 * capture swaps the active render target, reads through CaptureScreenshot and then restores the
 * previous target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class U3DUtils
{
    /// <summary>
    /// Returns a clone of source whose root SkinnedMeshRenderer draws the active skinned meshes of
    /// source as one mesh. Meshes and materials are read from source. Bones are resolved by name
    /// against the clone's transforms, so every clone transform carrying a bone's name is bound.
    /// </summary>
    public static GameObject CombineSkinnedMeshes(GameObject source)
    {
        GameObject cloneObject = UnityEngine.Object.Instantiate(source);
        Transform[] transforms = cloneObject.GetComponentsInChildren<Transform>();
        foreach (Transform transform in transforms)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = transform.GetComponent<SkinnedMeshRenderer>();
            // The clone root itself stays; its renderer is reused for the merged mesh below.
            if (skinnedMeshRenderer != null && transform != cloneObject.transform)
            {
                // The object is detached before Destroy because Destroy only takes effect at the
                // end of the frame. Without detaching, the doomed objects would still be returned
                // by the GetComponentsInChildren call on the clone further down and could be bound
                // as bones.
                transform.parent = null;
                UnityEngine.Object.Destroy(transform.gameObject);
            }
        }

        List<CombineInstance> combines = new List<CombineInstance>();
        List<Material> materials = new List<Material>();
        List<Transform> bones = new List<Transform>();

        // Mesh data comes from source because the clone's renderer objects were just removed. Only
        // bone transforms are taken from the clone, so the merged renderer drives the clone's
        // skeleton.
        transforms = source.GetComponentsInChildren<Transform>();
        foreach (Transform transform in transforms)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = transform.GetComponent<SkinnedMeshRenderer>();
            // Inactive renderer objects are skipped; activeSelf checks only the object's own flag,
            // not its parents'.
            if (skinnedMeshRenderer == null || !transform.gameObject.activeSelf)
            {
                continue;
            }

            Debug.Log("SkinnedMeshRenderer: " + skinnedMeshRenderer.name + "; " + skinnedMeshRenderer.bones.Length + "; " + skinnedMeshRenderer.sharedMesh.bindposes.Length + "; " + skinnedMeshRenderer.sharedMesh.subMeshCount);
            // Materials are appended in the same order as the submesh instances below, so material
            // slot n lines up with combined submesh n, provided each renderer has as many
            // materials as its mesh has submeshes.
            materials.AddRange(skinnedMeshRenderer.materials);

            // One CombineInstance is made per submesh. For example, two renderers with 2 and 1
            // submeshes give three instances and, with mergeSubMeshes false, a mesh with three
            // submeshes.
            for (int subMeshIndex = 0; subMeshIndex < skinnedMeshRenderer.sharedMesh.subMeshCount; subMeshIndex++)
            {
                CombineInstance combine = new CombineInstance();
                combine.mesh = skinnedMeshRenderer.sharedMesh;
                combine.subMeshIndex = subMeshIndex;
                combines.Add(combine);
            }

            // Bone names are compared case-sensitively against every remaining clone transform.
            // The clone root is included, but Instantiate appends "(Clone)" to its name.
            Transform[] cloneTransforms = cloneObject.GetComponentsInChildren<Transform>();
            for (int j = 0; j < skinnedMeshRenderer.sharedMesh.subMeshCount; j++)
            {
                foreach (Transform bone in skinnedMeshRenderer.bones)
                {
                    foreach (Transform cloneTransform in cloneTransforms)
                    {
                        if (cloneTransform.name.Equals(bone.name))
                        {
                            Debug.Log("add bones: " + cloneTransform.name + "; " + cloneTransform);
                            bones.Add(cloneTransform);
                        }
                    }
                }
            }
        }

        // The clone root keeps its own renderer if it had one; otherwise one is added to hold the
        // merged mesh.
        SkinnedMeshRenderer skinnedMesh = cloneObject.GetComponent<SkinnedMeshRenderer>();
        if (skinnedMesh == null)
        {
            skinnedMesh = cloneObject.AddComponent<SkinnedMeshRenderer>();
        }
        skinnedMesh.sharedMesh = new Mesh();
        // mergeSubMeshes is false, so each instance stays its own submesh for its material slot.
        // useMatrices is false, so transforms are ignored and vertices stay in each mesh's own space.
        skinnedMesh.sharedMesh.CombineMeshes(combines.ToArray(), false, false);
        skinnedMesh.bones = bones.ToArray();
        skinnedMesh.materials = materials.ToArray();

        Debug.Log(string.Empty + skinnedMesh.bones.Length + "; " + skinnedMesh.sharedMesh.bindposes.Length);

        return cloneObject;
    }

    /// <summary>
    /// Sets the layer on this object and its descendants. Children are visited in order, and a
    /// child that holds a Camera is skipped with its own children.
    /// </summary>
    public static void SetLayerRecursively(Transform transform, int layer)
    {
        // The Camera test applies to children only, so the transform passed in always gets the
        // layer even if it holds a Camera.
        transform.gameObject.layer = layer;
        foreach (Transform childTransform in transform)
        {
            if (childTransform.GetComponent<Camera>() != null)
            {
                continue;
            }
            SetLayerRecursively(childTransform, layer);
        }
    }

    public static void SetLayerRecursively(Transform transform, string layerName)
    {
        // NameToLayer returns -1 for a layer name that is not defined, and that value is passed on
        // as is.
        int layer = LayerMask.NameToLayer(layerName);
        SetLayerRecursively(transform, layer);
    }

    public static void SetRendererEnabledRecursively(Transform transform, bool enabled)
    {
        // Every node in the hierarchy must carry a Renderer; GetComponent returns null otherwise
        // and the property access throws.
        transform.GetComponent<Renderer>().enabled = enabled;
        foreach (Transform childTransform in transform)
        {
            SetRendererEnabledRecursively(childTransform, enabled);
        }
    }

    public static void SetActiveRecursively(Transform transform, bool value)
    {
        // Each descendant's own active flag is set, so after a call with true every object below
        // is active in itself, not only through its parent.
        transform.gameObject.SetActive(value);
        foreach (Transform childTransform in transform)
        {
            SetActiveRecursively(childTransform, value);
        }
    }

    public static GameObject FindGameObjectOfName(string name)
    {
        // FindObjectsOfType returns only active objects, so an inactive object with the name is
        // never found. With duplicates, the first one in the returned array wins, and that is not
        // a defined scene order.
        GameObject[] gameObjects = GameObject.FindObjectsOfType<GameObject>();
        foreach (GameObject go in gameObjects)
        {
            if (go.name.Equals(name))
            {
                return go;
            }
        }
        return null;
    }

    public static Transform FindChildEqualsName(Transform transform, string name)
    {
        // FindChild looks only at direct children by name, and a name containing '/' is treated as
        // a path down the hierarchy.
        return transform.FindChild(name);
    }

    public static Transform[] FindChildsEqualsName(Transform transform, string name)
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform childTransform in transform)
        {
            if (childTransform.name.Equals(name))
            {
                list.Add(childTransform);
            }
        }
        return list.ToArray();
    }

    public static Transform FindChildEqualsIgnoreCaseName(Transform transform, string name)
    {
        // Both sides are lowered with the current culture, so "Head" and "HEAD" match.
        name = name.ToLower();
        foreach (Transform childTransform in transform)
        {
            if (childTransform.name.ToLower().Equals(name))
            {
                return childTransform;
            }
        }
        return null;
    }

    public static Transform[] FindChildsEqualsIgnoreCaseName(Transform transform, string name)
    {
        name = name.ToLower();
        List<Transform> list = new List<Transform>();
        foreach (Transform childTransform in transform)
        {
            if (childTransform.name.ToLower().Equals(name))
            {
                list.Add(childTransform);
            }
        }
        return list.ToArray();
    }

    public static Transform FindChildEqualsTag(Transform transform, string tag)
    {
        foreach (Transform childTransform in transform)
        {
            // The tag comparison is exact and case-sensitive; only direct children are checked,
            // and the first in sibling order is returned.
            if (childTransform.tag.Equals(tag))
            {
                return childTransform;
            }
        }
        return null;
    }

    public static Transform[] FindChildsEqualsTag(Transform transform, string tag)
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform childTransform in transform)
        {
            if (childTransform.tag.Equals(tag))
            {
                list.Add(childTransform);
            }
        }
        return list.ToArray();
    }

    public static Transform FindChildRecursivelyEqualsName(Transform transform, string name)
    {
        // All direct children are checked first. Only if none matches does the search descend
        // depth-first into each child in sibling order. So a level-5 match under the first child
        // beats a level-2 match under the second child.
        Transform childTransform = transform.FindChild(name);

        if (childTransform == null)
        {
            foreach (Transform t in transform)
            {
                childTransform = FindChildRecursivelyEqualsName(t, name);
                if (childTransform != null)
                {
                    return childTransform;
                }
            }
        }

        return childTransform;
    }

    public static Transform[] FindChildsRecursivelyEqualsName(Transform transform, string name)
    {
        List<Transform> list = new List<Transform>();
        // Results come in this order: matching direct children first, then each child's subtree
        // results in sibling order. Each transform appears at most once, and the starting
        // transform itself is never included.
        Transform[] childTransforms = FindChildsEqualsName(transform, name);
        list.AddRange(childTransforms);
        foreach (Transform childTransform in transform)
        {
            childTransforms = FindChildsRecursivelyEqualsName(childTransform, name);
            list.AddRange(childTransforms);
        }
        return list.ToArray();
    }

    public static Transform FindChildRecursivelyEqualsTag(Transform transform, string tag)
    {
        // Unlike the name search, this is a plain depth-first walk. Each child is tested, then its
        // whole subtree is searched before the next sibling is tested, so a deep match under the
        // first child beats a later direct child that has the tag.
        foreach (Transform childTransform in transform)
        {
            if (childTransform.tag.Equals(tag))
            {
                return childTransform;
            }

            Transform foundChildTransform = FindChildRecursivelyEqualsTag(childTransform, tag);
            if (foundChildTransform != null)
            {
                return foundChildTransform;
            }
        }
        return null;
    }

    public static Transform[] FindChildsRecursivelyEqualsTag(Transform transform, string tag)
    {
        List<Transform> list = new List<Transform>();
        // Uses the same result order as the name-based collector: direct matches first, then each
        // subtree in sibling order.
        Transform[] childTransforms = FindChildsEqualsTag(transform, tag);
        list.AddRange(childTransforms);
        foreach (Transform childTransform in transform)
        {
            childTransforms = FindChildsRecursivelyEqualsTag(childTransform, tag);
            list.AddRange(childTransforms);
        }
        return list.ToArray();
    }

    public static Transform FindChildContainsName(Transform transform, string name)
    {
        foreach (Transform childTransform in transform)
        {
            // The substring test is case-sensitive; an empty name matches the first child.
            if (childTransform.name.Contains(name))
            {
                return childTransform;
            }
        }
        return null;
    }

    public static Transform FindChildRecursivelyContainsName(Transform transform, string name)
    {
        // Follows the same search order as FindChildRecursivelyEqualsName: the whole first level,
        // then depth-first into each child.
        Transform childTransform = FindChildContainsName(transform, name);

        if (childTransform == null)
        {
            foreach (Transform t in transform)
            {
                childTransform = FindChildRecursivelyContainsName(t, name);
                if (childTransform != null)
                {
                    return childTransform;
                }
            }
        }

        return childTransform;
    }

    public static Transform[] FindChildsContainsName(Transform transform, string name)
    {
        List<Transform> list = new List<Transform>();
        foreach (Transform childTransform in transform)
        {
            if (childTransform.name.Contains(name))
            {
                list.Add(childTransform);
            }
        }
        return list.ToArray();
    }

    public static Transform[] FindChildsRecursivelyContainsName(Transform transform, string name)
    {
        List<Transform> list = new List<Transform>();
        Transform[] childTransforms = FindChildsContainsName(transform, name);
        list.AddRange(childTransforms);
        foreach (Transform childTransform in transform)
        {
            childTransforms = FindChildsRecursivelyContainsName(childTransform, name);
            list.AddRange(childTransforms);
        }
        return list.ToArray();
    }

    public static Transform FindChildContainsIgnoreCaseName(Transform transform, string name)
    {
        // Both the query and each child name are lowered, so the substring test ignores case.
        name = name.ToLower();
        foreach (Transform childTransform in transform)
        {
            if (childTransform.name.ToLower().Contains(name))
            {
                return childTransform;
            }
        }
        return null;
    }

    public static Transform FindChildRecursivelyContainsIgnoreCaseName(Transform transform, string name)
    {
        Transform childTransform = FindChildContainsIgnoreCaseName(transform, name);

        if (childTransform == null)
        {
            foreach (Transform t in transform)
            {
                childTransform = FindChildRecursivelyContainsIgnoreCaseName(t, name);
                if (childTransform != null)
                {
                    return childTransform;
                }
            }
        }

        return childTransform;
    }

    public static Transform[] FindChildsContainsIgnoreCaseName(Transform transform, string name)
    {
        List<Transform> list = new List<Transform>();
        name = name.ToLower();
        foreach (Transform childTransform in transform)
        {
            if (childTransform.name.ToLower().Contains(name))
            {
                list.Add(childTransform);
            }
        }
        return list.ToArray();
    }

    public static Transform GetRootTransform(Transform transform)
    {
        // Climbs until it reaches a transform with no parent; a transform already at the top is
        // returned as is.
        while (transform.parent != null)
        {
            transform = transform.parent;
        }
        return transform;
    }

    public static void DestroyAllChilds(Transform transform)
    {
        int i = 0;
        // Each child is detached before Destroy because Destroy is deferred to the end of the
        // frame. Detaching drops childCount at once, which is what ends the loop; otherwise
        // GetChild(0) would keep returning the same child.
        while (transform.childCount > 0)
        {
            Transform childTransform = transform.GetChild(0);
            childTransform.parent = null;
            GameObject.Destroy(childTransform.gameObject);
            i++;
        }
    }

    public static void DestroyInRoot(Transform transform)
    {
        while (transform.parent != null)
        {
            transform = transform.parent;
        }
        // Destroys the whole tree under the root, not only the branch holding the given transform.
        GameObject.Destroy(transform.gameObject);
    }

    /// <summary>
    /// Both corners use zPos as their distance from the camera, so under a perspective camera the
    /// result grows with zPos. Under an orthographic camera of size 5, a screenSize.y equal to the
    /// full screen height maps to 10 world units.
    /// </summary>
    public static Vector2 ScreenToWorldSize(Camera camera, Vector2 screenSize, float zPos)
    {
        Vector3 screenPosition0 = new Vector3(0, 0, zPos);
        Vector3 worldPosition0 = camera.ScreenToWorldPoint(screenPosition0);
        Vector3 screenPosition1 = new Vector3(screenSize.x, screenSize.y, zPos);
        Vector3 worldPosition1 = camera.ScreenToWorldPoint(screenPosition1);
        Vector2 worldSize = new Vector2(worldPosition1.x - worldPosition0.x, worldPosition1.y - worldPosition0.y);
        return worldSize;
    }

    public static float WorldToScreenDistance(Camera camera, float worldDistance)
    {
        // Projects the world origin and a point worldDistance along world x, and returns only the
        // horizontal pixel gap. Under perspective, the result depends on where the origin falls on
        // screen.
        Vector3 worldPosition0 = Vector3.zero;
        Vector3 worldPosition1 = new Vector3(worldDistance, 0, 0);
        Vector3 screenPosition0 = camera.WorldToScreenPoint(worldPosition0);
        Vector3 screenPosition1 = camera.WorldToScreenPoint(worldPosition1);
        return Mathf.Abs(screenPosition0.x - screenPosition1.x);
    }

    public static Vector3 WorldToScreenSize(Camera camera, Vector3 worldSize)
    {
        Vector3 worldPosition0 = Vector3.zero;
        Vector3 worldPosition1 = worldSize;
        Vector3 screenPosition0 = camera.WorldToScreenPoint(worldPosition0);
        Vector3 screenPosition1 = camera.WorldToScreenPoint(worldPosition1);
        float distanceX = Mathf.Abs(screenPosition0.x - screenPosition1.x);
        float distanceY = Mathf.Abs(screenPosition0.y - screenPosition1.y);
        // The z of WorldToScreenPoint is depth in world units from the camera, so this component
        // is a depth difference, not pixels.
        float distanceZ = Mathf.Abs(screenPosition0.z - screenPosition1.z);
        return new Vector3(distanceX, distanceY, distanceZ);
    }

    public static float GetVector3MinValue(Vector3 vector)
    {
        return Mathf.Min(Mathf.Min(vector.x, vector.y), vector.z);
    }

    public static float GetVector3MaxValue(Vector3 vector)
    {
        return Mathf.Max(Mathf.Max(vector.x, vector.y), vector.z);
    }

    public enum ImageFormat
    {
        PNG,
        JPG
    }

    public static byte[] CaptureRenderTexture(RenderTexture renderTexture, TextureFormat textureFormat, ImageFormat imageFormat)
    {
        if (renderTexture == null)
        {
            return null;
        }
        // ReadPixels reads from whichever render texture is active. The target is made active for
        // the read and the previous one restored afterwards, which leaves the caller's render
        // target as it was.
        RenderTexture oldRenderTexture = RenderTexture.active;
        RenderTexture.active = renderTexture;
        byte[] bytes = CaptureScreenshot(new Rect(0, 0, renderTexture.width, renderTexture.height), textureFormat, imageFormat);
        RenderTexture.active = oldRenderTexture;
        return bytes;
    }

    public static byte[] CaptureScreenshot(Rect rect, TextureFormat textureFormat, ImageFormat imageFormat)
    {
        // Rect sizes are truncated to int. Pixels are read from the current render target into the
        // texture at (0, 0).
        int width = (int)rect.width;
        int height = (int)rect.height;
        Texture2D texture2D = new Texture2D(width, height, textureFormat, false);
        texture2D.ReadPixels(rect, 0, 0);
        texture2D.Apply();

        byte[] bytes = null;
        // Any value other than the two listed leaves bytes null. The texture is destroyed in every
        // case, so only the encoded bytes outlive the call.
        switch (imageFormat)
        {
            case ImageFormat.PNG:
                bytes = texture2D.EncodeToPNG();
                break;
            case ImageFormat.JPG:
                bytes = texture2D.EncodeToJPG();
                break;
        }
        GameObject.Destroy(texture2D);

        return bytes;
    }

    public static byte[] CaptureScreenshot(TextureFormat textureFormat, ImageFormat imageFormat)
    {
        return CaptureScreenshot(new Rect(0, 0, Screen.width, Screen.height), textureFormat, imageFormat);
    }

    public static string EnsureUrlIdentifier(string url, string identifier)
    {
        if (!identifier.EndsWith("://"))
        {
            identifier += "://";
        }
        if (!url.Contains(identifier))
        {
            url = identifier + url;
        }
        return url;
    }

    public static string EnsureFileIdentifier(string path)
    {
        if (!path.Contains("file://"))
        {
            path = "file://" + path;
        }
        return path;
    }

    public static string EnsureHttpIdentifier(string url)
    {
        if (!url.StartsWith("http://"))
        {
            url = "http://" + url;
        }
        return url;
    }

    public static void ResetTransformLocal(Transform transform)
    {
        if(transform != null)
        {
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            transform.localRotation = Quaternion.Euler(Vector3.zero);
        }        
    }

    public static Transform ReplaceTransform(Transform source, Transform target, bool destroySource, bool instantiateTarget)
    {
        if (instantiateTarget)
        {
            // The clone is what gets placed and returned; the target passed in is not moved.
            target = UnityEngine.Object.Instantiate(target) as Transform;
        }
        // The parent is assigned first because assigning a parent keeps the world pose and
        // recomputes the local values. Writing the local values afterwards puts the target where
        // the source sat, relative to the same parent.
        target.parent = source.parent;
        target.localPosition = source.localPosition;
        target.localRotation = source.localRotation;
        target.localScale = source.localScale;
        // The source is detached whether or not it is destroyed, so with destroySource false it is
        // left at the scene root.
        source.parent = null;
        if (destroySource)
        {
            GameObject.Destroy(source.gameObject);
        }
        return target;
    }

    public static GameObject MakeEmptyGameObject(string name)
    {
        // The object is created at the scene root; a null or empty name keeps Unity's default
        // name.
        GameObject obj = new GameObject();
        if (!string.IsNullOrEmpty(name))
        {
            obj.name = name;
        }
        obj.transform.localScale = Vector3.one;
        obj.transform.position = Vector3.zero;
        obj.transform.rotation = Quaternion.Euler(Vector3.zero);
        return obj;
    }

    /// <summary>
    /// Returns Vector3.Angle, from 0 to 180 degrees, signed by the z of the cross product. For from
    /// (1,0,0) and to (0,1,0), the cross is (0,0,1) and the result is -90; swapping the two gives
    /// +90. Vectors whose cross has z of 0 give zero or a negative value.
    /// </summary>
    public static float ComputeCrossAngle(Vector3 from, Vector3 to)
    {
        Vector3 normal = Vector3.Cross(from, to);
        float signed;
        if (normal.z < 0)
        {
            signed = Vector3.Angle(from, to);
        }
        else
        {
            signed = -Vector3.Angle(from, to);
        }
        return signed;
    }

    public static void CheckTargetDirectionForTransform(Transform transform, Transform target)
    {
        // The sign of the cross product's y picks one of three side labels, and the sign of the
        // dot product picks one of three front/back labels, appended in that order.
        Vector3 offset = target.position - transform.position;
        Vector3 normal = Vector3.Cross(transform.forward, offset.normalized);
        float forward = Vector3.Dot(transform.forward, offset.normalized);

        string debugText = string.Empty;

        if (normal.y > 0)
        {
            debugText += "右";
        }
        else if (normal.y < 0)
        {
            debugText += "左";
        }
        else
        {
            debugText += "正";
        }

        if (forward > 0)
        {
            debugText += "上";
        }
        else if (forward < 0)
        {
            debugText += "下";
        }
        else
        {
            debugText += "中";
        }
    }

    public static RenderTexture[] ComputeHDRBlurTexture(Texture2D source, int blurCount)
    {
        LogUtil.Log("ComputeHDRBlurTexture", string.Empty + source + "; " + blurCount);
        // Counts below four are raised to four.
        if (blurCount < 4)
        {
            blurCount = 4;
        }

        int sourceWidth = source.width;
        int sourceHeight = source.height;

        RenderTexture[] codedRenderTextures = new RenderTexture[blurCount];
        for (int i = 0; i < blurCount; i++)
        {
            // Texture i is the source size divided by 4*(i+1), at least 8 on each side, and the
            // last texture is always 8x8. A 512x256 source with 4 levels gives 128x64, 64x32,
            // 42x21 (256/12 truncates to 21) and 8x8. The third constructor argument is depth
            // buffer bits.
            int level = 4 * (i + 1);
            if (i == blurCount - 1)
            {
                codedRenderTextures[i] = new RenderTexture(8, 8, 2);
            }
            else
            {
                int scaleWidth = Math.Max(sourceWidth / level, 8);
                int scaleHeight = Math.Max(sourceHeight / level, 8);
                codedRenderTextures[i] = new RenderTexture(scaleWidth, scaleHeight, 2);
            }
        }

        Material blurMaterial = new Material(Shader.Find("Hidden/Blur Effect"));
        // Each level is blitted from the one before through the same material, so blur builds up
        // down the chain as resolution drops. The returned textures belong to the caller.
        Graphics.Blit(source, codedRenderTextures[0], blurMaterial);

        for (int i = 1; i < blurCount; i++)
        {
            Graphics.Blit(codedRenderTextures[i - 1], codedRenderTextures[i], blurMaterial);
        }
        UnityEngine.Object.Destroy(blurMaterial);

        return codedRenderTextures;
    }
}
