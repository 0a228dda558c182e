// Stand-in for the Unity engine (not rebuilt): the frame driver that plays Unity's part (scenes, prefabs, lifecycle, frames).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050
namespace UnityEngine
{
	public static class Simulation
	{
		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> s_destroyQueue = new List<Object>();
		internal static readonly List<(Object obj, float at)> s_timedDestroys = new List<(Object, float)>();
		internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
		internal static string s_pendingLevel;
		internal static bool s_building;
		static Vector3 s_nextMouse;
		static bool s_nextDown;

		public static bool Online { get; set; } = true;
		public static bool QuitRequested { get; set; }
		public static readonly List<string> Log = new List<string>();
		/// <summary>Web requests (WWW) not answered yet.</summary>
		public static int PendingWebRequests => WWW.s_pending;
		public static event Action<string> SceneLoaded;

		public static void RegisterScene(string name, Action build) => s_scenes[name] = build;
		public static void RegisterPrefab(string resourcePath, GameObject prefab)
		{
			MarkAsset(prefab);
			prefab.m_prefabPath = resourcePath;
			s_prefabs[resourcePath] = prefab;
		}
		public static GameObject MakeAsset(GameObject go) { MarkAsset(go); return go; }
		public static string PrefabPathOf(GameObject instance) => instance ? instance.m_prefabPath : null;
		public static void LoadFirstScene(string name) => LoadNow(name);
		public static void SetMouse(Vector3 screenPosition, bool leftButtonDown) { s_nextMouse = screenPosition; s_nextDown = leftButtonDown; }

		public static void Step(float deltaTime)
		{
			Time.frameCount++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledDeltaTime = deltaTime;
			// This advances by the simulated step rather than by wall-clock time as in Unity.
			Time.realtimeSinceStartup += deltaTime;
			Input.s_prevDown = Input.s_down;
			Input.s_down = s_nextDown;
			Input.mousePosition = s_nextMouse;

			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour mb = s_behaviours[i];
				if (!mb.m_started && Runs(mb)) { mb.m_started = true; Call(mb, "Start"); }
			}
			foreach (MonoBehaviour mb in s_behaviours.ToArray()) if (mb.m_started && Runs(mb)) Call(mb, "Update");
			Coroutine.RunFrame();
			foreach (MonoBehaviour mb in s_behaviours.ToArray()) if (mb.m_started && Runs(mb)) Call(mb, "LateUpdate");
			// Physics runs once per frame, after LateUpdate, over the frame's scaled delta, and
			// FixedUpdate is never called. Unity instead steps physics on a fixed timestep before
			// Update and calls FixedUpdate there.
			Physics.StepFrame(Time.deltaTime);

			for (int i = s_timedDestroys.Count - 1; i >= 0; i--)
				if (s_timedDestroys[i].at <= Time.time) { Object.Destroy(s_timedDestroys[i].obj); s_timedDestroys.RemoveAt(i); }
			while (s_destroyQueue.Count > 0)
			{
				Object[] queue = s_destroyQueue.ToArray();
				s_destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			Compact();
			if (s_pendingLevel != null)
			{
				string level = s_pendingLevel;
				s_pendingLevel = null;
				LoadNow(level);
			}
		}

		public static void Reset()
		{
			s_pendingLevel = null;
			s_building = false;
			foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed && go.m_transform.m_parent == null) DestroyNow(go);
			s_objects.Clear(); s_behaviours.Clear(); Coroutine.s_all.Clear();
			s_destroyQueue.Clear(); s_timedDestroys.Clear(); s_prefabs.Clear(); s_scenes.Clear();
			Time.time = Time.deltaTime = Time.unscaledDeltaTime = Time.realtimeSinceStartup = 0f;
			Time.timeScale = 1f;
			Time.frameCount = 0;
			Input.s_down = Input.s_prevDown = s_nextDown = false;
			Input.mousePosition = s_nextMouse = Vector3.zero;
			Online = true;
			QuitRequested = false;
			Application.loadedLevelName = "";
			Log.Clear();
		}

		static bool Runs(MonoBehaviour mb) => mb.m_onEnabled && !mb.m_destroyed && !mb.m_gameObject.m_asset;

		static void Compact()
		{
			s_objects.RemoveAll(g => g.m_destroyed);
			s_behaviours.RemoveAll(b => b.m_destroyed);
		}

