// The start (not part of the game): does the Unity player's part. The scenes "MainMenu", "Loading" and "Game" are built in
// code as the editor would have saved them (objects, components, inspector fields), and the prefabs are registered as assets.
using System;
using System.Collections.Generic;
using System.Reflection;
using Curvy;
using Curvy.Controller;
using UnityEngine;
using Object = UnityEngine.Object;
using PackID = Purchasable.PackID;
using ID = ObjectBase.ObjectID;

public static class Scenes
{
	/// <summary>
	/// The names under which the scene builders are registered and by which the scenes are loaded.
	/// </summary>
	public const string Menu = "MainMenu", LoadingScene = "Loading", Game = "Game";
	// Layers: the ground taps land on (camera move, track), placed objects, vehicles; 2 is Unity's "Ignore Raycast".
	public const int LayerIgnoreRaycast = 2, LayerGround = 8, LayerObjects = 9, LayerVehicles = 10;
	/// <summary>
	/// Height of the world camera, which looks straight down from it in BuildGame.
	/// </summary>
	public const float CameraHeight = 45f;

	// The prefabs (assets) made by Register.
	public static ListItemPlayer RowPlayer;
	public static ListItemBuild RowBuild;
	public static ListItemObject RowObject;
	public static ListItemVehicle RowVehicle;
	public static ListItemContainer[] Categories;
	public static ObjectBase Tree, Rock, Road, Walker, Car, Farm, Sawmill, Castle;
	public static ObjectIndustry Crate;
	public static ObjectVehicle Locomotive, Wagon, Express;
	public static SplineControlPoint Handle;
	public static ParticleEffect[] Effects;

	/// <summary>Base URL of the game server: the setting GAME_SERVER, default http://127.0.0.1:8765/.</summary>
	public static string ServerUrl
	{
		get
		{
			// The server comes from the environment and falls back to the local address.
			string url = Environment.GetEnvironmentVariable("GAME_SERVER");
			url = string.IsNullOrEmpty(url) ? "http://127.0.0.1:8765/" : url;
			return url.EndsWith("/") ? url : url + "/";
		}
	}

	/// <summary>Registers the prefabs (objects also under "Objects/NAME" for loading saves) and the three scene builders.</summary>
	public static void Register()
	{
		// The prefabs are made before the scene builders are registered because the builders read
		// the static prefab fields.
		MakePrefabs();
		Simulation.RegisterScene(Menu, BuildMenu);
		Simulation.RegisterScene(LoadingScene, BuildLoading);
		Simulation.RegisterScene(Game, BuildGame);
	}

	/// <summary>Register, then open the menu the way the player starts.</summary>
	public static void Start()
	{
		Register();
		Simulation.LoadFirstScene(Menu);
	}

	// ---------------------------------------------------------------- building blocks

	static GameObject Make(string a_name, Transform a_parent = null, int a_layer = 0, string a_tag = null)
	{
		GameObject go = new GameObject(a_name) { layer = a_layer };
		if (a_tag != null) go.tag = a_tag;
		// Unity keeps the world position when the parent changes, so the local position is reset
		// to put the child at its parent's origin.
		if (a_parent) { go.transform.parent = a_parent; go.transform.localPosition = Vector3.zero; }
		return go;
	}

	static GameObject Asset(string a_name, int a_layer = 0, string a_tag = null) => Simulation.MakeAsset(Make(a_name, null, a_layer, a_tag));

	static T Add<T>(string a_name, Transform a_parent = null) where T : Component => Make(a_name, a_parent).AddComponent<T>();

	static UILabel Label(Transform a_parent, string a_name, string a_text)
	{
		UILabel l = Add<UILabel>(a_name, a_parent);
		l.text = a_text;
		return l;
	}

	/// <summary>
	/// Each model is a child named "Model" with a blank material named after the object; the walker
	/// code below looks this child up by that name.
	/// </summary>
	static Renderer Model(Transform a_parent, string a_material, Vector3 a_at = default)
	{
		GameObject go = Make("Model", a_parent);
		go.transform.localPosition = a_at;
		Renderer r = go.AddComponent<Renderer>();
		r.sharedMaterial = new Material { name = a_material };
		return r;
	}

	static BoxCollider Box(GameObject a_go, Vector3 a_size, bool a_onGround = true)
	{
		BoxCollider b = a_go.AddComponent<BoxCollider>();
		b.size = a_size;
		// Grounded boxes are raised by half their height so the bottom sits at the object's
		// origin: a height of 4 gives a centre at y 2.
		b.center = a_onGround ? new Vector3(0, a_size.y / 2, 0) : Vector3.zero;
		return b;
	}

