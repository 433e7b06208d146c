// Stand-in for the NGUI UI library: layout and input pieces (UIAnchor, UIStretch, UIButton, UIButtonMessage, UICamera, UIDraggablePanel, UIDragPanelContents, UIFollowTarget, UISlider) and HUDText; they hold their values (HUDText keeps none). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Would place its object relative to the screen; here it only holds the offset (TweenAnchor moves it).</summary>
public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset = Vector2.zero;

	/// <summary>Would position the object before its first show; there is no screen layout to do.</summary>
	public void PreAnchor()
	{
	}
}

/// <summary>Would size its object to the screen; there is no screen layout to do.</summary>
public class UIStretch : MonoBehaviour
{
	public void PreStretch()
	{
	}
}

/// <summary>Setting isEnabled turns the button's collider (the thing touches hit) on or off.</summary>
public class UIButton : MonoBehaviour
{
	public bool isEnabled
	{
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null)
			{
				c.enabled = value;
			}
		}
	}
}

/// <summary>A button that, when clicked, sends its function name to the target.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	private void OnClick()
	{
		if (enabled)
		{
			target.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/// <summary>
/// The UI's event camera. currentCamera is the camera of the first active UICamera, else
/// Camera.main. inputEnabled is the game's switch for UI input.
/// </summary>
public class UICamera : MonoBehaviour
{
	public static bool inputEnabled = true;

	private static readonly List<UICamera> all = new List<UICamera>();

	public static Camera currentCamera
	{
		get
		{
			all.RemoveAll(c => c == null);
			for (int i = 0; i < all.Count; ++i)
			{
				UICamera ui = all[i];
				if (ui.enabled && ui.gameObject.activeInHierarchy)
				{
					Camera cam = ui.GetComponent<Camera>();
					if (cam != null)
					{
						return cam;
					}
				}
			}
			return Camera.main;
		}
	}

	private void Awake()
	{
		all.Add(this);
	}

	private void OnDestroy()
	{
		all.Remove(this);
	}
}

/// <summary>A scrolling panel: `scale` says which axes it scrolls on (x by default); `panel` is the UIPanel on its object.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = new Vector3(1f, 0f, 0f);
	public Vector3 currentMomentum = Vector3.zero;

	public UIPanel panel
	{
		get { return GetComponent<UIPanel>(); }
	}
}

/// <summary>Marks content that drags the given draggable panel.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}

/// <summary>Would keep its object over the target on screen; here it only holds the target.</summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
}

/// <summary>A slider 0..1. ForceUpdate clamps the value and sends OnSliderChange(value) to its object.</summary>
public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;

	public void ForceUpdate()
	{
		sliderValue = Mathf.Clamp01(sliderValue);
		SendMessage("OnSliderChange", sliderValue, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Would float text (Add) and clear it (HideAll); nothing is drawn, so nothing is kept.</summary>
public class HUDText : MonoBehaviour
{
	public void Add(object obj, Color c, float stayDuration)
	{
	}

	public void HideAll()
	{
	}
}
