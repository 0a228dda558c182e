// Stand-in for the Unity engine (not rebuilt): PlayerPrefs, kept as JSON in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static Store s_store;
		static string s_path;

		// Reloaded whenever persistentDataPath points somewhere else.
		static Store Data()
		{
			string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
			if (path != s_path)
			{
				s_path = path;
				s_store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
			}
			return s_store;
		}

		static T Get<T>(Func<Store, Dictionary<string, T>> pick, string key, T def) => pick(Data()).TryGetValue(key, out T v) ? v : def;

		static void Set<T>(Func<Store, Dictionary<string, T>> pick, string key, T value)
		{
			Store s = Data();
			s.Ints.Remove(key); s.Floats.Remove(key); s.Strings.Remove(key);
			pick(s)[key] = value;
			// Each Set rewrites the whole file at once, whereas Unity holds changes in memory
			// until PlayerPrefs.Save or quitting.
			File.WriteAllText(s_path, JsonSerializer.Serialize(s));
		}

		public static int GetInt(string key, int defaultValue = 0) => Get(s => s.Ints, key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(s => s.Floats, key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(s => s.Strings, key, defaultValue);
		public static void SetInt(string key, int value) => Set(s => s.Ints, key, value);
		public static void SetFloat(string key, float value) => Set(s => s.Floats, key, value);
		public static void SetString(string key, string value) => Set(s => s.Strings, key, value);
	}
}
