/*
 * Drives a try-on scene where ornament and clothes models, loaded from asset bundles, are laid
 * over a person photo and a background image and then placed by gestures and floating menus. Start
 * finds the cameras, UI roots and menu objects, then replays models and images queued in static
 * lists. Loads run through the base class callbacks: bundle first, then textures one at a time,
 * then instantiation in onTryonObjectLoadFinished, which registers each model as a LayerInfo in
 * both mLayerList and mLayerDictionary. At most one selected try-on object and the current State
 * decide where taps, drags, pinches and twists go. Each LateUpdate rewrites every object's z depth
 * and render queue from its layer number, and most changes are reported through
 * PlatformMessageHandler when it exists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;

public class CombineTryonController : BaseController {

    /// <summary>
    /// Virtual height given to all three NGUI UIRoots in Start, so the UI, background and main
    /// roots share one scale.
    /// </summary>
    public const int ManualHeight = 1280;
    /// <summary>
    /// Base z for models; a clothes model at layer n sits at ModelBottomDepth + ModelDepthOffset *
    /// n, so layer 3 lands at z = -3 (see updateTryonObjectsDepth).
    /// </summary>
    public const float ModelBottomDepth = 0f;
    public const float ModelDepthOffset = -1f;
    /// <summary>
    /// The floating menus are placed at -1750 and the background image at +1750, with the person
    /// photo at 0 between them.
    /// </summary>
    public const float TopLayerDepth = -1750f;
    public const float PersonLayerDepth = 0f;
    public const float BackgroundLayerDepth = 1750f;
    /// <summary>
    /// The shared erasure object is created at this z in ensureOtherErasureObject.
    /// </summary>
    public const float ErasureDepth = -1500f;

    /// <summary>
    /// Each of these references can be set in the inspector; Start only searches for the ones still
    /// null, by camera tag, root name or child name.
    /// </summary>
    public Camera mainCamera;
    public Camera backgroundCamera;
    public Camera uiCamera;
    public UIRoot backgroundRoot;
    public UIRoot uiRoot;
    public UIRoot mainRoot;
    public UIWidget UIWindow;
    public UIWidget BackgroundWindow;
    public UIWidget MainWindow;
    public GameObject FloatMenu;
    public GameObject FloatButton;
    public GameObject ActionMenu;
    public GameObject MenuFrame;
    public UIButton BtnXYRotate;
    public UIButton BtnScale;
    public UIButton BtnZRotate;
    public UIButton BtnMove;
    public UIButton BtnReset;
    public UIButton BtnMidMenu;
    public GameObject MidMenu;
    public UIButton BtnMidMenuClose;
    public UIButton BtnErasure;
    public UIButton BtnDelete;
    public GameObject IKMenu;
    public UIButton BtnIKMenuClose;
    public UIButton BtnIKArmDepthUpL;
    public UIButton BtnIKArmDepthUpR;
    public UIButton BtnIKArmDepthDownL;
    public UIButton BtnIKArmDepthDownR;
    public UIButton BtnIKLegDepthUpL;
    public UIButton BtnIKLegDepthUpR;
    public UIButton BtnIKLegDepthDownL;
    public UIButton BtnIKLegDepthDownR;
    public UITexture BackgroundImage;
    public GameObject PersonImage;
    public GameObject LayerButton;
    public GameObject LayerContainer;
    public UIGrid LayerGrid;

    /// <summary>
    /// Static and marked DontDestroyOnLoad when created, so it outlives this controller; OnDestroy
    /// only hides it.
    /// </summary>
    public static GameObject otherErasureObject;

    /// <summary>
    /// Loaded images keyed by their tag, one entry per tag; loading a second image with the same
    /// tag frees the first one's resource and replaces the entry.
    /// </summary>
    protected Dictionary<string, ImageInfo> mImageDictionary = new Dictionary<string, ImageInfo>();
    /// <summary>
    /// Model id to LayerInfo. It holds the same LayerInfo objects as mLayerList, and both are
    /// updated together in onTryonObjectLoadFinished and removeModelImpl.
    /// </summary>
    protected Dictionary<string, LayerInfo> mLayerDictionary = new Dictionary<string, LayerInfo>();
    /// <summary>
    /// Insertion-ordered list of loaded models, used for depth updates, hit tests and saving;
    /// on-screen stacking comes from model.layer, not from position in this list.
    /// </summary>
    protected List<LayerInfo> mLayerList = new List<LayerInfo>();

    /// <summary>
    /// The one try-on object currently selected, or null. It is changed only through
    /// setSelectTryonObject, which also switches between NORMAL and ACTION and shows or hides the
    /// float menu.
    /// </summary>
    protected GameObject mSelectTryonObject;
    /// <summary>
    /// Toggled by a long press in NORMAL state and reported to the platform at start-up and on each
    /// toggle.
    /// </summary>
    protected bool mFullScreen;

    public enum State {
        NONE,
        NORMAL, //正常模式
        ACTION, //动作模式
        IK, //IK模式
        TONING, //调子模式
        ERASURE, //橡皮擦模式
        SETTING, //设置模式
        XYROTATE, //XY轴旋转模式
        SHOW3DPLAY //3D展示模式
    }
    /// <summary>
    /// Starts as NONE, so the SetState(NORMAL) in Start is a real change and gets reported.
    /// </summary>
    private State mState;

    public enum SelectObjectControlMode {
        NONE, //禁止ActionFrame，也禁止手势
        ONLY_ACTIONFRAME, //只支持ActionFrame
        ONLY_GESTURE, //只支持手势
        SUPPORT_ACTIONFRAMW_AND_GESTURE //支持ActionFrame和手势
    }
    /// <summary>
    /// With NONE, taps on models are only reported and nothing can be selected (see OnGestureTap
    /// and setSelectTryonObject).
    /// </summary>
    private SelectObjectControlMode mControlMode = SelectObjectControlMode.SUPPORT_ACTIONFRAMW_AND_GESTURE;

    /// <summary>
    /// Chosen in OnFingerDown by the control under the finger, applied in OnFingerMove, and cleared
    /// on finger up, twist and pinch.
    /// </summary>
    private FingerGestureEvent.Action mDragAction;

    public GameObject captureScreenPlane;

    /// <summary>
    /// Worldpoint of the screen's top-right corner from Camera.main, computed once in Start and
    /// only logged.
    /// </summary>
    private Vector3 screenPoint;

    public Camera show3DCamera;
    public GameObject showRoot;

    /// <summary>
    /// Replaced in Start by 36 textures from Resources and handed to every DiamondFlashingV2
    /// component created for a model.
    /// </summary>
    public Texture[] replaceDiamondTextures;
    public Transform replaceSubDiamond;

    public Material Material_White_KGold;
    public Material Material_Red_KGold;
    public Material Material_Yellow_KGold;

    public Cubemap Diamond_bodyoutside_Cubemap;
    public Cubemap Diamond_crown_Cubemap;
    public Cubemap Diamond_crown_Cen_Cubemap;

    /// <summary>
    /// When set, every necklace object gets an instance of this prefab as a child.
    /// </summary>
    public GameObject Necklace_Chain_Prefab;

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before the scene starts and after it is
    /// torn down.
    /// </summary>
    public static CombineTryonController instance = null;

    /// <summary>
    /// Models queued while no controller is running; Start adds each one and then clears the list.
    /// </summary>
    public static List<ModelInfo> preAddModelList = new List<ModelInfo>();

    /// <summary>
    /// Images queued the same way, keyed by tag so a later entry for a tag replaces an earlier one
    /// before Start loads them.
    /// </summary>
    public static Dictionary<string, ImageInfo> preLoadImageDict = new Dictionary<string, ImageInfo>();

    /// <summary>
    /// Shared one-slot attribute record: dragging any clothes model in ACTION state writes its
    /// local x and y into slot 0, and saveTryonData writes it out as commonClothesModel.
    /// </summary>
    public static ModelInfo CommonClothesModel = new ModelInfo();

    /// <summary>
    /// Sets up the scene in a fixed order: references first, then the person photo, layer UI and 3D
    /// show root, then state and Reset, and only after that the queued models and images, which
    /// need the references found above.
    /// </summary>
    protected void Start() {
        base.Start();
        instance = this;

        // The attribute arrays are created once with one slot so OnFingerMove can write index 0
        // without a check.
        if( CommonClothesModel.xPosition == null ) {
            CommonClothesModel.makeAttributesArray(1);
        }

        LogUtil.Log(LogTag, "ScreenSize=" + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height);

        screenPoint = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
        LogUtil.Log(LogTag, "point=" + LogUtil.GetVector3Text(screenPoint));

        if( mainCamera == null ) {
            mainCamera = Camera.main;
        }

        // All cameras are collected once, and the array is reused for the background, UI and 3D
        // show camera lookups.
        Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
        if( backgroundCamera == null && cameras != null ) {
            foreach( Camera camera in cameras ) {
                if( camera.tag.Equals(Consts.TagName_BackgroundCamera) ) {
                    backgroundCamera = camera;
                    break;
                }
            }
        }
        if( uiCamera == null && cameras != null ) {
            foreach( Camera camera in cameras ) {
                if( camera.tag.Equals(Consts.TagName_UICamera) ) {
                    uiCamera = camera;
                    break;
                }
            }
        }

        // The three UIRoots are told apart by object name; each one found gets the shared manual
        // height.
        UIRoot[] uiRoots = GameObject.FindObjectsOfType<UIRoot>();
        if( uiRoot == null && uiRoots != null ) {
            foreach( UIRoot root in uiRoots ) {
                if( root.name.Equals("UI Root (2D)") ) {
                    uiRoot = root;
                    break;
                }
            }
        }
        if( uiRoot != null ) {
            uiRoot.manualHeight = ManualHeight;
        }
        if( backgroundRoot == null && uiRoots != null ) {
            foreach( UIRoot root in uiRoots ) {
                if( root.name.Equals("Background Root (2D)") ) {
                    backgroundRoot = root;
                    break;
                }
            }
        }
        if( backgroundRoot != null ) {
            backgroundRoot.manualHeight = ManualHeight;
        }
        if( mainRoot == null && uiRoots != null ) {
            foreach( UIRoot root in uiRoots ) {
                if( root.name.Equals("Main Root (2D)") ) {
                    mainRoot = root;
                    break;
                }
            }
        }
        if( mainRoot != null ) {
            mainRoot.manualHeight = ManualHeight;
        }

        // Windows, menus and buttons are found by exact child name under the roots or menus found
        // above.
        if( UIWindow == null && uiRoot != null ) {
            UIWindow = U3DUtils.FindChildRecursivelyEqualsName(uiRoot.transform, "UIWindow").GetComponent<UIWidget>();
        }
        if( BackgroundWindow == null && backgroundRoot != null ) {
            BackgroundWindow = U3DUtils.FindChildRecursivelyEqualsName(backgroundRoot.transform, "BackgroundWindow").GetComponent<UIWidget>();
        }
        if( MainWindow == null && mainRoot != null ) {
            MainWindow = U3DUtils.FindChildRecursivelyEqualsName(mainRoot.transform, "Window").GetComponent<UIWidget>();
        }
        if( FloatMenu == null && uiRoot != null ) {
            FloatMenu = U3DUtils.FindChildRecursivelyEqualsName(uiRoot.transform, "FloatMenu").gameObject;
        }
        // Both floating layers are moved to the top depth so they stay in front of the models and
        // the photo.
        if( FloatMenu != null ) {
            FloatMenu.transform.position = new Vector3(0, 0, TopLayerDepth);
        }
        if( FloatButton == null && uiRoot != null ) {
            FloatButton = U3DUtils.FindChildRecursivelyEqualsName(uiRoot.transform, "FloatButton").gameObject;
        }
        if( FloatButton != null ) {
            FloatButton.transform.position = new Vector3(0, 0, TopLayerDepth);
        }
        if( ActionMenu == null && FloatMenu != null ) {
            ActionMenu = U3DUtils.FindChildRecursivelyEqualsName(FloatMenu.transform, "ActionMenu").gameObject;
        }
        if( MenuFrame == null && ActionMenu != null ) {
            MenuFrame = U3DUtils.FindChildRecursivelyEqualsName(ActionMenu.transform, "MenuFrame").gameObject;
        }
        if( BtnXYRotate == null && ActionMenu != null ) {
            BtnXYRotate = U3DUtils.FindChildRecursivelyEqualsName(ActionMenu.transform, "BtnXYRotate").GetComponent<UIButton>();
        }
        if( BtnScale == null && ActionMenu != null ) {
            BtnScale = U3DUtils.FindChildRecursivelyEqualsName(ActionMenu.transform, "BtnScale").GetComponent<UIButton>();
        }
        if( BtnZRotate == null && ActionMenu != null ) {
            BtnZRotate = U3DUtils.FindChildRecursivelyEqualsName(ActionMenu.transform, "BtnZRotate").GetComponent<UIButton>();
        }
        if( BtnMove == null && ActionMenu != null ) {
            BtnMove = U3DUtils.FindChildRecursivelyEqualsName(ActionMenu.transform, "BtnMove").GetComponent<UIButton>();
        }
        if( BtnMidMenu == null && ActionMenu != null ) {
            BtnMidMenu = U3DUtils.FindChildRecursivelyEqualsName(ActionMenu.transform, "BtnMidMenu").GetComponent<UIButton>();
        }
        if( MidMenu == null && ActionMenu != null ) {
            MidMenu = U3DUtils.FindChildRecursivelyEqualsName(FloatMenu.transform, "MidMenu").gameObject;
        }
        if( BtnReset == null && MidMenu != null ) {
            BtnReset = U3DUtils.FindChildRecursivelyEqualsName(MidMenu.transform, "BtnReset").GetComponent<UIButton>();
        }
        if( BtnMidMenuClose == null && MidMenu != null ) {
            BtnMidMenuClose = U3DUtils.FindChildRecursivelyEqualsName(MidMenu.transform, "BtnMidMenuClose").GetComponent<UIButton>();
        }
        if( BtnErasure == null && MidMenu != null ) {
            BtnErasure = U3DUtils.FindChildRecursivelyEqualsName(MidMenu.transform, "BtnErasure").GetComponent<UIButton>();
        }
        if( BtnDelete == null && MidMenu != null ) {
            BtnDelete = U3DUtils.FindChildRecursivelyEqualsName(MidMenu.transform, "BtnDelete").GetComponent<UIButton>();
        }
        if( IKMenu == null && FloatMenu != null ) {
            IKMenu = U3DUtils.FindChildRecursivelyEqualsName(FloatMenu.transform, "IKMenu").gameObject;
        }
        if( BtnIKMenuClose == null && FloatMenu != null ) {
            BtnIKMenuClose = U3DUtils.FindChildRecursivelyEqualsName(IKMenu.transform, "BtnIKMenuClose").GetComponent<UIButton>();
        }
        if( BtnIKArmDepthUpL == null && FloatMenu != null ) {
            BtnIKArmDepthUpL = U3DUtils.FindChildRecursivelyEqualsName(FloatButton.transform, "BtnIKArmDepthUpL").GetComponent<UIButton>();
        }
        if( BtnIKArmDepthUpR == null && FloatMenu != null ) {
            BtnIKArmDepthUpR = U3DUtils.FindChildRecursivelyEqualsName(FloatButton.transform, "BtnIKArmDepthUpR").GetComponent<UIButton>();
        }
        if( BtnIKArmDepthDownL == null && FloatMenu != null ) {
            BtnIKArmDepthDownL = U3DUtils.FindChildRecursivelyEqualsName(FloatButton.transform, "BtnIKArmDepthDownL").GetComponent<UIButton>();
        }
        if( BtnIKArmDepthDownR == null && FloatMenu != null ) {
            BtnIKArmDepthDownR = U3DUtils.FindChildRecursivelyEqualsName(FloatButton.transform, "BtnIKArmDepthDownR").GetComponent<UIButton>();
        }
        if( BtnIKLegDepthUpL == null && FloatMenu != null ) {
            BtnIKLegDepthUpL = U3DUtils.FindChildRecursivelyEqualsName(FloatButton.transform, "BtnIKLegDepthUpL").GetComponent<UIButton>();
        }
        if( BtnIKLegDepthUpR == null && FloatMenu != null ) {
            BtnIKLegDepthUpR = U3DUtils.FindChildRecursivelyEqualsName(FloatButton.transform, "BtnIKLegDepthUpR").GetComponent<UIButton>();
        }
        if( BtnIKLegDepthDownL == null && FloatMenu != null ) {
            BtnIKLegDepthDownL = U3DUtils.FindChildRecursivelyEqualsName(FloatButton.transform, "BtnIKLegDepthDownL").GetComponent<UIButton>();
        }
        if( BtnIKLegDepthDownR == null && FloatMenu != null ) {
            BtnIKLegDepthDownR = U3DUtils.FindChildRecursivelyEqualsName(FloatButton.transform, "BtnIKLegDepthDownR").GetComponent<UIButton>();
        }

        if( BackgroundImage == null && BackgroundWindow != null ) {
            BackgroundImage = U3DUtils.FindChildRecursivelyEqualsName(BackgroundWindow.transform, "BackgroundImage").GetComponent<UITexture>();
        }
        // The background is pushed to the far depth and its scale normalized before any texture is
        // assigned.
        if( BackgroundImage != null ) {
            BackgroundImage.transform.position = new Vector3(0, 0, BackgroundLayerDepth);
            BackgroundImage.transform.localScale = Vector3.one;
        }

        if( PersonImage == null ) {
            PersonImage = U3DUtils.FindGameObjectOfName("PersonImage");
        }
        // The photo starts centered at unit scale. One finger pans it only (no rotation), and a
        // pinch scales it between 1x and 2x.
        if( PersonImage != null ) {
            ResetPersonImage();
            FingerGestureEvent personImageFinger = Tools.EnsureFingerGestureComponent(PersonImage);
            personImageFinger.useDragGesture = true;
            personImageFinger.dragMode = FingerGestureEvent.DragMode.OnlyMove;
            personImageFinger.usePinchScale = true;
            personImageFinger.scaleMotion = FingerGestureEvent.Motion.Limited;
            personImageFinger.scaleLimits = new Vector2(1f, 2f);
            personImageFinger.useTwistRotate = false;
        }

        if( LayerButton == null && uiRoot != null ) {
            LayerButton = U3DUtils.FindChildRecursivelyEqualsName(uiRoot.transform, "LayerButton").gameObject;
        }
        if( LayerContainer == null && uiRoot != null ) {
            LayerContainer = U3DUtils.FindChildRecursivelyEqualsName(uiRoot.transform, "LayerContainer").gameObject;
        }
        // The grid's reposition callback renumbers model layers to match the visible order (see
        // onLayerGridReposition).
        if( LayerContainer != null ) {
            LayerGrid = U3DUtils.FindChildRecursivelyEqualsName(LayerContainer.transform, "LayerGrid").GetComponent<UIGrid>();
        }
        if( LayerGrid != null ) {
            LayerGrid.onReposition = onLayerGridReposition;
        }

        if( show3DCamera == null && cameras != null ) {
            foreach( Camera camera in cameras ) {
                if( camera.tag.Equals(Consts.TagName_3DShowCamera) ) {
                    show3DCamera = camera;
                    break;
                }
            }
        }
        // An empty root is created when none is assigned; it is renamed and moved to the 3D show
        // layer either way.
        if( showRoot == null ) {
            showRoot = new GameObject();
        }
        showRoot.name = "ShowRoot";
        U3DUtils.SetLayerRecursively(showRoot.transform, Consts.LayerName_3DShow);

        // Loads Images/round00 through Images/round70 in steps of two: i=4 gives "8", padded to
        // "08"; i=35 gives "70", which needs no padding.
        replaceDiamondTextures = new Texture[36];
        for( int i=0; i<replaceDiamondTextures.Length; i++ ) {
            String name = "" + (2*i);
            if( name.Length == 1 ) {
                name = "0" + name;
            }
            replaceDiamondTextures[i] = Resources.Load("Images/round" + name) as Texture;
        }

        // NORMAL is set before Reset so that Reset's deselect and menu hiding start from a known
        // state.
        SetState(State.NORMAL);
        Reset();

        // Queued models start their own load coroutines here; they are not finished when Start
        // returns.
        if( preAddModelList.Count > 0 ) {
            foreach( ModelInfo model in preAddModelList ) {
                AddModel(model);
            }
            preAddModelList.Clear();
        }

        if( preLoadImageDict.Count > 0 ) {
            foreach( ImageInfo image in preLoadImageDict.Values ) {
                LoadImage(image);
            }
            preLoadImageDict.Clear();
        }

        LogUtil.Log(LogTag, "loadedLevelName: " + Application.loadedLevelName);
        // The platform learns which scene started and the initial full-screen flag.
        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnSceneStarted(Application.loadedLevelName);
            PlatformMessageHandler.instance.CallOnFullScreenChanged(mFullScreen);
        }
    }

    /// <summary>
    /// Clears the bookkeeping only. Loaded objects and bundles are not released here, and the
    /// shared erasure object is hidden rather than destroyed.
    /// </summary>
    protected void OnDestroy() {
        base.OnDestroy();

        hideOtherErasureObject();

        mImageDictionary.Clear();
        mLayerList.Clear();
        mLayerDictionary.Clear();

        instance = null;
    }

    private void Update() {
    }

    /// <summary>
    /// Runs after every Update, so layer swaps and renumbering take effect on depth and render
    /// order within the same frame.
    /// </summary>
    private void LateUpdate() {
        updateTryonObjectsDepth();
    }

    /// <summary>
    /// Returns the scene to an empty-looking state: no selection, images hidden, menus and layer
    /// list closed, erasure object visible, and all normal cameras back on.
    /// </summary>
    public void Reset() {
        setSelectTryonObject(null);
        HideAllImages();
        HideFloatMenu();
        HideLayerButton();
        HideLayerContainer();
        showOtherErasureObject();
        Close3DShow();
    }

    public void ResetPersonImage() {
        if( PersonImage != null ) {
            PersonImage.transform.localPosition = new Vector3(0, 0, 0);
            PersonImage.transform.localScale = Vector3.one;
            PersonImage.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }

    /// <summary>
    /// Frees unreferenced assets and forces a managed collection; callers decide when the cost is
    /// acceptable.
    /// </summary>
    public void GC() {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Matches the exact enum member name, case-sensitive; any other string, null included, becomes
    /// NONE, which also drops the current selection.
    /// </summary>
    public void SetSelectObjectControlMode(string modeStr) {
        SelectObjectControlMode mode = SelectObjectControlMode.NONE;
        if( SelectObjectControlMode.ONLY_ACTIONFRAME.ToString().Equals(modeStr) ) {
            mode = SelectObjectControlMode.ONLY_ACTIONFRAME;
        } else if( SelectObjectControlMode.ONLY_GESTURE.ToString().Equals(modeStr) ) {
            mode = SelectObjectControlMode.ONLY_GESTURE;
        } else if( SelectObjectControlMode.SUPPORT_ACTIONFRAMW_AND_GESTURE.ToString().Equals(modeStr) ) {
            mode = SelectObjectControlMode.SUPPORT_ACTIONFRAMW_AND_GESTURE;
        }
        SetSelectObjectControlMode(mode);
    }

    /// <summary>
    /// Switching to NONE deselects at once, because setSelectTryonObject refuses new selections in
    /// that mode.
    /// </summary>
    public void SetSelectObjectControlMode(SelectObjectControlMode mode) {
        LogUtil.Log(LogTag, "SetSelectObjectControlMode: " + mode);
        mControlMode = mode;
        if( mControlMode == SelectObjectControlMode.NONE ) {
            setSelectTryonObject(null);
        }
    }

    /// <summary>
    /// Runs as a coroutine because the capture has to wait for frame ends; the result is reported
    /// only through the platform callbacks.
    /// </summary>
    public void StartCaptureScreenshot(string path) {
        StartCoroutine(captureScreenshotCoroutine(path));
    }

    private IEnumerator captureScreenshotCoroutine(string path) {
        // Deselecting removes the float menu and the selection highlight, and waiting a frame end
        // lets that change render before the capture.
        if( mSelectTryonObject != null ) {
            setSelectTryonObject(null);
            yield return new WaitForEndOfFrame();
        }

        LogUtil.Log(LogTag, "Screen size=" + Screen.width + "x" + Screen.height);

        // Screens whose short side is under 720 are re-rendered into a larger texture. 480x800
        // becomes width 720 and height 720*800/480 = 1200; 800x480 becomes 1200x720; 600x600
        // becomes 720x720.
        bool needOutputRenderTexture = false;
        int width = Screen.width;
        int height = Screen.height;
        int min = 720;
        int max = 1080;
        if( Mathf.Min(Screen.width, Screen.height) < min ) {
            if( Screen.width == Screen.height ) {
                width = min;
                height = min;
            } else if( Screen.width < Screen.height ) {
                width = min;
                height = width * Screen.height / Screen.width;
            } else {
                height = min;
                width = height * Screen.width / Screen.height;
            }
            needOutputRenderTexture = true;
        }

        byte[] data;

        // A large enough screen is read straight from the back buffer as JPG after the frame
        // finishes.
        if( !needOutputRenderTexture ) {
            yield return new WaitForEndOfFrame();

            data = U3DUtils.CaptureScreenshot(TextureFormat.ARGB32, U3DUtils.ImageFormat.JPG);
        } else {

            LogUtil.Log(LogTag, "OutputRenderTexture size=" + width + "x" + height);

            // A 24-bit depth buffer and 8x anti-aliasing; only the background and main cameras
            // render into it, so the UI camera's layer is left out of the image.
            RenderTexture screenshotRT = new RenderTexture(width, height, 24);
            screenshotRT.antiAliasing = 8;

            yield return new WaitForEndOfFrame();

            // The background camera goes first so the main camera's models are drawn over it; each
            // camera's target is reset to null so it draws to the screen again.
            if( backgroundCamera != null ) {
                backgroundCamera.targetTexture = screenshotRT;
                backgroundCamera.Render();
                backgroundCamera.targetTexture = null;
            } else {
                LogUtil.LogWarning(LogTag, "captureScreenshot backgroundCamera is null!!!");
            }
            if( mainCamera != null ) {
                mainCamera.targetTexture = screenshotRT;
                mainCamera.Render();
                mainCamera.targetTexture = null;
            }

            yield return new WaitForEndOfFrame();

            // The capture reads from RenderTexture.active, so the render texture is made active
            // for the read and the previous one is restored after.
            RenderTexture currentActiveRT = RenderTexture.active;
            RenderTexture.active = screenshotRT;

            data = U3DUtils.CaptureScreenshot(new Rect(0, 0, width, height), TextureFormat.RGB24, U3DUtils.ImageFormat.PNG);

            RenderTexture.active = currentActiveRT;

            if( captureScreenPlane != null ) {
                // The earlier screenshot's render texture is released as this one takes its place.
                if( captureScreenPlane.GetComponent<Renderer>().material.mainTexture is RenderTexture earlierRT ) {
                    GameObject.Destroy(earlierRT);
                }
                captureScreenPlane.GetComponent<Renderer>().material.mainTexture = screenshotRT;
                captureScreenPlane.SetActive(true);
            } else {
                // Without a plane to show it on, the render texture is released at once.
                GameObject.Destroy(screenshotRT);
            }
        }

        // Failure codes sent to the platform: 0 when no image data was produced, 1 when the file
        // could not be written, and 2 from the upload coroutine.
        if( data == null ) {
            if( PlatformMessageHandler.instance != null ) {
                PlatformMessageHandler.instance.CallOnScreenShotFailed(0);
            }
        } else if( path != null && path.StartsWith("http://") ) {
            StartCoroutine(postScreenShotDataCoroutine(path, data));
        } else {
            // An empty path asks the platform for a new file name; with no platform handler the
            // path stays empty and the write below fails into the catch.
            if( string.IsNullOrEmpty(path) ) {
                if( PlatformMessageHandler.instance != null ) {
                    path = PlatformMessageHandler.instance.CallNewScreenshotFile();
                }
            }

            try {
                LogUtil.Log(LogTag, "captureScreenshot file path=" + path);
                // FileMode.Create truncates an existing file, so a repeated path overwrites the
                // earlier screenshot.
                using( FileStream fs = File.Open(path, FileMode.Create, FileAccess.ReadWrite) ) {
                    fs.Write(data, 0, data.Length);
                }

                if( PlatformMessageHandler.instance != null ) {
                    PlatformMessageHandler.instance.CallOnScreenShotSucceed(path);
                }
            } catch {
                LogUtil.LogWarning(LogTag, "CaptureScreenshot error, save file failed!");
                if( PlatformMessageHandler.instance != null ) {
                    PlatformMessageHandler.instance.CallOnScreenShotFailed(1);
                }
            }
        }
    }

    /// <summary>
    /// Posts the image as form field combine_img and reports success only when the request has no
    /// error and the parsed response has resultCode 0, in which case the response's datas value is
    /// passed on.
    /// </summary>
    private IEnumerator postScreenShotDataCoroutine(string url, byte[] postData) {
        yield return new WaitForEndOfFrame();

        LogUtil.Log(LogTag, "postScreenShotData Length=" + postData.Length);

        WWWForm form = new WWWForm();
        form.AddBinaryData("combine_img", postData);

        WWW www = new WWW(url, form);

        // Yields frame by frame until the request is done; the following yield on the request
        // returns at once once it is finished.
        while( !www.isDone ) {
            yield return new WaitForEndOfFrame();
        }
        yield return www;
        if( !string.IsNullOrEmpty(www.error) ) {
            LogUtil.LogError(LogTag, "postScreenShotData error: " + www.error);
            if( PlatformMessageHandler.instance != null ) {
                PlatformMessageHandler.instance.CallOnScreenShotFailed(2);
            }
        } else {
            LogUtil.Log(LogTag, "postScreenShotData finished: " + www.text);

            UploadResponse response = UploadResponse.FromJson(www.text);
            LogUtil.Log(LogTag, response.ToString());
            if( response.resultCode == 0 ) {
                if( PlatformMessageHandler.instance != null ) {
                    PlatformMessageHandler.instance.CallOnScreenShotSucceed(response.datas);
                }
            } else {
                if( PlatformMessageHandler.instance != null ) {
                    PlatformMessageHandler.instance.CallOnScreenShotFailed(2);
                }
            }
        }
    }

    /// <summary>
    /// Builds a JSON snapshot of all images plus one model's attributes and hands it to the
    /// platform once the coroutine finishes.
    /// </summary>
    public void SaveModelActData(string id) {
        StartCoroutine(saveModelActDataCoroutine(id));
    }

    /// <summary>
    /// The frame-end wait lets the current frame's transforms settle before they are read; the
    /// elapsed real time is logged at the end.
    /// </summary>
    private IEnumerator saveModelActDataCoroutine(string id) {
        float time = Time.realtimeSinceStartup;
        LogUtil.Log(LogTag, "saveModelActData start: " + id);

        yield return new WaitForEndOfFrame();

        StringBuilder sb = new StringBuilder();

        // The JSON is written by hand: one entry per image keyed by its tag and followed by a
        // comma, then a closing modelInfo entry, so the text stays valid even with no images.
        sb.Append('{').Append('\n');

        string json;
        foreach( ImageInfo image in mImageDictionary.Values ) {
            image.needReadRecord = 1;
            // Only the background and person images get their live position and scale copied in;
            // for the person image, the scale of the grandchild under the first child is also
            // saved as childXScale and childYScale.
            switch( image.tag ) {
                case TAG_BACKGROUND_IMAGE:
                    image.xPosition = BackgroundImage.transform.localPosition.x;
                    image.yPosition = BackgroundImage.transform.localPosition.y;
                    image.localScale = BackgroundImage.transform.localScale.x;
                    break;

                case TAG_PERSON_IMAGE:
                    image.xPosition = PersonImage.transform.localPosition.x;
                    image.yPosition = PersonImage.transform.localPosition.y;
                    image.localScale = PersonImage.transform.localScale.x;
                    Transform imageWhole = PersonImage.transform.GetChild(0);
                    imageWhole = imageWhole.GetChild(0);
                    image.childXScale = imageWhole.localScale.x;
                    image.childYScale = imageWhole.localScale.y;
                    break;
            }
            json = ImageInfo.ToJson(image);
            sb.Append('\"').Append(image.tag).Append('\"').Append(':').Append(json).Append(',').Append('\n');
        }

        // The id must belong to a loaded model; the dictionary indexer throws for an unknown id.
        LayerInfo layer = mLayerDictionary[id];

        ModelInfo model = layer.model;
        model.needReadRecord = 1;
        // The attribute arrays are rebuilt to one slot per object, and object i writes slot i; an
        // object without a TryonObjectManager leaves its slot as makeAttributesArray created it.
        model.makeAttributesArray(layer.tryonObjects.Count);
        for( int i=0; i<layer.tryonObjects.Count; i++ ) {
            GameObject tryonObject = layer.tryonObjects[i];
            TryonObjectManager controller = tryonObject.GetComponent<TryonObjectManager>();
            if( controller == null ) {
                LogUtil.LogWarning(LogTag, tryonObject + " TryonObjectManager is null.");
                continue;
            }
            controller.WriteTo(model, i);
        }
        // Textures are dropped from the stored ModelInfo itself before serializing, so they are
        // not written into the JSON.
        model.texture2DArray = null;
        string infoJson = ModelInfo.ToJson(model);
        sb.Append('\"').Append("modelInfo").Append('\"').Append(':').Append(infoJson).Append('\n');

        sb.Append('}');

        json = sb.ToString();

        LogUtil.Log(LogTag, "ActData: \n" + json);

        LogUtil.Log(LogTag, "saveModelActData finished, time=" + (Time.realtimeSinceStartup - time));
        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnSaveModelActData(json);
        }
    }

    /// <summary>
    /// Saves the whole scene: every image, every model and the shared clothes record, tagged with
    /// the given record id.
    /// </summary>
    public void SaveTryonData(int recordId) {
        StartCoroutine(saveTryonDataCoroutine(recordId));
    }

    private IEnumerator saveTryonDataCoroutine(int recordId) {
        float time = Time.realtimeSinceStartup;
        LogUtil.Log(LogTag, "saveTryonData start: " + recordId);

        yield return new WaitForEndOfFrame();

        StringBuilder sb = new StringBuilder();

        sb.Append('{').Append('\n');

        // The JSON shape is recordId, then one entry per image tag, then a modelList array, then
        // commonClothesModel.
        sb.Append('\"').Append("recordId").Append('\"').Append(':').Append(recordId).Append(',').Append('\n');

        foreach( ImageInfo image in mImageDictionary.Values ) {
            image.needReadRecord = 1;
            switch( image.tag ) {
                case TAG_BACKGROUND_IMAGE:
                    image.xPosition = BackgroundImage.transform.localPosition.x;
                    image.yPosition = BackgroundImage.transform.localPosition.y;
                    image.localScale = BackgroundImage.transform.localScale.x;
                    break;

                case TAG_PERSON_IMAGE:
                    image.xPosition = PersonImage.transform.localPosition.x;
                    image.yPosition = PersonImage.transform.localPosition.y;
                    image.localScale = PersonImage.transform.localScale.x;
                    Transform imageWhole = PersonImage.transform.GetChild(0);
                    imageWhole = imageWhole.GetChild(0);
                    image.childXScale = imageWhole.localScale.x;
                    image.childYScale = imageWhole.localScale.y;
                    break;
            }
            string json = ImageInfo.ToJson(image);
            sb.Append('\"').Append(image.tag).Append('\"').Append(':').Append(json).Append(',').Append('\n');
        }

        // Models are joined with a comma before each one after the first, so zero models produce
        // an empty array.
        sb.Append('\"').Append("modelList").Append('\"').Append(":[").Append('\n');
        int count = 0;
        foreach( LayerInfo layer in mLayerList ) {
            ModelInfo model = layer.model;
            model.needReadRecord = 1;
            model.makeAttributesArray(layer.tryonObjects.Count);
            for( int i=0; i<layer.tryonObjects.Count; i++ ) {
                GameObject tryonObject = layer.tryonObjects[i];
                TryonObjectManager controller = tryonObject.GetComponent<TryonObjectManager>();
                if( controller == null ) {
                    LogUtil.LogWarning(LogTag, tryonObject + " TryonObjectManager is null.");
                    continue;
                }
                controller.WriteTo(model, i);
            }
            model.texture2DArray = null;
            string json = ModelInfo.ToJson(model);
            if( count > 0 ) {
                sb.Append(',').Append('\n');
            }
            sb.Append(json);
            count++;
        }
        sb.Append("],").Append('\n');

        // Saved as it stands; only clothes drags in OnFingerMove update it.
        sb.Append('\"').Append("commonClothesModel").Append('\"').Append(":").Append(ModelInfo.ToJson(CommonClothesModel)).Append('\n');

        sb.Append('}');

        string tryonDataJson = sb.ToString();

        LogUtil.Log(LogTag, "TryonData: \n" + tryonDataJson);

        LogUtil.Log(LogTag, "saveTryonData finished, time=" + (Time.realtimeSinceStartup - time));
        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnSaveTryonData(tryonDataJson);
        }
    }

    /// <summary>
    /// A non-empty local path takes the place of the URL, so the same loader handles files and
    /// downloads; the ImageInfo is passed as the load's data and comes back in
    /// onTexture2DLoadFinished.
    /// </summary>
    public void LoadImage(ImageInfo image) {
        LogUtil.Log(LogTag, "LoadImage: \n" + image.ToString());
        if( !string.IsNullOrEmpty(image.path) ) {
            image.url = image.path;
        }
        LoadTexture2D(image.tag, image.url, image);
    }

    /// <summary>
    /// Only the background and person tags have visible objects to clear; any tag still drops its
    /// dictionary entry, frees its loaded resource and tells the platform.
    /// </summary>
    public void RemoveImage(string tag) {
        LogUtil.Log(LogTag, "RemoveImage: " + tag);
        switch( tag ) {
            case TAG_BACKGROUND_IMAGE:
                BackgroundImage.mainTexture = null;
                BackgroundImage.gameObject.SetActive(false);
                break;

            case TAG_PERSON_IMAGE:
                PersonImage.GetComponent<Renderer>().material.mainTexture = null;
                PersonImage.SetActive(false);
                break;
        }

        if( mImageDictionary.ContainsKey(tag) ) {
            ImageInfo info = mImageDictionary[tag];
            if( info != null ) {
                DestroyLoadedResource(info.url);
            }
            mImageDictionary.Remove(tag);
            if( PlatformMessageHandler.instance != null ) {
                PlatformMessageHandler.instance.CallOnImageRemoved(info.tag, info.url);
            }
        }
        // Run for every tag, whether or not anything was removed.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Only logs the new data; no image state changes.
    /// </summary>
    public void UpdateImageData(ImageInfo image) {
        LogUtil.Log(LogTag, "UpdateImage: \n" + image.ToString());
    }

    /// <summary>
    /// Removes the five known tags one after another, each followed by its own asset unload.
    /// </summary>
    public void RemoveAllImages() {
        RemoveImage(TAG_BACKGROUND_IMAGE);
        RemoveImage(TAG_PERSON_IMAGE);
        RemoveImage(TAG_LIMBS_IMAGE);
        RemoveImage(TAG_TOP_IMAGE);
        RemoveImage(TAG_HAIR_IMAGE);
    }

    /// <summary>
    /// Only the background and person tags have objects; other tags do nothing here.
    /// </summary>
    public void ShowImage(string tag) {
        switch( tag ) {
            case TAG_BACKGROUND_IMAGE:
                BackgroundImage.gameObject.SetActive(true);
                break;

            case TAG_PERSON_IMAGE:
                PersonImage.SetActive(true);
                break;
        }
    }

    public void HideImage(string tag) {
        switch( tag ) {
            case TAG_BACKGROUND_IMAGE:
                BackgroundImage.gameObject.SetActive(false);
                break;

            case TAG_PERSON_IMAGE:
                PersonImage.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Unlike RemoveImage, this keeps the textures and dictionary entries, so ShowImage can bring
    /// them back.
    /// </summary>
    public void HideAllImages() {
        if( BackgroundImage != null ) {
            BackgroundImage.gameObject.SetActive(false);
        }
        if( PersonImage != null ) {
            PersonImage.SetActive(false);
        }
    }


    /// <summary>
    /// Setting the current state again is a no-op and sends no notification.
    /// </summary>
    public void SetState(State state) {
        LogUtil.Log(LogTag, "SetState: " + state + "; " + mState);
        if( mState == state ) {
            return;
        }
        mState = state;

        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnUIStateChanged(state.ToString());
        }
    }

    /// <summary>
    /// Makes the object follow the person photo: x and y follow the photo's position, and scale
    /// follows the photo's first child on the X value. With attachParent the parent is bound
    /// instead, and an empty parent named like the object is created first when there is none.
    /// </summary>
    private void bindToPersonImage(GameObject gameObject, bool attachParent) {
        if( PersonImage == null ) {
            return;
        }

        if( attachParent ) {
            if( gameObject.transform.parent == null ) {
                GameObject empty = U3DUtils.MakeEmptyGameObject(gameObject.name);
                gameObject.transform.parent = empty.transform;
            }
            gameObject = gameObject.transform.parent.gameObject;
        }

        // Existing binding settings are cleared first so nothing from an earlier target carries
        // over.
        BindToTarget bind = Tools.EnsureBindToTargetComponent(gameObject);
        bind.Reset();

        bind.bindTarget = PersonImage.transform;
        bind.positionOffset = Vector3.zero;
        bind.bindXPosition = true;
        bind.bindYPosition = true;
        bind.bindScaleTarget = PersonImage.transform.GetChild(0);
        bind.scaleRadio = Vector3.one;
        bind.bindToLocalScale = false;
        bind.bindScale = true;
        bind.bindScaleValueTo = BindToTarget.BindValueTo.X;

        LogUtil.Log(LogTag, "bindToPersonImage: " + gameObject.name + "; bindTarget=" + PersonImage);
    }

    /// <summary>
    /// Clears the binding so a remove animation can move the object freely.
    /// </summary>
    private void unbindTarget(GameObject gameObject) {
        BindToTarget bind = Tools.EnsureBindToTargetComponent(gameObject);
        bind.Reset();
    }

    /// <summary>
    /// Creates the shared erasure object from Resources on first use, at the erasure depth and kept
    /// across scene loads, and binds it to the person photo again on every call.
    /// </summary>
    protected void ensureOtherErasureObject() {
        if( otherErasureObject == null ) {
            otherErasureObject = Instantiate(Resources.Load("Prefabs/ErasureObject")) as GameObject;
            otherErasureObject.name = "otherErasureObject";
            DontDestroyOnLoad(otherErasureObject);

            otherErasureObject.transform.position = new Vector3(0, 0, ErasureDepth);
        }
        bindToPersonImage(otherErasureObject, false);
    }

    /// <summary>
    /// Waits one frame end so the instantiated hierarchy is in place before its ErasureController
    /// is looked up and given the camera layer name.
    /// </summary>
    private IEnumerator ensureErasureLayerName(GameObject erasureObject, string layerName) {
        yield return new WaitForEndOfFrame();
        ErasureController controller = erasureObject.GetComponentInChildren<ErasureController>();
        controller.CameraLayerName = layerName;
    }

    /// <summary>
    /// Called from Reset, so the erasure object is visible whenever the scene is reset.
    /// </summary>
    protected void showOtherErasureObject() {
        ensureOtherErasureObject();
        otherErasureObject.SetActive(true);
    }

    /// <summary>
    /// The erasure state goes back to NORMAL before hiding; that call recreates the object when it
    /// is missing.
    /// </summary>
    protected void hideOtherErasureObject() {
        SetOtherErasureState(ErasureController.State.NORMAL);
        if( otherErasureObject != null ) {
            otherErasureObject.SetActive(false);
        }
    }

    /// <summary>
    /// Erasure commands are ignored while nothing is selected; the SetOther* methods apply them
    /// without that check.
    /// </summary>
    public void SetErasureState(string value) {
        if( mSelectTryonObject == null ) {
            return;
        }
        SetOtherErasureState(value);
    }

    /// <summary>
    /// Accepts EDITOR and REMOVE; any other value, null included, means NORMAL.
    /// </summary>
    public void SetOtherErasureState(string value) {
        ErasureController.State state = ErasureController.State.NORMAL;
        switch( value ) {
            case "EDITOR":
                state = ErasureController.State.EDITOR;
                break;
            case "REMOVE":
                state = ErasureController.State.REMOVE;
                break;
        }
        SetOtherErasureState(state);
    }

    /// <summary>
    /// Applies the state to the first ErasureController under the shared object and reports it,
    /// even when no controller is found.
    /// </summary>
    public void SetOtherErasureState(ErasureController.State state) {
        LogUtil.Log(LogTag, "SetOtherErasureState: " + state);
        ensureOtherErasureObject();
        ErasureController controller = otherErasureObject.GetComponentInChildren<ErasureController>();
        if( controller != null ) {
            controller.state = state;
        }

        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnErasureStateChanged(state.ToString());
        }
    }

    /// <summary>
    /// Ignored while nothing is selected, like SetErasureState.
    /// </summary>
    public void SetErasureBrushSizeByPercent(float percent) {
        if( mSelectTryonObject == null ) {
            return;
        }

        SetOtherErasureBrushSizeByPercent(percent);
    }

    /// <summary>
    /// Takes a raw brush size; callers from the percent path pass values between 0.01 and 0.1.
    /// </summary>
    public void SetOtherErasureBrushSize(float size) {
        LogUtil.Log(LogTag, "SetOtherErasureBrushSize: " + size);
        ensureOtherErasureObject();
        ErasureController controller = otherErasureObject.GetComponentInChildren<ErasureController>();
        if( controller != null ) {
            controller.brushSize = size;
        }
    }

    /// <summary>
    /// The percent is clamped to 0..100 and mapped linearly: 0 gives 0.01 and 100 gives 0.1. The
    /// clamped percent, not the raw one, is reported.
    /// </summary>
    public void SetOtherErasureBrushSizeByPercent(float percent) {
        LogUtil.Log(LogTag, "SetOtherErasureBrushSizeByPercent: " + percent);
        percent = Mathf.Clamp(percent, 0, 100);
        float size = 0.01f + 0.09f * percent / 100f;
        SetOtherErasureBrushSize(size);

        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnErasureBrushSizeChanged(percent);
        }
    }

    /// <summary>
    /// A non-empty path replaces the URL, and any non-null texturePath array replaces textureUrl,
    /// before the load coroutine starts.
    /// </summary>
    public void AddModel(ModelInfo model) {
        LogUtil.Log(LogTag, "AddModel: \n" + model.ToString());
        if( !string.IsNullOrEmpty(model.path) ) {
            model.url = model.path;
        }
        if( model.texturePath != null ) {
            model.textureUrl = model.texturePath;
        }
        StartCoroutine(addModelImpl(model));
    }

    /// <summary>
    /// Starts the load chain for a model; completion arrives later through the base class
    /// callbacks, not when this coroutine ends.
    /// </summary>
    protected IEnumerator addModelImpl(ModelInfo model) {
        // Adding an id that is already loaded removes the old one first, without animation, so the
        // id stays unique in both collections.
        if( mLayerDictionary.ContainsKey(model.id) ) {
            removeModelImpl(model.id, false);
        }

        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnModelLoadStarted(model.id);
        }

        model.loadTag = TAG_ADD_MODEL;
        // A type of zero or less is resolved from typeName when one is given.
        if( model.type <= 0 && !string.IsNullOrEmpty(model.typeName) ) {
            model.type = Config.GetTryonType(model.typeName);
        }
        // An unloaded bundle is fetched first. An already loaded bundle skips straight to the
        // texture chain or, with no textures, to the finished callback.
        if( GetLoadedAssetBundle(model.url) == null ) {
            LoadAssetBundleFromCacheOrDownload(TAG_ADD_MODEL, model.url, model.filemtime, model);
        } else {
            // Textures load one at a time starting at index 0; onTexture2DLoadFinished moves the
            // index on and finishes the model after the last one.
            if( model.textureUrl != null && model.textureUrl.Length > 0 ) {
                model.textureLoadIndex = 0;
                LoadTexture2D(TAG_TEXTURE_IMAGE, model.textureUrl[model.textureLoadIndex], model);
            } else {
                onAssetBundleLoadFinished(model.loadTag, model.url, GetLoadedAssetBundle(model.url), model);
            }
        }

        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Removes every model without animation, then frees all loaded bundles.
    /// </summary>
    public void RemoveAllModels() {
        LogUtil.Log(LogTag, "RemoveAllModels: " + mLayerList.Count);
        if( mLayerList.Count > 0 ) {
            // removeModelImpl removes entries from mLayerList, which would break a foreach over
            // that list, so a copy is iterated instead.
            LayerInfo[] array = new LayerInfo[mLayerList.Count];
            mLayerList.CopyTo(array);
            foreach( LayerInfo layer in array ) {
                removeModelImpl(layer.model.id, false);
            }
            mLayerList.Clear();
            mLayerDictionary.Clear();
        }
        DestroyAllLoadedAssetBundle();
    }

    /// <summary>
    /// Frees the model's texture resources and destroys each of its objects through DestroyInRoot,
    /// then empties the LayerInfo so it holds nothing more.
    /// </summary>
    private void destroyLoadedModelResource(LayerInfo layer) {
        LogUtil.Log(LogTag, "destroyLoadedModelResource: " + layer);
        if( layer == null ) {
            return;
        }
        // Each texture url of the model is released; one that was never loaded has no task and is
        // passed over.
        if( layer.model != null && layer.model.textureUrl != null ) {
            foreach( string url in layer.model.textureUrl ) {
                DestroyLoadedResource(url);
            }
        }
        // Each object is destroyed through DestroyInRoot rather than directly, so any wrapper
        // parent made by bindToPersonImage or the add animation goes with it.
        foreach( GameObject go in layer.tryonObjects ) {
            U3DUtils.DestroyInRoot(go.transform);
        }
        layer.tryonObjects.Clear();
        layer.model = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Removes a model from the bookkeeping at once. Without animation its objects and resources
    /// are destroyed here; with animation that is left to onRemoveAnimationFinished.
    /// </summary>
    private void removeModelImpl(string id, bool useAnimation) {
        LogUtil.Log(LogTag, "removeModelImpl: " + id + "; " + useAnimation);

        if( !mLayerDictionary.ContainsKey(id) ) {
            LogUtil.LogWarning(LogTag, "not found the model, return.");
            return;
        }

        LayerInfo layer = mLayerDictionary[id];

        // A selected object is deselected first so the float menu and highlight do not stay on an
        // object about to go away.
        if( layer.tryonObjects.Contains(mSelectTryonObject) ) {
            setSelectTryonObject(null);
        }

        // With animation, each object is told its layer so the finish callback can find what to
        // destroy.
        foreach( GameObject go in layer.tryonObjects ) {
            if( useAnimation ) {
                TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(go);
                controller.layer = layer;
                controller.StartRemoveAnimation(onRemoveAnimationFinished);
            }
        }

        // The id is free again from this point, even while a remove animation is still running.
        mLayerList.Remove(layer);
        mLayerDictionary.Remove(id);

        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnModelRemoved(id);
        }

        if( !useAnimation ) {
            destroyLoadedModelResource(layer);
        }

        // The layer list UI is closed because it could still show the removed model.
        HideLayerContainer();
    }

    /// <summary>
    /// Called when an object's remove animation ends; destroys the whole layer the object was given
    /// in removeModelImpl.
    /// </summary>
    private void onRemoveAnimationFinished(GameObject tryonObject) {
        LogUtil.Log(LogTag, "onRemoveAnimationFinished: " + tryonObject);
        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObject);
        destroyLoadedModelResource(controller.layer);
    }

    public void RemoveModel(string id, bool useAnimation) {
        removeModelImpl(id, useAnimation);
    }

    public void RemoveModel(string id) {
        RemoveModel(id, false);
    }

    /// <summary>
    /// Looks up the id and animation flag on the object's TryonObjectManager; an object without one
    /// is ignored.
    /// </summary>
    public void RemoveModel(GameObject tryonObject) {
        LogUtil.Log(LogTag, "RemoveModel: " + tryonObject);
        TryonObjectManager controller = tryonObject.GetComponent<TryonObjectManager>();
        if( controller == null ) {
            LogUtil.Log(LogTag, "not found the model, return.");
            return;
        }

        RemoveModel(controller.id, controller.useAnimation);
    }

    /// <summary>
    /// The delete path: hides the selected object and removes its model only when nothing of it is
    /// left visible.
    /// </summary>
    public void HideOrRemoveSelectedModle() {
        if( mSelectTryonObject == null ) {
            return;
        }
        hideOrRemoveModle(mSelectTryonObject);
    }

    /// <summary>
    /// For a two-part model such as an earring pair, hiding the left part only deselects; hiding
    /// the right one afterwards leaves no part active, and the whole model is removed.
    /// </summary>
    private void hideOrRemoveModle(GameObject tryonObject) {
        LogUtil.Log(LogTag, "RemoveModel: " + tryonObject);

        // The object is deactivated before any check, so even an object with no controller or an
        // unknown id ends up hidden.
        tryonObject.SetActive(false);

        TryonObjectManager controller = tryonObject.GetComponent<TryonObjectManager>();
        if( controller == null ) {
            LogUtil.Log(LogTag, "not found the model, return.");
            return;
        }

        if( !mLayerDictionary.ContainsKey(controller.id) ) {
            LogUtil.LogWarning(LogTag, "not found the model, return.");
            return;
        }

        LayerInfo layer = mLayerDictionary[controller.id];

        // activeSelf is checked on each object, so a part made inactive in this call counts as
        // hidden.
        bool removeLayer = true;
        foreach( GameObject go in layer.tryonObjects ) {
            if( go.activeSelf ) {
                removeLayer = false;
                break;
            }
        }
        if( removeLayer ) {
            removeModelImpl(controller.id, false);
        } else {
            setSelectTryonObject(null);
        }
    }

    /// <summary>
    /// Swaps the layer numbers of two loaded models and reports both; the new depth and render
    /// order apply in the next LateUpdate.
    /// </summary>
    public void InterchangeModelLayer(string id1, string id2) {
        LogUtil.Log(LogTag, "InterchangeModelLayer: " + id1 + "; " + id2);

        // The indexer throws for an id that is not loaded.
        LayerInfo layer1 = mLayerDictionary[id1];
        LayerInfo layer2 = mLayerDictionary[id2];
        if( layer1 == null || layer2 == null ) {
            LogUtil.LogWarning(LogTag, "not found the model, return.");
            return;
        }

        int tempLayer = layer1.model.layer;
        int toplayer = layer2.model.layer;

        layer1.model.layer = toplayer;
        layer2.model.layer = tempLayer;

        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnModelLayerChanged(layer1.model.id, layer1.model.layer);
            PlatformMessageHandler.instance.CallOnModelLayerChanged(layer2.model.id, layer2.model.layer);
        }
    }

    /// <summary>
    /// Pushes attribute slot i of the given data into the i-th object of the loaded model with that
    /// id.
    /// </summary>
    public void UpdateModelData(string id, ModelInfo model) {
        if( !mLayerDictionary.ContainsKey(id) ) {
            LogUtil.LogWarning(LogTag, "not found the model, return.");
            return;
        }

        LogUtil.Log(LogTag, "UpdateModelData: \n" + model.ToLogString());

        LayerInfo layer = mLayerDictionary[id];
        for( int i = 0; i < layer.tryonObjects.Count; i++ ) {
            GameObject tryonObject = layer.tryonObjects[i];
            TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObject);
            controller.ReadFrom(model, i);
        }
    }

    /// <summary>
    /// An unknown id clears the selection. A known one is made visible first and its first object
    /// is selected, so a hidden model can still be selected.
    /// </summary>
    public void SetSelectModel(string id) {
        LogUtil.Log(LogTag, "SetSelectModel: " + id);

        if( !mLayerDictionary.ContainsKey(id) ) {
            LogUtil.LogWarning(LogTag, "not found the model, setSelectTryonObject to null.");
            setSelectTryonObject(null);
            return;
        }

        SetModelVisible(id, true);

        GameObject tryonObject = mLayerDictionary[id].tryonObjects[0];
        setSelectTryonObject(tryonObject);
    }

    /// <summary>
    /// The only place mSelectTryonObject changes. Selecting goes to ACTION with a 0.3 highlight on
    /// the new object and clears the old one's highlight; deselecting goes to NORMAL, hides the
    /// menu and reports an empty id.
    /// </summary>
    private void setSelectTryonObject(GameObject tryonObject) {

        // A new selection is refused in NONE control mode, and picking the already-selected object
        // changes nothing.
        if( tryonObject != null ) {
            if( mControlMode == SelectObjectControlMode.NONE ) {
                return;
            }
            if( mSelectTryonObject == tryonObject ) {
                return;
            }

            LogUtil.Log(LogTag, "setSelectTryonObject: " + tryonObject + "; " + tryonObject.layer);

            SetState(State.ACTION);

            // Before switching, the previous selection's highlight is cleared so only one object
            // is highlighted.
            if( mSelectTryonObject != null ) {
                TryonObjectManager oldController = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
                oldController.SetImageAlphaAmount(0f);
            }

            mSelectTryonObject = tryonObject;

            ShowFloatMenu(tryonObject);

            TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
            controller.SetImageAlphaAmount(0.3f);

            if( PlatformMessageHandler.instance != null ) {
                PlatformMessageHandler.instance.CallOnSelectedModelChanged(controller.id);
            }
        } else {
            // Deselecting with nothing selected is a no-op and does not touch the state.
            if( mSelectTryonObject == null ) {
                return;
            }

            SetState(State.NORMAL);

            HideFloatMenu();

            TryonObjectManager oldController = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
            oldController.SetImageAlphaAmount(0f);

            mSelectTryonObject = null;

            if( PlatformMessageHandler.instance != null ) {
                PlatformMessageHandler.instance.CallOnSelectedModelChanged(string.Empty);
            }
        }
    }

    /// <summary>
    /// Shows or hides every object of a model and reports the change; the selection is left as it
    /// is.
    /// </summary>
    public void SetModelVisible(string id, bool visible) {
        if( !mLayerDictionary.ContainsKey(id) ) {
            LogUtil.LogWarning(LogTag, "not found the model, return.");
            return;
        }

        LayerInfo layer = mLayerDictionary[id];
        foreach( GameObject go in layer.tryonObjects ) {
            go.SetActive(visible);
        }

        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnModelVisibleChanged(id, visible);
        }
    }

    /// <summary>
    /// Every object of every loaded model gets the material switch; the meaning of the tag is left
    /// to TryonObjectManager.
    /// </summary>
    public void ChangeAllModelMaterial(string materialTag) {
        foreach( LayerInfo layer in mLayerList ) {
            foreach( GameObject go in layer.tryonObjects ) {
                TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(go);
                controller.ChangeMaterialTo(materialTag);
            }
        }
    }

    public void ChangeModelMaterial(string id, string materialTag) {
        if( !mLayerDictionary.ContainsKey(id) ) {
            LogUtil.LogWarning(LogTag, "not found the model, return.");
            return;
        }

        LayerInfo layer = mLayerDictionary[id];
        foreach( GameObject go in layer.tryonObjects ) {
            TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(go);
            controller.ChangeMaterialTo(materialTag);
        }
    }

    public void ChangeSelectedModelMaterial(string materialTag) {
        if( mSelectTryonObject == null ) {
            return;
        }

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.ChangeMaterialTo(materialTag);
    }

    /// <summary>
    /// Resets every object of the selected model, not only the selected one, and reactivates any
    /// part that an earlier delete had hidden.
    /// </summary>
    public void ResetSelectedTryonObjectTransform() {
        if( mSelectTryonObject == null ) {
            return;
        }

        TryonObjectManager selectedController = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);

        if( !mLayerDictionary.ContainsKey(selectedController.id) ) {
            LogUtil.LogWarning(LogTag, "not found the model, return.");
            return;
        }

        LayerInfo layer = mLayerDictionary[selectedController.id];
        foreach( GameObject go in layer.tryonObjects ) {
            go.SetActive(true);
            TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(go);
            controller.Reset();
        }
    }

    /// <summary>
    /// Turns the selected object half a turn around the world Y axis; a second call turns it back.
    /// </summary>
    public void MirrorSelectedTryonObject() {
        if( mSelectTryonObject == null ) {
            return;
        }

        mSelectTryonObject.transform.Rotate(0, 180, 0, Space.World);
    }

    /// <summary>
    /// Leaves the current mode first without deselecting, then enters the requested one. The
    /// requested name is compared with the current State's name, so asking for the current mode
    /// does nothing.
    /// </summary>
    public void ChangeSelectedTryonObjectState(string state) {
        LogUtil.Log(LogTag, "ChangeSelectedTryonObjectState: " + state + "; " + mSelectTryonObject + "; " + mState);

        if( state == null ) {
            return;
        }
        if( state.Equals(mState.ToString()) ) {
            return;
        }

        // Leaving ACTION or XYROTATE needs no cleanup; leaving the other modes closes their menus
        // or tools.
        switch( mState ) {
            case State.ACTION:
                break;
            case State.IK:
                CloseSelectedTryonObjectIK(false);
                break;
            case State.ERASURE:
                CloseSelectedTryonObjectErasure(false);
                break;
            case State.TONING:
                CloseSelectedTryonObjectToning(false);
                break;
            case State.SETTING:
                CloseSelectedTryonObjectSetting(false);
                break;
            case State.XYROTATE:
                break;
            case State.SHOW3DPLAY:
                Close3DShow();
                break;
        }

        // The requested string is matched against the UISTATE constants in Consts; values that
        // match none of them only leave the old mode.
        switch( state ) {
            case Consts.UISTATE_NORMAL:
                setSelectTryonObject(null);
                break;

            case Consts.UISTATE_ACTION:
                // Like the other modes, ACTION needs a selection.
                if( mSelectTryonObject == null ) {
                    break;
                }
                SetState(State.ACTION);
                TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
                controller.SetImageAlphaAmount(0.3f);
                ShowFloatMenu(mSelectTryonObject);
                break;

            case Consts.UISTATE_IK:
                OpenSelectedTryonObjectIK();
                break;

            case Consts.UISTATE_ERASURE:
                OpenSelectedTryonObjectErasure();
                break;

            case Consts.UISTATE_TONING:
                OpenSelectedTryonObjectToning();
                break;

            case Consts.UISTATE_SETTING:
                OpenSelectedTryonObjectSetting();
                break;

            case Consts.UISTATE_XYROTATE:
                break;

            // SHOW3DPLAY is set even when nothing is selected and no show was started.
            case Consts.UISTATE_3DSHOW:
                OpenSelectedTryonObject3DShow();
                this.SetState(State.SHOW3DPLAY);
                break;
        }
    }

    /// <summary>
    /// IK needs a selection. It keeps the 0.3 highlight, turns IK on in the object's controller,
    /// switches state and opens the IK menu.
    /// </summary>
    public void OpenSelectedTryonObjectIK() {
        if( mSelectTryonObject == null ) {
            return;
        }

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.SetImageAlphaAmount(0.3f);

        controller.OpenIK();
        SetState(State.IK);

        ShowIKMenu(controller.type);
    }

    /// <summary>
    /// Turns IK off and hides its menu, but leaves the state alone; the state returns to NORMAL
    /// only when resetSelectTryonObject deselects.
    /// </summary>
    public void CloseSelectedTryonObjectIK(bool resetSelectTryonObject) {
        if( mSelectTryonObject == null ) {
            return;
        }

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.CloseIK();

        HideIKMenu();

        if( resetSelectTryonObject ) {
            setSelectTryonObject(null);
        }
    }

    /// <summary>
    /// These four forward one limb's depth change to the selected object's controller; tap handling
    /// sends both the up and down button of a limb here.
    /// </summary>
    private void changeSelectedTryonObjectLeftArmIKDepth() {
        if( mSelectTryonObject == null ) {
            return;
        }

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.ChangeLeftArmIKDepth();
    }

    private void changeSelectedTryonObjectRightArmIKDepth() {
        if( mSelectTryonObject == null ) {
            return;
        }

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.ChangeRightArmIKDepth();
    }

    private void changeSelectedTryonObjectLeftLegIKDepth() {
        if( mSelectTryonObject == null ) {
            return;
        }

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.ChangeLeftLegIKDepth();
    }

    private void changeSelectedTryonObjectRightLegIKDepth() {
        if( mSelectTryonObject == null ) {
            return;
        }

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.ChangeRightLegIKDepth();
    }

    /// <summary>
    /// Toning needs a selection; it removes the highlight and hides the float menu so the object is
    /// seen unmarked.
    /// </summary>
    public void OpenSelectedTryonObjectToning() {
        if( mSelectTryonObject == null ) {
            return;
        }

        SetState(State.TONING);
        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.SetImageAlphaAmount(0f);

        HideFloatMenu();
    }

    /// <summary>
    /// Nothing to tear down for toning beyond the optional deselect.
    /// </summary>
    public void CloseSelectedTryonObjectToning(bool resetSelectTryonObject) {
        if( mSelectTryonObject == null ) {
            return;
        }

        if( resetSelectTryonObject ) {
            setSelectTryonObject(null);
        }
    }

    /// <summary>
    /// Setting mode is refused for the sixteen ornament and bag types listed below; for those the
    /// highlight is still set, but the state and menu stay as they were.
    /// </summary>
    public void OpenSelectedTryonObjectSetting() {
        if( mSelectTryonObject == null ) {
            return;
        }

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.SetImageAlphaAmount(0.3f);

        switch( controller.type ) {
            case Config.Type_Earring:
            case Config.Type_Headwear:
            case Config.Type_Ring:
            case Config.Type_CoupleRing_Male:
            case Config.Type_CoupleRing_FeMale:
            case Config.Type_Wristlet:
            case Config.Type_Caps:
            case Config.Type_Periwig:
            case Config.Type_Glasses:
            case Config.Type_Watch:
            case Config.Type_Bag_Back:
            case Config.Type_Bag_Cross:
            case Config.Type_Bag_Shoulder:
            case Config.Type_Bag_Hand:
            case Config.Type_Necklace:
            case Config.Type_TravelCase:
                LogUtil.LogWarning(LogTag, mSelectTryonObject + " type is " + controller.type + " can't open Setting.");
                return;
        }

        // For the remaining types, which includes clothes, the state becomes SETTING and the float
        // menu is hidden.
        SetState(State.SETTING);

        HideFloatMenu();
    }

    public void CloseSelectedTryonObjectSetting(bool resetSelectTryonObject) {
        if( mSelectTryonObject == null ) {
            return;
        }

        if( resetSelectTryonObject ) {
            setSelectTryonObject(null);
        }
    }

    /// <summary>
    /// Erasure needs a selection, but it works on the shared erasure object, not on the selected
    /// object.
    /// </summary>
    public void OpenSelectedTryonObjectErasure() {
        if( mSelectTryonObject == null ) {
            return;
        }

        // The shared erasure object is switched to edit with a brush at 50%, which is 0.055.
        SetState(State.ERASURE);
        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.SetImageAlphaAmount(0.3f);

        HideFloatMenu();

        SetOtherErasureState(ErasureController.State.EDITOR);
        SetOtherErasureBrushSizeByPercent(50);
    }

    /// <summary>
    /// Runs even with nothing selected, so the erasure object always goes back to NORMAL.
    /// </summary>
    public void CloseSelectedTryonObjectErasure(bool resetSelectTryonObject) {
        SetOtherErasureState(ErasureController.State.NORMAL);

        if( resetSelectTryonObject ) {
            setSelectTryonObject(null);
        }
    }

    /// <summary>
    /// 3D show needs a selection; the work runs as a coroutine so the normal cameras are switched
    /// off only after a frame end.
    /// </summary>
    public void OpenSelectedTryonObject3DShow() {
        if( mSelectTryonObject == null ) {
            return;
        }
        StartCoroutine(openSelectedTryonObject3DShowImpl());
    }

    /// <summary>
    /// Finds the model owning the selected object, builds show copies from its already loaded
    /// bundle, then turns off the three normal cameras and hands the show camera and root to
    /// ShowController.
    /// </summary>
    private IEnumerator openSelectedTryonObject3DShowImpl() {
        LogUtil.Log(LogTag, "openSelectedTryonObject3DShowImpl: " + mSelectTryonObject);

        ModelInfo model = null;
        // A linear search through every layer's objects; the outer break stops once the owning
        // model is found.
        foreach( LayerInfo layer in mLayerList ) {
            foreach( GameObject tryonObject in layer.tryonObjects ) {
                if( tryonObject == mSelectTryonObject ) {
                    model = layer.model;
                    break;
                }
            }
            if( model != null ) {
                break;
            }
        }

        GameObject[] show3DModels = ShowController.Load3DShowModels(model.url, GetLoadedAssetBundle(model.url), model);
        ShowController.EnsureShowRootAndModels(showRoot, show3DModels, model);

        yield return new WaitForEndOfFrame();

        if( backgroundCamera != null ) {
            backgroundCamera.gameObject.SetActive(false);
        }
        if( mainCamera != null ) {
            mainCamera.gameObject.SetActive(false);
        }
        if( uiCamera != null ) {
            uiCamera.gameObject.SetActive(false);
        }

        ShowController.Start3DShow(show3DCamera, showRoot);
    }

    /// <summary>
    /// Undoes a 3D show: the show camera goes off, the show models are destroyed and their root
    /// deactivated, and the three normal cameras come back. Reset calls it, so the normal cameras
    /// are on after start-up.
    /// </summary>
    public void Close3DShow() {

        if( show3DCamera != null ) {
            show3DCamera.gameObject.SetActive(false);
        }
        if( showRoot != null ) {
            U3DUtils.DestroyAllChilds(showRoot.transform);
            showRoot.SetActive(false);
        }

        if( backgroundCamera != null ) {
            backgroundCamera.gameObject.SetActive(true);
        }
        if( mainCamera != null ) {
            mainCamera.gameObject.SetActive(true);
        }
        if( uiCamera != null ) {
            uiCamera.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Linear search over all layers; returns null when the object belongs to no loaded model.
    /// </summary>
    private ModelInfo findModelInLayerList(GameObject gameObject) {
        foreach( LayerInfo layer in mLayerList ) {
            foreach( GameObject tryonObject in layer.tryonObjects ) {
                if( tryonObject == gameObject ) {
                    return layer.model;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Swaps the selected model with the model whose layer number is the nearest above it; at the
    /// top nothing happens.
    /// </summary>
    public void ChangeSelectedTryonObjectLayerUp() {
        if( mSelectTryonObject == null ) {
            return;
        }

        ModelInfo model = findModelInLayerList(mSelectTryonObject);
        ModelInfo nextModel = findNearestUpLayer(model);

        if( nextModel == null ) {
            return;
        }

        InterchangeModelLayer(model.id, nextModel.id);
    }

    public void ChangeSelectedTryonObjectLayerDown() {
        if( mSelectTryonObject == null ) {
            return;
        }

        ModelInfo model = findModelInLayerList(mSelectTryonObject);
        ModelInfo nextModel = findNearestDownLayer(model);

        if( nextModel == null ) {
            return;
        }

        InterchangeModelLayer(model.id, nextModel.id);
    }

    /// <summary>
    /// Every entry in mLayerList is considered. With layers 0, 2 and 5 and the model at 2, the
    /// diffs are -2 and 3, so the model at 5 is returned; equal layer numbers (diff 0) are never
    /// picked.
    /// </summary>
    private ModelInfo findNearestUpLayer(ModelInfo model) {
        LogUtil.Log(LogTag, "findNearestUpLayer: " + model.id + "; " + model.layer);

        ModelInfo resultModel = null;

        foreach( LayerInfo layer in mLayerList ) {
            int diff = layer.model.layer - model.layer;
            if( diff > 0 ) {
                if( resultModel == null ) {
                    resultModel = layer.model;
                } else {
                    // A smaller positive diff replaces the current pick, so the closest higher
                    // layer wins.
                    if( (resultModel.layer - model.layer) > diff ) {
                        resultModel = layer.model;
                    }
                }
            }
        }

        LogUtil.Log(LogTag, "findNearestUpLayer: " + (resultModel == null ? "null" : (resultModel.id + "; " + resultModel.layer)));

        return resultModel;
    }

    /// <summary>
    /// Mirror of findNearestUpLayer. With the model at 5 and others at 1 and 3, diff -4 is taken
    /// first, and since -4 &lt; -2 the model at 3 replaces it.
    /// </summary>
    private ModelInfo findNearestDownLayer(ModelInfo model) {
        LogUtil.Log(LogTag, "findNearestDownLayer: " + model.id + "; " + model.layer);

        ModelInfo resultModel = null;

        foreach( LayerInfo layer in mLayerList ) {
            int diff = layer.model.layer - model.layer;
            if( diff < 0 ) {
                if( resultModel == null ) {
                    resultModel = layer.model;
                } else {
                    if( (resultModel.layer - model.layer) < diff ) {
                        resultModel = layer.model;
                    }
                }
            }
        }

        LogUtil.Log(LogTag, "findNearestDownLayer: " + (resultModel == null ? "null" : (resultModel.id + "; " + resultModel.layer)));

        return resultModel;
    }

    /// <summary>
    /// Asks the selected object's controller to report the named attribute; ignored while nothing
    /// is selected.
    /// </summary>
    public void CallBackSelectedTryonObjectAttribute(string attr) {
        if( mSelectTryonObject == null ) {
            return;
        }
        LogUtil.Log(LogTag, "CallBackSelectedTryonObjectAttribute: " + attr);
        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.NotifyTryonObjectAttribute(attr);
    }

    /// <summary>
    /// Sets the named attribute from a percent on the selected object's controller; the range and
    /// mapping are left to TryonObjectManager.
    /// </summary>
    public void SetSelectedTryonObjectAttribute(string attr, float percent) {
        if( mSelectTryonObject == null ) {
            return;
        }
        LogUtil.Log(LogTag, "SetSelectedTryonObjectAttribute: " + attr + "; " + percent);
        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
        controller.SetAttributePercentValue(attr, percent);
    }

    /// <summary>
    /// Attaches the float menu to the object: the menu follows its x, y and z rotation, offset to
    /// the center of its collider bounds, and the menu frame is sized to fit it. The object needs a
    /// Collider.
    /// </summary>
    public void ShowFloatMenu(GameObject tryonObject) {
        if( FloatMenu == null || tryonObject == null ) {
            return;
        }

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObject);

        FloatMenu.SetActive(true);
        ShowActionMenu(controller.type);

        // The binding is cleared before the new target is set, so settings from the previous
        // selection do not carry over.
        BindToTarget bind = Tools.EnsureBindToTargetComponent(FloatMenu);
        bind.Reset();
        bind.bindTarget = tryonObject.transform;
        bind.targetInitLossyScale = tryonObject.transform.lossyScale;
        bind.bindXPosition = true;
        bind.bindYPosition = true;
        bind.positionOffset = (tryonObject.GetComponent<Collider>().bounds.center - tryonObject.transform.position);
        bind.bindZRotation = true;
        bind.enabled = true;

        // A FitDimension component is added to the frame the first time it is needed and pointed
        // at the new object on each call.
        FitDimension fitDimension = MenuFrame.GetComponent<FitDimension>();
        if( fitDimension == null ) {
            fitDimension = MenuFrame.gameObject.AddComponent<FitDimension>();
        }
        fitDimension.fitTarget = tryonObject.transform;
        fitDimension.enabled = true;
    }

    /// <summary>
    /// The inner menus are hidden first; they have their own null checks, so they still run when
    /// FloatMenu is missing.
    /// </summary>
    public void HideFloatMenu() {
        HideMidMenu();
        HideIKMenu();
        if( FloatMenu == null ) {
            return;
        }
        FloatMenu.SetActive(false);
    }

    /// <summary>
    /// For clothes the mid-menu button sits at the center, for other types at the bottom center;
    /// both inner menus start collapsed.
    /// </summary>
    public void ShowActionMenu(int type) {
        if( ActionMenu == null ) {
            return;
        }
        LogUtil.Log(LogTag, "ShowActionMenu: " + type);
        ActionMenu.SetActive(true);

        GravityInNGUIWidget gravity = BtnMidMenu.GetComponent<GravityInNGUIWidget>();

        if( Config.IsClothesType(type) ) {
            gravity.gravity = GravityInNGUIWidget.Gravity.Center;
        } else {
            gravity.gravity = GravityInNGUIWidget.Gravity.BottomCenter;
        }

        HideMidMenu();
        HideIKMenu();
    }

    public void HideActionMenu() {
        if( ActionMenu == null ) {
            return;
        }
        ActionMenu.SetActive(false);
    }

    /// <summary>
    /// The mid menu opens in place of its button, so the button is hidden while the menu is shown
    /// and comes back in HideMidMenu.
    /// </summary>
    public void ShowMidMenu(int type) {
        if( MidMenu == null ) {
            return;
        }
        LogUtil.Log(LogTag, "ShowMidMenu: type=" + type);

        MidMenu.SetActive(true);
        BtnMidMenu.gameObject.SetActive(false);
    }

    public void HideMidMenu() {
        if( MidMenu == null ) {
            return;
        }

        MidMenu.SetActive(false);
        BtnMidMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// The type argument does not change which IK menu is shown.
    /// </summary>
    public void ShowIKMenu(int type) {
        if( IKMenu == null ) {
            return;
        }

        IKMenu.SetActive(true);
    }

    public void HideIKMenu() {
        if( IKMenu == null ) {
            return;
        }

        IKMenu.SetActive(false);
    }

    public void ShowLayerButton() {
        if( LayerButton == null ) {
            return;
        }
        LayerButton.SetActive(true);
    }

    public void HideLayerButton() {
        if( LayerButton == null ) {
            return;
        }
        LayerButton.SetActive(false);
    }

    /// <summary>
    /// With no models there is nothing to list, so the container stays hidden.
    /// </summary>
    public void ShowLayerContainer() {
        if( LayerContainer == null || mLayerList.Count == 0 ) {
            return;
        }
        LayerContainer.SetActive(true);
        StartCoroutine(showClothesLayerList());
    }

    /// <summary>
    /// Rebuilds the layer list from scratch: it clears the grid, waits a frame end, adds one item
    /// per clothes model, waits again and triggers a reposition, which calls onLayerGridReposition.
    /// </summary>
    private IEnumerator showClothesLayerList() {
        U3DUtils.DestroyAllChilds(LayerGrid.transform);
        LayerGrid.repositionNow = true;
        yield return new WaitForEndOfFrame();

        // Only clothes models are listed, sorted by LayerInfo's own comparison.
        List<LayerInfo> clothesLayerList = new List<LayerInfo>();
        foreach( LayerInfo layer in mLayerList ) {
            if( Config.IsClothesType(layer.model.type) ) {
                clothesLayerList.Add(layer);
            }
        }
        clothesLayerList.Sort();

        foreach( LayerInfo layer in clothesLayerList ) {
            LogUtil.Log(LogTag, "clothesLayerList: " + layer.model.name + "; " + layer.model.id + "; layer=" + layer.model.layer);
            GameObject itemObject = Instantiate(Resources.Load("Prefabs/UIs/Items/LayerItem")) as GameObject;
            if( !string.IsNullOrEmpty(layer.model.name) ) {
                itemObject.name = layer.model.name;
            } else {
                itemObject.name = layer.model.id;
            }
            itemObject.transform.parent = LayerGrid.transform;
            itemObject.transform.localScale = Vector3.one;

            Vector3 localPos = Vector3.zero;
            // The first position stacks items by layer, e.g. layer 2 at y = -200, before the grid
            // repositions them.
            localPos.y = layer.model.layer * -100f;
            itemObject.transform.localPosition = localPos;

            // Each item carries its LayerInfo, which onLayerGridReposition reads back.
            UIContext context = Tools.EnsureUIContext(itemObject);
            context.data = layer;

            // The thumbnail is the model's imageUrl, or its first texture URL when imageUrl is
            // empty; with neither, the item gets no picture.
            string url = layer.model.imageUrl;
            int filemtime = layer.model.imageFilemtime;
            if( string.IsNullOrEmpty(url) && layer.model.textureUrl != null && layer.model.textureUrl.Length > 0 ) {
                url = layer.model.textureUrl[0];
                filemtime = layer.model.textureFilemtime[0];
            }
            if( !string.IsNullOrEmpty(url) ) {
                LoadTexture2D(TAG_GOODS_IMAGE, url, itemObject);
            }
        }
        yield return new WaitForEndOfFrame();
        LayerGrid.repositionNow = true;
    }

    /// <summary>
    /// Clearing the grid before hiding means the reposition sees no children, so no layer numbers
    /// are rewritten.
    /// </summary>
    public void HideLayerContainer() {
        if( LayerContainer == null ) {
            return;
        }

        if( LayerGrid != null ) {
            U3DUtils.DestroyAllChilds(LayerGrid.transform);
            LayerGrid.repositionNow = true;
        }

        LayerContainer.SetActive(false);
        Resources.UnloadUnusedAssets();
    }

    //Call On LayerGrid Object.
    private void onLayerGridReposition() {
        LogUtil.Log(LogTag, "onLayerGridReposition...");

        // The grid's child order becomes the layer order: the first child gets layer 0 and shows
        // label 1, the second gets layer 1 and label 2, and so on. Every child must carry a
        // LayerInfo in its UIContext.
        List<Transform> childList = LayerGrid.GetChildList();
        int index = 0;
        foreach( Transform child in childList ) {
            UIContext context = Tools.EnsureUIContext(child.gameObject);

            LayerInfo layer = context.data as LayerInfo;
            layer.model.layer = index;

            UILabel labelIndex = U3DUtils.FindChildRecursivelyEqualsName(child, "Index").GetComponent<UILabel>();
            labelIndex.text = "" + (index + 1);

            UILabel labelName = U3DUtils.FindChildRecursivelyEqualsName(child, "Name").GetComponent<UILabel>();
            if( !string.IsNullOrEmpty(layer.model.name) ) {
                labelName.text = layer.model.name;
            } else {
                labelName.text = "商品ID:" + layer.model.id;
            }

            LogUtil.Log(LogTag, "layerGrid: " + layer.model.name + "; " + layer.model.id + "; layer=" + layer.model.layer);

            index++;
        }
    }

    /// <summary>
    /// True when a model of the same category (clothes or not) already has that layer number.
    /// </summary>
    private bool isLayerNumExist(bool isClothes, int layerNum) {
        foreach( LayerInfo layer in mLayerList ) {
            if( Config.IsClothesType(layer.model.type) == isClothes && layer.model.layer == layerNum ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// One more than the highest layer in the same category, starting from -1, so the first model
    /// of a category gets layer 0 and a category holding 0 and 2 gets 3.
    /// </summary>
    private int getNextLayer(bool isClothes) {
        int maxLayer = -1;
        foreach( LayerInfo layer in mLayerList ) {
            if( Config.IsClothesType(layer.model.type) == isClothes ) {
                if( maxLayer < layer.model.layer ) {
                    maxLayer = layer.model.layer;
                }
            }
        }
        maxLayer += 1;
        return maxLayer;
    }

    /// <summary>
    /// Picks a layer for a new clothes item and makes room above it. In a sorted copy of all
    /// layers, it finds the last clothes entry whose type priority is not below the new type's; the
    /// result is that entry's layer plus 1, and every clothes entry after it moves up by one.
    /// </summary>
    private int getNextClothesLayer(int type) {
        int maxLayer = 0;
        int nextLayer = 0;

        // Worked example: the sorted copy holds clothes with priorities 5, 3, 2 at layers 0, 1, 2,
        // and the new priority is 4. Only index 0 matches, so the result is 1 and the entries at
        // layers 1 and 2 move to 2 and 3. With no match the result is 0 and every clothes layer
        // moves up.
        List<LayerInfo> clothesList = new List<LayerInfo>();
        clothesList.AddRange(mLayerList);
        clothesList.Sort();

        int priority = Config.getLayerPriority(type);
        for( int i=0; i<clothesList.Count; i++ ) {
            LayerInfo layer = clothesList[i];
            if( Config.IsClothesType(layer.model.type) && priority <= Config.getLayerPriority(layer.model.type) ) {
                maxLayer = layer.model.layer + 1;
                nextLayer = i + 1;
            }
        }

        // Non-clothes entries count in the index but keep their layer; each moved clothes model is
        // reported to the platform.
        for( int i=nextLayer; i<clothesList.Count; i++ ) {
            LayerInfo layer = clothesList[i];
            if( Config.IsClothesType(layer.model.type) ) {
                layer.model.layer += 1;
                if( PlatformMessageHandler.instance != null ) {
                    PlatformMessageHandler.instance.CallOnModelLayerChanged(layer.model.id, layer.model.layer);
                }
            }
        }

        LogUtil.Log(LogTag, "getNextClothesLayer=" + maxLayer + "; type=" + type);

        return maxLayer;
    }

    /// <summary>
    /// Collects every loaded model that Config says the new type must replace; which pairs replace
    /// each other is decided there.
    /// </summary>
    private List<LayerInfo> findNeedReplaceLayer(int type) {
        List<LayerInfo> needReplaceLayer = new List<LayerInfo>();
        int index = 0;
        foreach( LayerInfo layer in mLayerList ) {
            if( Config.IsNeedReplace(type, layer.model.type) ) {
                needReplaceLayer.Add(layer);
            }
            index++;
        }
        return needReplaceLayer;
    }

    /// <summary>
    /// Depth per model: clothes at layer n go to z = -n, rings, couple rings and wristlets go to
    /// the person depth 0, and other ornaments go to -1. The render queue is 4000 + layer * 10, so
    /// layer 2 draws at 4020.
    /// </summary>
    private void updateTryonObjectsDepth() {
        foreach( LayerInfo layer in mLayerList ) {
            float depth = 0;
            if( Config.IsClothesType(layer.model.type) ) {
                depth = ModelBottomDepth + ModelDepthOffset * layer.model.layer;
            } else {
                switch( layer.model.type ) {
                    case Config.Type_Ring:
                    case Config.Type_CoupleRing_Male:
                    case Config.Type_CoupleRing_FeMale:
                    case Config.Type_Wristlet:
                        depth = PersonLayerDepth;
                        break;
                    default:
                        depth = ModelBottomDepth + ModelDepthOffset;
                        break;
                }
            }

            // Only z is changed; the x and y set by bindings and gestures are kept.
            foreach( GameObject go in layer.tryonObjects ) {
                Vector3 position = go.transform.position;
                go.transform.position = new Vector3(position.x, position.y, depth);

                //突出显示装饰品，比注册材质更灵活。
                int renderQueue = 4000 + layer.model.layer * 10;
                Tools.EnsureSetRenderQueueComponent(go).includeChildrens = true;
                Tools.EnsureSetRenderQueueComponent(go).renderQueue = renderQueue;
            }
        }
    }

    /// <summary>
    /// The data object is the ModelInfo passed when the load started, so progress and errors are
    /// reported by model id.
    /// </summary>
    protected override void onAssetBundleLoadProgress(string tag, string url, float progress, object data) {
        ModelInfo model = data as ModelInfo;
        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnModelLoadProgress(model.id, progress);
        }
    }

    protected override void onAssetBundleLoadError(string tag, string url, WWW www, object data) {
        ModelInfo model = data as ModelInfo;
        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnModelLoadFailed(model.id, www.error);
        }
    }

    /// <summary>
    /// Next step of the model chain: load textures one by one when there are any, otherwise build
    /// the objects at once.
    /// </summary>
    protected override void onAssetBundleLoadFinished(string tag, string url, AssetBundle assetBundle, object data) {
        ModelInfo model = data as ModelInfo;

        if( model.textureUrl != null && model.textureUrl.Length > 0 ) {
            model.textureLoadIndex = 0;
            LoadTexture2D(TAG_TEXTURE_IMAGE, model.textureUrl[model.textureLoadIndex], model);
        } else {
            onModelLoadFinished(model);
        }
    }

    /// <summary>
    /// Routes by tag: model textures continue the model chain, goods thumbnails fill a layer-list
    /// item, and any other tag is treated as a scene image and stored by its tag.
    /// </summary>
    protected override void onTexture2DLoadFinished(string tag, string url, Texture2D texture2D, object data) {
        int width = texture2D.width;
        int height = texture2D.height;

        LogUtil.Log(tag, "onTexture2DLoadFinished: " + tag + "; " + url + "; " + width + "x" + height);

        if( tag.Equals(TAG_TEXTURE_IMAGE) ) {
            ModelInfo model = data as ModelInfo;
            model.EnsureTexture2D(model.textureLoadIndex, texture2D);

            // The index moves on after each texture, so a model with three textures finishes on
            // the third callback.
            model.textureLoadIndex++;
            if( model.textureLoadIndex < model.textureUrl.Length ) {
                LoadTexture2D(TAG_TEXTURE_IMAGE, model.textureUrl[model.textureLoadIndex], model);
            } else {
                onModelLoadFinished(model);
            }
            return;
        }

        // The thumbnail is put in the item's UITexture at the size the item already has, so every
        // row keeps the same dimensions.
        if( tag.Equals(TAG_GOODS_IMAGE) ) {
            if( data == null ) {
                return;
            }

            GameObject obj = data as GameObject;
            UITexture texture = obj.GetComponentInChildren<UITexture>();
            int fixWidth = texture.width;
            int fixHeight = texture.height;

            LogUtil.Log(LogTag, "compute image size " + fixWidth + "x" + fixHeight);
            texture.transform.localPosition = Vector3.zero;
            texture.transform.localRotation = Quaternion.Euler(Vector3.zero);
            texture.transform.localScale = Vector3.one;
            texture.mainTexture = texture2D;
            texture.SetDimensions(fixWidth, fixHeight);

            return;
        }

        // A newly loaded image replaces any earlier one with the same tag and frees the earlier
        // one's resource.
        ImageInfo image = null;
        if( data != null ) {
            image = data as ImageInfo;
        }
        if( image != null ) {
            if( mImageDictionary.ContainsKey(image.tag) ) {
                ImageInfo oldImage = mImageDictionary[image.tag];
                DestroyLoadedResource(oldImage.url);
                mImageDictionary.Remove(image.tag);
            }
            mImageDictionary.Add(image.tag, image);
        }

        switch( tag ) {
            case TAG_BACKGROUND_IMAGE:
                int windowWidth = UIWindow.width;
                int windowHeight = UIWindow.height;
                // The background is scaled to cover the window: window 720x1280 and image
                // 1000x1000 give ratios 0.72 and 1.28, so 1.28 is used and the image becomes
                // 1280x1280, overflowing the width.
                float xRatio = (float)windowWidth / (float)width;
                float yRatio = (float)windowHeight / (float)height;
                float ratio = Mathf.Max(xRatio, yRatio);
                LogUtil.Log(LogTag, "compute xRatio=" + xRatio + "; yRatio=" + yRatio + "; ratio=" + ratio);
                int fixWidth = (int)(width * ratio);
                int fixHeight = (int)(height * ratio);
                LogUtil.Log(LogTag, "compute image size " + fixWidth + "x" + fixHeight);
                BackgroundImage.transform.localPosition = Vector3.zero;
                BackgroundImage.transform.localRotation = Quaternion.Euler(Vector3.zero);
                BackgroundImage.transform.localScale = Vector3.one;
                BackgroundImage.mainTexture = texture2D;
                BackgroundImage.SetDimensions(fixWidth, fixHeight);
                BackgroundImage.gameObject.SetActive(true);
                break;

            // The photo is re-centered at unit scale (keeping its z) and given the texture; its
            // first child and that child's first child are reset before they are resized.
            case TAG_PERSON_IMAGE:
                PersonImage.transform.localPosition = new Vector3(0, 0, PersonImage.transform.localPosition.z);
                PersonImage.transform.localScale = Vector3.one;
                PersonImage.transform.localRotation = Quaternion.Euler(Vector3.zero);
                PersonImage.SetActive(true);
                Renderer renderer = PersonImage.GetComponentInChildren<Renderer>();
                renderer.material.mainTexture = texture2D;

                // Screen and image pixel sizes are converted to world sizes at z 0 through
                // Camera.main for the ratios below.
                Vector2 screenSize = U3DUtils.ScreenToWorldSize(Camera.main, new Vector2(Screen.width, Screen.height), 0);
                Vector2 imageSize = U3DUtils.ScreenToWorldSize(Camera.main, new Vector2(width, height), 0);
                LogUtil.Log(LogTag, "screenSize: " + LogUtil.GetVector2Text(screenSize) + "; imageSize: " + LogUtil.GetVector2Text(imageSize));

                Transform colliderMenu = PersonImage.transform.GetChild(0);
                U3DUtils.ResetTransformLocal(colliderMenu);
                Transform imageWhole = colliderMenu.GetChild(0);
                U3DUtils.ResetTransformLocal(imageWhole);

                Collider collider = PersonImage.GetComponentInChildren<Collider>();
                LogUtil.Log(LogTag, "collider.bounds.size in original: " + LogUtil.GetVector3Text(collider.bounds.size));

                // A saved record restores position, scale and inner child scale; a fresh image
                // instead stretches the inner child until the collider's world size matches the
                // image's world size.
                if( image != null && image.needReadRecord == 1 ) {
                    float xPos = Convert.ToSingle(image.xPosition);
                    float yPos = Convert.ToSingle(image.yPosition);
                    PersonImage.transform.localPosition = new Vector3(xPos, yPos, PersonImage.transform.localPosition.z);
                    float scale = Convert.ToSingle(image.localScale);
                    PersonImage.transform.localScale = Vector3.one * scale;

                    float cxScale = Convert.ToSingle(image.childXScale);
                    float cyScale = Convert.ToSingle(image.childYScale);
                    imageWhole.localScale = new Vector3(cxScale, cyScale, 1f);
                    LogUtil.Log(LogTag, "collider.bounds.size after read record: " + LogUtil.GetVector3Text(collider.bounds.size));
                } else {
                    float cxRatio = imageSize.x / collider.bounds.size.x;
                    float cyRatio = imageSize.y / collider.bounds.size.y;
                    imageWhole.localScale = new Vector3(cxRatio, cyRatio, 1f);

                    LogUtil.Log(LogTag, "collider.bounds.size after adapter image size: " + LogUtil.GetVector3Text(collider.bounds.size));
                }

                // The first child is then scaled evenly by the larger of the screen-to-collider
                // ratios, so the photo covers the whole screen.
                float cxRatio2 = screenSize.x / collider.bounds.size.x;
                float cyRatio2 = screenSize.y / collider.bounds.size.y;
                float cratio = Mathf.Max(cxRatio2, cyRatio2);
                colliderMenu.localScale = new Vector3(cratio, cratio, 1f);

                LogUtil.Log(LogTag, "collider.bounds.size after screen size: " + LogUtil.GetVector3Text(collider.bounds.size));

                // For a fresh image, the collider size after covering is read, the first child is
                // reset, and that size becomes the inner child's scale, so the cover size is kept
                // on the inner child alone.
                if( image != null && image.needReadRecord == 1 ) {
                } else {
                    cxRatio2 = collider.bounds.size.x;
                    cyRatio2 = collider.bounds.size.y;

                    U3DUtils.ResetTransformLocal(colliderMenu);
                    imageWhole.localScale = new Vector3(cxRatio2, cyRatio2, 1f);
                }

                break;
        }

        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnImageLoadFinished(tag, url);
        }
    }

    /// <summary>
    /// Instantiates the model's prefab from its loaded bundle by the base name of the bundle URL,
    /// then passes the objects and any loaded textures on.
    /// </summary>
    protected virtual void onModelLoadFinished(ModelInfo model) {
        AssetBundle loadedBundle = GetLoadedAssetBundle(model.url);

        LogUtil.Log(LogTag, "find assetBundle: " + model.url + "; " + loadedBundle);

        GameObject[] tryonObjects;
        String name = Tools.findBaseName(model.url);
        // Earrings become two objects: assets named with -left and -right are used when present,
        // otherwise the base asset is used for both sides.
        if( model.type == Config.Type_Earring ) {
            String name0 = name + "-left";
            UnityEngine.Object obj0 = loadedBundle.LoadAsset(name0, typeof(GameObject));
            if( obj0 == null ) {
                obj0 = loadedBundle.LoadAsset(name, typeof(GameObject));
            }

            LogUtil.Log(LogTag, "find leftObj: " + obj0);

            GameObject tryonObject0 = Instantiate(obj0) as GameObject;
            tryonObject0.name = name0;

            String name1 = name + "-right";
            UnityEngine.Object obj1 = loadedBundle.LoadAsset(name1, typeof(GameObject));
            if( obj1 == null ) {
                obj1 = loadedBundle.LoadAsset(name, typeof(GameObject));
            }

            LogUtil.Log(LogTag, "find rightObj: " + obj1);

            GameObject tryonObject1 = Instantiate(obj1) as GameObject;
            tryonObject1.name = name1;

            tryonObjects = new GameObject[] { tryonObject0, tryonObject1 };
        } else {
            UnityEngine.Object obj = loadedBundle.LoadAsset(name, typeof(GameObject));
            GameObject tryonObject = Instantiate(obj) as GameObject;
            tryonObject.name = name;

            tryonObjects = new GameObject[] { tryonObject };
        }

        onTryonObjectLoadFinished(model.loadTag, model, tryonObjects, model.texture2DArray);
    }

    /// <summary>
    /// Final step of every model load: it sets up each object's components, removes models this one
    /// replaces, picks the layer and initial placement, and only then registers the model and
    /// reports it loaded.
    /// </summary>
    protected virtual void onTryonObjectLoadFinished(string tag, ModelInfo model, GameObject[] tryonObjects, Texture[] textures) {
        bool isClothes = Config.IsClothesType(model.type);

        LogUtil.Log(LogTag, "onTryonObjectLoadFinished: " + tag + "; " + model.id + "; " + model.type + "; " + model.GetHashCode() + "; " + tryonObjects.Length + "; " + isClothes);

        int index = 0;
        foreach( GameObject tryonObject in tryonObjects ) {
            // The chain prefab is attached with a fixed local scale and offset to each necklace
            // object.
            if( model.type == Config.Type_Necklace && Necklace_Chain_Prefab != null ) {
                GameObject necklaceChain = Instantiate(Necklace_Chain_Prefab) as GameObject;
                necklaceChain.transform.parent = tryonObject.transform;

                necklaceChain.transform.localScale = Vector3.one * 0.7113881f;
                necklaceChain.transform.localPosition = new Vector3(0.009f, 0.567f, 0);
                necklaceChain.transform.localRotation = Quaternion.Euler(Vector3.zero);

                necklaceChain.gameObject.SetActive(true);
            }

            tryonObject.tag = Consts.TagName_Model;
            // Objects start on the invisible layer; what makes them visible later is left to the
            // components added next.
            U3DUtils.SetLayerRecursively(tryonObject.transform, Consts.LayerName_Invisible);
            Tools.EnsureTryonObjectComponents(tryonObject, false);
            DiamondFlashingV2 diamondFlashing = Tools.EnsureDiamondFlashing(tryonObject);
            diamondFlashing.replaceDiamondTextures = replaceDiamondTextures;
            diamondFlashing.replaceSubDiamond = replaceSubDiamond;
            diamondFlashing.Diamond_bodyoutside_Cubemap = Diamond_bodyoutside_Cubemap;
            diamondFlashing.Diamond_crown_Cubemap = Diamond_crown_Cubemap;
            diamondFlashing.Diamond_crown_Cen_Cubemap = Diamond_crown_Cen_Cubemap;

            TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObject);
            controller.Material_White_KGold = Material_White_KGold;
            controller.Material_Red_KGold = Material_Red_KGold;
            controller.Material_Yellow_KGold = Material_Yellow_KGold;

            controller.layerName = Consts.LayerName_Default;
            controller.tryonObject = tryonObject;
            // Texture i goes to object i when there are enough textures; objects beyond the
            // texture count keep their own.
            if( textures != null && textures.Length > index ) {
                controller.imageTexture = textures[index];
            }
            controller.id = model.id;
            controller.type = model.type;
            controller.useAnimation = model.useAnimation;

            // Animated models are attached to the photo by the add animation; the others are bound
            // directly, wrapped in an empty parent.
            if( model.useAnimation ) {
                StartCoroutine(startAddModelAnimation(tryonObject));
            } else {
                bindToPersonImage(tryonObject, true);
            }
            index++;
        }

        // A fresh model gets one attribute slot per object; a model read from a record keeps the
        // slots it came with.
        if( model.needReadRecord == 0 ) {
            model.makeAttributesArray(tryonObjects.Length);
        }

        List<LayerInfo> needReplaceLayer = findNeedReplaceLayer(model.type);
        foreach( LayerInfo replaceLayer in needReplaceLayer ) {
            // When a fresh model replaces one of the same type, the old objects' placements are
            // written into the new model and it is marked as read from a record, so the new
            // objects take the old placement below.
            if( replaceLayer != null && model.needReadRecord == 0 && model.type == replaceLayer.model.type ) {
                int attrIndex = 0;
                foreach( GameObject go in replaceLayer.tryonObjects ) {
                    TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(go);
                    controller.WriteTo(model, attrIndex);
                    attrIndex++;
                }
                model.needReadRecord = 1;
            }
            // Every model marked for replacement is removed, the same-type ones included, with
            // each one's own animation setting.
            RemoveModel(replaceLayer.model.id, replaceLayer.model.useAnimation);
        }

        switch( tag ) {
            case TAG_ADD_MODEL:
                // A fresh model gets a new layer and a default placement; a recorded one also gets
                // a new layer and then reads its saved attributes object by object.
                if( model.needReadRecord == 0 ) {
                    if( isClothes ) {
                        model.layer = getNextClothesLayer(model.type);
                    } else {
                        model.layer = getNextLayer(isClothes);
                    }

                    // The earring pair starts 0.1 apart on each side of center, and each side's
                    // start point is saved as OriginPosition.
                    if( model.type == Config.Type_Earring ) {
                        //left
                        tryonObjects[0].transform.localPosition = new Vector3(0.1f, 0f, 0f);
                        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObjects[0]);
                        controller.OriginPosition = tryonObjects[0].transform.localPosition;
                        tryonObjects[0].transform.localScale = Vector3.one;
                        tryonObjects[0].transform.rotation = Quaternion.Euler(Vector3.zero);

                        //right
                        tryonObjects[1].transform.localPosition = new Vector3(-0.1f, 0f, 0f);
                        controller = Tools.EnsureTryonObjectManagerComponent(tryonObjects[1]);
                        controller.OriginPosition = tryonObjects[1].transform.localPosition;
                        tryonObjects[1].transform.localScale = Vector3.one;
                        tryonObjects[1].transform.rotation = Quaternion.Euler(Vector3.zero);
                    } else if( model.type == Config.Type_CoupleRing_Male ) {
                        tryonObjects[0].transform.localPosition = new Vector3(-0.1f, 0, 0);
                        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObjects[0]);
                        controller.OriginPosition = tryonObjects[0].transform.localPosition;
                        tryonObjects[0].transform.localScale = Vector3.one;
                        tryonObjects[0].transform.rotation = Quaternion.Euler(Vector3.zero);
                    } else if( model.type == Config.Type_CoupleRing_FeMale ) {
                        tryonObjects[0].transform.localPosition = new Vector3(0.1f, 0f, 0);
                        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObjects[0]);
                        controller.OriginPosition = tryonObjects[0].transform.localPosition;
                        tryonObjects[0].transform.localScale = Vector3.one;
                        tryonObjects[0].transform.rotation = Quaternion.Euler(Vector3.zero);
                    } else {
                        // Other types start at the binding origin with unit scale and no rotation.
                        tryonObjects[0].transform.localPosition = Vector3.zero;
                        tryonObjects[0].transform.localScale = Vector3.one;
                        tryonObjects[0].transform.rotation = Quaternion.Euler(Vector3.zero);
                    }
                } else if( model.needReadRecord == 1 ) {
                    if( isClothes ) {
                        model.layer = getNextClothesLayer(model.type);
                    } else {
                        model.layer = getNextLayer(isClothes);
                    }

                    for( int i=0; i<tryonObjects.Length; i++ ) {
                        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObjects[i]);
                        controller.ReadFrom(model, i);
                    }
                }
                break;

            case TAG_REPLACE_MODEL:
                // A replace takes over the old model's layer number and copies each old object's
                // controller state into the matching new one; the old model must still be loaded
                // and have at least as many objects.
                LayerInfo replaceLayer = mLayerDictionary[model.replaceId];
                model.layer = replaceLayer.model.layer;
                for( int i=0; i<tryonObjects.Length; i++ ) {
                    TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObjects[i]);
                    controller.CopyFrom(replaceLayer.tryonObjects[i].GetComponent<TryonObjectManager>());
                }
                RemoveModel(model.replaceId);
                break;
        }

        // Registered only after the replaced models are gone, so the new id is never stored twice.
        LayerInfo layer = new LayerInfo();
        layer.model = model;
        layer.tryonObjects.Clear();
        layer.tryonObjects.AddRange(tryonObjects);

        mLayerList.Add(layer);
        mLayerDictionary.Add(model.id, layer);

        if( PlatformMessageHandler.instance != null ) {
            PlatformMessageHandler.instance.CallOnModelLoadFinished(model.id, model.layer, model.faceTag, isClothes);
        }

        // The layer list may now be out of date, so it is closed.
        HideLayerContainer();
    }

    /// <summary>
    /// Puts the object under a new ModelAnimation instance that starts at (1000, 1000), waits until
    /// the controller has finished reading attributes, then starts the add animation and binds the
    /// wrapper to the photo.
    /// </summary>
    private IEnumerator startAddModelAnimation(GameObject tryonObject) {

        float startX = 1000;
        float startY = 1000;

        GameObject modelAnimation = Instantiate(Resources.Load("Prefabs/ModelAnimation")) as GameObject;
        modelAnimation.name = tryonObject.name;
        tryonObject.transform.parent = modelAnimation.transform;
        modelAnimation.transform.localPosition = new Vector3(startX, startY, 0f);
        modelAnimation.transform.localRotation = Quaternion.Euler(Vector3.zero);
        modelAnimation.transform.localScale = Vector3.one;

        yield return new WaitForEndOfFrame();

        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObject);
        // Waiting here keeps the animation from starting before ReadFrom has set the object's
        // placement.
        while( controller.IsReading ) {
            yield return new WaitForEndOfFrame();
        }

        controller.StartAddAnimation(onAddAnimationFinished);

        bindToPersonImage(modelAnimation, false);

        // Clothes and ornaments get different effect prefabs; each effect follows the object's
        // position, with clothes effects 0.25 lower.
        if( Config.IsClothesType(controller.type) ) {
            controller.effect = Instantiate(Resources.Load("Prefabs/ChangeClothesEffect")) as GameObject;
        } else {
            controller.effect = Instantiate(Resources.Load("Prefabs/ChangeOrnamentEffect")) as GameObject;
        }
        BindToTarget effectBind = Tools.EnsureBindToTargetComponent(controller.effect);
        effectBind.bindPosition = true;
        effectBind.bindPositionTarget = tryonObject.transform;
        if( Config.IsClothesType(controller.type) ) {
            effectBind.positionOffset = new Vector3(0, -0.25f, 0);
        } else {
            effectBind.positionOffset = Vector3.zero;
        }
        effectBind.bindScale = true;
    }

    private void onAddAnimationFinished(GameObject tryonObject) {
        LogUtil.Log(LogTag, "onAddAnimationFinished: " + tryonObject);
    }

    /// <summary>
    /// Unbinds the object's parent and tweens it over 0.5 seconds to x = 1, keeping y and z; when
    /// done, onFlitterRemoveAnimationFinished hides or removes the object.
    /// </summary>
    private void startFlitterRemoveModelAnimation(GameObject tryonObject) {
        GameObject flitterGameObject = tryonObject.transform.parent.gameObject;
        unbindTarget(flitterGameObject);

        TweenPosition tweener = Tools.EnsureTweenPosition(flitterGameObject);
        tweener.style = UITweener.Style.Once;
        tweener.duration = 0.5f;
        tweener.from = flitterGameObject.transform.position;
        tweener.to = new Vector3(1, flitterGameObject.transform.position.y, flitterGameObject.transform.position.z);

        // The finish callback is bound by method name and passes the object as its parameter.
        EventDelegate eventDelegate = new EventDelegate();
        eventDelegate.target = this;
        eventDelegate.methodName = "onFlitterRemoveAnimationFinished";
        EventDelegate.Parameter parameter = new EventDelegate.Parameter(tryonObject, "GameObejct");
        eventDelegate.parameters = new EventDelegate.Parameter[] { parameter };

        tweener.ResetToBeginning();
        tweener.SetOnFinished(eventDelegate);
        tweener.ResetToBeginning();
        tweener.enabled = true;
    }

    private void onFlitterRemoveAnimationFinished(GameObject gameObject) {
        LogUtil.Log(LogTag, "onFlitterRemoveAnimationFinished: " + gameObject);
        hideOrRemoveModle(gameObject);
    }

    public void onSliderChanged(UISlider slider) {

    }

    /// <summary>
    /// In ACTION, the pressed control picks the drag mode: the move button, the menu frame or the
    /// object itself move it, and the scale and rotate buttons pick their modes; touches on
    /// anything else keep the last mode.
    /// </summary>
    protected virtual void OnFingerDown(FingerDownEvent e) {
        LogUtil.Log(LogTag, "OnFingerDown: " + LogUtil.GetVector2Text(e.Position) + "; " + e.Selection + "; " + e.Finger.Index);
        switch( mState ) {
            case State.ACTION:
                if( e.Selection == null || mSelectTryonObject == null ) {
                    return;
                }

                if( e.Selection == BtnMove.gameObject || e.Selection == MenuFrame || e.Selection == mSelectTryonObject ) {
                    mDragAction = FingerGestureEvent.Action.DragMove;
                } else if( e.Selection == BtnScale.gameObject ) {
                    mDragAction = FingerGestureEvent.Action.DragScale;
                } else if( e.Selection == BtnXYRotate.gameObject ) {
                    mDragAction = FingerGestureEvent.Action.DragXYRotate;
                } else if( e.Selection == BtnZRotate.gameObject ) {
                    mDragAction = FingerGestureEvent.Action.DragZRotate;
                }
                break;

            // In IK state the raw finger event goes to the selected object's controller.
            case State.IK:
                if( mSelectTryonObject != null ) {
                    TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
                    controller.OnFingerDown(e);
                }
                break;
        }
    }

    /// <summary>
    /// Every finger up ends the current drag mode, whatever the state.
    /// </summary>
    protected virtual void OnFingerUp(FingerUpEvent e) {
        LogUtil.Log(LogTag, "OnFingerUp: " + LogUtil.GetVector2Text(e.Position));

        mDragAction = FingerGestureEvent.Action.None;

        switch( mState ) {
            case State.IK:
                if( mSelectTryonObject != null ) {
                    TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
                    controller.OnFingerUp(e);
                }
                break;
        }
    }

    protected virtual void OnFingerHover(FingerHoverEvent e) {
    }

    protected virtual void OnFingerStationary(FingerMotionEvent e) {
    }

    //OnFingerMove, will be called for each finger movement event
    protected virtual void OnFingerMove(FingerMotionEvent e) {
        // Applies the drag mode chosen at finger down to the selected object in ACTION, or
        // forwards the move in IK; nothing happens without a selection.
        LogUtil.Log(LogTag, "OnFingerMove: " + e.Finger.Index + "; " + LogUtil.GetVector2Text(e.Finger.DeltaPosition) + "; " + mSelectTryonObject + "; " + mState + "; " + mDragAction);

        if( mSelectTryonObject == null ) {
            return;
        }

        FingerGestureEvent finger = Tools.EnsureFingerGestureComponent(mSelectTryonObject);
        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);

        switch( mState ) {
            case State.ACTION:
                switch( mDragAction ) {
                    case FingerGestureEvent.Action.DragMove:
                        finger.DragMove(e.Finger.DeltaPosition);
                        // Each clothes move is copied into the shared clothes record so it is
                        // saved with the scene.
                        if( Config.IsClothesType(controller.type) ) {
                            CommonClothesModel.xPosition[0] = mSelectTryonObject.transform.localPosition.x;
                            CommonClothesModel.yPosition[0] = mSelectTryonObject.transform.localPosition.y;
                        }
                        break;
                    case FingerGestureEvent.Action.DragScale:
                        controller.DragScale(e.Finger.DeltaPosition);
                        break;
                    case FingerGestureEvent.Action.DragXYRotate:
                        controller.DragXYRotate(e.Finger.DeltaPosition);
                        break;
                    case FingerGestureEvent.Action.DragZRotate:
                        controller.DragZRotate(e.Finger);
                        break;
                }
                break;
            case State.IK:
                controller.OnFingerMove(e);
                break;
        }
    }

    protected virtual void OnGestureSwipe(SwipeGesture gesture) {
    }

    /// <summary>
    /// In NONE control mode a tap on a model is only reported with its id and screen position.
    /// Otherwise, in NORMAL and ACTION the menu buttons are checked first, then the layer button,
    /// then the models; a tap on nothing deselects.
    /// </summary>
    protected virtual void OnGestureTap(TapGesture gesture) {
        LogUtil.Log(LogTag, "OnGestureTap: " + gesture.Selection + "; " + gesture.Fingers.Count + "; " + LogUtil.GetVector2Text(gesture.Position) + "; " + mControlMode + "; " + mState);

        if( mControlMode == SelectObjectControlMode.NONE ) {
            foreach( LayerInfo layer in mLayerList ) {
                foreach( GameObject tryonObject in layer.tryonObjects ) {
                    if( tryonObject == gesture.Selection ) {
                        TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(tryonObject);
                        if( PlatformMessageHandler.instance != null ) {
                            PlatformMessageHandler.instance.CallOnModelTouched(controller.id, gesture.Position.x, gesture.Position.y);
                        }
                        return;
                    }
                }
            }
            return;
        }

        switch( mState ) {
            case State.NORMAL:
            case State.ACTION:
                // The mid-menu button expects a selected object, as it reads the selection's type.
                if( gesture.Selection == BtnMidMenu.gameObject ) {
                    TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
                    ShowMidMenu(controller.type);
                    break;
                }
                if( gesture.Selection == BtnReset.gameObject ) {
                    ResetSelectedTryonObjectTransform();
                    break;
                }
                if( gesture.Selection == BtnMidMenuClose.gameObject ) {
                    HideMidMenu();
                    break;
                }
                // A disabled erasure button ignores taps.
                if( gesture.Selection == BtnErasure.gameObject && BtnErasure.isEnabled ) {
                    OpenSelectedTryonObjectErasure();
                    break;
                }
                if( gesture.Selection == BtnDelete.gameObject ) {
                    hideOrRemoveModle(mSelectTryonObject);
                    break;
                }

                // The layer button toggles the list, and deselects before showing it so the float
                // menu does not overlap.
                if( gesture.Selection == LayerButton ) {
                    if( LayerContainer.activeSelf ) {
                        HideLayerContainer();
                    } else {
                        setSelectTryonObject(null);
                        ShowLayerContainer();
                    }
                    break;
                }

                // Tapping any part of a model selects that part.
                foreach( LayerInfo layer in mLayerList ) {
                    foreach( GameObject tryonObject in layer.tryonObjects ) {
                        if( tryonObject == gesture.Selection ) {
                            setSelectTryonObject(tryonObject);
                            return;
                        }
                    }
                }
                setSelectTryonObject(null);
                break;

            // In IK state only the close and limb depth buttons react; the up and down buttons of
            // a limb both toggle that limb's depth.
            case State.IK:
                if( gesture.Selection == BtnIKMenuClose.gameObject ) {
                    CloseSelectedTryonObjectIK(true);
                    break;
                }

                if( gesture.Selection == BtnIKArmDepthUpL.gameObject || gesture.Selection == BtnIKArmDepthDownL.gameObject ) {
                    changeSelectedTryonObjectLeftArmIKDepth();
                    break;
                }
                if( gesture.Selection == BtnIKArmDepthUpR.gameObject || gesture.Selection == BtnIKArmDepthDownR.gameObject ) {
                    changeSelectedTryonObjectRightArmIKDepth();
                    break;
                }

                if( gesture.Selection == BtnIKLegDepthUpL.gameObject || gesture.Selection == BtnIKLegDepthDownL.gameObject ) {
                    changeSelectedTryonObjectLeftLegIKDepth();
                    break;
                }
                if( gesture.Selection == BtnIKLegDepthUpR.gameObject || gesture.Selection == BtnIKLegDepthDownR.gameObject ) {
                    changeSelectedTryonObjectRightLegIKDepth();
                    break;
                }

                break;
        }
    }

    /// <summary>
    /// A double tap puts the photo back at the center at unit scale in NORMAL, IK and ERASURE.
    /// </summary>
    protected virtual void OnGestureDoubleTap(TapGesture gesture) {
        LogUtil.Log(LogTag, "OnGestureDoubleTap: " + gesture.Selection + "; " + gesture.Fingers.Count + "; " + LogUtil.GetVector2Text(gesture.Position) + "; " + mState);

        if( mState == State.NORMAL || mState == State.IK || mState == State.ERASURE ) {
            ResetPersonImage();
        }
    }

    protected virtual void OnGestureLongPress(LongPressGesture gesture) {
        LogUtil.Log(LogTag, "OnGestureLongPress: " + gesture.Selection + "; " + LogUtil.GetVector2Text(gesture.Position) + "; " + mState);

        // The full-screen flag only changes when a platform handler exists to hear about it.
        if( mState == State.NORMAL ) {
            if( PlatformMessageHandler.instance != null ) {
                mFullScreen = !mFullScreen;
                PlatformMessageHandler.instance.CallOnFullScreenChanged(mFullScreen);
            }
        }
    }

    /// <summary>
    /// In NORMAL state a one-finger drag pans the person photo.
    /// </summary>
    protected virtual void OnGestureDrag(DragGesture gesture) {
        if( mState == State.NORMAL ) {
            FingerGestureEvent fge = Tools.EnsureFingerGestureComponent(PersonImage.gameObject);
            fge.OnGestureDrag(gesture);
        }
    }

    /// <summary>
    /// In IK state one finger drives the IK handles, so panning the photo takes two fingers.
    /// </summary>
    protected virtual void OnDoubleFingersDrag(DragGesture gesture) {
        if( mState == State.IK ) {
            FingerGestureEvent fge = Tools.EnsureFingerGestureComponent(PersonImage.gameObject);
            fge.OnGestureDrag(gesture);
        }
    }

    protected virtual void OnGestureTwist(TwistGesture gesture) {
        // Starting a twist or pinch cancels any one-finger drag mode so the two gestures do not
        // both move the object.
        mDragAction = FingerGestureEvent.Action.None;

        if( mState == State.ACTION && mSelectTryonObject != null ) {
            TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
            controller.TwistRotate(gesture);
        }
    }

    /// <summary>
    /// In ACTION with a selection a pinch scales the object; in NORMAL, IK and ERASURE it scales
    /// the photo within the 1x to 2x limit set in Start.
    /// </summary>
    protected virtual void OnGesturePinch(PinchGesture gesture) {
        mDragAction = FingerGestureEvent.Action.None;

        if( mState == State.ACTION && mSelectTryonObject != null ) {
            TryonObjectManager controller = Tools.EnsureTryonObjectManagerComponent(mSelectTryonObject);
            controller.PinchScale(gesture);
        } else if( mState == State.NORMAL || mState == State.IK || mState == State.ERASURE ) {
            FingerGestureEvent fge = Tools.EnsureFingerGestureComponent(PersonImage.gameObject);
            fge.OnGesturePinch(gesture);
        }
    }
}