	// ---------------------------------------------------------------- inspector filler

	static readonly Assembly s_game = typeof(GameController).Assembly;
	/// <summary>
	/// Create leaves fields of these types, or of any type derived from them, empty.
	/// </summary>
	static readonly Type[] s_noFill = { typeof(ObjectBase), typeof(ListItem), typeof(CameraBase), typeof(Camera), typeof(Collider),
		typeof(Rigidbody), typeof(Renderer), typeof(CurvySpline), typeof(SplineControlPoint), typeof(UIEventListener) };

	/// <summary>
	/// Fills every empty inspector field (public or [SerializeField]) of a_c that holds a GameObject, Transform or widget-like
	/// component with a new child object named after the field (UIPanel fields take the object's own panel), recursing into the
	/// project's own components made so; AudioClip and Material fields get blank placeholders. a_rules place children:
	/// "m_target: m_prefixA m_prefixB" puts fields starting with a prefix under the object of field m_target ("-" skips them),
	/// first matching rule wins. Panels are made first, then GameObject/Transform fields, then the rest.
	/// </summary>
	public static void Fill(Component a_c, params string[] a_rules) => Fill(a_c, a_rules, 0);

	static void Fill(Component a_c, string[] a_rules, int a_depth)
	{
		List<FieldInfo> fields = new List<FieldInfo>();
		// Walks up the class chain only while the class belongs to the game's assembly, so fields
		// of engine base classes are never touched.
		for (Type t = a_c.GetType(); t != null && t.Assembly == s_game; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly) fields.Add(f);
		// Panels first, then GameObject/Transform fields, then the rest, so a rule's target object
		// already exists when the fields placed under it are made.
		for (int pass = 0; pass < 3; pass++)
			foreach (FieldInfo f in fields)
			{
				Type ft = f.FieldType;
				int p = typeof(PanelBase).IsAssignableFrom(ft) ? 0 : ft == typeof(GameObject) || ft == typeof(Transform) ? 1 : 2;
				// A field that already holds an object is kept, so callers can preset fields
				// before calling Fill and Fill only fills the gaps.
				if (p != pass || (f.GetValue(a_c) as Object)) continue;
				Transform parent = ParentFor(a_c, f.Name, a_rules, out bool skip);
				if (skip) continue;
				object v = Create(ft, f.Name, parent, a_c.gameObject, a_depth);
				if (v != null) f.SetValue(a_c, v);
			}
	}

	/// <summary>
	/// For the rule "m_panelHome: m_btnHome m_labelHome", the field m_labelHome is placed under
	/// m_panelHome. A rule whose target is the field itself is passed over, so a target is never
	/// parented under itself. A field that matches no rule, or whose target field is missing or
	/// empty, goes under a_c.
	/// </summary>
	static Transform ParentFor(Component a_c, string a_field, string[] a_rules, out bool a_skip)
	{
		a_skip = false;
		foreach (string rule in a_rules)
		{
			string[] parts = rule.Split(':');
			string target = parts[0].Trim();
			if (target == a_field) continue;
			foreach (string prefix in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				if (!a_field.StartsWith(prefix)) continue;
				if (target == "-") { a_skip = true; return null; }
				// GetField with no binding flags finds public fields only, so a private target
				// falls back to a_c's own transform.
				object v = a_c.GetType().GetField(target)?.GetValue(a_c);
				return v is GameObject g && g ? g.transform : v is Component c && c ? c.transform : a_c.transform;
			}
		}
		return a_c.transform;
	}

	static object Create(Type a_type, string a_name, Transform a_parent, GameObject a_owner, int a_depth)
	{
		if (a_type == typeof(GameObject)) return Make(a_name, a_parent);
		if (a_type == typeof(Transform)) return Make(a_name, a_parent).transform;
		if (a_type == typeof(AudioClip)) return new AudioClip { name = a_name };
		if (a_type == typeof(Material)) return new Material { name = a_name };
		// A UIPanel field reuses the owner's own panel component and adds one only when the owner
		// has none.
		if (a_type == typeof(UIPanel)) return a_owner.GetComponent<UIPanel>() ?? a_owner.AddComponent<UIPanel>();
		// The depth limit stops recursion: objects are made down to depth 3, and deeper component
		// fields stay empty.
		if (!typeof(Component).IsAssignableFrom(a_type) || a_type.IsAbstract || a_depth > 3) return null;
		foreach (Type no in s_noFill) if (no.IsAssignableFrom(a_type)) return null;
		Component c = Make(a_name, a_parent).AddComponent(a_type);
		// An input field gets a child label holding placeholder text.
		if (c is UIInput) Label(c.transform, "Label", "Enter name here");
		// Only the game's own component types are filled further, with no placement rules.
		if (a_type.Assembly == s_game) Fill(c, Array.Empty<string>(), a_depth + 1);
		return c;
	}

