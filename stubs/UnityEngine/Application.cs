// Stand-in for the Unity engine (not rebuilt): Application, Time, Input, Screen, Resources, SystemInfo, Debug and attributes.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				// Unlike Unity's fixed per-platform folder, this takes the GAME_DATA environment
				// variable or a gamedata folder in the working directory, created on each read.
				string path = Environment.GetEnvironmentVariable("GAME_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "gamedata");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		public static NetworkReachability internetReachability => Simulation.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name) => Simulation.s_pendingLevel = name;
		public static void Quit() => Simulation.QuitRequested = true;
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		internal static bool s_down, s_prevDown;
		public static Vector3 mousePosition { get; internal set; }
		/// <summary>
		/// Only button 0 works in this stub; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && s_down;
		public static bool GetMouseButtonDown(int button) => button == 0 && s_down && !s_prevDown;
		public static bool GetMouseButtonUp(int button) => button == 0 && !s_down && s_prevDown;
	}

	public static class Screen
	{
		public static int width => 1024;
		public static int height => 768;
	}

	public static class Resources
	{
		public static Object Load(string path) => Simulation.s_prefabs.TryGetValue(path, out GameObject go) && go ? go : null;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { string id = Environment.GetEnvironmentVariable("GAME_DEVICE_ID"); return string.IsNullOrEmpty(id) ? "device-local" : id; }
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Simulation.Write("Log", message);
		public static void LogWarning(object message) => Simulation.Write("Warning", message);
		public static void LogError(object message) => Simulation.Write("Error", message);
		public static void LogException(Exception e) => Simulation.Write("Exception", e);
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}
}
