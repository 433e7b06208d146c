/*
 * When enabled, sizes the sibling UIPanel's clip range to the background widget's scale, and it
 * also runs in the editor. With widthOnly, only the x scale is copied into the clip width and the
 * existing clip height is kept.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIPanelClipStretch : MonoBehaviour
{
	public UIWidget backgroundWidget;
	public bool widthOnly = true;
	UIPanel panel;

	void Awake()
	{
		panel = GetComponent<UIPanel>();
	}

	void OnEnable()
	{
		if (backgroundWidget != null && panel != null)
		{
			Vector3 scale = backgroundWidget.transform.localScale;
			Vector4 clipRange = panel.clipRange;
			clipRange.z = scale.x;
			if (!widthOnly) clipRange.w = scale.y;
			panel.clipRange = clipRange;
		}
	}
}
