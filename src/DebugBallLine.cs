using UnityEngine;

/// <summary>
/// The debug line Ball traces its rolling path into, one point every 0.015 seconds, while
/// SBGameController.debugLines is on.
/// </summary>
public class DebugBallLine : MonoBehaviour
{
	public LineRenderer lineRenderer;

	private void Awake()
	{
		if (lineRenderer == null)
		{
			lineRenderer = GetComponent<LineRenderer>();
		}
		if (lineRenderer == null)
		{
			lineRenderer = gameObject.AddComponent<LineRenderer>();
		}
	}
}