	static T Panel<T>(Transform a_parent, string a_name, params string[] a_rules) where T : PanelBase
	{
		T p = Add<T>(a_name, a_parent);
		Fill(p, a_rules);
		return p;
	}

	// ---------------------------------------------------------------- prefabs

	static T Row<T>(string a_name, string a_label = "") where T : ListItem
	{
		GameObject go = Asset(a_name);
		go.AddComponent<UISprite>();
		go.AddComponent<UIButton>();
		go.AddComponent<UIDragScrollView>();
		T row = go.AddComponent<T>();
		// Places the coin and star labels under their containers and leaves m_parent and
		// m_prefabToSpawnIcon empty; Commands.RowText later reads whether those labels are shown.
		Fill(row, "m_VCContainer: m_labelVC", "m_starContainer: m_labelStars", "-: m_parent m_prefabToSpawnIcon");
		// m_label is filled by the Fill call above, so it exists here.
		row.m_label.text = a_label;
		return row;
	}

	static T Obj<T>(string a_name, int a_id, ID a_type, Vector3 a_size, PackID a_pack = PackID.NONE, int a_coins = 0, string a_path = "Objects/") where T : ObjectBase
	{
		// On the objects layer and tagged "Object", so the builder's edit mask from BuildGame can
		// hit it through its box collider.
		GameObject go = Asset(a_name, LayerObjects, "Object");
		Box(go, a_size);
		Model(go.transform, a_name);
		T ob = go.AddComponent<T>();
		ob.m_id = a_id;
		ob.m_name = a_name;
		ob.m_objectID = a_type;
		ob.m_packID = a_pack;
		ob.m_VCAmount = a_coins;
		ob.m_iconSpriteName = "icon_" + a_name.ToLowerInvariant();
		ob.m_rotationDegreeToSnap = 15;
		ob.m_sFXPlaceObj = new AudioClip { name = "place" };
		ob.m_sFXHitObj = new AudioClip { name = "hit" };
		ob.m_pfxOnHit = ParticleEffectsManager.PFX.DUST;
		ob.m_pfxOnLocked = ParticleEffectsManager.PFX.EXPLOSION;
		// With a null path the prefab is not registered under "Objects/", as for the crate.
		if (a_path != null) Simulation.RegisterPrefab(a_path + a_name, go);
		return ob;
	}

	static ObjectVehicle Vehicle(string a_name, int a_id, PackID a_pack, bool a_isChild)
	{
		GameObject go = Asset(a_name, LayerVehicles, "MainVehicle");
		Box(go, new Vector3(2, 2.5f, 4));
		Model(go.transform, a_name);
		// A rigidbody without gravity; the spline walker added next moves the vehicle.
		go.AddComponent<Rigidbody>().useGravity = false;
		ObjectVehicle v = go.AddComponent<ObjectVehicle>();
		v.m_followScript = go.AddComponent<SplineWalker>();
		v.m_isChild = a_isChild;
		v.m_id = a_id;
		v.m_name = a_name;
		v.m_packID = a_pack;
		v.m_objectID = ID.MAIN_VEHICLE;
		v.m_iconSpriteName = "icon_" + a_name.ToLowerInvariant();
		v.m_maxSpeed = 12;
		v.m_onRigidbodyUseGravity = false;
		v.m_randomRotationEnabled = v.m_randomScaleEnabled = false;
		v.m_childrenPrefabVehicles = new ObjectVehicleChild[0];
		v.m_pfxOnDestroy = ParticleEffectsManager.PFX.EXPLOSION;
		v.m_sFXPlaceObj = new AudioClip { name = "whistle" };
		v.m_engineSFX = new AudioClip { name = "engine" };
		v.m_hornSFX = new AudioClip { name = "horn" };
		v.m_derailVehicleSoundFX = new AudioClip { name = "derail" };
		// Only lead vehicles get a headlight and smoke; Commands.Show reports "headlight on" from
		// the child light named "HeadLight".
		if (!a_isChild)
		{
			Make("HeadLight", go.transform).AddComponent<Light>().transform.localPosition = new Vector3(0, 1.5f, 2);
			GameObject smoke = Make("Smoke", go.transform);
			smoke.transform.localPosition = new Vector3(0, 3, 1);
			smoke.AddComponent<ParticleEffectsSpawner>();
			// Smoke starts inactive.
			smoke.SetActive(false);
		}
		return v;
	}

