// Stand-in for the Unity engine (UnityEngine): Input (set by the host), Screen, SystemInfo, QualitySettings, Handheld. Plain.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		LeftShift = 304, RightShift = 303, LeftControl = 306, RightControl = 305, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public enum DeviceOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, FaceUp = 5, FaceDown = 6 }

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
		static bool mouseNow, mouseBefore;

		// Called by Host.Frame at the start of each frame: what is held now versus in the previous frame.
		internal static void BeginFrame()
		{
			HashSet<KeyCode> t = keysBefore;
			keysBefore = keysNow;
			keysNow = t;
			keysNow.Clear();
			keysNow.UnionWith(heldKeys);
			mouseBefore = mouseNow;
			mouseNow = Host.mouseButton;
		}

		internal static void Reset()
		{
			heldKeys.Clear();
			keysNow.Clear();
			keysBefore.Clear();
			mouseNow = mouseBefore = false;
		}

		public static Vector3 mousePosition { get { return Host.mousePosition; } }
		public static bool GetMouseButton(int button) { return button == 0 && mouseNow; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseNow && !mouseBefore; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !mouseNow && mouseBefore; }

		public static bool GetKey(KeyCode key) { return keysNow.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysNow.Contains(key) && !keysBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keysNow.Contains(key) && keysBefore.Contains(key); }

		public static int touchCount { get { return 0; } }
		public static Vector3 acceleration { get { return Host.acceleration; } }
		public static DeviceOrientation deviceOrientation { get { return Host.deviceOrientation; } }
	}

	public static class Screen
	{
		public static int width { get { return Host.screenWidth; } }
		public static int height { get { return Host.screenHeight; } }
		public static float dpi { get { return Host.screenDpi; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = -2;
	}

	public static class SystemInfo
	{
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceModel { get { return "Stand-in"; } }
		public static string operatingSystem { get { return "Android OS (stand-in)"; } }
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static int systemMemorySize { get { return 2048; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int processorCount { get { return 4; } }
	}

	public static class QualitySettings
	{
		const int DefaultLevel = 3;
		static int level = DefaultLevel;
		static readonly string[] levelNames = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static string[] names { get { return (string[])levelNames.Clone(); } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Math.Max(0, Math.Min(levelNames.Length - 1, index)); }
		internal static void Reset() { level = DefaultLevel; }
	}

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
		public static void StartActivityIndicator() { }
		public static void StopActivityIndicator() { }
	}
}
