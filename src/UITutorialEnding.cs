using UnityEngine;
using System.Collections;

/// <summary>
/// Listens for the end of the tutorial (UITutorialPanel.OnTutorialOver). It then asks the camera to
/// zoom to zoomTarget over zoomSecs, and once the zoom and endDelaySecs are over it resets the game,
/// shows the loading screen and ends the tutorial, which the panel leaves to its listener.
/// </summary>
public class UITutorialEnding : MonoBehaviour
{
	public static event OnTutorialZoomEventHandler OnTutorialZoom;

	/// <summary>
	/// The camera pose to zoom to; with none the camera stays where it is.
	/// </summary>
	public Transform zoomTarget;
	public float zoomSecs = 2f;
	public float endDelaySecs = 1f;

	/// <summary>
	/// Subscribed for the object's whole life, since the tutorial panel hides its children while
	/// it is not shown.
	/// </summary>
	private void Awake()
	{
		UITutorialPanel.OnTutorialOver += OnTutorialOver;
	}

	private void OnDestroy()
	{
		UITutorialPanel.OnTutorialOver -= OnTutorialOver;
	}

	private void OnTutorialOver()
	{
		if (OnTutorialZoom != null)
		{
			OnTutorialZoom(zoomTarget, zoomSecs);
		}

		// Run on the game manager, which is never deactivated, so hiding the tutorial panel
		// cannot stop the tutorial from ending.
		GameManager.Instance.StartCoroutine(EndTutorial(zoomSecs + endDelaySecs));
	}

	private IEnumerator EndTutorial(float delaySecs)
	{
		yield return new WaitForSeconds(delaySecs);

		GameManager.Instance.ResetTheGame(false);
		GameManager.Instance.ShowUI(UI.Loading);
		GameManager.GetGDK().EndTutorial();
	}
}