	static ObjectSnapChild SnapPoint(Transform a_parent, string a_name, float a_x)
	{
		// On layer 2, outside every layer mask set in BuildGame, so taps never pick a snap point.
		GameObject go = Make(a_name, a_parent, LayerIgnoreRaycast);
		// x of -2 and 2 are the two ends of the 4-long road.
		go.transform.localPosition = new Vector3(a_x, 0.1f, 0);
		SphereCollider s = go.AddComponent<SphereCollider>();
		s.radius = 0.4f;
		s.isTrigger = true;
		go.AddComponent<Renderer>();
		return go.AddComponent<ObjectSnapChild>();
	}

	static void MakePrefabs()
	{
		RowPlayer = Row<ListItemPlayer>("ListItemPlayer");
		RowBuild = Row<ListItemBuild>("ListItemBuild");
		RowObject = Row<ListItemObject>("ListItemObject");
		RowVehicle = Row<ListItemVehicle>("ListItemVehicle");
		RowBuild.m_localSpriteName = "icon_town";
		RowBuild.m_onlineSpriteName = "icon_town_online";

		Effects = new ParticleEffect[3];
		string[] fx = { "Explosion", "Smoke", "Dust" };
		for (int i = 0; i < fx.Length; i++)
		{
			GameObject e = Asset(fx[i]);
			Model(e.transform, fx[i]);
			// The PFX value is the array index plus one, so changing the order of fx changes which
			// effect each PFX value gets. The explosion lasts 2 s and the others 1 s.
			Effects[i] = new ParticleEffect { m_pfx = (ParticleEffectsManager.PFX)(i + 1), m_prefab = e, m_lifetime = i == 0 ? 2f : 1f };
		}

		GameObject handle = Asset("SplineControlPoint");
		handle.AddComponent<Renderer>();
		Handle = handle.AddComponent<SplineControlPoint>();

		Tree = Obj<ObjectBase>("Tree", 1, ID.TREE, new Vector3(1.5f, 4, 1.5f));
		Tree.m_pfxOnFirstHit = ParticleEffectsManager.PFX.DUST;
		Tree.m_pfxOnFirstHitEnabled = true;
		Rock = Obj<ObjectBase>("Rock", 2, ID.ROCK, new Vector3(2, 1.5f, 2));

		// A road piece 4 long with a snap point at each end; a kinematic body so its snap triggers meet other roads'.
		Road = Obj<ObjectBase>("Road", 3, ID.ROAD, new Vector3(4, 0.2f, 3));
		Road.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Road.m_onRigidbodyIsKinematic = Road.m_neverRemoveRigidybody = true;
		Road.m_isTraversable = true;
		Road.m_rotationDegreeToSnap = 90;
		Road.m_randomScaleEnabled = Road.m_randomRotationEnabled = false;
		ObjectSnap snap = Add<ObjectSnap>("Snap", Road.transform);
		snap.m_snapObjects = new[] { SnapPoint(snap.transform, "SnapA", -2), SnapPoint(snap.transform, "SnapB", 2) };

		// A walker: follows roads (or wanders), moved by its rigidbody.
		Walker = Obj<ObjectBase>("Walker", 4, ID.CHARACTER, new Vector3(0.6f, 1.8f, 0.6f));
		Walker.m_canTraverse = Walker.m_moveToGround = true;
		Walker.m_onStartSpawnRigidybody = true;
		Walker.m_onRigidbodyLockRotX = Walker.m_onRigidbodyLockRotY = Walker.m_onRigidbodyLockRotZ = true;
		// Relies on Obj having made a child named "Model".
		GameObject walkerModel = Walker.transform.Find("Model").gameObject;
		AnimationBase anim = walkerModel.AddComponent<AnimationBase>();
		anim.m_animator = walkerModel.AddComponent<Animator>();
		anim.m_animStillStates = new[] { "Idle" };
		anim.m_animMoveStates = new[] { "Walk" };
		anim.m_playStillAnimOnStart = true;

		// A car: drives along the roads (or wanders), moved by its rigidbody.
		Car = Obj<ObjectBase>("Car", 8, ID.VEHICLE, new Vector3(1.8f, 1.5f, 4));
		Car.m_canTraverse = Car.m_moveToGround = true;
		Car.m_onStartSpawnRigidybody = true;
		Car.m_onRigidbodyLockRotX = Car.m_onRigidbodyLockRotY = Car.m_onRigidbodyLockRotZ = true;

		// Goods of the industries (not in the catalogue, not saved).
		Crate = Obj<ObjectIndustry>("Crate", 100, ID.NONE, Vector3.one, PackID.NONE, 0, null);

		// The farm: an industry giving a crate when a vehicle passes its pickup point.
		Farm = Obj<ObjectBase>("Farm", 5, ID.BUILDING, new Vector3(4, 3, 4));
		IndustryBase industry = Farm.gameObject.AddComponent<IndustryBase>();
		industry.m_objToSpawn = Crate as ObjectIndustry;
		industry.m_spawnPos = Make("SpawnPoint", Farm.transform).transform;
		industry.m_spawnPos.localPosition = new Vector3(0, 0.5f, 3);
		GameObject pickup = Make("PickupPoint", Farm.transform, LayerIgnoreRaycast, "PickupPoint");
		// A 16 by 16 trigger box around the farm for passing vehicles.
		Box(pickup, new Vector3(16, 4, 16)).isTrigger = true;
		GameObject lamp = Make("MainLight", Farm.transform);
		lamp.transform.localPosition = new Vector3(0, 3.5f, 0);
		lamp.AddComponent<Light>();
		// The lamp starts off; Commands.Show prints "light on" while the object's main light is
		// active.
		lamp.SetActive(false);

		// The sawmill: an industry giving a crate every few seconds from the start, with no vehicle.
		Sawmill = Obj<ObjectBase>("Sawmill", 7, ID.BUILDING, new Vector3(4, 3, 4));
		IndustryBase mill = Sawmill.gameObject.AddComponent<IndustryBase>();
		mill.m_objToSpawn = Crate as ObjectIndustry;
		mill.m_spawnStatus = IndustryBase.SpawnStatus.CONSTANTLY;
		mill.m_spawnOnStart = true;
		mill.m_spawnPos = Make("SpawnPoint", Sawmill.transform).transform;
		mill.m_spawnPos.localPosition = new Vector3(0, 0.5f, 3);

		// The castle belongs to the first pack and costs 999 coins; the rate-app panel in the menu
		// also unlocks it.
		Castle = Obj<ObjectBase>("Castle", 6, ID.BUILDING, new Vector3(5, 6, 5), PackID.PACK_1, 999);

		Wagon = Vehicle("Wagon", 10000, PackID.STANDARD, true);
		Locomotive = Vehicle("Steam Engine", 10001, PackID.STANDARD, false);
		Locomotive.m_vehiclesSeparation = 11;
		// The locomotive brings two wagons, each with its own separation.
		Locomotive.m_childrenPrefabVehicles = new[] {
			new ObjectVehicleChild { m_childrenPrefabVehicle = Wagon, m_childrenVehiclesSeparation = 6 },
			new ObjectVehicleChild { m_childrenPrefabVehicle = Wagon, m_childrenVehiclesSeparation = 1 } };
		Express = Vehicle("Express", 10002, PackID.PACK_2, false);
		Express.m_VCAmount = 2000;

		Categories = new[] { Category("Trees", Tree), Category("Rocks", Rock), Category("Roads", Road), Category("People", Walker),
			Category("Cars", Car), Category("Buildings", Farm, Sawmill, Castle) };
	}

