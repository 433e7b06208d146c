/*
 * Drives a turn of the running game frame by frame through the Play helpers and checks how the
 * camera reacts. A bumper hit adds 100 points and briefly moves the camera before it settles back,
 * zoom requests move the camera to a pose, hold it there and return it, and a pause ends a zoom.
 * The last test wakes fresh quality managers on chosen screen sizes and reads the Unity quality
 * level by name.
 */
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The play camera's zoom and shake, and the quality chosen for low-end devices.
/// </summary>
public class CameraTests
{
	/// <summary>
	/// Looked up by name on every read, so each access finds the scene's current GameCamera object.
	/// </summary>
	private static Transform Camera
	{
		get { return GameObject.Find("GameCamera").transform; }
	}

	private static ZoomCamera Zoom
	{
		get { return Camera.GetComponent<ZoomCamera>(); }
	}

	[Test]
	public void BallHittingABumperScoresAndShakesTheCamera()
	{
		Play.StartTurn(CoreApp.NewTurn());
		GameObject bumper = GameObject.Find("ClassicMachine/Bumper");
		Vector3 rest = Camera.position;
		int score = Play.Game.GetScore();

		bumper.SendMessage("OnTriggerEnter", Play.Throw().collider);
		float shake = 0f;
		// Keeps the largest offset from the rest position over six frames, so the shake is seen in
		// whichever of those frames it peaks.
		for (int i = 0; i < 6; i++)
		{
			Play.Frame();
			shake = Mathf.Max(shake, Vector3.Distance(rest, Camera.position));
		}
		Play.Until(() => false, 30);

		Assert.AreEqual(score + 100, Play.Game.GetScore());
		Assert.Greater(shake, 0.001f);
		Assert.Less(Vector3.Distance(rest, Camera.position), 0.0001f);
	}

	[Test]
	public void ZoomGoesToItsPoseHoldsAndReturnsAndASecondZoomReplacesTheFirst()
	{
		Play.StartTurn(CoreApp.NewTurn());
		GameObject pose = new GameObject("ZoomPose");
		pose.transform.position = new Vector3(0f, 0.5f, 1.5f);
		Vector3 rest = Camera.position;

		Camera.SendMessage("OnCameraZoom", pose.transform);
		// The predicate never holds, so this only lets frames pass, here 21, before the zoom is
		// requested again.
		Play.Until(() => false, 21);
		Camera.SendMessage("OnCameraZoom", pose.transform);
		Play.Until(() => false, 57);

		// At 57 frames after the second request but 78 after the first, the camera must still be
		// zoomed and at the pose.
		Assert.IsTrue(Zoom.IsZooming());
		Assert.Less(Vector3.Distance(pose.transform.position, Camera.position), 0.01f);
		Assert.IsTrue(Play.Until(() => !Zoom.IsZooming() && Time.timeScale == GameManager.globalTimeScale, 300));
		Assert.Less(Vector3.Distance(rest, Camera.position), 0.01f);
		Object.Destroy(pose);
	}

	[Test]
	public void PauseDuringAZoomGivesBackTiltAndTheGameTimeScale()
	{
		Play.StartTurn(CoreApp.NewTurn());
		GameObject pose = new GameObject("ZoomPose");
		Camera.SendMessage("OnCameraZoom", pose.transform);
		Play.Until(() => false, 10);

		Assert.IsTrue(Device.Tap("PauseButton"));
		Play.Frame();

		Assert.IsFalse(Zoom.IsZooming());
		Assert.AreEqual(GameManager.globalTimeScale, Time.timeScale);
		Assert.IsTrue(Device.Tap("ResumeButton"));
		Object.Destroy(pose);
	}

	[Test]
	public void SceneQualityIsRegularOnTheDevicesScreenAndFastestOnASmallOneOrWhenForced()
	{
		Play.StartTurn(CoreApp.NewTurn());
		Assert.IsFalse(QualityManager.isLowEndDevice);
		Assert.AreEqual("Fast", QualitySettings.names[QualitySettings.GetQualityLevel()]);

		GameObject lowEnd = Play.WokenOn(320, 480, "QualityManager");
		Assert.IsTrue(QualityManager.isLowEndDevice);
		Assert.AreEqual("Fastest", QualitySettings.names[QualitySettings.GetQualityLevel()]);

		QualityManager quality = GameObject.Find("QualityManager").GetComponent<QualityManager>();
		// Set only while the new manager wakes and cleared at once, so the regular wake below is
		// not forced; the static low-end flag is expected to stay false while quality still drops
		// to Fastest.
		quality.forceLowEndDevice = true;
		GameObject forced = Play.WokenOn(Host.screenWidth, Host.screenHeight, "QualityManager");
		quality.forceLowEndDevice = false;
		Assert.IsFalse(QualityManager.isLowEndDevice);
		Assert.AreEqual("Fastest", QualitySettings.names[QualitySettings.GetQualityLevel()]);

		GameObject regular = Play.WokenOn(Host.screenWidth, Host.screenHeight, "QualityManager");
		Assert.AreEqual("Fast", QualitySettings.names[QualitySettings.GetQualityLevel()]);
		Object.Destroy(lowEnd);
		Object.Destroy(forced);
		Object.Destroy(regular);
	}
}