		static void LoadNow(string name)
		{
			if (!s_scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in LiveObjects())
				if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_keep) DestroyNow(go);
			Compact();
			Application.loadedLevelName = name;
			s_building = true;
			try { build(); }
			finally { s_building = false; }
			foreach (GameObject go in LiveObjects()) if (go.m_transform.m_parent == null) ActivateTree(go);
			SceneLoaded?.Invoke(name);
		}

		internal static List<GameObject> LiveObjects()
		{
			var list = new List<GameObject>();
			foreach (GameObject go in s_objects) if (!go.m_asset && !go.m_destroyed) list.Add(go);
			return list;
		}

		internal static void Write(string level, object message)
		{
			string line = level + ": " + message;
			Log.Add(line);
			Console.Error.WriteLine(line);
		}

		// ---- lifecycle ----

		internal static void MarkAsset(GameObject go)
		{
			go.m_asset = true;
			Coroutine.StopAll(go);
			foreach (Transform c in go.m_transform.m_children) MarkAsset(c.gameObject);
		}

		internal static void Activate(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			GameObject go = mb.m_gameObject;
			if (mb.m_destroyed || go.m_asset || !go.activeInHierarchy) return;
			if (!mb.m_awoken) { mb.m_awoken = true; Call(mb, "Awake"); }
			if (!mb.m_destroyed && mb.m_enabled && !mb.m_onEnabled && go.activeInHierarchy && !go.m_asset)
			{
				mb.m_onEnabled = true;
				Call(mb, "OnEnable");
			}
		}

		static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray()) Activate(c);
			foreach (Transform child in go.m_transform.m_children.ToArray()) if (child.gameObject.activeInHierarchy) ActivateTree(child.gameObject);
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_onEnabled) return;
			mb.m_onEnabled = false;
			Call(mb, "OnDisable");
		}

		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
			Coroutine.StopAll(go);
			foreach (Transform child in go.m_transform.m_children.ToArray()) if (child.gameObject.m_activeSelf) DeactivateTree(child.gameObject);
		}

		internal static void ActivityChanged(GameObject go, bool wasActive)
		{
			if (go.m_asset || go.m_destroyed) return;
			bool now = go.activeInHierarchy;
			if (now == wasActive) return;
			if (!now) DeactivateTree(go);
			else if (!s_building) ActivateTree(go);
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_destroyed || mb.m_gameObject.m_asset) return;
			if (!mb.m_enabled) Disable(mb);
			else if (!s_building) Activate(mb);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.m_destroyed) return;
			if (o is GameObject go)
			{
				var tree = new List<GameObject>();
				CollectTree(go, tree);
				foreach (GameObject g in tree) foreach (Component c in g.m_components.ToArray()) if (c is MonoBehaviour mb) Disable(mb);
				foreach (GameObject g in tree)
					foreach (Component c in g.m_components.ToArray())
						if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy");
				go.m_transform.m_parent?.m_children.Remove(go.m_transform);
				go.m_transform.m_parent = null;
				foreach (GameObject g in tree)
				{
					Coroutine.StopAll(g);
					g.m_destroyed = true;
					foreach (Component c in g.m_components) c.m_destroyed = true;
				}
			}
			else if (o is Component comp)
			{
				// Destroying a Transform is silently ignored here, whereas Unity refuses it with
				// an error telling you to destroy the GameObject.
				if (comp is Transform) return;
				if (comp is MonoBehaviour mb)
				{
					Disable(mb);
					if (mb.m_awoken) Call(mb, "OnDestroy");
					Coroutine.StopAll(mb);
				}
				comp.m_destroyed = true;
				comp.m_gameObject.m_components.Remove(comp);
			}
			else o.m_destroyed = true;
		}

		static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform c in go.m_transform.m_children) CollectTree(c.gameObject, list);
		}

		// ---- reflection calls ----

		static MethodInfo Find(Type type, string name, object arg, bool withArg)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) return m;
					if (withArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) return m;
				}
			return null;
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object arg)
		{
			try
			{
				object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				// Any message that returns an IEnumerator is started as a coroutine here, Update
				// included. Unity accepts this for Start but reports an error for a coroutine
				// Update.
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		static void Call(MonoBehaviour mb, string name)
		{
			var key = (mb.GetType(), name);
			if (!s_methods.TryGetValue(key, out MethodInfo m)) s_methods[key] = m = Find(mb.GetType(), name, null, false);
			if (m != null) Invoke(mb, m, null);
		}

		internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name, arg, true);
			if (m == null) return false;
			Invoke(mb, m, arg);
			return true;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, null, map);
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
			root.m_name = src.m_name + "(Clone)";
			root.m_prefabPath = src.m_prefabPath;
			root.m_transform.localPosition = position ?? src.m_transform.position;
			root.m_transform.localRotation = position.HasValue ? rotation : src.m_transform.rotation;
			if (!s_building && root.m_activeSelf) ActivateTree(root);
			return original is GameObject ? root : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.m_name) { layer = src.layer, tag = src.tag };
			go.m_activeSelf = src.m_activeSelf;
			map[src] = go;
			map[src.m_transform] = go.m_transform;
			Transform t = go.m_transform;
			t.localPosition = src.m_transform.localPosition;
			t.localRotation = src.m_transform.localRotation;
			t.localScale = src.m_transform.localScale;
			if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_gameObject = go;
				if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
				go.m_components.Add(nc);
				if (nc is MonoBehaviour mb) s_behaviours.Add(mb);
				map[c] = nc;
			}
			foreach (Transform child in src.m_transform.m_children) CloneTree(child.gameObject, t, map);
			return go;
		}

		static readonly Assembly s_engine = typeof(Object).Assembly;

		static bool Marked(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0;

		static bool Serializable(Type ft)
		{
			if (ft.IsPrimitive || ft.IsEnum || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft)) return true;
			if (ft.IsValueType) return ft.Assembly == s_engine || Marked(ft);
			if (ft.IsArray) return ft.GetArrayRank() == 1 && !ft.GetElementType().IsArray && Serializable(ft.GetElementType());
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(ft.GetGenericArguments()[0]);
			return Marked(ft) && !ft.IsAbstract && ft.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(ft);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == s_engine;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !Serializable(f.FieldType)) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
				}
			}
		}

		static object CopyValue(object v, Type ft, Dictionary<object, object> map, int depth)
		{
			// A null field of a serializable class type stays null in the clone, whereas Unity's
			// serializer fills such a field with a new instance.
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object n) ? n : o;
			if (ft.IsValueType || v is string) return v;
			if (v is Array a)
			{
				Type et = ft.GetElementType();
				Array na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), et, map, depth), i);
				return na;
			}
			if (v is IList list)
			{
				Type et = ft.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(ft);
				foreach (object e in list) nl.Add(CopyValue(e, et, map, depth));
				return nl;
			}
			// Nested class instances below seven levels become null here (component fields copy at
			// depth 0, so a value reached at depth 7 is dropped). Unity's serialization depth
			// limit is ten.
			if (depth >= 7) return null;
			Type vt = v.GetType();
			object copy = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(vt, true) : RuntimeHelpers.GetUninitializedObject(vt);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}
}