	static ListItemContainer Category(string a_name, params ObjectBase[] a_objects)
	{
		// Creates a row prefab such as "CategoryTrees" whose label reads "Trees".
		ListItemContainer c = Row<ListItemContainer>("Category" + a_name, a_name);
		c.m_objects = a_objects;
		return c;
	}

	// ---------------------------------------------------------------- kept across scenes

	static void KeepAcrossScenes()
	{
		// Each kept object is made only when no instance exists yet, so loading a scene again does
		// not duplicate objects kept with DontDestroyOnLoad.
		if (!ConstantObj.Instance)
		{
			ConstantObj co = Kept<ConstantObj>();
			co.m_appScripts = ServerUrl + "scripts/";
			co.m_appLayouts = ServerUrl + "layouts/";
		}
		if (!ServerData.Instance) Kept<ServerData>().m_serverDataURL = ServerUrl + "settings.json";
		if (!SoundManager.Instance) Kept<SoundManager>();
		// Its pack panels are scene objects (PurchasePanels), each registering itself on Start.
		if (!PurchaseController.Instance) Kept<PurchaseController>("-: m_panelPurchasePack");
		if (!StatsController.Instance) Kept<StatsController>();
		if (!AdvertController.Instance) Kept<AdvertController>();
		if (!Notification.Instance) Kept<Notification>("m_container: m_label m_background");
		if (!ScreenshotUtils.Instance) Kept<ScreenshotUtils>();
	}

