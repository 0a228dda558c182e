// Stand-in for Unity Serializer (not rebuilt): saves the scene's prefab-made objects and the spline's control points as JSON and loads them back.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Curvy;

public static class LevelSerializer
{
	public class SaveEntry
	{
		public string Name;
		public string Level;

		public void Load()
		{
			LoadSavedLevel(Level);
		}
	}

	class SavedLevel
	{
		public string Scene;
		public List<SavedObject> Objects = new List<SavedObject>();
		public List<SavedSpline> Splines = new List<SavedSpline>();
	}

	class SavedObject
	{
		public string Prefab;
		public float[] Position, Rotation, Scale;
		public bool Physics;
	}

	class SavedSpline
	{
		public string Name;
		public bool Closed;
		public List<float[]> Points = new List<float[]>();
	}

	static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true };

	public static event System.Action<string, float> Progress;
	public static string PlayerName = "Player";

	static string SavesPath { get { return Path.Combine(Application.persistentDataPath, "savedgames.json"); } }

	// Snapshots by player name, kept in a file under persistentDataPath.
	public static Dictionary<string, List<SaveEntry>> SavedGames
	{
		get
		{
			return File.Exists(SavesPath) ? JsonSerializer.Deserialize<Dictionary<string, List<SaveEntry>>>(File.ReadAllText(SavesPath), s_json) : new Dictionary<string, List<SaveEntry>>();
		}
	}

	public static SaveEntry SaveGame(string a_name)
	{
		Dictionary<string, List<SaveEntry>> all = SavedGames;
		List<SaveEntry> list;
		if (!all.TryGetValue(PlayerName, out list)) all[PlayerName] = list = new List<SaveEntry>();
		SaveEntry entry = new SaveEntry { Name = a_name, Level = Serialize() };
		list.Add(entry);
		File.WriteAllText(SavesPath, JsonSerializer.Serialize(all, s_json));
		Report("Done", 1);
		return entry;
	}

	public static void SerializeLevelToFile(string a_path)
	{
		File.WriteAllText(a_path, Serialize());
		Report("Done", 1);
	}

	static void Report(string a_section, float a_complete)
	{
		if (Progress != null) Progress(a_section, a_complete);
	}

	static float[] Arr(Vector3 v) { return new[] { v.x, v.y, v.z }; }
	static Vector3 Vec(float[] a) { return new Vector3(a[0], a[1], a[2]); }

	/// <summary>
	/// Writes only each root object's prefab path, position, rotation, scale and whether its
	/// Rigidbody is non-kinematic, plus each spline's name, closed flag and control point
	/// positions; Unity Serializer also stores the state of the components on the objects it saves.
	/// </summary>
	static string Serialize()
	{
		SavedLevel level = new SavedLevel { Scene = Application.loadedLevelName };
		List<Transform> roots = Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>()
			.Where(t => t.parent == null && Simulation.PrefabPathOf(t.gameObject) != null).ToList();
		for (int i = 0; i < roots.Count; i++)
		{
			Transform t = roots[i];
			Rigidbody rb = t.GetComponent<Rigidbody>();
			Quaternion r = t.rotation;
			level.Objects.Add(new SavedObject { Prefab = Simulation.PrefabPathOf(t.gameObject), Position = Arr(t.position),
				Rotation = new[] { r.x, r.y, r.z, r.w }, Scale = Arr(t.localScale), Physics = rb != null && !rb.isKinematic });
			Report("Objects", 0.9f * (i + 1) / roots.Count);
		}
		foreach (CurvySpline s in Object.FindObjectsOfType(typeof(CurvySpline)).Cast<CurvySpline>())
		{
			SavedSpline ss = new SavedSpline { Name = s.name, Closed = s.Closed };
			foreach (CurvySplineSegment cp in s.ControlPoints) ss.Points.Add(Arr(cp.transform.position));
			level.Splines.Add(ss);
		}
		Report("Splines", 0.95f);
		return JsonSerializer.Serialize(level, s_json);
	}

	public static void LoadSavedLevelFromFile(string a_path)
	{
		LoadSavedLevel(File.ReadAllText(a_path));
	}

	// Loads the saved scene; once it is built the saved objects and control points are put back.
	public static void LoadSavedLevel(string a_data)
	{
		SavedLevel level = JsonSerializer.Deserialize<SavedLevel>(a_data, s_json);
		System.Action<string> onLoaded = null;
		onLoaded = scene =>
		{
			Simulation.SceneLoaded -= onLoaded;
			if (scene == level.Scene) Restore(level);
		};
		Simulation.SceneLoaded += onLoaded;
		Application.LoadLevel(level.Scene);
	}

	static void Restore(SavedLevel a_level)
	{
		foreach (SavedObject o in a_level.Objects)
		{
			GameObject prefab = Resources.Load(o.Prefab) as GameObject;
			if (!prefab)
			{
				Debug.LogError("LevelSerializer: no prefab at " + o.Prefab);
				continue;
			}
			GameObject go = Object.Instantiate(prefab, Vec(o.Position), new Quaternion(o.Rotation[0], o.Rotation[1], o.Rotation[2], o.Rotation[3])) as GameObject;
			go.transform.localScale = Vec(o.Scale);
			Rigidbody rb = go.GetComponent<Rigidbody>();
			if (o.Physics && !rb) rb = go.AddComponent<Rigidbody>();
			if (rb) rb.isKinematic = !o.Physics;
		}
		CurvySpline[] splines = Object.FindObjectsOfType(typeof(CurvySpline)).Cast<CurvySpline>().ToArray();
		for (int i = 0; i < a_level.Splines.Count; i++)
		{
			SavedSpline ss = a_level.Splines[i];
			CurvySpline s = splines.FirstOrDefault(x => x.name == ss.Name) ?? (i < splines.Length ? splines[i] : null);
			if (!s) continue;
			foreach (CurvySplineSegment cp in s.ControlPoints.ToArray()) cp.Delete();
			s.Add(ss.Points.Select(Vec).ToArray());
			s.Closed = ss.Closed;
			s.Refresh();
		}
	}
}
