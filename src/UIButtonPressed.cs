using UnityEngine;

/// <summary>
/// Press feedback for a button with an icon: while it is held the button shrinks to pressedScale,
/// unless pressing has been switched off. It also owns the icon's sprite (the child "Icon" unless
/// one is assigned).
/// </summary>
public class UIButtonPressed : MonoBehaviour
{
	public UISprite icon;
	public Vector3 pressedScale = new Vector3(0.9f, 0.9f, 1f);

	private Transform thisTransform;
	private Vector3 normalScale = Vector3.one;
	private bool allowPressing = true;

	private void Awake()
	{
		thisTransform = transform;
		normalScale = thisTransform.localScale;
	}

	/// <summary>
	/// Found on first use, because the button's other scripts may call in from their own Awake or
	/// OnEnable before this one has run.
	/// </summary>
	private UISprite Icon
	{
		get
		{
			if (icon == null)
			{
				Transform child = transform.FindChild("Icon");
				if (child != null)
				{
					icon = child.GetComponent<UISprite>();
				}
			}
			return icon;
		}
	}

	private void OnPress(bool isPressed)
	{
		if (allowPressing)
		{
			thisTransform.localScale = isPressed ? Vector3.Scale(normalScale, pressedScale) : normalScale;
		}
	}

	public void SetIconSprite(string spriteName)
	{
		if (Icon != null)
		{
			Icon.spriteName = spriteName;
		}
	}

	/// <summary>
	/// Turning pressing off also lets go of a press in progress. Clicks still arrive; the button's
	/// own script decides what they do.
	/// </summary>
	public void SetAllowPressing(bool allow)
	{
		allowPressing = allow;
		if (!allow && thisTransform != null)
		{
			thisTransform.localScale = normalScale;
		}
	}
}