	static T Kept<T>(params string[] a_rules) where T : Component
	{
		T c = Add<T>(typeof(T).Name);
		// DontDestroyOnLoad is called before Fill, so the new object outlives scene loads.
		Object.DontDestroyOnLoad(c.gameObject);
		Fill(c, a_rules);
		return c;
	}

	// ---------------------------------------------------------------- MainMenu

	static readonly string[] s_menuRules = {
		"m_panelBuildOnline: m_btnBackBuildOnline m_btnBuildOnlineNotDownloaded m_btnBuildOnlineDownloaded m_btnBuildOnlineList m_spriteFocusBuildOnlineSection m_containerBuild",
		"m_containerBuildOnlineSearch: m_inputFieldBuildOnlineSearch m_btnSearchBuildOnline",
		"m_containerBuildOnlineListing: m_scrollViewBuildOnline m_scrollBarBuildOnline m_spriteScrollViewBuildOnlineLoading",
		"m_containerBuildLocalSearch: m_inputFieldBuildLocalSearch m_btnSearchBuildLocal",
		"m_containerBuildLocalListing: m_scrollViewBuildLocal m_scrollBarBuildLocal",
		"m_constainerBuildDisplayVotes: m_labelBuildDisplayVotes m_btnBuildDisplayVote",
		"m_panelBuildDisplay: m_btnBuildDisplay m_spriteBuildDisplay m_labelBuildDisplay m_textureBuildDisplay m_constainerBuildDisplay",
		"m_panelPlayer: m_btnCreatePlayer m_inputFieldPlayerName m_scrollViewPlayer m_scrollBarPlayer",
		"m_panelCreate: m_btnCreateBuild m_inputFieldBuildName m_btnBackBuild",
		"m_panelBuild: m_scrollViewBuild m_scrollBarBuild m_btnBuildOnline m_btnCreate",
		"m_panelOptions: m_btnOptionsBack" };

	static PanelCoins CoinsPanel(Transform a_parent)
	{
		PanelCoins coins = Panel<PanelCoins>(a_parent, "m_panelCoins", "m_panelFreeCoins: m_btnWatchVideoFreeCoins m_btnCloseFreeCoins m_labelFreeCoins");
		coins.m_labelFreeCoins.text = "Close the shop? Watch a video for FREE coins!";
		PackID[] ids = { PackID.VC_PACK_1, PackID.VC_PACK_2, PackID.VC_PACK_3, PackID.VC_PACK_4, PackID.VC_PACK_FREE };
		coins.m_purchaseItemPacks = new PurchaseItemPack[ids.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			// Pack items go under m_vCContainer, which the Fill inside Panel has already made.
			PurchaseItemPack pack = Add<PurchaseItemPack>(ids[i].ToString(), coins.m_vCContainer);
			pack.m_packID = ids[i];
			Fill(pack);
			coins.m_purchaseItemPacks[i] = pack;
		}
		return coins;
	}

	static void PurchasePanels()
	{
		// Makes three root-level purchase panels for PACK_1 and the two enum values after it.
		for (int i = 1; i <= 3; i++)
		{
			PanelPurchase p = Panel<PanelPurchase>(null, "PanelPurchasePack" + i);
			p.m_packID = PackID.PACK_1 + i - 1;
			p.m_labelVCAmount.text = "Unlock with coins:";
		}
	}

	static void BuildMenu()
	{
		KeepAcrossScenes();
		PurchasePanels();
		MainMenu menu = Add<MainMenu>("MainMenu");
		menu.m_listItemPlayerPrefab = RowPlayer;
		menu.m_listItemBuildPrefab = RowBuild;
		// The coins and rate-app panels are set before Fill(menu), so Fill keeps them and does not
		// make empty ones.
		menu.m_panelCoins = CoinsPanel(menu.transform);
		PanelRateApp rate = Panel<PanelRateApp>(menu.transform, "m_panelRateApp");
		rate.m_label.text = "Enjoying the game? Rate it and get the Castle for free!";
		rate.m_prefabToUnlock = Castle;
		menu.m_panelRateApp = rate;
		Fill(menu, s_menuRules);

		PanelMainMenuCheck check = Panel<PanelMainMenuCheck>(null, "PanelMainMenuCheck");
		check.m_label.text = "Delete this player and all of its Towns?";
	}

	static void BuildLoading()
	{
		KeepAcrossScenes();
		Loading loading = Add<Loading>("Loading");
		// Half a second before the next scene loads.
		loading.m_delayNextSceneBy = 0.5f;
		Label(loading.transform, "m_labelLoading", "Loading...");
	}

