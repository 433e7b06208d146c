using UnityEngine;

/// <summary>
/// The world-space debug line Ball draws along each throw (start to end, its width following the
/// swipe speed) while SBGameController.debugLines is on.
/// </summary>
public class DebugWorldLine : MonoBehaviour
{
	public LineRenderer lineRender;

	private void Awake()
	{
		if (lineRender == null)
		{
			lineRender = GetComponent<LineRenderer>();
		}
		if (lineRender == null)
		{
			lineRender = gameObject.AddComponent<LineRenderer>();
		}
	}
}
