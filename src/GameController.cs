/*
 * Runs the in-game town editor as a scene singleton. Start hooks every UI button to OnClick (or,
 * for held buttons and the speed slider, to OnPress). Those handlers switch the visible panel set
 * through ChangePanel and the active tool through SetInputStatus. LateUpdate then reads pointer
 * input each frame and, based on the panel and tool together, selects, places, moves, scales or
 * deletes objects, edits the track spline, or taps and selects vehicles. Registries of active
 * objects, traversing objects, road objects and vehicles are filled by a scene scan shortly after
 * Start and by the RegisterObject and RegisterVehicle coroutines, and are emptied by DestroyObj
 * and DestroyVehicle. Start waits for the spline to initialise before it opens the track or camera
 * mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Owns every panel, tool and registry of the edit scene. Other scripts reach it through the static
/// Instance set in Awake.
/// </summary>
public class GameController : MonoBehaviour
{
	/// <summary>
	/// Which panel group ChangePanel shows. The stored value also chooses which branch of
	/// LateUpdate's pointer handling runs, and tells the save-progress handler whether a save is on
	/// screen.
	/// </summary>
	public enum PanelStatus
	{
		NONE,
		HEADER,
		HOME,
		SAVING,
		RESTART,
		OBJECT_CONTROLS,
		OBJECT_DELETE,
		OBJECTS,
		SAVE_ON_EXIT,
		CAMERA,
		TRACK,
		VEHICLES_CONTROLS,
		VEHICLES,
		WEATHER,
		OPTIONS,
		SAVE_ON_RESTORE,
	}

	/// <summary>
	/// The declaration order is relied on. DetermineVehicleCameraSprite indexes the icon array with
	/// the value minus one, so VEHICLE uses entry 0, SKY entry 1 and MAP entry 2. MAX is the upper
	/// bound when the vehicle camera button cycles views.
	/// </summary>
	public enum Cameras
	{
		BUILD,
		VEHICLE,
		SKY,
		MAP,
		MAX
	}

	/// <summary>
	/// The active editing tool, read every frame by LateUpdate. Members without explicit values
	/// count up from NONE = 0, which makes VEHICLES_STOP equal to 22. VEHICLES_GO and
	/// VEHICLES_DELETE are pinned to 24 and 25.
	/// </summary>
	public enum InputStatus
	{
		NONE,
		HOME,
		PAUSE,
		CAMERA_MOVE,
		CAMERA_ZOOM,
		OBJECTS_DELETE,
		OBJECTS_MOVE,
		OBJECTS_SCALE,
		OBJECTS_ROTATE,
		OBJECTS_ADD,
		OBJECTS_PLACE,
		OBJECTS_SELECT,
		OBJECTS_RAISE,
		OBJECTS_LOWER,
		OBJECTS_DYNAMIC,
		OBJECTS_PICKER,
		OBJECTS_GROUND,
		TRACK_ADD,
		TRACK_INSERT,
		TRACK_DELETE,
		TRACK_MOVE,
		VEHICLES_SELECT,
		VEHICLES_STOP,
		VEHICLES_GO = 24,
		VEHICLES_DELETE = 25
	}

	/// <summary>
	/// Callback raised with false when the driving view opens and with true when the player returns
	/// to editing through the different-vehicle button.
	/// </summary>
	public delegate void ProcessEditMode(bool a_enabled);

	/// <summary>
	/// Awake adds an empty handler, so Invoke always has at least one target.
	/// </summary>
	public ProcessEditMode processEditMode;

	/// <summary>
	/// When set, Start skips the auto-save, the route name label and the tutorial start.
	/// </summary>
	public bool m_testingInEditor;
	/// <summary>
	/// When set, Start neither spawns the starting vehicle for an existing layout nor tears the
	/// tutorial down.
	/// </summary>
	public bool m_testTutorial;
	/// <summary>
	/// Mask for the ground surface. Hits tagged "Input" on it anchor object moves, placement and
	/// all track edits.
	/// </summary>
	public LayerMask m_moveCameraLayerMask;
	/// <summary>
	/// Mask for placed objects and vehicles, used when selecting, tapping, grounding and placing.
	/// </summary>
	public LayerMask m_editObjectsLayerMask;
	public LayerMask m_mainVehicleLayerMask;
	public LayerMask m_placeTrackLayerMask;
	public GameObject m_groundWalkable;
	public GameObject m_areaEditLimit;

	/// <summary>
	/// Spawned once in Start for a layout that is not new, then registered and killed straight
	/// away.
	/// </summary>
	public ObjectVehicle m_prefabVehicleToStartWith;
	/// <summary>
	/// Source list for both vehicle scroll grids that Start builds. Each entry gets one item in the
	/// selection grid and one in the controls grid.
	/// </summary>
	public ObjectVehicle[] m_listItemVehicles;
	public ListItemVehicle m_listItemVehiclePrefab;

	/// <summary>
	/// Set only by ChangePanel.
	/// </summary>
	private PanelStatus m_currentPanelStatus = PanelStatus.NONE;

	public UILabel m_labelLoading;

	public PanelBase m_panelHeader;
	public PanelBase m_panelHeaderRight;
	public PanelBase m_panelHeaderCoins;
	public UISprite m_focusedHeaderSprite;

	/// <summary>
	/// The active tool. SetInputStateDelay can hold it at NONE for a few frames before the real
	/// tool arrives.
	/// </summary>
	private InputStatus m_currentInputStatus = InputStatus.NONE;
	/// <summary>
	/// The tool that was active before the last change. The OBJECT_CONTROLS handling in LateUpdate
	/// restores it after a tap picks an object while the camera-move tool is active.
	/// </summary>
	private InputStatus m_previousInputStatus = InputStatus.NONE;
	public UIButton m_btnHeaderHome;
	public UIButton m_btnHeaderPause;
	public UIButton m_btnHeaderCamera;
	public UIButton m_btnHeaderObjects;
	public UIButton m_btnHeaderTrack;
	public UIButton m_btnHeaderVehicles;
	public Transform m_inputBlockerHeader;

	public PanelBase m_panelHome;
	public UIButton m_btnHomeExit;
	public UIButton m_btnHomeSave;
	public UIButton m_btnHomeDelete;
	public UIButton m_btnHomeResume;
	public UIButton m_btnHomeOptions;
	public UIButton m_btnHomeRestore;
	public UILabel m_labelHomeRouteName;
	
	public PanelSaving m_panelSaving;

	public PanelBase m_panelRestart;
	public UIButton m_btnRestartYes;
	public UIButton m_btnRestartNo;

	public PanelBase m_panelSaveOnExit;
	public UIButton m_btnSaveOnExitYes;
	public UIButton m_btnSaveOnExitNo;

	public PanelBase m_panelSaveOnRestore;
	public UIButton m_btnSaveOnRestoreYes;
	public UIButton m_btnSaveOnRestoreNo;

	public PanelBase m_panelObjectDelete;
	public UIButton m_btnObjectDeleteYes;
	public UIButton m_btnObjectDeleteNo;

	public PanelBase m_panelTryObject;
	public UIButton m_btnTryObjectYes;
	/// <summary>
	/// True once no free trial uses remain. The try-object Yes button then buys more tries instead
	/// of placing the object.
	/// </summary>
	private bool m_buyMoreTrys = false;
	public UIButton m_btnTryObjectUnlockWithVC;
	public UIButton m_btnTryObjectNo;
	public UIButton m_btnTryObjectBuy;
	public ObjectBase m_prefabToTryObject = null;
	public ListItemObject m_prefabToTryObjectListItemObj = null;
	public UILabel m_labelTryObjectYes;
	public UILabel m_labelTryObjectUnlockWithVC;
	public UILabel m_labelTryObjectBuy;
	/// <summary>
	/// The label text captured in Start before SetObjectTryLabel first rewrites it. Each later
	/// rewrite appends the tries count to this saved text, so the count does not pile up.
	/// </summary>
	private string m_labelTryObjectYesOriginalText = "";
	/// <summary>
	/// Set by SetObjectToPlace. While it is true, every object finished by ProcessRigisterObject is
	/// unlocked.
	/// </summary>
	private bool m_isTrial = false;
	public ObjPunchPosition m_tryObjectBuyCoinsFingerPointer;

	public PanelBase m_panelTryVehicle;
	public UIButton m_btnTryVehicleUnlockWithVC;
	public UIButton m_btnTryVehicleNo;
	public UIButton m_btnTryVehicleBuy;
	public UIButton m_btnTryVehicleIncentive;
	public UILabel m_labelTryVehicleUnlockWithVC;
	public UILabel m_labelTryVehicleBuy;
	public UILabel m_labelTryVehicleIncentive;

	public PanelBase m_panelObjects;
	public UIButton m_btnObjectsClose;
	public UIButton m_btnObjectsBack;
	public UIScrollView m_scrollViewItems;
	public UIScrollBar m_scrollBarItems;
	public UIGrid m_scrollViewItemsGrid;
	public Transform m_containerParent;
	public ListItemContainer[] m_containers;

	/// <summary>
	/// The object being edited. SetSelectedObject gives it the highlight material and restores the
	/// previous object before switching.
	/// </summary>
	private GameObject m_selectedObject = null;
	public Material m_selectedObjectMaterial = null;

	public PanelBase m_panelCamera;
	public UISprite m_focusedCameraSprite;
	public UIButton m_btnCameraZoom;
	public UIButton m_btnCameraMove;

	public PanelBase m_panelObjectControls;
	public UISprite m_focusedObjectControlsSprite;
	public UIButton m_btnObjectControlsToGround;
	public UIButton m_btnObjectControlsScale;
	public UIButton m_btnObjectControlsSelect;
	public UIButton m_btnObjectControlsMove;
	public UIButton m_btnObjectControlsDelete;
	public UIButton m_btnObjectControlsRotate;
	public UIButton m_btnObjectControlsAdd;
	public UIButton m_btnObjectControlsRaise;
	/// <summary>
	/// Held state of the raise button, written by OnPress. While it is true, LateUpdate lifts the
	/// selected object every frame.
	/// </summary>
	private bool m_btnObjectControlsRaisePressed = false;
	public UIButton m_btnObjectControlsLower;
	/// <summary>
	/// Held state of the lower button. The raise flag is checked first, so raise wins if both are
	/// held.
	/// </summary>
	private bool m_btnObjectControlsLowerPressed = false;
	public UIButton m_btnObjectControlsStack;
	public UIButton m_btnObjectControlsPicker;
	public UIButton m_btnObjectControlsSnapRotate;
	/// <summary>
	/// When false, placed objects are dropped to m_groundValue. When true and the tap hits an
	/// object, the new object keeps the height of the hit point.
	/// </summary>
	private bool m_stackObjects = false;
	public UIButton m_btnObjectControlsDynamic;
	public UIButton m_btnObjectControlsClone;
	public UIButton m_btnObjectControlsRandomScale;
	public UIButton m_btnObjectControlsRandomRotate;
	public UIButton m_btnObjectControlsAdvancedOptions;
	public UISprite m_focusedObjectControlsRandomScale;
	public UISprite m_focusedObjectControlsRandomRotate;
	public UISprite m_focusedObjectControlsDynamic;
	public UISprite m_focusedObjectControlsStack;
	public UISprite m_focusedObjectControlsSnapRotate;

	public Transform m_roof;
	public Transform m_ground;

	public PanelBase m_panelTrack;
	public UISprite m_focusedTrackSprite;
	public UIButton m_btnTrackAdd;
	public UIButton m_btnTrackInsert;
	public UIButton m_btnTrackDelete;
	public UIButton m_btnTrackMove;
	public UIButton m_btnTrackCloseSpline;
	public UISprite m_focusedTrackCloseSpline;
	/// <summary>
	/// The track spline. Track tools add, insert, move and delete its control points, and vehicles
	/// are set up to follow it.
	/// </summary>
	public CurvySpline mSpline = null;
	/// <summary>
	/// The control point being dragged while the pointer is held. It is cleared on release.
	/// </summary>
	private CurvySplineSegment m_splineCPToMove = null;

	public PanelBase m_panelVehicles;
	public PanelBase m_panelVehicleControls;
	public UIButton m_btnVehicleDifVehicle;
	public UIButton m_btnVehicleStop;
	public UIButton m_btnVehicleGo;
	public UIButton m_btnVehicleSkyCamera;
	public UIButton m_btnVehicleMapCamera;
	public UIButton m_btnVehicleVehicleCamera;
	public UIButton m_sliderVehicleSpeedBtn;
	public UIButton m_btnVehicleCrash;
	public UIButton m_btnVehicleClose;
	public UIButton m_btnVehicleAdd;
	public UIButton m_btnVehicleSwitchDir;
	public UIButton m_btnVehicleDelete;
	public UIButton m_btnVehicleNext;
	/// <summary>
	/// Set while either the speed slider or its thumb is pressed. LateUpdate only pushes the slider
	/// value to the selected vehicle during that time.
	/// </summary>
	private bool m_sliderVehicleSpeedBtnPressed = false;
	public UISlider m_sliderVehicleSpeed;
	public UISprite m_focusedVehicle;
	public UISprite m_focusedVehicleCrash;
	public UIScrollView m_scrollViewVehicles;
	public UIGrid m_scrollViewVehiclesGrid;
	public UIScrollView m_scrollViewVehiclesControls;
	public UIGrid m_scrollViewVehiclesControlsGrid;
	public GameObject m_fingerAddVehicle;
	/// <summary>
	/// Stops overlapping finger-hint coroutines. It is cleared when the coroutine ends.
	/// </summary>
	private bool m_transitioningDisplayFingerAddVehicle = false;

	/// <summary>
	/// Every registered ObjectBase. RecordSaveStats counts these and their rigidbodies.
	/// </summary>
	private ArrayList m_activeObjects = new ArrayList();
	/// <summary>
	/// Objects flagged m_canTraverse. RepathTraversableObjects assigns paths to the
	/// vehicle-category ones.
	/// </summary>
	private ArrayList m_activeObjsThatCanTraverse = new ArrayList();
	/// <summary>
	/// Road objects flagged m_isTraversable. The first entry supplies the snap object returned by
	/// GetFirstPathObj.
	/// </summary>
	private ArrayList m_activeRoadObjsThatAllowTraverse = new ArrayList();
	/// <summary>
	/// Registered vehicles, including crashed ones. Callers filter them with HasCrashed.
	/// </summary>
	private ArrayList m_activeVehicles = new ArrayList();
	/// <summary>
	/// Round-robin cursor for the next-vehicle button. It can run past Count and is wrapped to 0 on
	/// the next use.
	/// </summary>
	private int m_nextVehicleIndex = 0;

	public UIButton m_btnVehicleCamera;
	public UISprite m_btnVehicleCameraIcon;
	/// <summary>
	/// Icon sprite names indexed by camera value minus one (see DetermineVehicleCameraSprite).
	/// </summary>
	public string[] m_btnVehicleCameraSprites;
	/// <summary>
	/// Starts at Cameras.SKY, matching the sky camera that newly registered vehicles attach to.
	/// </summary>
	private int m_btnVehicleCameraIndex = (int)Cameras.SKY;

	/// <summary>
	/// Shown only while the tool is OBJECTS_PLACE, because SetInputStatus sets its active state on
	/// every call.
	/// </summary>
	public GameObject m_objectPlaceContrainer;
	public UIButton m_objectPlaceGotoCategory;
	public UISprite m_objectPlaceDisplay;

	private ListItemObject m_currentListItemObject;

	public UIButton m_btnHeaderWeather;
	public PanelBase m_panelWeather;
	public UIButton m_btnWeatherSun;
	public UIButton m_btnWeatherRain;
	public UIButton m_btnWeatherStorm;
	public UIButton m_btnWeatherSnow;
	public UIButton m_btnWeatherDayNight;
	public UISprite m_btnWeatherDayNightIcon;
	public UISprite m_focusedWeatherSelect;

	public PanelBase m_panelOptions;
	public UIButton m_btnOptionsClose;

	public PanelBase m_panelHelp;
	public UIButton m_btnHelp;
	public UIButton m_btnHelpClose;
	public UISprite m_btnHelpFocus;

	public UIButton m_btnCoins;
	public UIButton m_btnFreeCoins;
	public UILabel m_labelCoins;
	public PanelBase m_panelCoins;

	/// <summary>
	/// Per-category masses that CalculateMass copies into m_onRigidbodyMass for objects that use
	/// the default mass.
	/// </summary>
	public float m_objMassTree = 0.5f;
	public float m_objMassRock = 5.0f;
	public float m_objMassTunnel = 5.0f;
	public float m_objMassCharacter = 0.1f;
	public float m_objMassFence = 0.3f;
	public float m_objMassRoad = 0.2f;
	public float m_objMassVehicle = 0.4f;
	public float m_objMassBuilding = 10;
	public float m_objMassMainVehicle = 1;
	public float m_objMassOther = 1;

	/// <summary>
	/// Inspector padding: x and y are minimum screen coordinates, while width and height are insets
	/// from the right and top. Start turns them into absolute bounds in the Store fields.
	/// </summary>
	public Rect m_navViewportPaddingFull = Rect.MinMaxRect(0, 0, 0, 0);
	public Rect m_navViewportPaddingLimited = Rect.MinMaxRect(0, 0, 0, 0);
	/// <summary>
	/// Absolute bounds built in Start: x and y are minimums, width and height are maximums. For
	/// example, a 1024 px screen with a width inset of 100 gives a maximum x of 924.
	/// </summary>
	private Rect m_navViewportPaddingFullStore = Rect.MinMaxRect(0, 0, 0, 0);
	private Rect m_navViewportPaddingLimitedStore = Rect.MinMaxRect(0, 0, 0, 0);

	/// <summary>
	/// Height change per second while raise or lower is held. At 1 and a 0.02 s frame, the object
	/// moves 0.02 units per frame.
	/// </summary>
	public float m_adjustHeightSpeed = 1;
	/// <summary>
	/// Track length the vehicles header button requires before the vehicle panel opens.
	/// </summary>
	public float m_minimumTrackLength = 30;
	public bool RemoveUnusedSegments = true;
	/// <summary>
	/// Depth passed to ScreenToWorldPoint for new control points, scaled by a random factor between
	/// 0.995 and 1.0. At 44.35 the depth falls between about 44.13 and 44.35.
	/// </summary>
	public float m_trackHeight = 44.35f;
	private ObjectVehicle m_selectedVehicle = null;
	private bool m_isScalingWithTwoFingers = false;
	/// <summary>
	/// Pointer position from the end of the previous LateUpdate, so the rotate and scale tools work
	/// on per-frame deltas.
	/// </summary>
	private Vector3 m_mousePositionPrevious = Vector2.one;
	private float m_selectObjTimer = 0;
	private float m_selectObjTimerMax = 0.15f;
	private bool m_selectObjFoundOnDelay = false;
	/// <summary>
	/// Set after an insert tap hands the new point to the move tool. On release the tool returns to
	/// TRACK_INSERT and the flag clears.
	/// </summary>
	private bool m_trackInsertActive = false;
	public SplineControlPoint m_splineControlPointPrefab = null;
	/// <summary>
	/// Prefab chosen from the object list. SetObjectToPlace sets it and clears the picked prefab,
	/// and SetPicker does the reverse, so at most one of the two is set.
	/// </summary>
	private ObjectBase m_objToPlacePrefab = null;
	/// <summary>
	/// Prefab copied from a scene object with the picker tool. Copies placed from it keep this
	/// prefab's own height.
	/// </summary>
	private ObjectBase m_pickedObjToPlacePrefab = null;
	/// <summary>
	/// Ground height used for dropping, grounding and the lower clamp.
	/// </summary>
	public float m_groundValue = 0;

	public PanelBase m_panelTutorial;
	private bool m_tutorialActive = false;
	public UISprite m_fingerPointer;

	public Material m_snapChildMaterial;
	public Material m_snapChildConnectedMaterial;

	public ListItemObject m_listItemObjectPrefab;
	/// <summary>
	/// Last camera passed to EnableCamera. The camera-button cycling and GetActiveCamera read it.
	/// </summary>
	private Cameras m_currentActiveCamera = Cameras.BUILD;

	/// <summary>
	/// True while the pointer is over UI, as reported through SetGUIInputActive. While it is true,
	/// LateUpdate skips world picking and tool handling.
	/// </summary>
	private bool m_GUIInputActive = false;
	private bool m_ignoreGUIInputActive = false;
	/// <summary>
	/// The three placement options start enabled. ChangePanel re-applies them to their focus rings
	/// whenever object controls open.
	/// </summary>
	private bool m_randomScale = true;
	private bool m_randomRotate = true;
	private bool m_snapRotate = true;

	/// <summary>
	/// Cleared 0.75 s after Start finishes by ProcessStartOfScene.
	/// </summary>
	private bool m_isStartOfScene = true;

	public static GameController Instance { get; set; }

	public PanelStatus GetCurrentPanelStatus()
	{
		return m_currentPanelStatus;
	}

	public InputStatus GetCurrentInputStatus()
	{
		return m_currentInputStatus;
	}

	public ObjectVehicle GetSelectedVehicle()
	{
		return m_selectedVehicle;
	}

	public bool GetSnapRotate()
	{
		return m_snapRotate;
	}

	public SplineControlPoint GetSplineControlPointPrefab()
	{
		return m_splineControlPointPrefab;
	}

	public bool IsStartOfScene()
	{
		return m_isStartOfScene;
	}

	public bool GetGUIInputActive()
	{
		return m_GUIInputActive;
	}

	public void SetGUIInputActive(bool a_active)
	{
		m_GUIInputActive = a_active;
	}

	public bool GetIgnoreGUIInputActive()
	{
		return m_ignoreGUIInputActive;
	}

	/// <summary>
	/// Turning the ignore flag on also clears the GUI flag, so world input resumes at once. Turning
	/// it off leaves the GUI flag as it is.
	/// </summary>
	public void SetIgnoreGUIInputActive(bool a_ignore)
	{
		m_ignoreGUIInputActive = a_ignore;

		if(m_ignoreGUIInputActive == true)
		{
			m_GUIInputActive = false;
		}
	}
	
	void Awake()
    {
		// A second controller removes only its own component and returns, so Instance keeps the
		// first one and no second delegate is added.
		if (Instance != null)
        {
        	Destroy(this);
        	return;
        }

		Instance = this;

		// Keeps the delegate non-null, so processEditMode.Invoke cannot fail on an empty
		// invocation list.
		processEditMode += ProcessEditModeFunc;

		if(StatsController.Instance)
		{
			// Starts a timed stats event. OnDestroy ends it, so it covers the whole stay in the
			// scene.
			StatsController.Instance.LogEventTimed("Map Play Duration");
		}

		// The coin buttons begin hidden.
		if(m_btnFreeCoins)
		{
			m_btnFreeCoins.gameObject.SetActive(false);
		}

		if(m_btnCoins)
		{
			m_btnCoins.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Empty handler subscribed in Awake only so the delegate always has a target.
	/// </summary>
	void ProcessEditModeFunc(bool a_enabled)
	{
	}

	/// <summary>
	/// Runs as a coroutine so it can wait for the spline to initialise before choosing the opening
	/// mode and the tutorial.
	/// </summary>
	IEnumerator Start()
    {
		// Only the registered singleton wires buttons and starts the scene.
		if (Instance != this)
        {
        	yield break;
        }

        // Auto-save on entry writes the build only when no save exists yet. Before saving it
        // forces daytime with the current weather and then sets sun, so a first save is stored
        // with sunny daytime.
        if (!m_testingInEditor && ConstantObj.Instance && ConstantObj.Instance.GetAutoSaveOnStart())
        {
        if(!ConstantObj.Instance.CheckCurrentBuildSaveExists(!ConstantObj.Instance.GetCurrentBuild().IsLocal()))
		{
			if(WeatherSystem.Instance)
			{
				WeatherSystem.Instance.EnableWeather(WeatherSystem.Instance.GetWeatherStatus(), WeatherSystem.TimeOfDay.DAY);
			}
			SetWeatherStatus(WeatherSystem.Weather.SUN);

			ConstantObj.Instance.SaveCurrentBuild(ConstantObj.Instance.GetCurrentBuild().IsLocal());
		}
		}

		// Downloaded builds (not local) get a five-second warning. The text depends on whether
		// this device owns the layout.
		if(ConstantObj.Instance && Notification.Instance)
		{
			if (ConstantObj.Instance.GetCurrentBuild() != null && !ConstantObj.Instance.GetCurrentBuild().IsLocal())
			{
				if(ConstantObj.Instance.GetCurrentBuild().DeviceOwnsLayout() == true)
				{
				Notification.Instance.Show("We suggest making changes to your local copy of this Town if you still have it.", Notification.NotificationStatus.WARNING, 5);
				}
				else
				{
				Notification.Instance.Show("Please note, you are about to edit a downloaded Town. You won't be able to upload and share this Town with others.", Notification.NotificationStatus.WARNING, 5);
				}
			}
		}

		// The original Yes text must be captured before SetObjectTryLabel appends the tries count
		// to it.
		if(m_labelTryObjectYes)
		{
			m_labelTryObjectYesOriginalText = m_labelTryObjectYes.text;
		}

		SetObjectTryLabel();

		// The build camera is enabled before the panel change. ChangePanel enables it again for
		// the header panel anyway.
		EnableCamera(Cameras.BUILD);
		// Converts the padding into absolute screen limits. For example, on an 800 px tall screen
		// with a height inset of 120, the top limit is 680.
		m_navViewportPaddingFullStore.x = m_navViewportPaddingFull.x;
		m_navViewportPaddingFullStore.width = Screen.width - m_navViewportPaddingFull.width;
		m_navViewportPaddingFullStore.y = m_navViewportPaddingFull.y;
		m_navViewportPaddingFullStore.height = Screen.height - m_navViewportPaddingFull.height;
		m_navViewportPaddingLimitedStore.x = m_navViewportPaddingLimited.x;
		m_navViewportPaddingLimitedStore.width = Screen.width - m_navViewportPaddingLimited.width;
		m_navViewportPaddingLimitedStore.y = m_navViewportPaddingLimited.y;
		m_navViewportPaddingLimitedStore.height = Screen.height - m_navViewportPaddingLimited.height;
		ChangePanel(PanelStatus.HEADER);
		// Starts hidden. SetInputStatus shows it only for OBJECTS_PLACE.
		m_objectPlaceContrainer.SetActive(false);

		if(m_fingerAddVehicle)
		{
			m_fingerAddVehicle.SetActive(false);
		}

		// Each button that is present routes clicks to the shared OnClick, which tells buttons
		// apart by comparing GameObjects.
		if(m_btnHeaderHome)
		{
			UIEventListener.Get(m_btnHeaderHome.gameObject).onClick += OnClick;
		}
		if(m_btnHeaderPause)
		{
			UIEventListener.Get(m_btnHeaderPause.gameObject).onClick += OnClick;
		}
		if(m_btnHeaderCamera)
		{
			UIEventListener.Get(m_btnHeaderCamera.gameObject).onClick += OnClick;
		}
		if(m_btnHeaderObjects)
		{
			UIEventListener.Get(m_btnHeaderObjects.gameObject).onClick += OnClick;
		}
		if(m_btnHeaderTrack)
		{
			UIEventListener.Get(m_btnHeaderTrack.gameObject).onClick += OnClick;
		}
		if(m_btnHeaderVehicles)
		{
			UIEventListener.Get(m_btnHeaderVehicles.gameObject).onClick += OnClick;
		}
		if(m_btnCoins)
		{
			UIEventListener.Get(m_btnCoins.gameObject).onClick += OnClick;
		}
		if(m_btnFreeCoins)
		{
			UIEventListener.Get(m_btnFreeCoins.gameObject).onClick += OnClick;
		}
		if(m_btnHomeExit)
		{
			UIEventListener.Get(m_btnHomeExit.gameObject).onClick += OnClick;
		}
		if(m_btnHomeSave)
		{
			UIEventListener.Get(m_btnHomeSave.gameObject).onClick += OnClick;
		}
		if(m_btnHomeDelete)
		{
			UIEventListener.Get(m_btnHomeDelete.gameObject).onClick += OnClick;
		}
		if(m_btnHomeResume)
		{
			UIEventListener.Get(m_btnHomeResume.gameObject).onClick += OnClick;
		}
		if(m_btnHomeOptions)
		{
			UIEventListener.Get(m_btnHomeOptions.gameObject).onClick += OnClick;
		}
		if(m_btnHomeRestore)
		{
			UIEventListener.Get(m_btnHomeRestore.gameObject).onClick += OnClick;
		}
		if(m_btnRestartYes)
		{
			UIEventListener.Get(m_btnRestartYes.gameObject).onClick += OnClick;
		}
		if(m_btnRestartNo)
		{
			UIEventListener.Get(m_btnRestartNo.gameObject).onClick += OnClick;
		}
		if(m_btnObjectDeleteYes)
		{
			UIEventListener.Get(m_btnObjectDeleteYes.gameObject).onClick += OnClick;
		}
		if(m_btnObjectDeleteNo)
		{
			UIEventListener.Get(m_btnObjectDeleteNo.gameObject).onClick += OnClick;
		}
		if(m_btnTryObjectYes)
		{
			UIEventListener.Get(m_btnTryObjectYes.gameObject).onClick += OnClick;
		}
		if(m_btnTryObjectUnlockWithVC)
		{
			UIEventListener.Get(m_btnTryObjectUnlockWithVC.gameObject).onClick += OnClick;
		}
		if(m_btnTryObjectNo)
		{
			UIEventListener.Get(m_btnTryObjectNo.gameObject).onClick += OnClick;
		}
		if(m_btnTryObjectBuy)
		{
			UIEventListener.Get(m_btnTryObjectBuy.gameObject).onClick += OnClick;
		}
		if(m_btnTryVehicleUnlockWithVC)
		{
			UIEventListener.Get(m_btnTryVehicleUnlockWithVC.gameObject).onClick += OnClick;
		}
		if(m_btnTryVehicleIncentive)
		{
			UIEventListener.Get(m_btnTryVehicleIncentive.gameObject).onClick += OnClick;
		}
		if(m_btnTryVehicleNo)
		{
			UIEventListener.Get(m_btnTryVehicleNo.gameObject).onClick += OnClick;
		}
		if(m_btnTryVehicleBuy)
		{
			UIEventListener.Get(m_btnTryVehicleBuy.gameObject).onClick += OnClick;
		}
		if(m_btnSaveOnExitYes)
		{
			UIEventListener.Get(m_btnSaveOnExitYes.gameObject).onClick += OnClick;
		}
		if(m_btnSaveOnExitNo)
		{
			UIEventListener.Get(m_btnSaveOnExitNo.gameObject).onClick += OnClick;
		}
		if(m_btnSaveOnRestoreYes)
		{
			UIEventListener.Get(m_btnSaveOnRestoreYes.gameObject).onClick += OnClick;
		}
		if(m_btnSaveOnRestoreNo)
		{
			UIEventListener.Get(m_btnSaveOnRestoreNo.gameObject).onClick += OnClick;
		}
		if (m_btnObjectsClose)
		{
			UIEventListener.Get(m_btnObjectsClose.gameObject).onClick += OnClick;
		}
		if (m_btnObjectsBack)
		{
			UIEventListener.Get(m_btnObjectsBack.gameObject).onClick += OnClick;
		}
		if (m_btnCameraZoom)
		{
			UIEventListener.Get(m_btnCameraZoom.gameObject).onClick += OnClick;
		}
		if (m_btnCameraMove)
		{
			UIEventListener.Get(m_btnCameraMove.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsAdd)
		{
			UIEventListener.Get(m_btnObjectControlsAdd.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsDelete)
		{
			UIEventListener.Get(m_btnObjectControlsDelete.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsMove)
		{
			UIEventListener.Get(m_btnObjectControlsMove.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsRotate)
		{
			UIEventListener.Get(m_btnObjectControlsRotate.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsScale)
		{
			UIEventListener.Get(m_btnObjectControlsScale.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsSelect)
		{
			UIEventListener.Get(m_btnObjectControlsSelect.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsRaise)
		{
			// Raise and lower use press events rather than clicks, because the height changes
			// every frame while they are held.
			UIEventListener.Get(m_btnObjectControlsRaise.gameObject).onPress += OnPress;
		}
		if (m_btnObjectControlsLower)
		{
			UIEventListener.Get(m_btnObjectControlsLower.gameObject).onPress += OnPress;
		}
		if (m_btnObjectControlsToGround)
		{
			UIEventListener.Get(m_btnObjectControlsToGround.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsClone)
		{
			UIEventListener.Get(m_btnObjectControlsClone.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsRandomScale)
		{
			UIEventListener.Get(m_btnObjectControlsRandomScale.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsRandomRotate)
		{
			UIEventListener.Get(m_btnObjectControlsRandomRotate.gameObject).onClick += OnClick;
		}
		if (m_btnObjectControlsAdvancedOptions)
		{
			UIEventListener.Get(m_btnObjectControlsAdvancedOptions.gameObject).onClick += OnClick;
		}
		if(m_btnObjectControlsSnapRotate)
		{
			UIEventListener.Get(m_btnObjectControlsSnapRotate.gameObject).onClick += OnClick;
		}
		if (m_objectPlaceGotoCategory)
		{
			UIEventListener.Get(m_objectPlaceGotoCategory.gameObject).onClick += OnClick;
		}
		if(m_btnTrackAdd)
		{
			UIEventListener.Get(m_btnTrackAdd.gameObject).onClick += OnClick;
		}
		if(m_btnTrackInsert)
		{
			UIEventListener.Get(m_btnTrackInsert.gameObject).onClick += OnClick;
		}
		if(m_btnTrackDelete)
		{
			UIEventListener.Get(m_btnTrackDelete.gameObject).onClick += OnClick;
		}
		if(m_btnTrackMove)
		{
			UIEventListener.Get(m_btnTrackMove.gameObject).onClick += OnClick;
		}
		if(m_btnTrackCloseSpline)
		{
			UIEventListener.Get(m_btnTrackCloseSpline.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleGo)
		{
			UIEventListener.Get(m_btnVehicleGo.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleDifVehicle)
		{
			UIEventListener.Get(m_btnVehicleDifVehicle.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleStop)
		{
			UIEventListener.Get(m_btnVehicleStop.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleSkyCamera)
		{
			UIEventListener.Get(m_btnVehicleSkyCamera.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleMapCamera)
		{
			UIEventListener.Get(m_btnVehicleMapCamera.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleVehicleCamera)
		{
			UIEventListener.Get(m_btnVehicleVehicleCamera.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleCrash)
		{
			UIEventListener.Get(m_btnVehicleCrash.gameObject).onClick += OnClick;
		}
		if(m_sliderVehicleSpeed)
		{
			// Both the slider and its thumb report presses, so dragging either one feeds the speed
			// to the selected vehicle.
			UIEventListener.Get(m_sliderVehicleSpeed.gameObject).onPress += OnPress;
		}
		if(m_sliderVehicleSpeedBtn)
		{
			UIEventListener.Get(m_sliderVehicleSpeedBtn.gameObject).onPress += OnPress;
		}
		if(m_btnVehicleClose)
		{
			UIEventListener.Get(m_btnVehicleClose.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleAdd)
		{
			UIEventListener.Get(m_btnVehicleAdd.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleSwitchDir)
		{
			UIEventListener.Get(m_btnVehicleSwitchDir.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleDelete)
		{
			UIEventListener.Get(m_btnVehicleDelete.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleNext)
		{
			UIEventListener.Get(m_btnVehicleNext.gameObject).onClick += OnClick;
		}
		if(m_btnVehicleCamera)
		{
			UIEventListener.Get(m_btnVehicleCamera.gameObject).onClick += OnClick;
		}
		
        // Shows the current build's name on the home panel, except in editor testing.
        if (!m_testingInEditor && m_labelHomeRouteName && ConstantObj.Instance.GetCurrentBuild() != null)
        {
        	m_labelHomeRouteName.text = ConstantObj.Instance.GetCurrentBuild().GetName();
        }

        if (m_btnObjectControlsDynamic)
		{
			UIEventListener.Get(m_btnObjectControlsDynamic.gameObject).onClick += OnClick;
		}

		if(m_btnObjectControlsStack)
		{
			UIEventListener.Get(m_btnObjectControlsStack.gameObject).onClick += OnClick;
		}

		if(m_btnObjectControlsPicker)
		{
			UIEventListener.Get(m_btnObjectControlsPicker.gameObject).onClick += OnClick;
		}

		if(m_btnHeaderWeather)
		{
			UIEventListener.Get(m_btnHeaderWeather.gameObject).onClick += OnClick;
		}

		if(m_btnWeatherDayNight)
		{
			UIEventListener.Get(m_btnWeatherDayNight.gameObject).onClick += OnClick;
		}
		if(m_btnWeatherRain)
		{
			UIEventListener.Get(m_btnWeatherRain.gameObject).onClick += OnClick;
		}
		if(m_btnWeatherSnow)
		{
			UIEventListener.Get(m_btnWeatherSnow.gameObject).onClick += OnClick;
		}
		if(m_btnWeatherStorm)
		{
			UIEventListener.Get(m_btnWeatherStorm.gameObject).onClick += OnClick;
		}
		if(m_btnWeatherSun)
		{
			UIEventListener.Get(m_btnWeatherSun.gameObject).onClick += OnClick;
		}
		if(m_btnOptionsClose)
		{
			UIEventListener.Get(m_btnOptionsClose.gameObject).onClick += OnClick;
		}

		if(m_btnHelp)
		{
			UIEventListener.Get(m_btnHelp.gameObject).onClick += OnClick;
		}
		if(m_btnHelpClose)
		{
			UIEventListener.Get(m_btnHelpClose.gameObject).onClick += OnClick;
		}

		// Brings the time-of-day icon and the weather focus ring in line with the weather system's
		// current state.
		if(WeatherSystem.Instance)
		{
			SetTimeOfDay(WeatherSystem.Instance.GetTimeOfDayStatus());
			SetWeatherStatus(WeatherSystem.Instance.GetWeatherStatus());
		}

		// Builds the vehicle selection grid. Each item gets an index-prefixed name, for example
		// "0." followed by the vehicle name. Standard-pack vehicles are always unlocked. Others
		// are unlocked when their pack is purchased, locked with the pack colour otherwise, and
		// registered with the purchase controller under their pack ID. Without a purchase
		// controller, non-standard items are left as the prefab made them.
		for(int i = 0; i < m_listItemVehicles.Length; i++)
		{
			ListItemVehicle item = Instantiate(m_listItemVehiclePrefab) as ListItemVehicle;
			item.transform.position = m_scrollViewVehiclesGrid.transform.position;
			item.transform.parent = m_scrollViewVehiclesGrid.transform;
			item.transform.localScale = Vector3.one;
			item.m_prefabToSpawn = m_listItemVehicles[i];
			item.m_sprite.spriteName = m_listItemVehicles[i].m_iconSpriteName;
			item.name = i + "." + m_listItemVehicles[i].m_name;
			item.m_label.text = m_listItemVehicles[i].m_name;

			if(m_listItemVehicles[i].m_packID == PurchaseController.PackID.STANDARD)
			{
				item.Unlock();
			}
			else if(PurchaseController.Instance)
			{
				if(PurchaseController.Instance.IsPurchased(m_listItemVehicles[i].m_packID))
				{
					item.Unlock();
				}
				else
				{
					item.Lock(PurchaseController.Instance.GetPackColor(m_listItemVehicles[i].m_packID));
				}

				PurchaseController.Instance.RegisterObject(m_listItemVehicles[i].m_packID, item);
			}
		}

		// Builds a second copy of the same list inside the driving controls scroll view. Its scale
		// is first set to one and then overwritten to 0.8.
		for(int i = 0; i < m_listItemVehicles.Length; i++)
		{
			ListItemVehicle item = Instantiate(m_listItemVehiclePrefab) as ListItemVehicle;
			item.transform.position = m_scrollViewVehiclesControlsGrid.transform.position;
			item.transform.parent = m_scrollViewVehiclesControlsGrid.transform;
			item.transform.localScale = Vector3.one;
			item.m_prefabToSpawn = m_listItemVehicles[i];
			item.m_sprite.spriteName = m_listItemVehicles[i].m_iconSpriteName;
			item.name = i + "." + m_listItemVehicles[i].m_name;
			item.m_label.text = m_listItemVehicles[i].m_name;
			item.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);

			if(m_listItemVehicles[i].m_packID == PurchaseController.PackID.STANDARD)
			{
				item.Unlock();
			}
			else if(PurchaseController.Instance)
			{
				if(PurchaseController.Instance.IsPurchased(m_listItemVehicles[i].m_packID))
				{
					item.Unlock();
				}
				else
				{
					item.Lock(PurchaseController.Instance.GetPackColor(m_listItemVehicles[i].m_packID));
				}

				PurchaseController.Instance.RegisterObject(m_listItemVehicles[i].m_packID, item);
			}
		}

		UpdateCurrency();

		// Polls once per frame until the spline reports it is initialised, because Refresh and the
		// control point calls below need a ready spline.
		while (!mSpline.IsInitialized)
        {
			yield return null;
		}

		if(mSpline)
		{
			mSpline.Refresh();
		}

		// One extra frame after Refresh before the control point markers are hidden.
		yield return null;

		if(mSpline)
		{
			mSpline.EnableSplineControlPoints(false);
		}

		// A new layout opens in the track editor so the player can lay track first. An existing
		// layout opens in camera mode.
		if(ConstantObj.Instance && ConstantObj.Instance.IsLayoutNew() == true)
		{
			OpenTrack();
		}
		else
		{
			OpenCamera();
		}

		bool tutorialStarted = false;

		// The tutorial starts only for a new layout, for a player who is not brand new, and
		// outside editor testing.
		if (ConstantObj.Instance && ConstantObj.Instance.IsLayoutNew() && !ConstantObj.Instance.IsPlayerBrandNew() && !m_testingInEditor)
        {
			tutorialStarted = true;
			StartTutorial();
		}
		else if (ConstantObj.Instance && !ConstantObj.Instance.IsLayoutNew() && !m_testTutorial)
        {
			// For an existing layout, the starting vehicle is registered with focus. The spline is
			// already initialised at this point, so the registration coroutine runs through
			// adding, spline setup and selection (which opens VEHICLES_CONTROLS) before Kill is
			// called on the next line.
			ObjectVehicle vehicleCreated = Instantiate(m_prefabVehicleToStartWith) as ObjectVehicle;
			RegisterVehicle(vehicleCreated, true, true);

			vehicleCreated.Kill();

			// Puts the UI straight into driving controls with the vehicle list hidden and the
			// coins panel shown.
			SetInputStatus(InputStatus.VEHICLES_GO);

			if(m_panelVehicles)
			{
				m_panelVehicles.Hide(true);
			}
			if(m_panelVehicleControls)
			{
				m_panelVehicleControls.Show();
			}

			ShowCoinsPanel();

			KillTutorial();
		}
		else if (m_testTutorial)
        {
			//nothing to do here
		}
		else
        {
			KillTutorial();
		}

		// Help is switched on here only if it is enabled and no tutorial was started.
		if (HelpSystem.Instance && HelpSystem.Instance.IsHelpActivated() && tutorialStarted == false)
        {
			ActivateHelp(true);
		}

		if(m_labelLoading)
		{
			m_labelLoading.gameObject.SetActive(false);
		}

		// The object and vehicle registries are filled by this delayed scan.
		StartCoroutine(ProcessStartOfScene());
	}

	/// <summary>
	/// After 0.75 s, clears the start-of-scene flag. It then scans the scene for every ObjectBase
	/// and ObjectVehicle and adds them to the registries, putting each object into the traverse and
	/// road lists by the same rules as ProcessRigisterObject.
	/// </summary>
	IEnumerator ProcessStartOfScene()
	{
		yield return new WaitForSeconds(0.75f);

		m_isStartOfScene = false;

		ObjectBase[] activeObjects = FindObjectsOfType(typeof(ObjectBase)) as ObjectBase[];
		
		for(int oIndex = 0; oIndex < activeObjects.Length; oIndex++)
		{
			m_activeObjects.Add(activeObjects[oIndex]);
			
			if(activeObjects[oIndex].m_canTraverse == true)
			{
				m_activeObjsThatCanTraverse.Add(activeObjects[oIndex]);
			}
			// Only road-category objects that are traversable go into the road list. Other
			// traversable categories are left out.
			if(activeObjects[oIndex].m_isTraversable == true && activeObjects[oIndex].m_objectID == ObjectBase.ObjectID.ROAD)
			{
				m_activeRoadObjsThatAllowTraverse.Add(activeObjects[oIndex]);
			}
		}

		ObjectVehicle[] activeVehicles = FindObjectsOfType(typeof(ObjectVehicle)) as ObjectVehicle[];
		
		for(int oIndex = 0; oIndex < activeVehicles.Length; oIndex++)
		{
			m_activeVehicles.Add(activeVehicles[oIndex]);
		}
	}

	/// <summary>
	/// Shows the add-vehicle finger only when no uncrashed vehicle exists and no earlier hint is
	/// still running.
	/// </summary>
	public void DisplayFingerAddVehicle(float a_duration)
	{
		if(VehiclesAttachedToTrackCount() <= 0 && m_transitioningDisplayFingerAddVehicle == false)
		{
			m_transitioningDisplayFingerAddVehicle = true;
			StartCoroutine(ProcessDisplayFingerAddVehicle(a_duration));
		}
	}

	/// <summary>
	/// The finger appears after 1 s and stays for a_duration. With a_duration 3 it is visible from
	/// about 1 s to 4 s, and then the guard flag is released.
	/// </summary>
	IEnumerator ProcessDisplayFingerAddVehicle(float a_duration)
	{
		yield return new WaitForSeconds(1);

		if(m_fingerAddVehicle)
		{
			m_fingerAddVehicle.SetActive(true);
		}

		yield return new WaitForSeconds(a_duration);

		if(m_fingerAddVehicle)
		{
			m_fingerAddVehicle.SetActive(false);
		}

		m_transitioningDisplayFingerAddVehicle = false;
	}

	/// <summary>
	/// Stops the tutorial script, hides its panel and clears the flag. Start calls it for an
	/// existing layout and when no tutorial branch applies.
	/// </summary>
	public void KillTutorial()
	{
		if(TutorialInGame.Instance)
		{
			TutorialInGame.Instance.Kill();
		}
		if(m_panelTutorial)
		{
			m_panelTutorial.Hide(true);
		}

		m_tutorialActive = false;
	}

	/// <summary>
	/// Puts the scene into the first tutorial step: control points are added if needed, the
	/// selection is cleared, and the track-add tool is armed with a delay so the current tap is not
	/// taken as a track point.
	/// </summary>
	public void StartTutorial()
	{
		if(m_panelTutorial)
		{
			m_panelTutorial.Show();
		}
		if(TutorialInGame.Instance)
		{
			TutorialInGame.Instance.StartTutorial();
		}
		if(mSpline)
		{
			mSpline.AddSplineControlPointsIfRequired(false, true);
		}

		SetSelectedObject(null);
		
		SetInputStateDelay(InputStatus.TRACK_ADD);

		SetFocusForTrackSprite(m_btnTrackAdd.gameObject);
		SetFocusForHeaderSprite(m_btnHeaderTrack.gameObject);

		ChangePanel(PanelStatus.TRACK);

		m_tutorialActive = true;
	}

	/// <summary>
	/// Ends the tutorial: UI input is no longer ignored, the tutorial panel hides and help is
	/// switched on.
	/// </summary>
	public void CompleteTutorial()
	{
		SetIgnoreGUIInputActive(false);

		if(m_panelTutorial)
		{
			m_panelTutorial.Hide(true);
		}
		
		ActivateHelp(true);
	}

	/// <summary>
	/// Shows or hides the help focus ring and panel together and tells the help system whether it
	/// is active. Help mode makes OnClick and OnPress show help for the touched control.
	/// </summary>
	private void ActivateHelp(bool a_activate)
	{
		if(m_btnHelpFocus)
		{
			m_btnHelpFocus.gameObject.SetActive(a_activate);
		}
		if(m_panelHelp)
		{
			if(a_activate)
			{
				m_panelHelp.Show();
			}
			else
			{
				m_panelHelp.Hide(true);
			}
		}

		HelpSystem.Instance.Active(a_activate);
	}

	/// <summary>
	/// Moves the matching focus ring for the new tool, shows the place container only for
	/// OBJECTS_PLACE, and records the tool history.
	/// </summary>
	private void SetInputStatus(InputStatus a_status, bool a_updatePrevious = true)
	{
		bool activePlaceObj = false;
		
		switch (a_status)
		{
			case InputStatus.NONE:
				SetFocusOnObject(m_focusedCameraSprite, null);
				break;
			case InputStatus.OBJECTS_ADD:
				SetFocusOnObject(m_focusedObjectControlsSprite, null);
				break;
			case InputStatus.OBJECTS_DELETE:
				SetFocusOnObject(m_focusedObjectControlsSprite, m_btnObjectControlsDelete.gameObject);
				break;
			case InputStatus.OBJECTS_DYNAMIC:
				break;
			case InputStatus.OBJECTS_LOWER:
				break;
			case InputStatus.OBJECTS_MOVE:
				SetFocusOnObject(m_focusedObjectControlsSprite, m_btnObjectControlsMove.gameObject);
				break;
			case InputStatus.OBJECTS_PLACE:
				SetFocusOnObject(m_focusedObjectControlsSprite, m_btnObjectControlsAdd.gameObject);
				activePlaceObj = true;
				break;
			case InputStatus.OBJECTS_RAISE:
				break;
			case InputStatus.OBJECTS_PICKER:
				SetFocusOnObject(m_focusedObjectControlsSprite, m_btnObjectControlsPicker.gameObject);
				break;
			case InputStatus.OBJECTS_ROTATE:
				SetFocusOnObject(m_focusedObjectControlsSprite, m_btnObjectControlsRotate.gameObject);
				break;
			case InputStatus.OBJECTS_SCALE:
				SetFocusOnObject(m_focusedObjectControlsSprite, m_btnObjectControlsScale.gameObject);
				break;
			case InputStatus.OBJECTS_SELECT:
				SetFocusOnObject(m_focusedObjectControlsSprite, m_btnObjectControlsSelect.gameObject);
				break;
			case InputStatus.OBJECTS_GROUND:
				SetFocusOnObject(m_focusedObjectControlsSprite, m_btnObjectControlsToGround.gameObject);
				break;
			case InputStatus.CAMERA_MOVE:
				break;
			case InputStatus.VEHICLES_DELETE:
				SetFocusOnObject(m_focusedVehicle, m_btnVehicleDelete.gameObject);
				break;
			case InputStatus.VEHICLES_GO:
				SetFocusOnObject(m_focusedVehicle, GetActiveCameraBtn());
				break;
		}

		m_objectPlaceContrainer.SetActive(activePlaceObj);

		// With a_updatePrevious false, the history changes only when the tool actually changes.
		// Repeated CAMERA_MOVE calls from LateUpdate therefore keep the tool that was active
		// before the camera took over. Example: from OBJECTS_MOVE, the first call stores
		// OBJECTS_MOVE as previous, and later identical calls leave it there.
		if(a_updatePrevious)
		{
			m_previousInputStatus = m_currentInputStatus;
		}
		else if(m_currentInputStatus != a_status)
		{
			m_previousInputStatus = m_currentInputStatus;
		}

		m_currentInputStatus = a_status;
	}

	/// <summary>
	/// Waits two frames after a rigidbody is added or removed, so the button states are worked out
	/// from the settled rigidbody state.
	/// </summary>
	IEnumerator DelayActivateObjectControlDynamics()
	{
		yield return null;
		yield return null;

		ActivateObjectControlDynamics();
	}

	/// <summary>
	/// Sets the dynamic, raise and lower buttons for the selected object. Characters and vehicles
	/// get all three disabled, and the dynamic ring shows whether a rigidbody is present. Other
	/// objects with a rigidbody keep dynamic enabled but lose raise and lower, and the ring is on.
	/// Other objects without a rigidbody get all three enabled and the ring off.
	/// </summary>
	public void ActivateObjectControlDynamics()
	{
		if (m_selectedObject && m_selectedObject.GetComponent<ObjectBase>())
		{
			ObjectBase obj = m_selectedObject.GetComponent<ObjectBase>();
		
			if((obj && obj.m_objectID == ObjectBase.ObjectID.CHARACTER) || (obj && obj.m_objectID == ObjectBase.ObjectID.VEHICLE))
			{
				if(obj.GetRigidbody())
				{
				SetFocusOnObject(m_focusedObjectControlsDynamic, m_btnObjectControlsDynamic.gameObject);
				}
				else
				{
				SetFocusOnObject(m_focusedObjectControlsDynamic, null);
				}

				m_btnObjectControlsDynamic.isEnabled = false;
				m_btnObjectControlsLower.isEnabled = false;
				m_btnObjectControlsRaise.isEnabled = false;
			}
			else if(obj.GetRigidbody())
			{
				m_btnObjectControlsDynamic.isEnabled = true;
				m_btnObjectControlsLower.isEnabled = false;
				m_btnObjectControlsRaise.isEnabled = false;
				SetFocusOnObject(m_focusedObjectControlsDynamic, m_btnObjectControlsDynamic.gameObject);
			}
			else
			{
				m_btnObjectControlsDynamic.isEnabled = true;
				m_btnObjectControlsLower.isEnabled = true;
				m_btnObjectControlsRaise.isEnabled = true;
				SetFocusOnObject(m_focusedObjectControlsDynamic, null);
			}
		}
	}

	/// <summary>
	/// Shows exactly one of the four camera rigs for BUILD, VEHICLE, SKY or MAP. Passing MAX only
	/// records the value and updates the icon.
	/// </summary>
	public void EnableCamera(Cameras a_camera)
	{
		m_currentActiveCamera = a_camera;

		// The icon is set from the new camera value before the rigs are switched.
		DetermineVehicleCameraSprite();

		switch (a_camera)
		{
			case Cameras.BUILD:
				if (WorldCamera.Instance)
				{
					WorldCamera.Instance.Show();
				}
				if (VehicleCamera.Instance)
				{
					VehicleCamera.Instance.Hide();
				}
				if (SkyCamera.Instance)
				{
					SkyCamera.Instance.Hide();
				}
				if (MapCamera.Instance)
				{
					MapCamera.Instance.Hide();
				}
				break;
			case Cameras.VEHICLE:
				if (WorldCamera.Instance)
				{
					WorldCamera.Instance.Hide();
				}
				if (VehicleCamera.Instance)
				{
					VehicleCamera.Instance.Show();
				}
				if (SkyCamera.Instance)
				{
					SkyCamera.Instance.Hide();
				}
				if (MapCamera.Instance)
				{
					MapCamera.Instance.Hide();
				}
				break;
			case Cameras.SKY:
				if (WorldCamera.Instance)
				{
					WorldCamera.Instance.Hide();
				}
				if (VehicleCamera.Instance)
				{
					VehicleCamera.Instance.Hide();
				}
				if (SkyCamera.Instance)
				{
					SkyCamera.Instance.Show();
				}
				if (MapCamera.Instance)
				{
					MapCamera.Instance.Hide();
				}
				break;
			case Cameras.MAP:
				if (WorldCamera.Instance)
				{
					WorldCamera.Instance.Hide();
				}
				if (VehicleCamera.Instance)
				{
					VehicleCamera.Instance.Hide();
				}
				if (SkyCamera.Instance)
				{
					SkyCamera.Instance.Hide();
				}
				if (MapCamera.Instance)
				{
					MapCamera.Instance.Show();
				}
				break;
		}
	}

	//Called when a button is pressed and held
	void OnPress(GameObject a_obj, bool a_pressing)
	{
		if (Instance != this)
        {
        	return;
        }
		
		// Help is shown only when the press starts, not on release.
		if (HelpSystem.Instance && a_pressing == true && HelpSystem.Instance.IsActive() == true)
        {
			HelpSystem.Instance.Show(a_obj);
		}

		// Records held or released state so LateUpdate can act on it every frame until release.
		if (a_obj == m_btnObjectControlsRaise.gameObject)
		{
			m_btnObjectControlsRaisePressed = a_pressing;
		}
		else if (a_obj == m_btnObjectControlsLower.gameObject)
		{
			m_btnObjectControlsLowerPressed = a_pressing;
		}
		else if (a_obj == m_sliderVehicleSpeed.gameObject)
		{
			m_sliderVehicleSpeedBtnPressed = a_pressing;
		}
		else if (a_obj == m_sliderVehicleSpeedBtn.gameObject)
		{
			m_sliderVehicleSpeedBtnPressed = a_pressing;
		}
	}

	//Called when a button is pressed
	void OnClick(GameObject a_obj)
	{
		if (Instance != this)
        {
        	return;
        }

		// Only the pause button sets this. Any other click ends with timeScale back at 1, so every
		// click apart from pause resumes the game.
		bool pauseGame = false;

		if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
		
		if (HelpSystem.Instance && HelpSystem.Instance.IsActive() == true)
        {
			HelpSystem.Instance.Show(a_obj);
		}

		if(StatsController.Instance)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			// Logs the clicked button's GameObject name as the parameter of the "Game Menu" event.
			dict.Add("OnClick", a_obj.name);
			
			StatsController.Instance.LogEventWithParameters("Game Menu", dict);
		}

		// Buttons are matched by GameObject identity in the chain below, and the first match wins.
		if(a_obj == m_btnHeaderHome.gameObject)
		{
			ChangePanel(PanelStatus.HOME);
			SetInputStatus(InputStatus.HOME);
			SetFocusForHeaderSprite(a_obj);
		}
		else if(a_obj == m_btnHeaderPause.gameObject)
		{
			SetInputStatus(InputStatus.PAUSE);
			SetFocusForHeaderSprite(a_obj);
			pauseGame = true;
		}
		else if(a_obj == m_btnHeaderCamera.gameObject)
		{
			OpenCamera();
		}
		else if(a_obj == m_btnOptionsClose.gameObject)
		{
			ChangePanel(PanelStatus.HEADER);
		}
		else if (a_obj == m_btnCameraMove.gameObject)
		{
		}
		else if(a_obj == m_btnHelp.gameObject)
		{
			if(HelpSystem.Instance)
			{
				if(HelpSystem.Instance.IsActive())
				{
					ActivateHelp(false);
				}
				else
				{
					ActivateHelp(true);
				}
			}
		}		
		else if(a_obj == m_btnCoins.gameObject)
		{
			if(m_panelCoins)
			{
				m_panelCoins.Show();
			}
		}
		else if(a_obj == m_btnFreeCoins.gameObject)
		{
			if(ConstantObj.Instance)
			{
				if(ConstantObj.Instance.IsConnectedToInternet() == true)
				{
					if(AdvertController.Instance)
					{
						AdvertController.Instance.ShowOfferWall();
					}
				}
				else if(Notification.Instance)
				{
					Notification.Instance.Show("You need an internet connection to get FREE coins!", Notification.NotificationStatus.ERROR, 4f, false, false);
				}
			}
		}
		else if(a_obj == m_btnHelpClose.gameObject)
		{
			if(m_panelHelp)
			{
				m_panelHelp.Hide(true);
			}
		}
		else if (a_obj == m_btnCameraZoom.gameObject)
		{
		}
		else if (a_obj == m_objectPlaceGotoCategory.gameObject)
		{
			// Jumps to the object list category of the prefab being placed, preferring the list
			// prefab over a picked one.
			if (m_objToPlacePrefab)
			{
				OpenCategoryListing(m_objToPlacePrefab);
			}
			else if (m_pickedObjToPlacePrefab)
			{
				OpenCategoryListing(m_pickedObjToPlacePrefab);
			}
		}
		else if(a_obj == m_btnTrackAdd.gameObject)
		{
			// The delay keeps this tap from also adding a track point. The spline is forced open
			// so new points extend it rather than close it.
			SetInputStateDelay(InputStatus.TRACK_ADD);

			SetFocusForTrackSprite(m_btnTrackAdd.gameObject);

			CloseSpline(true);
		}
		else if (a_obj == m_btnTrackInsert.gameObject)
		{
			SetInputStateDelay(InputStatus.TRACK_INSERT);

			SetFocusForTrackSprite(m_btnTrackInsert.gameObject);
		}
		else if (a_obj == m_btnTrackDelete.gameObject)
		{
			SetInputStatus(InputStatus.TRACK_DELETE);

			SetFocusForTrackSprite(m_btnTrackDelete.gameObject);
		}
		else if (a_obj == m_btnTrackMove.gameObject)
		{
			SetInputStatus(InputStatus.TRACK_MOVE);

			SetFocusForTrackSprite(m_btnTrackMove.gameObject);
		}
		else if (a_obj == m_btnTrackCloseSpline.gameObject)
		{
			CloseSpline();
		}
		else if(a_obj == m_btnHeaderObjects.gameObject)
		{
			OpenObjectControls();
		}
		else if(a_obj == m_btnObjectControlsToGround.gameObject)
		{
			SetInputStatus(InputStatus.OBJECTS_GROUND);
		}
		else if (a_obj == m_btnObjectControlsAdd.gameObject)
		{
			OpenObjects();
		}
		else if (a_obj == m_btnObjectControlsDelete.gameObject)
		{
			// Any click on delete arms the delete tool, whether or not an object is selected.
			SetInputStatus(InputStatus.OBJECTS_DELETE);
			// A selected object is deleted only once the player confirms.
			if (m_selectedObject)
			{
				ChangePanel(PanelStatus.OBJECT_DELETE);
			}
		}
		else if (a_obj == m_btnObjectControlsMove.gameObject)
		{
			SetInputStatus(InputStatus.OBJECTS_MOVE);
		}
		else if (a_obj == m_btnObjectControlsSelect.gameObject)
		{
			SetInputStatus(InputStatus.OBJECTS_SELECT);
		}
		else if (a_obj == m_btnObjectControlsRotate.gameObject)
		{
			// Resets the selected object's rotation before the rotate tool is armed. A plain
			// GameObject is set to 90 degrees about Y instead.
			if(m_selectedObject)
			{
				if(m_selectedObject.GetComponent<ObjectBase>())
				{
				m_selectedObject.GetComponent<ObjectBase>().ResetRotation();
				}
				else
				{
				m_selectedObject.transform.rotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
				}
			}
			SetInputStatus(InputStatus.OBJECTS_ROTATE);
		}
		else if (a_obj == m_btnObjectControlsScale.gameObject)
		{
			SetInputStatus(InputStatus.OBJECTS_SCALE);
		}
		else if (a_obj == m_btnObjectControlsAdvancedOptions.gameObject)
		{
			if(ObjectAdvancedOptions.Instance)
			{
				ObjectAdvancedOptions.Instance.ToggleDisplay();
			}
		}
		else if (a_obj == m_btnObjectControlsRandomScale.gameObject)
		{
			SetRandomScale(!m_randomScale);
		}
		else if (a_obj == m_btnObjectControlsRandomRotate.gameObject)
		{
			SetRandomRotate(!m_randomRotate);
		}
		else if (a_obj == m_btnObjectControlsSnapRotate.gameObject)
		{
			SetSnapRotate(!m_snapRotate);
		}
		else if (a_obj == m_btnObjectControlsClone.gameObject)
		{
			// The clone copies the selected object in place. Its rigidbody is removed and it is
			// registered with scale and rotation randomisation switched off, so it keeps the
			// source's transform. Copies without an ObjectBase are destroyed.
			if (m_selectedObject)
			{
				GameObject obj = Instantiate(m_selectedObject) as GameObject;

				if (obj)
				{
					if (obj.GetComponent<ObjectBase>())
					{
						obj.GetComponent<ObjectBase>().RemoveRigidbody();

						RegisterObject(obj.GetComponent<ObjectBase>(), false, true, true, false);
					}
					else
					{
						Destroy(obj);
					}
				}
			}
		}
		else if(a_obj == m_btnObjectControlsStack.gameObject)
		{
			SetStackObjects(!m_stackObjects);
		}
		else if(a_obj == m_btnObjectControlsPicker.gameObject)
		{
			SetInputStatus(InputStatus.OBJECTS_PICKER);
		}
		else if (a_obj == m_btnObjectControlsDynamic.gameObject)
		{
			// Toggles the object's physics by adding or removing its rigidbody, then refreshes the
			// controls two frames later.
			if (m_selectedObject && m_selectedObject.GetComponent<ObjectBase>())
			{
				ObjectBase obj = m_selectedObject.GetComponent<ObjectBase>();

				if (obj.GetRigidbody())
				{
					obj.RemoveRigidbody();
				} 
				else
				{
					obj.AddRigidbody();
				}

				StartCoroutine(DelayActivateObjectControlDynamics());
			}
		}
		else if(a_obj == m_btnHeaderTrack.gameObject)
		{
			OpenTrack();
		}
		else if(a_obj == m_btnHeaderVehicles.gameObject)
		{
			// Vehicles need a track with at least one control point and a spline length of at
			// least m_minimumTrackLength. With a minimum of 30, a 25 m track shows the "Need 30
			// meters" error.
			if(mSpline.ControlPoints.Count <= 0)
			{
				if (Notification.Instance)
				{
					Notification.Instance.Show("Need track to use the Vehicle options", Notification.NotificationStatus.ERROR, -1f);
				}
			}
			else if(mSpline.Length < m_minimumTrackLength)
			{
				if (Notification.Instance)
				{
					Notification.Instance.Show("Need " + m_minimumTrackLength + " meters of track to use the Vehicle options", Notification.NotificationStatus.ERROR, -1f);
				}
			}
			else
			{
				OpenVehicles();
			}
		}
		else if(a_obj == m_btnVehicleClose.gameObject)
		{
			// Outside the driving view, close returns to camera mode. Inside it, close restores
			// the controls panel.
			if(m_currentPanelStatus != PanelStatus.VEHICLES_CONTROLS)
			{
				OpenCamera();
			}
			else
			{
				OpenVehicleControls();
			}
		}
		else if(a_obj == m_btnVehicleAdd.gameObject)
		{
			// Swaps the driving controls for the vehicle list while staying in the driving panel
			// state, so vehicles are kept.
			if(m_currentPanelStatus == PanelStatus.VEHICLES_CONTROLS)
			{
				SetInputStatus(InputStatus.VEHICLES_GO);

				if(m_panelVehicles)
				{
					m_panelVehicles.Show();
				}
				if(m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelHeaderCoins)
				{
					m_panelHeaderCoins.Show();
				}
			}
		}
		else if(a_obj == m_btnVehicleSwitchDir.gameObject)
		{
			SetInputStatus(InputStatus.VEHICLES_GO);

			if(m_selectedVehicle)
			{
				// Walks up GetParent links to the root vehicle, because the direction switch is
				// applied to the root's follow script.
				ObjectVehicle parentVehicle = m_selectedVehicle;

				while(parentVehicle.GetParent())
				{
					parentVehicle = parentVehicle.GetParent();
				}

				if(parentVehicle.m_followScript && parentVehicle.HasCrashed() == false)
				{
					parentVehicle.SwitchDirections(!parentVehicle.m_followScript.Forward);
				}
			}
		}
		else if(a_obj == m_btnVehicleNext.gameObject)
		{
			// Picks the next uncrashed vehicle, wrapping at Count and stepping over at most Count
			// crashed ones. Example with three vehicles and the cursor at 1: if vehicle 1 has
			// crashed and 2 has not, vehicle 2 is selected, the cursor becomes 3, and the next
			// click wraps to 0.
			if(m_activeVehicles.Count > 0)
			{
				if(m_nextVehicleIndex >= m_activeVehicles.Count)
				{
					m_nextVehicleIndex = 0;
				}

				ObjectVehicle vehicleObj = m_activeVehicles[m_nextVehicleIndex] as ObjectVehicle;

				int failSafe = 0;

				while (vehicleObj && vehicleObj.HasCrashed() == true && failSafe < m_activeVehicles.Count)
				{
					m_nextVehicleIndex++;
					
					if(m_nextVehicleIndex >= m_activeVehicles.Count)
					{
						m_nextVehicleIndex = 0;
					}
					
					vehicleObj = m_activeVehicles[m_nextVehicleIndex] as ObjectVehicle;

					failSafe++;
				}
			
	            	SetSelectedVehicle(vehicleObj, m_currentActiveCamera, false);
				vehicleObj.TapObject();
				
				m_nextVehicleIndex++;
            	}
		}
		else if(a_obj == m_btnVehicleCamera.gameObject)
		{
			SetInputStatus(InputStatus.VEHICLES_GO);

			if(m_selectedVehicle)
			{
				// Cycles the follow camera and skips the view already active. With SKY (2) active,
				// the index becomes 3 and shows MAP. With MAP active, 4 reaches MAX and wraps to
				// VEHICLE (1). With VEHICLE active, it becomes SKY again.
				m_btnVehicleCameraIndex++;
				
				if (m_btnVehicleCameraIndex == (int)m_currentActiveCamera)
                    {
					m_btnVehicleCameraIndex++;
				}

				if(m_btnVehicleCameraIndex >= (int)Cameras.MAX)
				{
					m_btnVehicleCameraIndex = (int)Cameras.VEHICLE;
				}

				if(m_btnVehicleCameraIndex == (int)Cameras.SKY)
				{
					m_selectedVehicle.AttachCamera(SkyCamera.Instance, ObjectVehicle.AttachmentPoints.SKY);
					SetFocusOnObject(m_focusedVehicle, m_btnVehicleSkyCamera.gameObject);
				}
				else if(m_btnVehicleCameraIndex == (int)Cameras.VEHICLE)
				{
					m_selectedVehicle.AttachCamera(VehicleCamera.Instance, ObjectVehicle.AttachmentPoints.FORWARD);
					SetFocusOnObject(m_focusedVehicle, m_btnVehicleVehicleCamera.gameObject);
				}
				else if(m_btnVehicleCameraIndex == (int)Cameras.MAP)
				{
					EnableMapCamera();
				}
			}
		}
		else if(a_obj == m_btnVehicleDelete.gameObject)
		{
			SetInputStatus(InputStatus.VEHICLES_DELETE);
		}
		else if(a_obj == m_btnVehicleCrash.gameObject)
		{
			if(m_selectedVehicle)
			{
				// Toggles whether the selected vehicle can crash, and shows the focus ring when
				// crashing is on.
				if(m_selectedVehicle.CanCrash() == true)
				{
					m_selectedVehicle.SetCanCrash(false, true);
					SetFocusOnObject(m_focusedVehicleCrash , null);
				}
				else
				{
					m_selectedVehicle.SetCanCrash(true, true);
					SetFocusOnObject(m_focusedVehicleCrash , m_btnVehicleCrash.gameObject);
				}
			}
		}
		else if(a_obj == m_btnVehicleDifVehicle.gameObject)
		{
			// Raises edit mode, then opens camera mode. That panel change ends driving and
			// destroys all vehicles.
			processEditMode.Invoke(true);
			OpenCamera();
		}
		else if(a_obj == m_btnVehicleGo.gameObject)
		{
		}
		else if(a_obj == m_btnVehicleSkyCamera.gameObject)
		{
			SetInputStatus(InputStatus.VEHICLES_GO);

			if(m_selectedVehicle)
			{
				m_selectedVehicle.AttachCamera(SkyCamera.Instance, ObjectVehicle.AttachmentPoints.SKY);
				SetFocusOnObject(m_focusedVehicle, m_btnVehicleSkyCamera.gameObject);
			}
		}
		else if(a_obj == m_btnVehicleMapCamera.gameObject)
		{
			EnableMapCamera();
		}
		else if(a_obj == m_btnVehicleVehicleCamera.gameObject)
		{
			SetInputStatus(InputStatus.VEHICLES_GO);

			if(m_selectedVehicle)
			{
				m_selectedVehicle.AttachCamera(VehicleCamera.Instance, ObjectVehicle.AttachmentPoints.FORWARD);
				SetFocusOnObject(m_focusedVehicle, m_btnVehicleVehicleCamera.gameObject);
			}
		}
		else if(a_obj == m_btnVehicleStop.gameObject)
		{
		}
		else if (a_obj == m_btnHomeExit.gameObject)
		{
			Quit();
		}
		else if (a_obj == m_btnHomeSave.gameObject)
        {
			// Before saving, forces daytime and sun, logs counts, and clears the selection so the
			// highlight material is replaced with the object's own before the write. The saving
			// panel stays until HandleLevelSerializerProgress reports completion.
			if(ConstantObj.Instance)
			{
				if(WeatherSystem.Instance)
				{
					WeatherSystem.Instance.EnableWeather(WeatherSystem.Instance.GetWeatherStatus(), WeatherSystem.TimeOfDay.DAY);
				}
				SetWeatherStatus(WeatherSystem.Weather.SUN);

				RecordSaveStats();
			
				SetSelectedObject(null);
				ChangePanel(PanelStatus.SAVING);
				ConstantObj.Instance.SaveCurrentBuild(ConstantObj.Instance.GetCurrentBuild().IsLocal());
			}
		}
		else if (a_obj == m_btnHomeDelete.gameObject)
		{
			ChangePanel(PanelStatus.RESTART);
		}
		else if (a_obj == m_btnHomeOptions.gameObject)
		{
			ChangePanel(PanelStatus.OPTIONS);
		}
		else if (a_obj == m_btnHomeRestore.gameObject)
		{
			ChangePanel(PanelStatus.SAVE_ON_RESTORE);
		}
		else if (a_obj == m_btnHomeResume.gameObject)
		{
			ChangePanel(PanelStatus.HEADER);
		}
		else if (a_obj == m_btnRestartYes.gameObject)
		{
			// Restarts the current build without any further confirmation.
			ConstantObj.Instance.RestartCurrentBuild();
		}
		else if (a_obj == m_btnRestartNo.gameObject)
		{
			ChangePanel(PanelStatus.HEADER);
		}
		else if (a_obj == m_btnObjectDeleteYes.gameObject)
		{
			// Deletes through Kill, so vehicles and objects also leave their registries, then
			// returns to the object controls with the select tool.
			if(m_selectedObject)
			{
				Kill(m_selectedObject);
			}

			SetInputStatus(InputStatus.OBJECTS_SELECT);
			ChangePanel(PanelStatus.OBJECT_CONTROLS);
		}
		else if (a_obj == m_btnObjectDeleteNo.gameObject)
		{
			SetInputStatus(InputStatus.OBJECTS_SELECT);
			ChangePanel(PanelStatus.OBJECT_CONTROLS);
		}
		else if(a_obj == m_btnTryObjectYes.gameObject)
		{
			// With no free tries left, Yes buys more tries. Otherwise it starts trial placement of
			// the offered object, spends one free use and refreshes the label.
			if(m_buyMoreTrys == true)
			{
				if(PurchaseController.Instance)
				{
					PurchaseController.Instance.Purchase(PurchaseController.PackID.MORE_TRIES_USE, true, PurchaseController.Instance.m_productIDMoreTriesUseCost);
				}
			}
			else
			{
				if (m_prefabToTryObject)
				{
					if(StatsController.Instance)
					{
						Dictionary<string, string> dict = new Dictionary<string, string>();
						dict.Add("Try", m_prefabToTryObject.m_name);
						
						StatsController.Instance.LogEventWithParameters("Objects", dict);
					}

					SetObjectToPlace(m_prefabToTryObject, m_prefabToTryObjectListItemObj, true);
				}

				if(PurchaseController.Instance)
				{
					PurchaseController.Instance.UseFreeTrialUseObjects();
					SetObjectTryLabel();
				}
			}

			if(m_panelTryObject)
			{
				m_panelTryObject.Hide(true);
			}
		}
		else if(a_obj == m_btnTryObjectUnlockWithVC.gameObject)
		{
			// With enough coins, UnlockItem unlocks, charges and places the object over several
			// frames. Otherwise the buy-coins finger and a shortage message are shown. The panel
			// hides in both cases.
			if(ConstantObj.Instance && PurchaseController.Instance && m_prefabToTryObject)
			{
				if(ConstantObj.Instance.CanPurchase(m_prefabToTryObject.m_VCAmount) == true)
				{
					StartCoroutine(UnlockItem());
				}
				else
				{
					if(m_tryObjectBuyCoinsFingerPointer)
					{
						m_tryObjectBuyCoinsFingerPointer.gameObject.SetActive(true);
					}

					if(Notification.Instance)
					{
						// The format groups thousands: 12500 becomes "12,500", and 0 still prints
						// "0" because of the trailing 0 placeholder.
						Notification.Instance.Show("You need " + string.Format("{0:###,###,##0}", m_prefabToTryObject.m_VCAmount) + " coins to unlock the " + m_prefabToTryObject.m_name, Notification.NotificationStatus.ERROR, 3, false, true);
					}

					if(StatsController.Instance)
					{
						Dictionary<string, string> dict = new Dictionary<string, string>();
						dict.Add("Unlock with VC Failed", m_prefabToTryObject.m_name);
						
						StatsController.Instance.LogEventWithParameters("Objects", dict);
					}
				}
			}

			if(m_panelTryObject)
			{
				m_panelTryObject.Hide(true);
			}
		}
		else if(a_obj == m_btnTryObjectBuy.gameObject)
		{
			if(PurchaseController.Instance && m_prefabToTryObject)
			{
				PurchaseController.Instance.ShowPack(m_prefabToTryObject.m_packID);
			}

			if(m_panelTryObject)
			{
				m_panelTryObject.Hide(true);
			}
		}
		else if(a_obj == m_btnTryObjectNo.gameObject)
		{
			if(m_prefabToTryObject)
			{
				if(StatsController.Instance)
				{
					Dictionary<string, string> dict = new Dictionary<string, string>();
					dict.Add("Dont Try", m_prefabToTryObject.m_name);
						
					StatsController.Instance.LogEventWithParameters("Objects", dict);
				}
			}

			if(m_panelTryObject)
			{
				m_panelTryObject.Hide(true);
			}
		}
		else if(a_obj == m_btnTryVehicleUnlockWithVC.gameObject)
		{
			// Like the object unlock, but a successful unlock also spawns the vehicle, and the
			// coins panel is kept open on failure.
			if(ConstantObj.Instance && PurchaseController.Instance && m_prefabToTryObject)
			{
				if(ConstantObj.Instance.CanPurchase(m_prefabToTryObject.m_VCAmount) == true)
				{
					StartCoroutine(UnlockVehicle());
					HideTryVehiclePanel(true);
				}
				else
				{
					if(m_tryObjectBuyCoinsFingerPointer)
					{
						m_tryObjectBuyCoinsFingerPointer.gameObject.SetActive(true);
					}

					if(Notification.Instance)
					{
						Notification.Instance.Show("You need " + string.Format("{0:###,###,##0}", m_prefabToTryObject.m_VCAmount) + " coins to unlock the " + m_prefabToTryObject.m_name, Notification.NotificationStatus.ERROR, 3, false, true);
					}

					if(StatsController.Instance)
					{
						Dictionary<string, string> dict = new Dictionary<string, string>();
						dict.Add("Unlock with VC Failed", m_prefabToTryObject.m_name);
						
						StatsController.Instance.LogEventWithParameters("Vehicles", dict);
					}

					HideTryVehiclePanel(false);
				}
			}
		}
		else if(a_obj == m_btnTryVehicleIncentive.gameObject)
		{
			if(AdvertController.Instance)
			{
				AdvertController.Instance.ShowTapJoyEvent("vehicle_incentive");
			}
		}
		else if(a_obj == m_btnTryVehicleBuy.gameObject)
		{
			if(PurchaseController.Instance && m_prefabToTryObject)
			{
				PurchaseController.Instance.ShowPack(m_prefabToTryObject.m_packID);
			}

			HideTryVehiclePanel(false);
		}
		else if(a_obj == m_btnTryVehicleNo.gameObject)
		{
			if(m_prefabToTryObject)
			{
				if(StatsController.Instance)
				{
					Dictionary<string, string> dict = new Dictionary<string, string>();
					dict.Add("Dont Try", m_prefabToTryObject.m_name);
						
					StatsController.Instance.LogEventWithParameters("Vehicles", dict);
				}
			}

			// While a notification is on screen the coins panel stays visible, otherwise it hides
			// along with the try panel.
			if(Notification.Instance)
			{
				if(Notification.Instance.IsShowing())
				{
					HideTryVehiclePanel(false);
				}
				else
				{
					HideTryVehiclePanel(true);
				}
			}
		}
		else if(a_obj == m_btnSaveOnExitYes.gameObject)
		{
			// Saves with the same daytime and sun reset as the home save button, then leaves for
			// the menu scene right away.
			if(ConstantObj.Instance)
			{
				if(WeatherSystem.Instance)
				{
					WeatherSystem.Instance.EnableWeather(WeatherSystem.Instance.GetWeatherStatus(), WeatherSystem.TimeOfDay.DAY);
				}
				SetWeatherStatus(WeatherSystem.Weather.SUN);

				RecordSaveStats();

				SetSelectedObject(null);
				ConstantObj.Instance.SaveCurrentBuild(ConstantObj.Instance.GetCurrentBuild().IsLocal());
				Exit();
			}
		}
		else if(a_obj == m_btnSaveOnExitNo.gameObject)
		{
			Exit();
		}
		else if(a_obj == m_btnSaveOnRestoreYes.gameObject)
		{
			if(ConstantObj.Instance)
			{
				// Reloads the saved build, dropping unsaved changes.
				ConstantObj.Instance.LoadCurrentBuild(false, false);
			}
		}
		else if(a_obj == m_btnSaveOnRestoreNo.gameObject)
		{
			OpenCamera();
		}
		else if (a_obj == m_btnObjectsClose.gameObject)
		{
			SetInputStatus(InputStatus.OBJECTS_SELECT);
			ChangePanel(PanelStatus.OBJECT_CONTROLS);
		}
		else if (a_obj == m_btnObjectsBack.gameObject)
		{
			ResetListItemsForObjectList();
		}
		else if (a_obj == m_btnHeaderWeather.gameObject)
        {
			SetInputStatus(InputStatus.NONE);
			ChangePanel(PanelStatus.WEATHER);
			SetFocusForHeaderSprite(a_obj);
		}
		else if(a_obj == m_btnWeatherDayNight.gameObject)
		{
			// Flips between day and night, keeping the current weather, then updates the icon from
			// the weather system's new state.
			if(WeatherSystem.Instance.GetTimeOfDayStatus() == WeatherSystem.TimeOfDay.DAY)
			{
				WeatherSystem.Instance.EnableWeather(WeatherSystem.Instance.GetWeatherStatus(), WeatherSystem.TimeOfDay.NIGHT);
			}
			else
			{
				WeatherSystem.Instance.EnableWeather(WeatherSystem.Instance.GetWeatherStatus(), WeatherSystem.TimeOfDay.DAY);
			}

			SetTimeOfDay(WeatherSystem.Instance.GetTimeOfDayStatus());
		}
		else if(a_obj == m_btnWeatherRain.gameObject)
		{
			SetWeatherStatus(WeatherSystem.Weather.RAIN);
		}
		else if(a_obj == m_btnWeatherSnow.gameObject)
		{
			SetWeatherStatus(WeatherSystem.Weather.SNOW);
		}
		else if(a_obj == m_btnWeatherStorm.gameObject)
		{
			SetWeatherStatus(WeatherSystem.Weather.STORM);
		}
		else if(a_obj == m_btnWeatherSun.gameObject)
		{
			SetWeatherStatus(WeatherSystem.Weather.SUN);
		}

		// Only the pause button freezes time. Every other click sets the scale back to 1.
		if(pauseGame == true)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
	}

	public void VideoWatched()
	{
		if(m_labelTryVehicleIncentive)
		{
			m_labelTryVehicleIncentive.text = "Watch another video to earn more coins?";
		}
	}

	/// <summary>
	/// Sets the vehicle camera icon for any camera except BUILD. MAP (3) uses entry 2, and an index
	/// past the array end is ignored.
	/// </summary>
	private void DetermineVehicleCameraSprite()
	{
		if(m_currentActiveCamera != Cameras.BUILD)
		{
			int cameraButtonSpriteIndex = (int)m_currentActiveCamera - 1;

			if(m_btnVehicleCameraIcon && cameraButtonSpriteIndex < m_btnVehicleCameraSprites.Length)
			{
				m_btnVehicleCameraIcon.spriteName = m_btnVehicleCameraSprites[cameraButtonSpriteIndex];
			}
		}
	}

	/// <summary>
	/// Rewrites the Yes label from the free trial count. A count of 2 appends "2 free tries
	/// remain." and a count of 1 appends "1 free try remains." With no tries left, the label offers
	/// more tries for coins and the purchase mode is set.
	/// </summary>
	private void SetObjectTryLabel()
	{
		if(PurchaseController.Instance)
		{
			if(PurchaseController.Instance.HasFreeTrialUseObjectsLeft() == false)
			{
				if(m_labelTryObjectYes)
				{
					m_labelTryObjectYes.text = "Get more tries for " + PurchaseController.Instance.m_productIDMoreTriesUseCost + " coins.";
				}
				m_buyMoreTrys = true;
			}
			else
			{
				int triesLeft = PurchaseController.Instance.GetFreeTrialUseObjects();

				if(triesLeft > 1)
				{
					m_labelTryObjectYes.text = m_labelTryObjectYesOriginalText + " " + triesLeft + " free tries remain.";
				}
				else
				{
					m_labelTryObjectYes.text = m_labelTryObjectYesOriginalText + " " + triesLeft + " free try remains.";
				}
				m_buyMoreTrys = false;
			}
		}
	}

	/// <summary>
	/// Hides the header coins panel after a_delay seconds.
	/// </summary>
	public void HideCoinsPanel(float a_delay = 0)
	{
		StartCoroutine(ProcessHideCoinsPanel(a_delay));
	}

	IEnumerator ProcessHideCoinsPanel(float a_delay = 0)
	{
		yield return new WaitForSeconds(a_delay);

		// The panel hides only if the driving controls are still open when the delay ends.
		if(m_currentPanelStatus == PanelStatus.VEHICLES_CONTROLS)
		{
			if(m_panelHeaderCoins)
			{
				m_panelHeaderCoins.Hide(true);
			}
		}
	}

	public void ShowCoinsPanel()
	{
		if(m_panelHeaderCoins)
		{
			m_panelHeaderCoins.Show();
		}
	}

	/// <summary>
	/// Closes the try-vehicle panel, optionally hiding the coins panel after the given delay.
	/// </summary>
	private void HideTryVehiclePanel(bool a_hideCoinsPanel = true, float a_delay = 0)
	{
		if(a_hideCoinsPanel)
		{
			HideCoinsPanel(a_delay);
		}

		if(m_panelTryVehicle)
		{
			m_panelTryVehicle.Hide(true);
		}
	}

	/// <summary>
	/// Shows the buy-coins finger and a five-second message naming the item and the coin amount it
	/// needs.
	/// </summary>
	public void DisplayInvalidPurchase(int a_coinAmount, string a_name)
	{
		if(m_tryObjectBuyCoinsFingerPointer)
		{
			m_tryObjectBuyCoinsFingerPointer.gameObject.SetActive(true);
		}

		if(Notification.Instance)
		{
			Notification.Instance.Show("You need " + string.Format("{0:###,###,##0}", a_coinAmount) + " coins to unlock the " + a_name, Notification.NotificationStatus.ERROR, 5, false, true);
		}
	}

	/// <summary>
	/// Stores the offered prefab and its list item for the Yes and unlock handlers, fills the
	/// unlock and view-pack labels, and shows the panel only when a prefab was given.
	/// </summary>
	public void ShowTryObjectPanel(ObjectBase a_objToTry, ListItemObject a_prefabToTryObjectListItemObj)
	{
		m_prefabToTryObject = a_objToTry;
		m_prefabToTryObjectListItemObj = a_prefabToTryObjectListItemObj;

		if(m_prefabToTryObject && m_labelTryObjectUnlockWithVC)
		{
			m_labelTryObjectUnlockWithVC.text = "Unlock " + m_prefabToTryObject.m_name + " with " + string.Format("{0:###,###,##0}", m_prefabToTryObject.m_VCAmount) + " coins."; 
		}

		if(m_labelTryObjectBuy && PurchaseController.Instance)
		{
			m_labelTryObjectBuy.text = "View " + PurchaseController.Instance.GetPackIDName(a_objToTry.m_packID);
		}		
		
		SetObjectTryLabel();

		if(m_panelTryObject && m_prefabToTryObject)
		{
			m_panelTryObject.Show();
		}
	}

	/// <summary>
	/// Same as the object version but for vehicles, and it also shows the coins panel.
	/// </summary>
	public void ShowTryVehiclePanel(ObjectBase a_objToTry, ListItemObject a_prefabToTryObjectListItemObj)
	{
		m_prefabToTryObject = a_objToTry;
		m_prefabToTryObjectListItemObj = a_prefabToTryObjectListItemObj;

		if(m_prefabToTryObject && m_labelTryVehicleUnlockWithVC)
		{
			m_labelTryVehicleUnlockWithVC.text = "Unlock " + m_prefabToTryObject.m_name + " with " + string.Format("{0:###,###,##0}", m_prefabToTryObject.m_VCAmount) + " coins."; 
		}

		if(m_labelTryVehicleBuy && PurchaseController.Instance)
		{
			m_labelTryVehicleBuy.text = "View " + PurchaseController.Instance.GetPackIDName(a_objToTry.m_packID);
		}
		
		if(m_panelTryVehicle && m_prefabToTryObject)
		{
			m_panelTryVehicle.Show();
		}

		ShowCoinsPanel();
	}

	/// <summary>
	/// Stops sound effects before loading the menu scene.
	/// </summary>
	private void Exit()
	{
		if(SoundManager.Instance)
		{
			SoundManager.Instance.StopAllSoundsFX();
		}
		ConstantObj.Instance.LoadLevel(ConstantObj.MenuSceneName, false);
	}

	/// <summary>
	/// Map view needs a selected vehicle as its target. Without one, only the tool changes.
	/// </summary>
	private void EnableMapCamera()
	{
		SetInputStatus(InputStatus.VEHICLES_GO);

		if(m_selectedVehicle)
		{
			if (MapCamera.Instance)
			{
				MapCamera.Instance.SetTarget(m_selectedVehicle.transform);
			}
			EnableCamera(Cameras.MAP);
			SetFocusOnObject(m_focusedVehicle, m_btnVehicleMapCamera.gameObject);
		}
	}

	/// <summary>
	/// Changes only the day or night icon. The weather system is switched by the callers.
	/// </summary>
	private void SetTimeOfDay(WeatherSystem.TimeOfDay a_timeOfDay)
	{
		if(!WeatherSystem.Instance)
		{
			return;
		}

		switch(a_timeOfDay)
		{
			case WeatherSystem.TimeOfDay.DAY:
				if(m_btnWeatherDayNightIcon)
				{
					m_btnWeatherDayNightIcon.spriteName = "icon_time_of_day_day";
				}
				break;
			case WeatherSystem.TimeOfDay.NIGHT:
				if(m_btnWeatherDayNightIcon)
				{
					m_btnWeatherDayNightIcon.spriteName = "icon_time_of_day_night";
				}				
				break;
		}
	}

	/// <summary>
	/// Opens the objects panel at each container whose object ID matches the given object. Each
	/// match adds that container's items to the list.
	/// </summary>
	public void OpenCategoryListing(ObjectBase a_obj)
	{
		for (int i = 0; i < m_containers.Length; i++)
		{
			if (a_obj.m_objectID == m_containers[i].GetObjectID())
			{
				SetInputStatus(InputStatus.OBJECTS_ADD);
				ChangePanel(PanelStatus.OBJECTS);
				m_containers[i].AddItemToObjectsList();
			}
		}
	}

	/// <summary>
	/// Logs registry sizes and the number of registered objects that currently have a rigidbody.
	/// </summary>
	private void RecordSaveStats()
	{
		if(StatsController.Instance)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("Activate Objs", m_activeObjects.Count.ToString());
			dict.Add("Activate Objs That Can Traverse", m_activeObjsThatCanTraverse.Count.ToString());
			dict.Add("Activate Road Objs That Allow Traverse", m_activeRoadObjsThatAllowTraverse.Count.ToString());
			
			int rigidbodyCount = 0;

			for (int i = 0; i < m_activeObjects.Count; i++)
			{
				ObjectBase obj = m_activeObjects[i] as ObjectBase;
				
				if(obj.GetRigidbody())
				{
					rigidbodyCount++;
				}
			}
			dict.Add("Activate Objs With Rigidbodies", rigidbodyCount.ToString());
			
			StatsController.Instance.LogEventWithParameters("On Save", dict);
		}
	}

	/// <summary>
	/// Unlocks, updates the list item, logs, deducts coins and finally places the object as a
	/// trial. The paired frame waits space these steps out over successive frames.
	/// </summary>
	IEnumerator UnlockItem()
	{
		PurchaseController.Instance.UnlockListItemObject(m_prefabToTryObject.m_id);

		yield return null;
		yield return null;
		
		if(m_prefabToTryObjectListItemObj)
		{
			m_prefabToTryObjectListItemObj.Unlock();
		}

		if(StatsController.Instance)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("Unlock with VC", m_prefabToTryObject.m_name);
						
			StatsController.Instance.LogEventWithParameters("Objects", dict);
		}

		yield return null;
		yield return null;

		ConstantObj.Instance.RemoveCurrency(m_prefabToTryObject.m_VCAmount);

		yield return null;

		SetObjectToPlace(m_prefabToTryObject, m_prefabToTryObjectListItemObj, true);
	}

	/// <summary>
	/// Same sequence as UnlockItem, but it ends by spawning the vehicle and registering it with
	/// focus, which selects it.
	/// </summary>
	IEnumerator UnlockVehicle()
	{
		PurchaseController.Instance.UnlockListItemObject(m_prefabToTryObject.m_id);

		yield return null;
		yield return null;

		if(m_prefabToTryObjectListItemObj)
		{
			m_prefabToTryObjectListItemObj.Unlock();
		}
		
		if(StatsController.Instance)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict.Add("Unlock with VC", m_prefabToTryObject.m_name);
						
			StatsController.Instance.LogEventWithParameters("Vehicles", dict);
		}

		yield return null;
		yield return null;

		ConstantObj.Instance.RemoveCurrency(m_prefabToTryObject.m_VCAmount);

		yield return null;

		//Spawn the vehicle
		ObjectVehicle vehicleObj = Instantiate(m_prefabToTryObject) as ObjectVehicle;
		Instance.RegisterVehicle(vehicleObj, true, false);
	}
	
	/// <summary>
	/// Exiting always asks whether to save first.
	/// </summary>
	public void Quit()
	{
		ChangePanel(PanelStatus.SAVE_ON_EXIT);
	}

	/// <summary>
	/// Moves the weather focus ring and switches the weather while keeping the current time of day.
	/// </summary>
	private void SetWeatherStatus(WeatherSystem.Weather a_status)
	{
		if(!WeatherSystem.Instance)
		{
			return;
		}

		switch(a_status)
		{
			case WeatherSystem.Weather.SUN:
				if(m_btnWeatherSun)
				{
					SetFocusOnObject(m_focusedWeatherSelect, m_btnWeatherSun.gameObject);
				}
				break;
			case WeatherSystem.Weather.RAIN:
				if(m_btnWeatherRain)
				{
					SetFocusOnObject(m_focusedWeatherSelect, m_btnWeatherRain.gameObject);
				}
				break;
			case WeatherSystem.Weather.STORM:
				if(m_btnWeatherStorm)
				{
					SetFocusOnObject(m_focusedWeatherSelect, m_btnWeatherStorm.gameObject);
				}
				break;
			case WeatherSystem.Weather.SNOW:
				if(m_btnWeatherSnow)
				{
					SetFocusOnObject(m_focusedWeatherSelect, m_btnWeatherSnow.gameObject);
				}
				break;
		}

		WeatherSystem.Instance.EnableWeather(a_status, WeatherSystem.Instance.GetTimeOfDayStatus());
	}

	/// <summary>
	/// Returns the rig of the camera last set by EnableCamera, or null for MAX.
	/// </summary>
	public GameObject GetActiveCamera()
	{
		switch(m_currentActiveCamera)
		{
			case Cameras.BUILD:
				return WorldCamera.Instance.gameObject;
			case Cameras.MAP:
				return MapCamera.Instance.gameObject;
			case Cameras.SKY:
				return SkyCamera.Instance.gameObject;
			case Cameras.VEHICLE:
				return VehicleCamera.Instance.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Returns the button that matches the active follow camera. BUILD and MAX fall back to the sky
	/// camera button.
	/// </summary>
	public GameObject GetActiveCameraBtn()
	{
		switch(m_currentActiveCamera)
		{
			case Cameras.MAP:
				return m_btnVehicleMapCamera.gameObject;
			case Cameras.SKY:
				return m_btnVehicleSkyCamera.gameObject;
			case Cameras.VEHICLE:
				return m_btnVehicleVehicleCamera.gameObject;
		}

		return m_btnVehicleSkyCamera.gameObject;
	}

	/// <summary>
	/// Stores the snap-rotate option and shows or hides its focus ring. The same pattern repeats
	/// for random scale, random rotate and stacking.
	/// </summary>
	private void SetSnapRotate(bool a_enabled)
	{
		m_snapRotate = a_enabled;

		if (m_snapRotate == true)
		{
			SetFocusOnObject(m_focusedObjectControlsSnapRotate, m_btnObjectControlsSnapRotate.gameObject);
		}
		else
		{
			SetFocusOnObject(m_focusedObjectControlsSnapRotate, null);
		}
	}

	private void SetRandomScale(bool a_enabled)
	{
		m_randomScale = a_enabled;

		if (m_randomScale == true)
		{
			SetFocusOnObject(m_focusedObjectControlsRandomScale, m_btnObjectControlsRandomScale.gameObject);
		}
		else
		{
			SetFocusOnObject(m_focusedObjectControlsRandomScale, null);
		}
	}

	private void SetRandomRotate(bool a_enabled)
	{
		m_randomRotate = a_enabled;

		if (m_randomRotate == true)
		{
			SetFocusOnObject(m_focusedObjectControlsRandomRotate, m_btnObjectControlsRandomRotate.gameObject);
		}
		else
		{
			SetFocusOnObject(m_focusedObjectControlsRandomRotate, null);
		}
	}
	
	/// <summary>
	/// Clears the selection, arms vehicle selection, opens the vehicle list and scrolls it back to
	/// the start.
	/// </summary>
	public void OpenVehicles()
	{
		SetSelectedObject(null);

		SetInputStatus(InputStatus.VEHICLES_SELECT);

		SetFocusForHeaderSprite(m_btnHeaderVehicles.gameObject);

		ChangePanel(PanelStatus.VEHICLES);

		if(m_scrollViewVehicles && m_scrollViewVehicles.horizontalScrollBar)
		{
		m_scrollViewVehicles.horizontalScrollBar.value = 0;
		m_scrollViewVehicles.UpdatePosition();
		}
	}

	/// <summary>
	/// Control points are added if needed. A closed track opens on the move tool and an open one on
	/// the add tool. Both use the delayed switch so the opening tap is ignored.
	/// </summary>
	public void OpenTrack()
	{
		if (mSpline)
		{
			mSpline.AddSplineControlPointsIfRequired(false, true);

			if(mSpline.Closed == true)
			{
				SetInputStateDelay(InputStatus.TRACK_MOVE);
				SetFocusForTrackSprite(m_btnTrackMove.gameObject);
			}
			else
			{
				SetInputStateDelay(InputStatus.TRACK_ADD);
				SetFocusForTrackSprite(m_btnTrackAdd.gameObject);
			}
		}
		else
		{
			SetInputStateDelay(InputStatus.TRACK_MOVE);
			SetFocusForTrackSprite(m_btnTrackMove.gameObject);
		}

		SetSelectedObject(null);

		SetFocusForHeaderSprite(m_btnHeaderTrack.gameObject);

		ChangePanel(PanelStatus.TRACK);
	}

	/// <summary>
	/// Returns from the vehicle list to the driving controls and hides the try-vehicle panel
	/// together with the coins panel.
	/// </summary>
	public void OpenVehicleControls()
	{
		SetInputStatus(InputStatus.VEHICLES_GO);

		if(m_panelVehicles)
		{
			m_panelVehicles.Hide(true);
		}
		if(m_panelVehicleControls)
		{
			m_panelVehicleControls.Show();
		}
		
		HideTryVehiclePanel();
	}

	/// <summary>
	/// Clearing the selection first restores the highlighted object's material before the panel
	/// change.
	/// </summary>
	public void OpenCamera()
	{
		SetSelectedObject(null);

		ChangePanel(PanelStatus.CAMERA);

		SetInputStatus(InputStatus.CAMERA_MOVE);

		SetFocusForHeaderSprite(m_btnHeaderCamera.gameObject);
	}

	public void OpenObjects()
	{
		SetInputStatus(InputStatus.OBJECTS_ADD);

		ChangePanel(PanelStatus.OBJECTS);

		ResetListItemsForObjectList();
	}

	public void OpenObjectControls()
	{
		SetInputStatus(InputStatus.OBJECTS_SELECT);

		SetFocusForHeaderSprite(m_btnHeaderObjects.gameObject);

		ChangePanel(PanelStatus.OBJECT_CONTROLS);
	}

	/// <summary>
	/// Toggles whether the track is closed, or forces it open when a_forceOpen is true. The spline
	/// is refreshed and the close ring follows the result.
	/// </summary>
	public void CloseSpline(bool a_forceOpen = false)
	{
		if(a_forceOpen)
		{
			mSpline.Closed = false;
		}
		else
		{
			mSpline.Closed = !mSpline.Closed;
		}

		mSpline.Refresh();

		if(mSpline.Closed == true)
		{
			SetFocusOnObject(m_focusedTrackCloseSpline, m_btnTrackCloseSpline.gameObject);
		}
		else
		{
			SetFocusOnObject(m_focusedTrackCloseSpline, null);
		}
	}

	private void SetStackObjects(bool a_enabled)
	{
		m_stackObjects = a_enabled;

		if (m_stackObjects == true)
		{
			SetFocusOnObject(m_focusedObjectControlsStack, m_btnObjectControlsStack.gameObject);
		}
		else
		{
			SetFocusOnObject(m_focusedObjectControlsStack, null);
		}
	}

	/// <summary>
	/// Holds the tool at NONE while the coroutine runs, so the tap that pressed the button is not
	/// treated as a world tap. The real tool arrives two frames later.
	/// </summary>
	private void SetInputStateDelay(InputStatus a_state)
	{
		m_previousInputStatus = m_currentInputStatus;
		m_currentInputStatus = GameController.InputStatus.NONE;
		StartCoroutine(ProcessSetInputState(a_state));
	}

	/// <summary>
	/// The first two frames delay the tool. The next two let it settle before the control point
	/// markers are shown for it.
	/// </summary>
	IEnumerator ProcessSetInputState(InputStatus a_state)
	{
		yield return null;
		yield return null;

		m_currentInputStatus = a_state;

		yield return null;
		yield return null;

		EnableSplineControlPoints();
	}

	/// <summary>
	/// Replaces the list contents with one category's items and shows the back button.
	/// </summary>
	public void AddItemsToObjectList(ListItemObject[] a_items)
	{
		ClearListItemsForObjectList();

		for (int i = 0; i < a_items.Length; i++)
		{
			ListItem item = a_items[i];
			AddItemsToObjectList(item);
		}

		ForceUpdateToObjectList();

		if (m_btnObjectsBack)
		{
			m_btnObjectsBack.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Removes from the last child each time. The loop ends once every child has been reparented
	/// out of the grid.
	/// </summary>
	private void ClearListItemsForObjectList()
	{
		while (m_scrollViewItemsGrid.transform.childCount > 0)
		{
			Transform lastChild = m_scrollViewItemsGrid.transform.GetChild(m_scrollViewItemsGrid.transform.childCount - 1);
			RemoveItemsFromObjectList(lastChild.gameObject);
		}
	}

	/// <summary>
	/// Shows the top-level category containers again and hides the back button.
	/// </summary>
	private void ResetListItemsForObjectList()
	{
		ClearListItemsForObjectList();

		for (int i = 0; i < m_containers.Length; i++)
		{
			ListItem item = m_containers[i];
			AddItemsToObjectList(item);
		}

		ForceUpdateToObjectList();

		if (m_btnObjectsBack)
		{
			m_btnObjectsBack.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Items are moved into the grid and wired to its scroll view. The grid is repositioned after
	/// each item unless a_refreshList is false.
	/// </summary>
	private void AddItemsToObjectList(ListItem a_item, bool a_refreshList = true)
	{
		if (m_scrollViewItemsGrid)
		{
			// Reparents through ConstantObj.AddChild, then points the item's drag handler at the
			// list's scroll view so dragging an item scrolls the list.
			ConstantObj.Instance.AddChild(m_scrollViewItemsGrid.gameObject, a_item.gameObject);
		}

		if (a_item.GetComponent<UIDragScrollView>())
		{
			a_item.GetComponent<UIDragScrollView>().scrollView = m_scrollViewItems;
		}

		m_scrollViewItems.ResetPosition();

		if (m_scrollViewItemsGrid && m_scrollBarItems && a_refreshList)
		{
			m_scrollViewItemsGrid.Reposition();
		}
	}

	/// <summary>
	/// Resets scrolling and repositions the grid once after a batch of items has been added.
	/// </summary>
	private void ForceUpdateToObjectList()
	{
		m_scrollViewItems.ResetPosition();

		if (m_scrollViewItemsGrid && m_scrollBarItems && m_scrollViewItems)
		{
			m_scrollViewItemsGrid.Reposition();
		}
	}

	/// <summary>
	/// Parks the item under the container parent and resets the grid and scroll bar to the start.
	/// </summary>
	private void RemoveItemsFromObjectList(GameObject a_item, bool a_refreshList = true)
	{
		if (m_containerParent)
		{
			a_item.transform.parent = m_containerParent;
			a_item.transform.position = m_containerParent.position;
		}

		if (m_scrollViewItemsGrid && m_scrollBarItems && a_refreshList)
		{
			m_scrollViewItemsGrid.Reposition();
			m_scrollViewItemsGrid.repositionNow = true;
			m_scrollBarItems.ForceUpdate();
			m_scrollBarItems.value = 0;
		}
	}

	/// <summary>
	/// Moves the header focus sprite onto the button, or hides it when the button is null.
	/// </summary>
	private void SetFocusForHeaderSprite(GameObject a_obj)
	{
		if (m_focusedHeaderSprite)
		{
			if (!a_obj)
			{
				m_focusedHeaderSprite.gameObject.SetActive(false);
				return;
			}

			m_focusedHeaderSprite.gameObject.SetActive(true);
			m_focusedHeaderSprite.transform.position = a_obj.transform.position;

			m_focusedHeaderSprite.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Besides moving the focus sprite, this sets marker visibility: every control point shows for
	/// the move and delete tools, and none otherwise.
	/// </summary>
	private void SetFocusForTrackSprite(GameObject a_obj)
	{
		if (m_focusedTrackSprite)
		{
			if (!a_obj)
			{
				m_focusedTrackSprite.gameObject.SetActive(false);
				return;
			}

			m_focusedTrackSprite.gameObject.SetActive(true);
			m_focusedTrackSprite.transform.position = a_obj.transform.position;

			m_focusedTrackSprite.gameObject.SetActive(true);
		}

		if(a_obj && (a_obj == m_btnTrackMove.gameObject || a_obj == m_btnTrackDelete.gameObject))
		{
			mSpline.EnableSplineControlPoints(true);
		}
		else
		{
			mSpline.EnableSplineControlPoints(false);
		}
	}

	/// <summary>
	/// Parents the focus sprite to the button so it follows the button. A null button hides the
	/// sprite.
	/// </summary>
	private void SetFocusOnObject(UISprite a_focusSprite, GameObject a_obj)
	{
		if (a_focusSprite)
		{
			if (!a_obj)
			{
				a_focusSprite.gameObject.SetActive(false);
				return;
			}

			a_focusSprite.gameObject.SetActive(true);
			a_focusSprite.transform.position = a_obj.transform.position;
			a_focusSprite.transform.parent = a_obj.transform;

			a_focusSprite.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Records the panel and shows its group while hiding the others. Afterwards it shows the
	/// editor markings, enters build mode and destroys every vehicle, unless the driving controls
	/// opened. VEHICLES_CONTROLS is the only case that turns these three off, so opening any other
	/// panel removes all vehicles.
	/// </summary>
	private void ChangePanel(PanelStatus a_status)
	{
		m_currentPanelStatus = a_status;

		// Control point markers stay visible only when a track tool is active.
		if (m_currentInputStatus != InputStatus.TRACK_MOVE 
			&& m_currentInputStatus != InputStatus.TRACK_ADD 
			&& m_currentInputStatus != InputStatus.TRACK_DELETE
			&& m_currentInputStatus != InputStatus.TRACK_INSERT)
		{
			mSpline.EnableSplineControlPoints(false);
		}

		bool destroyVehicles = true;
		bool showMarkings = true;
		bool setupBuildMode = true;

		switch (m_currentPanelStatus)
		{
			case PanelStatus.HEADER:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				
				break;
			case PanelStatus.HOME:
				HeaderPanel(true, false);

				if (m_panelHome)
				{
					m_panelHome.Show();
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.SAVING:
				HeaderPanel(true, false);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelSaving)
				{
					m_panelSaving.m_label.text = "Saving in progress ...";
					m_panelSaving.Show();
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.RESTART:
				HeaderPanel(true, false);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Show();
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.OBJECTS:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Show();
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.SAVE_ON_EXIT:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Show();
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.SAVE_ON_RESTORE:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Show();
				}
				break;
			case PanelStatus.CAMERA:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.OBJECT_CONTROLS:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Show();
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}

				// Re-applies the four option toggles so their focus rings match the stored values
				// whenever the panel opens.
				SetRandomScale(m_randomScale);
				SetRandomRotate(m_randomRotate);
				SetStackObjects(m_stackObjects);
				SetSnapRotate(m_snapRotate);

				break;
			case PanelStatus.OBJECT_DELETE:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Show();
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.TRACK:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Show();
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.VEHICLES:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Show();
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.VEHICLES_CONTROLS:
				// The header group is hidden while driving, and help is closed as well.
				HeaderPanel(false, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Show();
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				if(m_panelHelp)
				{
					m_panelHelp.Hide(true);
				}

				// The driving view starts on the go tool with no selected object.
				SetInputStatus(InputStatus.VEHICLES_GO);
				SetSelectedObject(null);

				showMarkings = false;
				setupBuildMode = false;
				destroyVehicles = false;
				
				// Raised with false as the driving view opens.
				processEditMode.Invoke(false);

				if(m_scrollViewVehiclesControls && m_scrollViewVehiclesControls.horizontalScrollBar)
				{
				m_scrollViewVehiclesControls.horizontalScrollBar.value = 0;
				m_scrollViewVehiclesControls.UpdatePosition();
				}
				break;
			case PanelStatus.WEATHER:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Show();
				}
				if(m_panelOptions)
				{
					m_panelOptions.Hide(true);
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
			case PanelStatus.OPTIONS:
				HeaderPanel(true, true);

				if (m_panelHome)
				{
					m_panelHome.Hide(true);
				}
				if (m_panelRestart)
				{
					m_panelRestart.Hide(true);
				}
				if (m_panelObjects)
				{
					m_panelObjects.Hide(true);
				}
				if (m_panelSaveOnExit)
				{
					m_panelSaveOnExit.Hide(true);
				}
				if (m_panelCamera)
				{
					m_panelCamera.Hide(true);
				}
				if (m_panelObjectControls)
				{
					m_panelObjectControls.Hide(true);
				}
				if (m_panelObjectDelete)
				{
					m_panelObjectDelete.Hide(true);
				}
				if (m_panelTrack)
				{
					m_panelTrack.Hide(true);
				}
				if (m_panelVehicles)
				{
					m_panelVehicles.Hide(true);
				}
				if (m_panelVehicleControls)
				{
					m_panelVehicleControls.Hide(true);
				}
				if(m_panelWeather)
				{
					m_panelWeather.Hide(true);
				}
				if(m_panelOptions)
				{
					m_panelOptions.Show();
				}
				if(m_panelSaveOnRestore)
				{
					m_panelSaveOnRestore.Hide(true);
				}
				break;
		}

		ShowEditorMarkings(showMarkings);

		// Build mode stops the selected vehicle's engine, returns to the build camera and plays
		// the building music. The driving view plays the driving music instead.
		if(setupBuildMode)
		{
			if(m_selectedVehicle)
			{
				m_selectedVehicle.StopVehicleEngine();
			}

			EnableCamera(Cameras.BUILD);

			if(SoundManager.Instance)
			{
				SoundManager.Instance.PlayBackgroundMusic(SoundManager.Instance.m_inGameBuildingMusic);
			}
		}
		else if (SoundManager.Instance)
		{
			SoundManager.Instance.PlayBackgroundMusic(SoundManager.Instance.m_inGameDrivingMusic);
		}

		if (destroyVehicles)
		{
			DestroyAllVehicles();
		}
	}

	/// <summary>
	/// Shows or hides the object that marks the editable area.
	/// </summary>
	private void ShowEditorMarkings(bool a_enable)
	{
		if (m_areaEditLimit)
		{
			m_areaEditLimit.SetActive(a_enable);
		}
	}

	/// <summary>
	/// Shows or hides the three header panels together and enables or disables every header button.
	/// </summary>
	private void HeaderPanel(bool a_showPanel, bool a_enableBtns)
	{
		if ( m_panelHeader && m_panelHeaderRight)
		{
			if (a_showPanel)
			{
				m_panelHeaderRight.Show();
				m_panelHeader.Show();
				m_panelHeaderCoins.Show();
			}
			else
			{
				m_panelHeaderRight.Hide(true);
				m_panelHeader.Hide(true);
				m_panelHeaderCoins.Hide(true);
			}
		}

		if (m_btnHeaderHome)
		{
			m_btnHeaderHome.isEnabled = a_enableBtns;
		}
		if (m_btnHeaderPause)
		{
			m_btnHeaderPause.isEnabled = a_enableBtns;
		}
		if (m_btnHeaderCamera)
		{
			m_btnHeaderCamera.isEnabled = a_enableBtns;
		}
		if (m_btnHeaderObjects)
		{
			m_btnHeaderObjects.isEnabled = a_enableBtns;
		}
		if (m_btnHeaderTrack)
		{
			m_btnHeaderTrack.isEnabled = a_enableBtns;
		}
		if (m_btnHeaderVehicles)
		{
			m_btnHeaderVehicles.isEnabled = a_enableBtns;
		}
		if(m_btnHeaderWeather)
		{
			m_btnHeaderWeather.isEnabled = a_enableBtns;
		}
	}

	/// <summary>
	/// Save progress reaches the handler only while the controller is enabled.
	/// </summary>
	private void OnEnable()
	{
		LevelSerializer.Progress += HandleLevelSerializerProgress;
	}

	private void OnDisable()
	{
		LevelSerializer.Progress -= HandleLevelSerializerProgress;
	}

	private void OnDestroy()
	{
		if(StatsController.Instance)
		{
			StatsController.Instance.LogEventTimedEnd("Map Play Duration");
		}
	}

	/// <summary>
	/// Static so it can be registered as a serializer event handler. It uses Instance and reacts
	/// only while the saving panel is open. At full progress it shows the completion text, hides
	/// the panel and returns to the header.
	/// </summary>
	static void HandleLevelSerializerProgress(string section, float complete)
	{
		if (!Instance)
        {
        	return;
        }

		switch (Instance.m_currentPanelStatus)
		{
			case PanelStatus.SAVING:
			{
	        	if(complete >= 1)
	        	{
	        		Instance.m_panelSaving.m_label.text = "Save Complete";
	        		Instance.m_panelSaving.Hide(true);
	        		Instance.ChangePanel(PanelStatus.HEADER);
	        	}

        		break;
        	}
		}
    }

	/// <summary>
	/// Runs after other Update calls. It drives held buttons first, then panel-specific picking,
	/// then the active tool, and finally stores the pointer position for the next frame's deltas.
	/// </summary>
	private void LateUpdate ()
	{
		if (m_selectedVehicle && m_sliderVehicleSpeedBtnPressed)
		{
			// Speed and engine pitch take the slider value only while it is held.
			m_selectedVehicle.ChangeSpeed(m_sliderVehicleSpeed.value);
			m_selectedVehicle.ChangeVehicleEnginePitch(m_sliderVehicleSpeed.value);
		}

		if (m_selectedObject)
		{
			if (m_btnObjectControlsRaisePressed)
			{
				// Moves the object by speed times frame time, clamped between the ground height
				// and 10 units below the world camera. With the camera at y 60, the highest
				// allowed y is 50.
				Vector3 objectUpdatePosition = m_selectedObject.transform.position;
				objectUpdatePosition.y += m_adjustHeightSpeed * Time.deltaTime;

				if (WorldCamera.Instance)
				{
					float lowestYMovePosition = m_groundValue;
					objectUpdatePosition.y = Mathf.Clamp(objectUpdatePosition.y, lowestYMovePosition, WorldCamera.Instance.transform.position.y - 10);
				}

				m_selectedObject.transform.position = objectUpdatePosition;
			}
			else if (m_btnObjectControlsLowerPressed)
			{
				Vector3 objectUpdatePosition = m_selectedObject.transform.position;
				objectUpdatePosition.y -= m_adjustHeightSpeed * Time.deltaTime;

				if (WorldCamera.Instance)
				{
					float lowestYMovePosition = m_groundValue;
					objectUpdatePosition.y = Mathf.Clamp(objectUpdatePosition.y, lowestYMovePosition, WorldCamera.Instance.transform.position.y - 10);
				}

				m_selectedObject.transform.position = objectUpdatePosition;
			}
		}

		switch (m_currentPanelStatus)
		{
			case PanelStatus.VEHICLES_CONTROLS:
				// In the driving view, a new press is first tried as a thin ray. If that misses, a
				// sphere of radius 0.2 is cast so small vehicles are still easy to tap.
				if (Input.GetMouseButtonDown(0) && m_GUIInputActive == false)
				{
					RaycastHit hit;
					if (Physics.Raycast(GetActiveCamera().camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_editObjectsLayerMask))
					{
						// Vehicles are found by the "MainVehicle" tag. In the delete tool they are
						// removed, otherwise they become the selected vehicle with the current
						// camera type.
						if (hit.transform.tag == "MainVehicle")
						{
							if (hit.transform.GetComponent<ObjectVehicle>())
							{
								ObjectVehicle obj = hit.transform.GetComponent<ObjectVehicle>();
								if (m_currentInputStatus == InputStatus.VEHICLES_DELETE)
								{
									if(SoundManager.Instance)
									{
									SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.m_sFXRemove, Vector3.zero, 1.0f, 1.0f, 1);
									}
									Kill(obj.transform.gameObject);
								}
								else
								{
									SetSelectedVehicle(obj, m_currentActiveCamera, false);
									obj.TapObject();
								}
							}
						}
						else if (hit.transform.tag == "Object")
						{
							if (hit.transform.GetComponent<ObjectBase>())
							{
								ObjectBase obj = hit.transform.GetComponent<ObjectBase>();

								obj.TapObject();
							}
						}
					}
					else
					{
						RaycastHit hit2;
						Ray ray = GetActiveCamera().camera.ScreenPointToRay(Input.mousePosition);
						if (Physics.SphereCast(ray, 0.2f, out hit2, Mathf.Infinity, m_editObjectsLayerMask))
						{
							Debug.DrawLine(ray.origin, hit2.point);

							if (hit2.transform.tag == "MainVehicle")
							{
								if (hit2.transform.GetComponent<ObjectVehicle>())
								{
									ObjectVehicle obj = hit2.transform.GetComponent<ObjectVehicle>();
									if (m_currentInputStatus == InputStatus.VEHICLES_DELETE)
									{
										if(SoundManager.Instance)
										{
										SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.m_sFXRemove, Vector3.zero, 1.0f, 1.0f, 1);
										}
										Kill(obj.transform.gameObject);
									}
									else
									{
										SetSelectedVehicle(obj, m_currentActiveCamera, false);
										obj.TapObject();
									}
								}
							}
							else if (hit2.transform.tag == "Object")
							{
								if (hit2.transform.GetComponent<ObjectBase>())
								{
									ObjectBase obj = hit2.transform.GetComponent<ObjectBase>();
										
									obj.TapObject();
								}
							}
						}
					}
				}
				break;
			case PanelStatus.OBJECT_CONTROLS:
				if (m_GUIInputActive == false)
				{
					// The first branch runs for tools other than camera move, placement and
					// picker. A tap on an object deletes or selects it, a tap elsewhere switches
					// to camera move, and dragging with nothing selected also moves the camera.
					if (m_currentInputStatus != InputStatus.CAMERA_MOVE
						&& m_currentInputStatus != InputStatus.OBJECTS_PLACE
						&& m_currentInputStatus != InputStatus.OBJECTS_PICKER)
					{
						if (Input.GetMouseButtonDown(0))
						{
							RaycastHit hit;
							// A sphere of radius 2 makes objects easier to hit, and the ground
							// mask is included so empty ground also counts as a hit.
							if (Physics.SphereCast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), 2, out hit, Mathf.Infinity, m_editObjectsLayerMask | m_moveCameraLayerMask))
							{
								if (hit.transform.tag == "Object")
								{
									if (m_currentInputStatus == InputStatus.OBJECTS_DELETE)
									{
										if(SoundManager.Instance)
										{
										SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.m_sFXRemove, Vector3.zero, 1.0f, 1.0f, 1);
										}
										Kill(hit.transform.gameObject);
									}
									else
									{
										SetSelectedObject(hit.transform.gameObject);
									}
								}
								else
								{
									SetInputStatus(InputStatus.CAMERA_MOVE);
									SetSelectedObject(null);
								}
							}
						}
						else if (Input.GetMouseButton(0))
						{
							if(m_currentInputStatus != InputStatus.OBJECTS_PLACE)
							{
								if(!m_selectedObject)
								{
									SetInputStatus(InputStatus.CAMERA_MOVE, false);
								}
							}
						}
					}
					else if (Input.GetMouseButtonDown(0)
						&& m_currentInputStatus != InputStatus.OBJECTS_PLACE
						&& m_currentInputStatus != InputStatus.OBJECTS_PICKER)
					{
						RaycastHit hit;
						// While the camera-move tool is active, tapping an object selects it and
						// restores the previous tool. If that tool was delete, the object is
						// removed at once.
						if (Physics.SphereCast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), 2, out hit, Mathf.Infinity, m_editObjectsLayerMask | m_moveCameraLayerMask))
						{
							if (hit.transform.tag == "Object")
							{
								SetSelectedObject(hit.transform.gameObject);
								SetInputStatus(m_previousInputStatus);

								if (m_currentInputStatus == InputStatus.OBJECTS_DELETE)
								{
									if(SoundManager.Instance)
									{
									SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.m_sFXRemove, Vector3.zero, 1.0f, 1.0f, 1);
									}
									Kill(hit.transform.gameObject);
								}
							}
							else
							{
								SetInputStatus(InputStatus.CAMERA_MOVE, false);
							}
						}
					}
				}
				break;
			case PanelStatus.VEHICLES:
				// In the vehicle list, pressing on the world switches to camera move without
				// losing the history, and releasing returns to vehicle selection.
				if (m_GUIInputActive == false)
				{
					if (Input.GetMouseButtonDown(0))
					{
						if(m_currentPanelStatus != PanelStatus.CAMERA)
						{
							SetInputStatus(InputStatus.CAMERA_MOVE, false);
						}
					}
					else if (Input.GetMouseButtonUp(0))
					{
						if (m_GUIInputActive == false)
						{
							if(m_currentPanelStatus != PanelStatus.CAMERA)
							{
								SetInputStatus(InputStatus.VEHICLES_SELECT);
							}
						}
					}
				}
				break;
		}

		// Tool handling runs only while the pointer is not over UI.
		if(m_GUIInputActive == false)
		{
			switch (m_currentInputStatus)
			{
				case InputStatus.CAMERA_MOVE:
					break;
				case InputStatus.OBJECTS_MOVE:
					{
						RaycastHit hit;
						// Dragging moves the selected object to the ground point under the
						// pointer, keeping its height.
						if (Input.GetMouseButton(0) && m_selectedObject != null
							&& Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_moveCameraLayerMask)
							&& WorldCamera.Instance
							&& hit.transform.tag == "Input")
						{
							MoveSelectedObject(hit.point, false);
						}
					}
					break;
				case InputStatus.OBJECTS_GROUND:
					{
						RaycastHit hit;

						// Grounding sets the tapped object's y to the ground height and keeps x
						// and z.
						if(Input.GetMouseButtonDown(0) 
							&& Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_editObjectsLayerMask)
							&& hit.transform.tag == "Object")
						{
							Vector3 pos = hit.transform.position;
							pos.y = m_groundValue;
							hit.transform.position = pos;
						}
					}
					break;
				case InputStatus.OBJECTS_ROTATE:
					if (m_selectedObject)
					{
						if (Input.GetMouseButtonDown(0))
						{
							m_mousePositionPrevious = Input.mousePosition;
						}
						else if (Input.GetMouseButton(0))
						{
							RaycastHit hit;
							Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity);
							// Horizontal pointer movement becomes rotation about Y. A 5 px drag to
							// the right turns into (0, 5, 0).
							Vector3 rotation = Input.mousePosition - m_mousePositionPrevious;
							rotation.y = rotation.x;
							rotation.z = 0;
							rotation.x = 0;

							RotateSelectedObject(rotation);
						}
						else if (Input.GetMouseButtonUp(0))
						{
							m_mousePositionPrevious = Input.mousePosition;
						}
					}
					break;
				case InputStatus.OBJECTS_SCALE:
					if (m_selectedObject)
					{
						if (Input.GetMouseButtonDown(0))
						{
							m_mousePositionPrevious = Input.mousePosition;
						}
						else if (Input.GetMouseButton(0))
						{
							if (m_isScalingWithTwoFingers == false)
							{
								RaycastHit hit;
								Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity);
								// Chooses which pointer axis drives the scale. x is replaced by y
								// when x is zero, when both grow and y is larger, or when both
								// shrink and y is more negative. Examples: (0, 4) gives 4, (3, 5)
								// gives 5, (3, 1) gives 3, (-2, -6) gives -6, and (-2, 3) keeps
								// -2.
								Vector3 scale = Input.mousePosition - m_mousePositionPrevious;
								if (scale.x == 0)
								{
									scale.x = scale.y;
								}
								else if (scale.x > 0 && scale.y > scale.x)
								{
									scale.x = scale.y;
								}
								else if (scale.x < 0 && scale.y < scale.x)
								{
									scale.x = scale.y;
								}

								ScaleObject(scale.x);
							}
						}
						else if (Input.GetMouseButtonUp(0))
						{
							m_mousePositionPrevious = Input.mousePosition;
							m_isScalingWithTwoFingers = false;
						}
					}
					break;
				case InputStatus.OBJECTS_PLACE:
					{
						RaycastHit hit;
						if (Input.GetMouseButtonDown(0) && 
							Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_editObjectsLayerMask | m_moveCameraLayerMask))
						{
							if (hit.transform.tag == "Input" || hit.transform.tag == "Object")
							{
								// A ground hit always places at ground height. An object hit keeps
								// the hit height only while stacking is on.
								Vector3 point = hit.point;

								if (m_stackObjects == false)
								{
									point.y = m_groundValue;
								}
								else if (hit.transform.tag == "Input")
								{
									point.y = m_groundValue;
								}

								ObjectBase objCreated = null;

								// The sound is taken from whichever prefab is placed, preferring
								// the list prefab over a picked one.
								ObjectBase item = m_pickedObjToPlacePrefab;
								
								if(m_objToPlacePrefab)
								{
									item = m_objToPlacePrefab;
								}

									if (m_objToPlacePrefab)
									{
										objCreated = Instantiate(m_objToPlacePrefab) as ObjectBase;
                                        objCreated.transform.position = point;

										RegisterObject(objCreated);
									}
									else if (m_pickedObjToPlacePrefab)
									{
										objCreated = Instantiate(m_pickedObjToPlacePrefab) as ObjectBase;
										// Picked copies keep the height of the prefab they were
										// copied from, not the tapped point's height.
										point.y = m_pickedObjToPlacePrefab.transform.position.y;
										objCreated.transform.position = point;

										RegisterObject(objCreated);
									}

									// A traversing object dropped on a traversable one follows
									// that object's snap path. Otherwise it follows the first road
									// path, or wanders at random when no road exists.
									if (hit.transform.tag == "Object" && objCreated)
									{
										if (hit.transform.GetComponent<ObjectBase>())
										{
											ObjectBase objHit = hit.transform.GetComponent<ObjectBase>();

											if (objHit.m_isTraversable == true && objCreated.m_canTraverse == true)
											{
												if (objHit.GetSnapObj())
												{
													objCreated.SetMoveToPath(objHit.GetSnapObj());
												}
											}
											else if (objCreated.m_canTraverse == true)
											{
												if (GetFirstPathObj())
												{
													objCreated.SetMoveToPath(GetFirstPathObj());
												}
												else
												{
													objCreated.SetMoveRandom();
												}
											}
										}
									}
									else if (objCreated && objCreated.m_canTraverse == true)
									{
										if (GetFirstPathObj())
										{
											objCreated.SetMoveToPath(GetFirstPathObj());
										}
										else
										{
											objCreated.SetMoveRandom();
										}
									}

									if (SoundManager.Instance && item.m_sFXPlaceObj)
									{
										SoundManager.Instance.PlayClipAtPoint(item.m_sFXPlaceObj, point, 0.9f, 1.1f, 1);
									}
							}
						}
					}
					break;
				case InputStatus.OBJECTS_PICKER:
					{
						RaycastHit hit;
						if (Input.GetMouseButtonDown(0)
							&& Physics.SphereCast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), 2, out hit, Mathf.Infinity, m_editObjectsLayerMask | m_moveCameraLayerMask))
						{
							if (hit.transform.tag == "Object")
							{
								if (hit.transform.GetComponent<ObjectBase>())
								{
									ObjectBase obj = hit.transform.GetComponent<ObjectBase>();

									// Only purchased objects can be copied with the picker.
									if(obj.IsPurchased() == true)
									{
										SetPicker(obj);
									}
									else if(Notification.Instance)
									{
										Notification.Instance.Show("You need to unlock " + obj.m_name + " to use the Picker Tool on it", Notification.NotificationStatus.ERROR, 3, false, false);
									}
								}
							}
						}
					}
					break;
				case InputStatus.TRACK_ADD:
					if (Input.GetMouseButtonDown(0))
					{
						RaycastHit hit;
						if (Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_moveCameraLayerMask))
						{
							if (hit.transform.tag == "Input")
							{
								Vector3 pos = Input.mousePosition;
								// The randomised depth puts points at nearly the same distance
								// from the camera.
								pos.z = m_trackHeight * UnityEngine.Random.Range(0.995f, 1.0f); // we want the same absolute distance to the camera
								pos = WorldCamera.Instance.camera.ScreenToWorldPoint(pos);
								// Adds one point at the end of the spline. The last returned
								// segment becomes the point dragged while the press lasts.
								CurvySplineSegment[] segs = mSpline.Add(
										new Vector3[] { pos }           // World space positions
										);

                                        if (segs.Length > 0)
                                        {
                                            m_splineCPToMove = segs[segs.Length - 1];
                                        }

                                        // A closed spline is reopened after the point is added.
                                        if (mSpline.Closed == true)
                                        {
									CloseSpline(true);
								}

								if(SoundManager.Instance)
								{
								SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.m_sFXTrackPlace, Vector3.zero, 1.0f, 1.0f, 1);
								}
							}
						}
					}
					else if (Input.GetMouseButtonUp(0))
					{
						// On release after an insert, the insert tool is armed again.
						if (m_trackInsertActive == true)
						{
							SetInputStateDelay(InputStatus.TRACK_INSERT);
							SetFocusForTrackSprite(m_btnTrackInsert.gameObject);
							m_trackInsertActive = false;
						}

						m_splineCPToMove = null;
					}
					else
					{
						RaycastHit hit;
						if (Input.GetMouseButton(0) && m_splineCPToMove
							&& Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_moveCameraLayerMask)
							&& hit.transform.tag == "Input")
						{
							if (m_splineCPToMove)
							{
								Vector3 position = hit.point;
								position.y = m_splineCPToMove.transform.position.y;

								m_splineCPToMove.transform.position = position;
							}

							mSpline.Refresh();
						}
					}
					break;
				case InputStatus.TRACK_INSERT:
					{
						RaycastHit hit;
						if (Input.GetMouseButtonDown(0)
							&& Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_moveCameraLayerMask)
							&& hit.transform.tag == "Input")
						{
							if(SoundManager.Instance)
							{
							SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.m_sFXTrackPlace, Vector3.zero, 1.0f, 1.0f, 1);
							}
							// Finds the segment nearest the tap, adds a point after it at the
							// tapped depth, and hands the new point to the move tool so the same
							// press can drag it.
							float tFPos = mSpline.GetNearestPointTF(hit.point);

							CurvySplineSegment activeSegment = mSpline.TFToSegment(tFPos);

							Vector3 pos = Input.mousePosition;
							pos.z = m_trackHeight * UnityEngine.Random.Range(0.995f, 1.0f); // we want the same absolute distance to the camera
							pos = WorldCamera.Instance.camera.ScreenToWorldPoint(pos);

							CurvySplineSegment segment = mSpline.Add(activeSegment, true);
							segment.transform.position = pos;

							m_splineCPToMove = segment;

							SetInputStatus(InputStatus.TRACK_MOVE);
							SetFocusForTrackSprite(m_btnTrackMove.gameObject);

							m_trackInsertActive = true;
						}
					}
					break;
				case InputStatus.TRACK_DELETE:
					{
						RaycastHit hit;
						if (Input.GetMouseButtonDown(0)
							&& Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_moveCameraLayerMask)
							&& hit.transform.tag == "Input")
						{
							if(SoundManager.Instance)
							{
							SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.m_sFXRemove, Vector3.zero, 1.0f, 1.0f, 1);
							}
							// Deletes whichever end of the nearest segment is closer to the
							// nearest spline point. With distances of 3 to this point and 7 to the
							// next, the current point is removed.
							float tFPos = mSpline.GetNearestPointTF(hit.point);
							Vector3 posAtT = mSpline.Interpolate(tFPos);

							CurvySplineSegment activeSegment = mSpline.TFToSegment(tFPos);

							if (activeSegment)
							{
								float distans1 = (posAtT - activeSegment.transform.position).magnitude;
								float distans2 = distans1;

								if (activeSegment.NextControlPoint)
								{
									distans2 = (posAtT - activeSegment.NextControlPoint.transform.position).magnitude;
								}

								if (distans1 > distans2)
								{
									activeSegment = activeSegment.NextControlPoint;
								}

								activeSegment.Delete();
							}

							// With three control points or fewer, every vehicle is destroyed.
							if(mSpline.ControlPoints.Count <= 3)
							{
								DestroyAllVehicles();
							}

							// Refreshes after a short wait rather than straight away after the
							// delete.
							StartCoroutine(RefreshSpline());
						}
					}
					break;
				case InputStatus.TRACK_MOVE:
					if (Input.GetMouseButtonDown(0))
					{
						RaycastHit hit;
						if (Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_moveCameraLayerMask)
							&& hit.transform.tag == "Input")
						{
							// Picks the closer end of the nearest segment as the point to drag,
							// using the same distance test as delete.
							float tFPos = mSpline.GetNearestPointTF(hit.point);
							Vector3 posAtT = mSpline.Interpolate(tFPos);

							CurvySplineSegment activeSegment = mSpline.TFToSegment(tFPos);
							if (activeSegment)
							{
								m_splineCPToMove = activeSegment;

								float distans1 = (posAtT - activeSegment.transform.position).magnitude;
								float distans2 = distans1;

								if (activeSegment.NextControlPoint)
								{
									distans2 = (posAtT - activeSegment.NextControlPoint.transform.position).magnitude;
								}

								if (distans1 > distans2)
								{
									m_splineCPToMove = activeSegment.NextControlPoint;
								}
							}
						}
					}
					else if (Input.GetMouseButtonUp(0))
					{
						if (m_trackInsertActive == true)
						{
							SetInputStateDelay(InputStatus.TRACK_INSERT);
							SetFocusForTrackSprite(m_btnTrackInsert.gameObject);
							m_trackInsertActive = false;
						}
						m_splineCPToMove = null;
					}
					else
					{
						RaycastHit hit;
						if (Input.GetMouseButton(0) && m_splineCPToMove
							&& Physics.Raycast(WorldCamera.Instance.camera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, m_moveCameraLayerMask)
							&& hit.transform.tag == "Input")
						{
							// Dragging keeps the point's height and moves it to the ground point,
							// refreshing the spline every frame.
							if (m_splineCPToMove)
							{
								Vector3 position = hit.point;
								position.y = m_splineCPToMove.transform.position.y;
								m_splineCPToMove.transform.position = position;
							}

							mSpline.Refresh();
						}
					}
					break;
			}
		}

		// Stored every frame, so rotate and scale use the change since the last frame, not since
		// the press began.
		m_mousePositionPrevious = Input.mousePosition;
	}

	/// <summary>
	/// Refreshes the track twice with short pauses. A single leftover point is deleted, then
	/// markers are set for the active tool.
	/// </summary>
	IEnumerator RefreshSpline()
	{
		yield return new WaitForSeconds(0.1f);

		mSpline.Refresh();

		yield return new WaitForSeconds(0.1f);

		if(mSpline.ControlPoints.Count == 1)
		{
			mSpline.ControlPoints[0].Delete();

			yield return new WaitForSeconds(0.1f);
			
			mSpline.Refresh();
		}
		
		EnableSplineControlPoints();
	}

	/// <summary>
	/// The add tool shows only the last point: with 5 points, index 4. The move, delete and insert
	/// tools show all points, and anything else hides them.
	/// </summary>
	public void EnableSplineControlPoints()
	{
		if(mSpline.ControlPointCount > 0 && m_currentInputStatus == InputStatus.TRACK_ADD)
		{
			mSpline.EnableSplineControlPoints(false);
			mSpline.EnableSplineControlPoint(true, mSpline.ControlPointCount - 1);
		}
		else if(m_currentInputStatus == InputStatus.TRACK_DELETE || m_currentInputStatus == InputStatus.TRACK_MOVE || m_currentInputStatus == InputStatus.TRACK_INSERT)
		{
			mSpline.EnableSplineControlPoints(true);
		}
		else
		{
			mSpline.EnableSplineControlPoints(false);
		}
	}

	/// <summary>
	/// Returns true when the position lies outside the absolute bounds built in Start. The limited
	/// bounds are used unless full padding is asked for. Each axis is checked against its minimum
	/// and maximum.
	/// </summary>
	public bool IsInputOutOfBounds(Vector3 a_input, bool a_useFullPadding = false)
	{
		bool outOfBounds = false;

		if(a_useFullPadding == true)
		{
			if(a_input.x < m_navViewportPaddingFullStore.x)
			{
				outOfBounds = true;
			}

			if(a_input.y < m_navViewportPaddingFullStore.y)
			{
				outOfBounds = true;
			}

			if(a_input.x > m_navViewportPaddingFullStore.width)
			{
				outOfBounds = true;
			}

			if(a_input.y > m_navViewportPaddingFullStore.height)
			{
				outOfBounds = true;
			}
		}
		else
		{
			if(a_input.x < m_navViewportPaddingLimitedStore.x)
			{
				outOfBounds = true;
			}

			if(a_input.y < m_navViewportPaddingLimitedStore.y)
			{
				outOfBounds = true;
			}

			if(a_input.x > m_navViewportPaddingLimitedStore.width)
			{
				outOfBounds = true;
			}

			if(a_input.y > m_navViewportPaddingLimitedStore.height)
			{
				outOfBounds = true;
			}
		}

		return outOfBounds;
	}

	public void FindVehicleToAttachTo()
	{
		StartCoroutine(ProcessFindVehicleToAttachTo());
	}

	/// <summary>
	/// After 0.1 s, selects the first uncrashed registered vehicle with the sky camera. That also
	/// opens the driving controls. If none is left, nothing happens.
	/// </summary>
	IEnumerator ProcessFindVehicleToAttachTo()
	{
		yield return new WaitForSeconds(0.1f);

		for(int vIndex = 0; vIndex < m_activeVehicles.Count; vIndex++)
		{
			ObjectVehicle vehicle = m_activeVehicles[vIndex] as ObjectVehicle;

			if (vehicle && vehicle.HasCrashed() == false)
			{
				SetSelectedVehicle(vehicle, Cameras.SKY);
				yield break;
			}
		}

		yield return null;
	}

	/// <summary>
	/// Counts registered vehicles that have not crashed.
	/// </summary>
	public int VehiclesAttachedToTrackCount()
	{
		int count = 0;

		for(int vIndex = 0; vIndex < m_activeVehicles.Count; vIndex++)
		{
			ObjectVehicle vehicle = m_activeVehicles[vIndex] as ObjectVehicle;
			
			if (vehicle && vehicle.HasCrashed() == false)
			{
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Registers after the spline is ready. a_ignoreIsStartOfSceneContraints is passed on to the
	/// vehicle's spline setup.
	/// </summary>
	public void RegisterVehicle(ObjectVehicle a_obj, bool a_setFocus = true, bool a_ignoreIsStartOfSceneContraints = false)
	{
		StartCoroutine(ProcessRigisterVehicle(a_obj, a_setFocus, a_ignoreIsStartOfSceneContraints));
	}

	IEnumerator ProcessRigisterVehicle(ObjectVehicle a_obj, bool a_setFocus, bool a_ignoreIsStartOfSceneContraints)
	{
		if(SoundManager.Instance)
		{
		// The placement sound plays at once, before any wait for the spline.
		SoundManager.Instance.PlayClipAtPoint(a_obj.m_sFXPlaceObj, Vector3.zero, 1.0f, 1.0f, 1);
		}

		while (mSpline.IsInitialized == false)
		{
			yield return null;
		}

		if(StatsController.Instance)
		{
			// Ends and restarts the timed stat on every registration after the first, so it times
			// the gap between additions.
			if(m_activeVehicles.Count > 0)
			{
				StatsController.Instance.LogEventTimedEnd("Vehicle Added");
				StatsController.Instance.LogEventTimed("Vehicle Added");
			}
			else
			{
				StatsController.Instance.LogEventTimed("Vehicle Added");
			}
		}

		m_activeVehicles.Add(a_obj);
		// The new vehicle starts at the speed currently on the slider.
		a_obj.SetupSpline(mSpline, m_sliderVehicleSpeed.value, a_ignoreIsStartOfSceneContraints);

		if (m_activeVehicles.Count > 0 && a_setFocus == true)
		{
			SetSelectedVehicle(a_obj, Cameras.SKY);
		}

		yield return null;
	}

	/// <summary>
	/// Removes the vehicle and decides whether its engine audio is destroyed or kept. It is
	/// destroyed when no vehicles remain or this one was selected. Otherwise it is destroyed only
	/// when every remaining vehicle has crashed. If the vehicle was selected, another one is looked
	/// for afterwards.
	/// </summary>
	public void DestroyVehicle(ObjectVehicle a_obj, bool a_removeFromActiveVehicleArray)
	{
		bool findNewVehicleToManage = false;

		if (m_selectedVehicle == a_obj)
		{
			findNewVehicleToManage = true;
		}

		if (a_removeFromActiveVehicleArray)
		{
			m_activeVehicles.Remove(a_obj);
		}

		bool destroyEngineAndEngineAudioSource = false;

		if (m_activeVehicles.Count <= 0)
		{
			destroyEngineAndEngineAudioSource = true;
		}
		else if (m_selectedVehicle == a_obj)
		{
			destroyEngineAndEngineAudioSource = true;
		}
		else
		{
			destroyEngineAndEngineAudioSource = true;

			for (int i = 0; i < m_activeVehicles.Count; i++)
			{
				ObjectVehicle obj = m_activeVehicles[i] as ObjectVehicle;

				if (obj.HasCrashed() == false)
				{
					destroyEngineAndEngineAudioSource = false;
					break;
				}
			}
		}

		a_obj.DetachEngineAudioSource(destroyEngineAndEngineAudioSource);
		a_obj.Kill();

		if (findNewVehicleToManage == true)
		{
			FindVehicleToAttachTo();
		}
	}

	/// <summary>
	/// Goes backwards because each call removes its vehicle from the list. A search started when
	/// the selected vehicle goes finds the list empty after 0.1 s unless vehicles were added in the
	/// meantime.
	/// </summary>
	public void DestroyAllVehicles()
	{
		for (int i = m_activeVehicles.Count - 1; i >= 0; i--)
		{
			ObjectVehicle obj = m_activeVehicles[i] as ObjectVehicle;
			DestroyVehicle(obj, true);
		}

		m_selectedVehicle = null;
	}
	
	/// <summary>
	/// Crashed vehicles cannot be selected. The previous vehicle loses its engine audio and camera.
	/// The new one takes over the slider speed, the engine sound, the crash ring and the requested
	/// camera, and the driving controls open unless a_changePanels is false.
	/// </summary>
	public void SetSelectedVehicle(ObjectVehicle a_obj, Cameras a_cameraType, bool a_changePanels = true)
	{
		if (a_obj.HasCrashed())
		{
			return;
		}

		if(m_selectedVehicle)
		{
			m_selectedVehicle.DetachEngineAudioSource();
			m_selectedVehicle.DetachCamera();
		}

		m_selectedVehicle = a_obj;

		if(m_selectedVehicle)
		{
			m_sliderVehicleSpeed.value = m_selectedVehicle.GetSpeedPercentage();

			if(SoundManager.Instance)
			{
				m_selectedVehicle.PlayEngineSFX(SoundManager.Instance.GetVehicleEngineSource(), m_sliderVehicleSpeed.value);
			}

			if (m_selectedVehicle.CanCrash() == true)
			{
				SetFocusOnObject(m_focusedVehicleCrash, m_btnVehicleCrash.gameObject);
			}
			else
			{
				SetFocusOnObject(m_focusedVehicleCrash, null);
			}

			switch (a_cameraType)
			{
				case Cameras.SKY:
					m_selectedVehicle.AttachCamera(SkyCamera.Instance, ObjectVehicle.AttachmentPoints.SKY);
					SetFocusOnObject(m_focusedVehicle, m_btnVehicleSkyCamera.gameObject);
					break;
				case Cameras.BUILD:
					break;
				case Cameras.MAP:
					EnableMapCamera();
					break;
				case Cameras.VEHICLE:
					m_selectedVehicle.AttachCamera(VehicleCamera.Instance, ObjectVehicle.AttachmentPoints.FORWARD);
					SetFocusOnObject(m_focusedVehicle, m_btnVehicleVehicleCamera.gameObject);
					break;
			}
		}

		if(m_selectedVehicle && a_changePanels)
		{
			ChangePanel (PanelStatus.VEHICLES_CONTROLS);
		}
	}

	/// <summary>
	/// Arms placement from the object list. It clears any picked prefab, records whether this is a
	/// trial, and shows the prefab's icon.
	/// </summary>
	public void SetObjectToPlace(ObjectBase a_obj, ListItemObject a_objItem, bool a_isTrial = false)
	{
		m_isTrial = a_isTrial;
		m_objToPlacePrefab = a_obj;
		m_pickedObjToPlacePrefab = null;
		SetInputStatus(InputStatus.OBJECTS_PLACE);
		ChangePanel(PanelStatus.OBJECT_CONTROLS);

		if (m_objectPlaceDisplay && a_obj)
		{
			m_objectPlaceDisplay.spriteName = a_obj.m_iconSpriteName;
		}
	}

	/// <summary>
	/// Arms placement from a picked scene object. It clears the selection and the list prefab and
	/// shows the object's icon.
	/// </summary>
	public void SetPicker(ObjectBase a_obj)
	{
		if(SoundManager.Instance)
		{
			SoundManager.Instance.PlayClipAtPoint(SoundManager.Instance.m_sFXTrackPlace, Vector3.zero, 1.0f, 1.0f, 1);
		}

		SetSelectedObject(null);
		m_pickedObjToPlacePrefab = a_obj;
		m_objToPlacePrefab = null;
		SetInputStatus(InputStatus.OBJECTS_PLACE);
		ChangePanel(PanelStatus.OBJECT_CONTROLS);

		if (m_objectPlaceDisplay && a_obj)
		{
			m_objectPlaceDisplay.spriteName = a_obj.m_iconSpriteName;
		}
	}

	public void RegisterObject(ObjectBase a_obj, bool a_setSelected = false, bool a_noScale = false, bool a_noRotation = false, bool a_enableSnap = false)
	{
		StartCoroutine(ProcessRigisterObject(a_obj, a_setSelected, a_noScale, a_noRotation, a_enableSnap));
	}

	/// <summary>
	/// Waits each frame until the object reports it is set up, then registers it. Categories follow
	/// the same rules as the scene scan. The first road to arrive sends waiting vehicles onto its
	/// path. Placement options apply unless suppressed, default masses are set, and the object can
	/// be selected with optional snapping.
	/// </summary>
	IEnumerator ProcessRigisterObject(ObjectBase a_obj, bool a_setSelected = false, bool a_noScale = false, bool a_noRotation = false, bool a_enableSnap = false)
	{
		if (a_obj)
		{
			while(a_obj.IsSetup() == false)
			{
				yield return null;
			}

			m_activeObjects.Add(a_obj);
			if (a_obj.m_canTraverse == true)
			{
				m_activeObjsThatCanTraverse.Add(a_obj);
			}
			if (a_obj.m_isTraversable == true && a_obj.m_objectID == ObjectBase.ObjectID.ROAD)
			{
				m_activeRoadObjsThatAllowTraverse.Add(a_obj);

				// Only the first road does the repath. Vehicles that already have a path start are
				// skipped inside RepathTraversableObjects.
				if (m_activeRoadObjsThatAllowTraverse.Count == 1)
				{
					RepathTraversableObjects(GetFirstPathObj());
				}
			}
			a_obj.FindRenderer();

			if(m_isTrial == true)
			{
				a_obj.Unlock();
			}
	
			if (a_obj.GetComponent<ObjectBase>())
			{
				ObjectBase obj = a_obj.GetComponent<ObjectBase>();
				if (m_randomRotate && a_noRotation == false)
				{
					obj.RandomRotate();
				}
				if (m_randomScale && a_noScale == false)
				{
					a_obj.RandomScale(true);
				}

				if(a_obj.m_useDefaultMass)
				{
					CalculateMass(a_obj);
				}
			}

			if (a_setSelected == true)
			{
				SetSelectedObject(a_obj.gameObject, a_enableSnap);
			}
		}
	}

	/// <summary>
	/// Copies the category mass into m_onRigidbodyMass. Categories without a case keep their
	/// existing mass.
	/// </summary>
	public void CalculateMass(ObjectBase a_obj)
	{
		switch(a_obj.m_objectID)
		{
			case ObjectBase.ObjectID.BUILDING:
				a_obj.m_onRigidbodyMass = m_objMassBuilding;
				break;
			case ObjectBase.ObjectID.CHARACTER:
				a_obj.m_onRigidbodyMass = m_objMassCharacter;
				break;
			case ObjectBase.ObjectID.FENCE:
				a_obj.m_onRigidbodyMass = m_objMassFence;
				break;
			case ObjectBase.ObjectID.MAIN_VEHICLE:
				a_obj.m_onRigidbodyMass = m_objMassMainVehicle;
				break;
			case ObjectBase.ObjectID.ROAD:
				a_obj.m_onRigidbodyMass = m_objMassRoad;
				break;
			case ObjectBase.ObjectID.ROCK:
				a_obj.m_onRigidbodyMass = m_objMassRock;
				break;
			case ObjectBase.ObjectID.TREE:
				a_obj.m_onRigidbodyMass = m_objMassTree;
				break;
			case ObjectBase.ObjectID.TUNNEL:
				a_obj.m_onRigidbodyMass = m_objMassTunnel;
				break;
			case ObjectBase.ObjectID.VEHICLE:
				a_obj.m_onRigidbodyMass = m_objMassVehicle;
				break;
			case ObjectBase.ObjectID.OTHER:
				a_obj.m_onRigidbodyMass = m_objMassOther;
				break;
		}
	}

	/// <summary>
	/// Removes the object from every registry and kills it. A road clears its snap object first. If
	/// exactly one road remains after the removal, vehicle paths are reassigned to it.
	/// </summary>
	public void DestroyObj(ObjectBase a_obj)
	{
		if (a_obj.m_canTraverse == true)
		{
			m_activeObjsThatCanTraverse.Remove(a_obj);
		}
		if (a_obj.m_isTraversable == true && a_obj.m_objectID == ObjectBase.ObjectID.ROAD)
		{
			if(a_obj.GetSnapObj())
			{
				a_obj.GetSnapObj().ClearAll();
			}

			m_activeRoadObjsThatAllowTraverse.Remove(a_obj);

			if (m_activeRoadObjsThatAllowTraverse.Count == 1)
			{
				RepathTraversableObjects(GetFirstPathObj());
			}
		}

		m_activeObjects.Remove(a_obj);

		a_obj.Kill();
	}

	/// <summary>
	/// Selecting the current object again only stops its velocity. Otherwise the previous object
	/// gets its material, gravity and snapping back. The new one gets snapping (if asked), the
	/// highlight material carrying its own texture, a stopped velocity and refreshed physics
	/// buttons.
	/// </summary>
	public void SetSelectedObject(GameObject a_object, bool a_enableSnap = true)
	{
		if (m_selectedObject && m_selectedObject == a_object)
		{
			ObjectBase selectedObj = null;

			if (m_selectedObject.GetComponent<ObjectBase>())
			{
				selectedObj = m_selectedObject.GetComponent<ObjectBase>();
			}

			if (selectedObj)
			{
				selectedObj.StopVelocity();
			}

			return;
		}

		if (m_selectedObject)
		{
			ObjectBase lastActiveObj = null;

			if (m_selectedObject.GetComponent<ObjectBase>())
			{
				lastActiveObj = m_selectedObject.GetComponent<ObjectBase>();
			}

			if (lastActiveObj)
			{
				lastActiveObj.ResetMaterial();
				lastActiveObj.Gravity(true);
				lastActiveObj.StopVelocity();
				lastActiveObj.DisableSnapObj();
			}
		}

		m_selectedObject = a_object;

		if (m_selectedObject)
		{
			ObjectBase activeObj = null;

			if (m_selectedObject.GetComponent<ObjectBase>())
			{
				activeObj = m_selectedObject.GetComponent<ObjectBase>();
			}

			if (activeObj)
			{
				if (a_enableSnap == true)
				{
					activeObj.EnableSnapObj();
				}

				if (m_selectedObjectMaterial && activeObj.GetMaterialTexture())
				{
					// The highlight material is shared, so its texture is replaced by each newly
					// selected object's texture.
					m_selectedObjectMaterial.mainTexture = activeObj.GetMaterialTexture();
				}

				if (m_selectedObjectMaterial)
				{
					activeObj.ChangeMaterial(m_selectedObjectMaterial);
				}
				activeObj.StopVelocity();
			}

			ActivateObjectControlDynamics();
		}
	}

	/// <summary>
	/// ObjectBase objects move themselves. Plain GameObjects keep their height unless a_updatePosY
	/// is true.
	/// </summary>
	public void MoveSelectedObject(Vector3 a_pos, bool a_updatePosY = false)
	{
		if (m_selectedObject)
		{
			if (m_selectedObject.GetComponent<ObjectBase>())
			{
				m_selectedObject.GetComponent<ObjectBase>().Move(a_pos, a_updatePosY);
			}
			else
			{
				if (a_updatePosY == false)
				{
					a_pos.y = m_selectedObject.transform.position.y;
				}

				m_selectedObject.transform.position = a_pos;
			}
		}
	}

	/// <summary>
	/// Passes the rotation delta to the object's own Rotate, or to the transform for plain
	/// GameObjects.
	/// </summary>
	public void RotateSelectedObject(Vector3 a_deltaPos)
	{
		if (m_selectedObject)
		{
			if (m_selectedObject.GetComponent<ObjectBase>())
			{
				m_selectedObject.GetComponent<ObjectBase>().Rotate(a_deltaPos);
			}
			else
			{
				m_selectedObject.transform.Rotate(a_deltaPos);
			}
		}
	}

	/// <summary>
	/// Grows x and z by a tenth of the delta and keeps y. From scale (1, 1, 1) with delta (2, 5,
	/// 0), the result is (1.2, 1, 1).
	/// </summary>
	public void ScaleSelectedObject(Vector3 a_deltaPos)
	{
		if (m_selectedObject)
		{
			Vector3 updateScaleVal = m_selectedObject.transform.localScale;
			updateScaleVal += a_deltaPos * 0.1f;
			updateScaleVal.y = m_selectedObject.transform.localScale.y;
			m_selectedObject.transform.localScale = updateScaleVal;
		}
	}

	/// <summary>
	/// Changes only the height scale, by the full amount given.
	/// </summary>
	public void ScaleSelectedObjectTwoFingers(float a_scale)
	{
		if (m_selectedObject)
		{
			Vector3 updateScaleVal = m_selectedObject.transform.localScale;
			updateScaleVal.y += a_scale;
			m_selectedObject.transform.localScale = updateScaleVal;
		}
	}

	public void ScaleObject(float a_scale)
	{
		if(m_selectedObject && m_selectedObject.GetComponent<ObjectBase>())
		{
			m_selectedObject.GetComponent<ObjectBase>().Scale(a_scale);
		}
	}

	/// <summary>
	/// Chooses the removal path by component: vehicles and objects leave their registries, and
	/// anything else is simply destroyed.
	/// </summary>
	private void Kill(GameObject a_obj)
	{
		if (a_obj)
		{
			if (a_obj.GetComponent<ObjectVehicle>())
			{
				DestroyVehicle(a_obj.GetComponent<ObjectVehicle>(), true);
			}
			else if (a_obj.GetComponent<ObjectBase>())
			{
				DestroyObj(a_obj.GetComponent<ObjectBase>());
			}
			else
			{
				Destroy(a_obj);
			}
		}
	}

	/// <summary>
	/// Sends every vehicle-category traverser that has no path start onto the given snap object's
	/// path.
	/// </summary>
	public void RepathTraversableObjects(ObjectSnap a_snapObj)
	{
		if(a_snapObj)
		{
			for(int p = 0; p < m_activeObjsThatCanTraverse.Count; p++)
			{
				ObjectBase obj = m_activeObjsThatCanTraverse[p] as ObjectBase;

				if (obj.m_objectID == ObjectBase.ObjectID.VEHICLE && !obj.m_pathStartObj)
				{
					obj.SetMoveToPath(a_snapObj);
				}
			}
		}
	}

	/// <summary>
	/// The first road in registration order supplies the default path. Null when no road is
	/// registered.
	/// </summary>
	public ObjectSnap GetFirstPathObj()
	{
		if (m_activeRoadObjsThatAllowTraverse.Count > 0)
		{
			ObjectBase obj = m_activeRoadObjsThatAllowTraverse[0] as ObjectBase;
			return obj.GetSnapObj();
		}

		return null;
	}

	/// <summary>
	/// Crashed vehicles always have their headlights off. The rest follow a_enabled.
	/// </summary>
	public void EnableAllVehicleHeadLights(bool a_enabled)
	{
		for(int vIndex = 0; vIndex < m_activeVehicles.Count; vIndex++)
		{
			ObjectVehicle vehicle = m_activeVehicles[vIndex] as ObjectVehicle;
			
			if(vehicle)
			{
				if(vehicle.HasCrashed())
				{
					vehicle.EnableHeadLight(false);
				}
				else
				{
					vehicle.EnableHeadLight(a_enabled);
				}
			}
		}
	}

	/// <summary>
	/// Shows the coin balance with thousands grouping, for example 1234567 as "1,234,567".
	/// </summary>
	public void UpdateCurrency()
	{
		if(m_labelCoins && ConstantObj.Instance)
		{
			m_labelCoins.text = string.Format("{0:###,###,##0}", ConstantObj.Instance.GetCurrency());
		}
	}
}