	// ---------------------------------------------------------------- Game (the builder)

	static readonly string[] s_gameRules = {
		"m_panelHelp: m_btnHelpClose",
		"m_panelHeaderRight: m_btnHelp",
		"m_panelHeader: m_btnHeader m_focusedHeader m_inputBlockerHeader",
		"m_panelHeaderCoins: m_btnCoins m_btnFreeCoins m_labelCoins",
		"m_panelHome: m_btnHome m_labelHome",
		"m_panelRestart: m_btnRestart",
		"m_panelSaveOnExit: m_btnSaveOnExit",
		"m_panelSaveOnRestore: m_btnSaveOnRestore",
		"m_panelObjectDelete: m_btnObjectDelete",
		"m_panelTryObject: m_btnTryObject m_labelTryObject m_tryObject",
		"m_panelTryVehicle: m_btnTryVehicle m_labelTryVehicle",
		"m_panelObjects: m_btnObjects m_scrollViewItems m_scrollBarItems",
		"m_panelCamera: m_focusedCamera m_btnCamera",
		"m_objectPlaceContrainer: m_objectPlaceGotoCategory m_objectPlaceDisplay",
		"m_panelObjectControls: m_focusedObjectControls m_btnObjectControls m_objectPlaceContrainer",
		"m_panelTrack: m_focusedTrack m_btnTrack",
		"m_panelVehicles: m_btnVehicleClose",
		"m_panelVehicleControls: m_scrollViewVehiclesControls m_btnVehicle m_sliderVehicle m_focusedVehicle",
		"m_panelVehicles: m_scrollViewVehicles m_fingerAddVehicle",
		"m_panelWeather: m_btnWeather m_focusedWeather",
		"m_panelOptions: m_btnOptionsClose" };

	static Camera Cam(string a_name, Vector3 a_pos, Vector3 a_euler, string a_tag = null)
	{
		GameObject go = Make(a_name, null, 0, a_tag);
		go.transform.position = a_pos;
		go.transform.rotation = Quaternion.Euler(a_euler);
		return go.AddComponent<Camera>();
	}

