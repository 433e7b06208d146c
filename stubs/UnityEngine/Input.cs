// Stand-in for the Unity engine (UnityEngine): Input (set by the host), Screen, SystemInfo, QualitySettings, Handheld. Plain.
using System;

namespace UnityEngine
{
	public enum KeyCode { Escape = 27, Z = 122 }

	public enum DeviceOrientation { Portrait = 1, PortraitUpsideDown = 2 }

	public enum DeviceType { Handheld = 1 }

	public enum AndroidActivityIndicatorStyle { Small = 2 }

	public static class Input
	{
		static bool mouseNow, mouseBefore;

		// Called by Host.Frame at the start of each frame: what is held now versus in the previous frame.
		internal static void BeginFrame()
		{
			mouseBefore = mouseNow;
			mouseNow = Host.mouseButton;
		}

		public static Vector3 mousePosition { get { return Host.mousePosition; } }
		/// <summary>
		/// Only button 0 counts here; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow && !mouseBefore; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseNow && mouseBefore; }

		// A handheld has no keys to hold.
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }

		public static Vector3 acceleration { get { return Host.acceleration; } }
		public static DeviceOrientation deviceOrientation { get { return Host.deviceOrientation; } }
	}

	public static class Screen
	{
		public static int width { get { return Host.screenWidth; } }
		public static int height { get { return Host.screenHeight; } }
		public static float dpi { get { return Host.screenDpi; } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Fixed here; Unity reports the running device.
		/// </summary>
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceModel { get { return "Stand-in"; } }
	}

	public static class QualitySettings
	{
		const int DefaultLevel = 3;
		static int level = DefaultLevel;
		static readonly string[] levelNames = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static string[] names { get { return (string[])levelNames.Clone(); } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		/// <summary>
		/// applyExpensiveChanges is ignored here, unlike Unity.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Math.Max(0, Math.Min(levelNames.Length - 1, index)); }
	}

	public static class Handheld
	{
		/// <summary>
		/// Empty here; Unity shows and hides a loading spinner on mobile.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}
}
