using UnityEngine;

/// <summary>
/// The touch gesture recogniser. It follows the mouse, which Unity drives from the first touch on
/// devices, and when the button comes up reports the drag: OnSwipe for every drag, with its main
/// direction, and OnFlick as well when the drag went up the screen. Positions are screen pixels;
/// velocity is pixels per second over the whole gesture in game time, scaled by
/// passiveFlickMultiplier and, on tablets, by tabletFlickScaler. Drags shorter than
/// minDragScreenFraction of the screen height are taps and report nothing.
/// The events and settings are static; the scene holds the one handler that reads the input.
/// </summary>
public class InputHandler : MonoBehaviour
{
	/// <summary>
	/// Scales the velocity of every gesture.
	/// </summary>
	public static float passiveFlickMultiplier = 1f;

	/// <summary>
	/// Scales the velocity once more on tablets, whose bigger screens give different flicks.
	/// </summary>
	public static float tabletFlickScaler = 1f;

	/// <summary>
	/// A screen diagonal of this many inches or more counts as a tablet.
	/// </summary>
	private const float tabletMinInches = 6.5f;

	/// <summary>
	/// For example 29 pixels on a 960-pixel-high screen.
	/// </summary>
	private const float minDragScreenFraction = 0.03f;

	/// <summary>
	/// A press and release in the same instant counts as this long, so the velocity stays finite.
	/// </summary>
	private const float minGestureSecs = 1f / 60f;

	public static event OnFlickEventHandler OnFlick;
	public static event OnSwipeEventHandler OnSwipe;

	private bool tracking = false;
	private Vector2 startPos = Vector2.zero;
	private float startTime = 0f;

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			tracking = true;
			startPos = Input.mousePosition;
			startTime = Time.time;
		}

		if (!tracking)
		{
			return;
		}

		if (Input.GetMouseButtonUp(0))
		{
			tracking = false;
			EndGesture(Input.mousePosition, Time.time - startTime);
		}
		else if (!Input.GetMouseButton(0))
		{
			// The release happened while the handler was not running; the gesture is dropped.
			tracking = false;
		}
	}

	private void EndGesture(Vector2 endPos, float secs)
	{
		Vector2 delta = endPos - startPos;
		float distance = delta.magnitude;

		if (distance < Screen.height * minDragScreenFraction)
		{
			return;
		}

		float velocity = distance / Mathf.Max(secs, minGestureSecs) * passiveFlickMultiplier;
		if (IsTablet())
		{
			velocity *= tabletFlickScaler;
		}

		SwipeDir dir;
		if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
		{
			dir = (delta.x < 0f) ? SwipeDir.Left : SwipeDir.Right;
		}
		else
		{
			dir = (delta.y > 0f) ? SwipeDir.Up : SwipeDir.Down;
		}

		if (OnSwipe != null)
		{
			OnSwipe(dir, startPos, endPos, velocity, distance);
		}

		// Any drag that ends higher than it started is a flick, sideways ones too; the game
		// decides which of them throw.
		if (delta.y > 0f && OnFlick != null)
		{
			OnFlick(startPos, endPos, velocity, distance);
		}
	}

	/// <summary>
	/// Without a known dpi the device counts as a phone.
	/// </summary>
	private static bool IsTablet()
	{
		float dpi = Screen.dpi;
		if (dpi <= 0f)
		{
			return false;
		}

		float w = Screen.width;
		float h = Screen.height;
		return Mathf.Sqrt(w * w + h * h) / dpi >= tabletMinInches;
	}
}