	static void BuildGame()
	{
		KeepAcrossScenes();
		PurchasePanels();

		// The ground the taps land on (tagged "Input", the camera-move layer), top at y 0; the walkable area; the edit limit.
		GameObject ground = Make("Ground", null, LayerGround, "Input");
		// Not grounded and centred at y -1, so the 2-high ground box has its top exactly at y 0.
		Box(ground, new Vector3(400, 2, 400), false).center = new Vector3(0, -1, 0);
		GameObject walkable = Make("GroundWalkable");
		// The walkable area's collider is disabled; its 120 by 120 box serves only as a bounds
		// object.
		Box(walkable, new Vector3(120, 1, 120)).enabled = false;
		GameObject editLimit = Make("AreaEditLimit");
		Model(editLimit.transform, "edit_limit");
		GameObject roof = Make("Roof");
		roof.transform.position = new Vector3(0, 60, 0);

		// Cameras: the build camera looks straight down from CameraHeight (track points land m_trackHeight below it).
		Camera world = Cam("WorldCamera", new Vector3(0, CameraHeight, 0), new Vector3(90, 0, 0), "MainCamera");
		world.gameObject.AddComponent<WorldCamera>();
		world.gameObject.AddComponent<TBDragViewEdit>();
		VehicleCamera vehicleCam = Cam("VehicleCamera", new Vector3(0, 5, -10), Vector3.zero).gameObject.AddComponent<VehicleCamera>();
		vehicleCam.m_offsetBehind = -10;
		vehicleCam.m_targetOffset = new Vector3(0, 4, 0);
		Camera sky = Cam("SkyCamera", new Vector3(0, 30, -30), new Vector3(40, 0, 0));
		sky.gameObject.AddComponent<SkyCamera>();
		TBOrbitEdit orbit = sky.gameObject.AddComponent<TBOrbitEdit>();
		orbit.m_distance = 30;
		orbit.m_pitch = 45;
		Cam("MapCamera", new Vector3(0, 80, 0), new Vector3(90, 0, 0)).gameObject.AddComponent<MapCamera>();

		CurvySpline spline = Add<CurvySpline>("Track");
		spline.m_controlPointHandlePrefab = Handle.gameObject;

		GameController gc = Add<GameController>("GameController");
		// Layer masks as bits: ground alone is 1 << 8 = 256, and objects plus vehicles is 512 |
		// 1024 = 1536.
		gc.m_moveCameraLayerMask = 1 << LayerGround;
		gc.m_placeTrackLayerMask = 1 << LayerGround;
		gc.m_editObjectsLayerMask = (1 << LayerObjects) | (1 << LayerVehicles);
		gc.m_mainVehicleLayerMask = 1 << LayerVehicles;
		gc.m_groundWalkable = walkable;
		gc.m_areaEditLimit = editLimit;
		gc.m_ground = ground.transform;
		gc.m_roof = roof.transform;
		gc.m_groundValue = 0;
		gc.mSpline = spline;
		gc.m_splineControlPointPrefab = Handle;
		gc.m_prefabVehicleToStartWith = Locomotive;
		gc.m_listItemVehicles = new[] { Locomotive, Express };
		gc.m_listItemVehiclePrefab = RowVehicle;
		gc.m_listItemObjectPrefab = RowObject;
		gc.m_btnVehicleCameraSprites = new[] { "icon_camera_vehicle", "icon_camera_sky", "icon_camera_map" };
		gc.m_panelCoins = CoinsPanel(gc.transform);
		gc.m_panelOptions = Panel<PanelOptions>(gc.transform, "m_panelOptions");
		// Rows of the categories wait here (active, off the lists) until a list shows them.
		gc.m_containerParent = Make("ContainerParent", gc.transform).transform;
		// Placed far to the side, at x -5000, so the waiting rows stay active but out of sight.
		gc.m_containerParent.localPosition = new Vector3(-5000, 0, 0);
		gc.m_containers = new ListItemContainer[Categories.Length];
		for (int i = 0; i < Categories.Length; i++)
		{
			// Each category row is instantiated and given back the prefab's name, which Unity's
			// Instantiate would otherwise change to "(Clone)".
			gc.m_containers[i] = Object.Instantiate(Categories[i]) as ListItemContainer;
			gc.m_containers[i].name = Categories[i].name;
			gc.m_containers[i].transform.parent = gc.m_containerParent;
		}
		// Many fields are preset above, so this Fill only makes the missing ones. The lines that
		// follow set texts on objects that this Fill creates.
		Fill(gc, s_gameRules);
		gc.m_sliderVehicleSpeed.value = 0.5f;
		gc.m_labelLoading.text = "Loading...";
		gc.m_labelTryObjectYes.text = "Try it now!";
		gc.m_labelTryVehicleIncentive.text = "Watch a video to earn coins?";
		gc.m_panelSaving.m_label.text = "Saving in progress ...";

		HelpSystem help = Add<HelpSystem>("HelpSystem");
		// The help panel is preset to the controller's panel so the rule "m_panelHelp: m_main"
		// puts the help's main heading and text inside it.
		help.m_panelHelp = gc.m_panelHelp;
		Fill(help, "m_panelHelp: m_main");
		help.m_mainHeading.text = "Help";
		help.m_mainText.text = "Press any control to learn what it does.";
		help.m_itemsToHelpWith = new[] {
			new HelpItem { m_itemToHelpWith = gc.m_btnHeaderTrack.gameObject, m_heading = "Track", m_text = "Tap the ground to lay track; insert, move or delete points; close the loop." },
			new HelpItem { m_itemToHelpWith = gc.m_btnHeaderObjects.gameObject, m_heading = "Objects", m_text = "Place, move, rotate, scale and delete the objects of your town.", m_spriteName = "help_objects" },
			new HelpItem { m_itemToHelpWith = gc.m_btnHeaderVehicles.gameObject, m_heading = "Vehicles", m_text = "Put a vehicle on your track and drive it." },
			new HelpItem { m_itemToHelpWith = gc.m_btnHeaderWeather.gameObject, m_heading = "Weather", m_text = "Sun, rain, storm or snow, by day or night." },
			new HelpItem { m_itemToHelpWith = gc.m_btnObjectControlsRaise.gameObject, m_heading = "Raise", m_text = "Hold to raise the selected object." } };

		// The tutorial label is placed inside the controller's tutorial panel, which Fill(gc)
		// made.
		Add<TutorialInGame>("TutorialInGame").m_label = Label(gc.m_panelTutorial.transform, "m_labelTutorial", "");
		Label(Add<ObjectAdvancedOptions>("ObjectAdvancedOptions", gc.m_panelObjectControls.transform).transform, "m_labelAdvanced", "Advanced options");
		Fill(Add<WeatherSystem>("WeatherSystem"));
		Add<ParticleEffectsManager>("ParticleEffectsManager").m_effects = Effects;
		Add<LevelData>("LevelData").m_worldCamera = world;
		Fill(Add<LoadSaveManager>("LoadSaveManager"));
	}
}
