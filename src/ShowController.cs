/*
 * Shows a loaded jewellery model as a rotating 3D display that the user can control with touch
 * gestures. When an asset bundle finishes loading, onAssetBundleLoadFinished takes the model
 * prefabs out of it with Load3DShowModels. It then parents and lays them out under showRoot with
 * EnsureShowRootAndModels, activates the camera and root, and reports the model id to
 * PlatformMessageHandler. Touch handlers all act on the shared showRoot: finger down pauses its
 * AutoRotate and the diamond particles, finger up resumes both, and drag, pinch and twist go to
 * the DragRotate and FingerGestureEvent components on it. Public handlers let UI controls change
 * material, toggle auto-rotation and set the texture interval angle on every DiamondFlashingV2
 * under showRoot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowController : CombineTryonController {
    /// <summary>
    /// Target for the sprite built from the background texture; while it is null,
    /// onTexture2DLoadFinished ignores background textures entirely.
    /// </summary>
    public Image backgroundImage;
    /// <summary>
    /// Optional label; LateUpdate writes showRoot's world scale into it every frame.
    /// </summary>
    public Text positionText;

    /// <summary>
    /// Source of the number read by OnIntervalAngleChange; that handler only logs its own string
    /// argument and parses this field's text instead.
    /// </summary>
    public InputField intervalAngleInput;

    /// <summary>
    /// Starts true and is inverted by OnSwitchButtonClick.
    /// </summary>
    private bool mDragRotate = true;

    /// <summary>
    /// Assigned in Start, so it stays null until this component's Start has run.
    /// </summary>
    public static ShowController instance = null;

    // ---------- MonoBehaviour methods.
    protected void Start() {
        // Base setup runs first, and the selection mode and gesture settings below are applied on
        // top of it.
        base.Start();

        //关闭手指自由点选模型寻找上下左右
        SetSelectObjectControlMode(CombineTryonController.SelectObjectControlMode.NONE);

        instance = this;

        // Falls back to the scene's main camera when none was assigned, so show3DCamera is
        // non-null for the calls that follow.
        if (show3DCamera == null) {
            show3DCamera = Camera.main;
        }

        //先打开摄像头便于local模式测试
        show3DCamera.gameObject.SetActive(true);
        showRoot.gameObject.SetActive(true);
        // Pinch and twist act on the whole showRoot and may run in the same gesture; scaling is
        // set to Limited with limits 1 to 1.5.
        FingerGestureEvent fge = Tools.EnsureFingerGestureComponent(showRoot);
        //改用双只捏合放大：UV需调整
        fge.usePinchScale = true;
        fge.useTwistRotate = true;
        fge.supportPinchAndTwistSimultaneous = true;
        fge.scaleMotion = FingerGestureEvent.Motion.Limited;
        fge.scaleLimits = new Vector2(1f, 1.5f);

        // A sibling index past the child count moves the label to the end of its parent's list, so
        // it draws above its sibling UI elements.
        if (positionText != null) {
            positionText.transform.SetSiblingIndex(1000);
        }
    }

    /// <summary>
    /// Runs after every Update call, so the text includes any scale change made by gesture handling
    /// earlier in the same frame.
    /// </summary>
    void LateUpdate() {
        if (positionText != null && (showRoot != null)) {
            positionText.text = LogUtil.GetVector3Text(showRoot.transform.lossyScale);
        }
    }

    protected void start3DShow() {
        Start3DShow(show3DCamera, showRoot);
    }

    // ---------- Static methods.
    public static void Start3DShow(Camera show3DCamera, GameObject showRoot) {
        show3DCamera.gameObject.SetActive(true);
        showRoot.SetActive(true);
    }

    /// <summary>
    /// Resets showRoot, attaches every object beneath it with a layout chosen by model.type, and
    /// moves the whole hierarchy to the 3D show layer.
    /// </summary>
    public static void EnsureShowRootAndModels(GameObject showRoot, GameObject[] tryonObjects, ModelInfo model) {
        LogUtil.Log("EnsureShowRootAndModels", "tryonObjects.Length=" + tryonObjects.Length + "; tryonType=" + model.type);
        // The root goes back to a fixed pose each time: 0.39 along z, tilted 20° on x and 30° on
        // z, at unit scale, so a previously shown model leaves no pose behind.
        showRoot.transform.position = new Vector3(0f, 0f, 0.39f);

        showRoot.transform.rotation = Quaternion.Euler(20f, 0f, 30f);
        showRoot.transform.localScale = Vector3.one;

        // Spin and drag default to the forward axis; only the necklace case changes them.
        AutoRotate autoRotate = Tools.EnsureAutoRotate(showRoot);
        autoRotate.enabled = true;
        // The spin and drag axes start from their defaults too; type 256 sets its own below.
        autoRotate.axis = Vector3.forward;
        Tools.ensureDragRotate(showRoot).dragXAxis = Vector3.forward;

        // Each object is activated and given its components, and its materials and cubemaps are
        // copied from CombineTryonController.instance, which must already be set.
        foreach (GameObject tryonObject in tryonObjects) {
            tryonObject.SetActive(true);

            Tools.EnsureTryonObjectComponents(tryonObject, true);
            TryonObjectManager tom = Tools.EnsureTryonObjectManagerComponent(tryonObject);
            tom.Material_White_KGold = CombineTryonController.instance.Material_White_KGold;
            tom.Material_Red_KGold = CombineTryonController.instance.Material_Red_KGold;
            tom.Material_Yellow_KGold = CombineTryonController.instance.Material_Yellow_KGold;
            DiamondFlashingV2 df = Tools.EnsureDiamondFlashing(tryonObject);
            df.replaceDiamondTextures = CombineTryonController.instance.replaceDiamondTextures;
            df.replaceSubDiamond = CombineTryonController.instance.replaceSubDiamond;
            df.Diamond_bodyoutside_Cubemap = CombineTryonController.instance.Diamond_bodyoutside_Cubemap;
            df.Diamond_crown_Cubemap = CombineTryonController.instance.Diamond_crown_Cubemap;
            df.Diamond_crown_Cen_Cubemap = CombineTryonController.instance.Diamond_crown_Cen_Cubemap;
        }

        if (tryonObjects != null) {
            FingerGestureEvent fge;
            switch (model.type) {
                // A ring sits alone at the root's origin, unrotated, at eight times its scale.
                case Config.Type_Ring:
                    foreach (GameObject obj in tryonObjects) {
                        fge = Tools.EnsureFingerGestureComponent(obj);
                        fge.enabled = false;

                        obj.transform.parent = showRoot.transform;
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        obj.transform.localScale = Vector3.one * 8;
                    }
                    break;
                // The male couple ring sits 0.15 to the left at scale 7 and the female ring 0.15
                // to the right at scale 6, both turned 90° about z, so a pair is shown side by
                // side.
                case Config.Type_CoupleRing_Male:
                    foreach (GameObject obj in tryonObjects) {
                        fge = Tools.EnsureFingerGestureComponent(obj);
                        fge.enabled = false;
                        obj.transform.parent = showRoot.transform;
                        obj.transform.localPosition = new Vector3(-0.15f, 0f, 0f);
                        obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
                        obj.transform.localScale = Vector3.one * 7;
                    }
                    break;
                case Config.Type_CoupleRing_FeMale:
                    foreach (GameObject obj in tryonObjects) {
                        fge = Tools.EnsureFingerGestureComponent(obj);
                        fge.enabled = false;
                        obj.transform.parent = showRoot.transform;
                        obj.transform.localPosition = new Vector3(0.15f, 0f, 0f);
                        obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
                        obj.transform.localScale = Vector3.one * 6;
                    }
                    break;
                case Config.Type_Earring://耳钉
                    // One earring is centred and upright at scale 5; two or more are spaced 0.4
                    // apart starting at x = -0.2 and tilted 45° on x, e.g. i = 0 gives -0.2 and i
                    // = 1 gives 0.2.
                    switch (tryonObjects.Length) {
                        case 1:
                            fge = Tools.EnsureFingerGestureComponent(tryonObjects[0]);
                            fge.enabled = false;
                            tryonObjects[0].transform.parent = showRoot.transform;
                            if (tryonObjects[0].name.ToLower().Contains("ed")) {
                                tryonObjects[0].transform.localPosition = new Vector3(0f, 0, 0);
                            } else {
                                tryonObjects[0].transform.localPosition = new Vector3(0f, 0, 0);
                            }
                            tryonObjects[0].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                            tryonObjects[0].transform.localScale = Vector3.one * 5;
                            break;
                        case 2:
                        default:
                            for (int i = 0; i < tryonObjects.Length; i++) {
                                fge = Tools.EnsureFingerGestureComponent(tryonObjects[i]);
                                fge.enabled = false;
                                tryonObjects[i].transform.parent = showRoot.transform;
                                if (tryonObjects[i].name.ToLower().Contains("ed")) {
                                    tryonObjects[i].transform.localPosition = new Vector3(-0.2f + i * 0.4f, 0, 0);
                                } else {
                                    tryonObjects[i].transform.localPosition = new Vector3(-0.2f + i * 0.4f, 0, 0);
                                }
                                tryonObjects[i].transform.localRotation = Quaternion.Euler(new Vector3(45, 0, 0));
                                tryonObjects[i].transform.localScale = Vector3.one * 5;
                            }
                            break;
                    }
                    break;
                // A necklace spins about the up axis, the root is tilted -20° on x instead of the
                // default pose, dragging turns about the down axis, and the model hangs 0.15 below
                // the origin at scale 12.
                case Config.Type_Necklace:
                    autoRotate.axis = Vector3.up;
                    showRoot.transform.rotation = Quaternion.Euler(-20f, 0f, 0f);

                    DragRotate dragRotate = Tools.ensureDragRotate(showRoot);
                    dragRotate.dragXAxis = Vector3.down;
                    foreach (GameObject obj in tryonObjects) {
                        fge = Tools.EnsureFingerGestureComponent(obj);
                        fge.enabled = false;
                        obj.transform.parent = showRoot.transform;
                        obj.transform.localPosition = new Vector3(0f, -0.15f, 0f);
                        obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        obj.transform.localScale = Vector3.one * 12;
                    }
                    break;
                // Any other type is placed at the origin, unrotated, at scale 5.
                default:
                    foreach (GameObject obj in tryonObjects) {
                        fge = Tools.EnsureFingerGestureComponent(obj);
                        fge.enabled = false;
                        obj.transform.parent = showRoot.transform;
                        obj.transform.localPosition = Vector3.zero;
                        obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                        obj.transform.localScale = Vector3.one * 5;
                    }
                    break;
            }
        }

        // Runs after parenting, so the layer reaches the root and every model now beneath it.
        U3DUtils.SetLayerRecursively(showRoot.transform, Consts.LayerName_3DShow);
    }

    /// <summary>
    /// Instantiates the display prefabs for model from assetBundle, with names derived from the
    /// file base name of url; earrings may yield two objects, all other types exactly one.
    /// </summary>
    public static GameObject[] Load3DShowModels(string url, AssetBundle assetBundle, ModelInfo model) {
        GameObject[] objects;

        string modelName = Tools.findBaseName(url);
        string showModelName = modelName + "-show";

        UnityEngine.Object unityObject;

        switch (model.type) {
            // For each side the lookup order is "-left-show" (or "-right-show"), then "-left"
            // ("-right"), then the shared "-show" name, then the bare base name; the find flag is
            // set only when a side-specific asset was found.
            case Config.Type_Earring://耳钉
                string leftName = modelName + "-left";
                string leftShowName = leftName + "-show";
                bool leftFind = false;
                unityObject = assetBundle.LoadAsset(leftShowName, typeof(GameObject));
                if (unityObject == null) {
                    unityObject = assetBundle.LoadAsset(leftName, typeof(GameObject));
                }
                if (unityObject == null) {
                    unityObject = assetBundle.LoadAsset(showModelName, typeof(GameObject));
                    if (unityObject == null) {
                        unityObject = assetBundle.LoadAsset(modelName, typeof(GameObject));
                    }
                }
                else {
                    leftFind = true;
                }

                // The clone takes the asset's name, which keeps a "(Clone)" suffix out of its
                // name.
                GameObject leftObj = Instantiate(unityObject) as GameObject;
                leftObj.name = unityObject.name;

                string rightName = modelName + "-right";
                string rightShowName = rightName + "-show";
                bool rightFind = false;
                unityObject = assetBundle.LoadAsset(rightShowName, typeof(GameObject));
                if (unityObject == null) {
                    unityObject = assetBundle.LoadAsset(rightName, typeof(GameObject));
                }
                if (unityObject == null) {
                    unityObject = assetBundle.LoadAsset(showModelName, typeof(GameObject));
                    if (unityObject == null) {
                        unityObject = assetBundle.LoadAsset(modelName, typeof(GameObject));
                    }
                }
                else {
                    rightFind = true;
                }

                GameObject rightObj = Instantiate(unityObject) as GameObject;
                rightObj.name = unityObject.name;

                // With no side-specific asset, both sides share the same model, so only one
                // instance is kept and the duplicate right clone is destroyed.
                if (!leftFind && !rightFind) {
                    // 如果左右耳钉都没有专属模型，那么接收到本模型后也只需要渲染一个模型就可以了
                    objects = new GameObject[1];
                    objects[0] = leftObj;

                    Destroy(rightObj);//销毁
                }
                else {
                    objects = new GameObject[2];
                    objects[0] = leftObj;
                    objects[1] = rightObj;
                }
                break;
            case Config.Type_Headwear:
            case Config.Type_Ring:
            default:
                // The "-show" variant takes priority, and the bare base name is the fallback.
                unityObject = assetBundle.LoadAsset(showModelName, typeof(GameObject));
                if (unityObject == null) {
                    unityObject = assetBundle.LoadAsset(modelName, typeof(GameObject));
                }
                LogUtil.Log("Load3DShowModels", "find UnityEngine.Object: " + unityObject);
                GameObject obj = Instantiate(unityObject) as GameObject;
                // The new instance starts at the identity pose so that the layout step sets its
                // final transform.
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = Quaternion.Euler(Vector3.zero);

                objects = new GameObject[1];
                objects[0] = obj;
                break;
        }
        return objects;
    }

    protected override void onAssetBundleLoadFinished(string tag, string url, AssetBundle assetBundle, object data) {
        LogUtil.Log(LogTag, "onAssetBundleLoadFinished: " + tag + "; " + url + "; " + assetBundle + "; " + data);
        // data must be a ModelInfo; the steps run in order load, arrange, show, then notify the
        // platform with the model id.
        ModelInfo model = data as ModelInfo;
        GameObject[] objects = Load3DShowModels(url, assetBundle, model);

        EnsureShowRootAndModels(showRoot, objects, model);
        start3DShow();

        if (PlatformMessageHandler.instance != null) {
            PlatformMessageHandler.instance.CallOnModelLoadFinished(model.id, 0, string.Empty, false);
        }
    }

    protected override void onTexture2DLoadFinished(string tag, string url, Texture2D texture2D, object data) {
        LogUtil.Log(LogTag, "onTexture2DLoadFinished: " + tag + "; " + url + "; " + texture2D + "; " + data);

        // Only textures tagged as the background are used, and only when a target image exists.
        if (backgroundImage != null && tag.Equals(TAG_BACKGROUND_IMAGE)) {
            texture2D.filterMode = FilterMode.Point;
            // The pivot is at the centre with 100 pixels per unit, so a 512×256 texture gives a
            // sprite 5.12×2.56 units in size.
            Sprite sprite = Sprite.Create(texture2D, new Rect(0.0f, 0.0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f), 100);
            backgroundImage.sprite = sprite;
            backgroundImage.gameObject.SetActive(true);
            LogUtil.Log(LogTag, "set sprite " + sprite + " to backgroundImage finish...");
        }
    }

    /// <summary>
    /// Touching pauses the automatic spin and the particles so the user can take control of the
    /// model.
    /// </summary>
    protected override void OnFingerDown(FingerDownEvent e) {
        AutoRotate autoRotate = Tools.EnsureAutoRotate(showRoot);
        autoRotate.enabled = false;
        StopParticles();
    }

    /// <summary>
    /// Releasing the finger gives control back to the automatic spin and restarts the particles.
    /// </summary>
    protected override void OnFingerUp(FingerUpEvent e) {
        AutoRotate autoRotate = Tools.EnsureAutoRotate(showRoot);
        autoRotate.enabled = true;
        PlayParticles();
    }

    /// <summary>
    /// Pinch and twist are forwarded to the component on showRoot, so they always act on the whole
    /// group and never on a single model.
    /// </summary>
    protected override void OnGesturePinch(PinchGesture gesture) {
        FingerGestureEvent fgc = Tools.EnsureFingerGestureComponent(showRoot);
        fgc.OnGesturePinch(gesture);
    }

    protected override void OnGestureTwist(TwistGesture gesture) {
        FingerGestureEvent fgc = Tools.EnsureFingerGestureComponent(showRoot);
        fgc.OnGestureTwist(gesture);
    }

    protected override void OnGestureDrag(DragGesture gesture) {
        // While a drag is in progress, a frame with no movement stops the particles and any
        // movement restarts them; the gesture is forwarded to DragRotate in every phase.
        if (gesture.Phase == ContinuousGesturePhase.Updated) {//如果手指无滑动
            if (gesture.DeltaMove == Vector2.zero) {
                StopParticles();
            }
            else {
                PlayParticles();
            }
        }
        DragRotate dragRotate = Tools.ensureDragRotate(showRoot);
        dragRotate.OnGestureDrag(gesture);
    }

    // ---------- Materials.

    public void ChangeAllModelMaterial(string materialTag) {
        // Every TryonObjectManager below showRoot gets the same material tag, so all parts of a
        // multi-piece model change together.
        if (showRoot != null) {
            TryonObjectManager[] toms = showRoot.GetComponentsInChildren<TryonObjectManager>();
            if (toms != null && toms.Length > 0) {
                foreach (TryonObjectManager tom in toms) {
                    tom.ChangeMaterialTo(materialTag);
                }
            }
        }
    }

    //暂行解决方案
    private void PlayParticles() {
        // Applies to every DiamondFlashingV2 below showRoot; with no showRoot or no such
        // components it only logs.
        LogUtil.Log(LogTag, "PlayParticles");
        if (showRoot != null) {
            DiamondFlashingV2[] dfvs = showRoot.GetComponentsInChildren<DiamondFlashingV2>();
            if (dfvs != null && dfvs.Length > 0) {
                foreach (DiamondFlashingV2 dfv in dfvs) {
                    dfv.PlayParticles();
                }
            }
        }
    }
    /// <summary>
    /// Counterpart of PlayParticles, applied to the same set of components.
    /// </summary>
    private void StopParticles() {
        LogUtil.Log(LogTag, "StopParticles");
        if (showRoot != null) {
            DiamondFlashingV2[] dfvs = showRoot.GetComponentsInChildren<DiamondFlashingV2>();
            if (dfvs != null && dfvs.Length > 0) {
                foreach (DiamondFlashingV2 dfv in dfvs) {
                    dfv.StopParticles();
                }
            }
        }
    }

    // ---------- HTML button Actions.
    public void OnSwitchButtonClick() {
        // Only inverts the flag and logs the click.
        LogUtil.Log(LogTag, "OnSwitchButtonClick...");
        this.mDragRotate = !this.mDragRotate;
    }

    /// <summary>
    /// Toggles whatever state the rotator currently has, so two calls cancel each other out.
    /// </summary>
    public void OnAutoRotateChange() {
        LogUtil.Log(LogTag, "OnAutoRotateChange...");
        AutoRotate autoRotate = Tools.EnsureAutoRotate(showRoot);
        autoRotate.enabled = !autoRotate.enabled;
    }

    /// <summary>
    /// Reads the input field rather than text and applies the result to both interval angles of
    /// every DiamondFlashingV2 under showRoot.
    /// </summary>
    public void OnIntervalAngleChange(string text) {
        LogUtil.Log(LogTag, "OnIntervalAngleChange: " + text);

        if (this.intervalAngleInput != null) {
            LogUtil.Log(LogTag, "get input text: " + this.intervalAngleInput.text);

            try {
                // Text that is not an integer, or that falls outside the int range, throws here
                // and is handled by the catch below.
                int angle = Convert.ToInt32(this.intervalAngleInput.text);
                // Folds the value into 0–359: "-370" gives 370 % 360 = 10 and "720" gives 0.
                angle = Math.Abs(angle) % 360;


                // Zero, including any multiple of 360, changes nothing, so the current angles stay
                // in place.
                if (angle > 0 && showRoot != null) {
                    DiamondFlashingV2[] dfvs = showRoot.GetComponentsInChildren<DiamondFlashingV2>();
                    if (dfvs != null) {
                        foreach (DiamondFlashingV2 dfv in dfvs) {
                            dfv.changeTextureIntervalAngleInCamera = angle;
                            dfv.changeTextureIntervalAngleInTransform = angle;
                        }
                    }
                }
            } catch {
                // Any failure, including Math.Abs on int.MinValue, is only logged, and the angles
                // keep their previous values.
                LogUtil.LogWarning(LogTag, "Convert input text ToInt32 failed.");
            }
        }
    }

    /// <summary>
    /// Only logs; the edit-end event applies nothing.
    /// </summary>
    public void OnIntervalAngelEditEnd(string text) {
        LogUtil.Log(LogTag, "OnIntervalAngelEditEnd: " + text);
    }

}
