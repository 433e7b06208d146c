// Stand-in for the Unity engine (UnityEngine): Application (levels, paths, log callback), Debug, Time. Real.
using System;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback logCallback;

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

		public static void LoadLevel(string name) { EngineCore.LoadLevel(name); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineCore.LoadLevelAsync(levelName); }

		static string Folder(string path) { Directory.CreateDirectory(path); return path; }

		public static string persistentDataPath { get { return Folder(Path.Combine(Host.dataPath, "persistent")); } }
		public static string streamingAssetsPath { get { return Folder(Path.Combine(Host.dataPath, "StreamingAssets")); } }

		public static int targetFrameRate { get; set; } = -1;
	}

	public static class Debug
	{
		static readonly object sync = new object();
		[ThreadStatic] static bool inCallback;

		internal static void Write(string condition, string stackTrace, LogType type)
		{
			lock (sync)
			{
				if (type == LogType.Log) Console.Out.WriteLine(condition);
				else
				{
					string prefix = type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
					Console.Error.WriteLine(prefix + condition);
					if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace)) Console.Error.WriteLine(stackTrace);
				}
			}
			Application.LogCallback cb = Application.logCallback;
			if (cb == null || inCallback) return;
			inCallback = true;
			try { cb(condition, stackTrace, type); }
			catch (Exception e) { lock (sync) Console.Error.WriteLine("[Exception] in log callback: " + e); }
			finally { inCallback = false; }
		}

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		static string Trace() { return new StackTrace(2, true).ToString(); }

		public static void Log(object message) { Write(Text(message), "", LogType.Log); }
		public static void LogWarning(object message) { Write(Text(message), "", LogType.Warning); }
		public static void LogError(object message) { Write(Text(message), Trace(), LogType.Error); }

		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message, UserFrames(exception.StackTrace), LogType.Exception);
		}

		// The stack trace without the frames of reflection and of the engine's own dispatch.
		static string UserFrames(string trace)
		{
			if (string.IsNullOrEmpty(trace)) return "";
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			foreach (string line in trace.Split('\n'))
			{
				string l = line.TrimEnd('\r');
				if (l.Contains(" System.Reflection.") || l.Contains(" UnityEngine.EngineCore.")) continue;
				if (b.Length > 0) b.Append('\n');
				b.Append(l);
			}
			return b.ToString();
		}

		/// <summary>
		/// The context object is ignored here; Unity uses it to point at that object in the editor
		/// when the message is selected.
		/// </summary>
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		/// <summary>
		/// This stub always returns true. In Unity it is true only in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		/// <summary>
		/// This stub only logs a line. Unity pauses the editor at this point.
		/// </summary>
		public static void Break() { Log("Debug.Break"); }
	}

	public static class Time
	{
		internal static double timeD, fixedTimeD, realD;

		public static float time { get { return (float)timeD; } }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get { return (float)realD; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Advance(float dt)
		{
			if (dt < 0f) dt = 0f;
			deltaTime = dt * timeScale;
			timeD += deltaTime;
			realD += dt;
			frameCount++;
		}
	}
}
