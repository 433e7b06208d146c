/*
 * Animates one page dot between a selected and a deselected scale and alpha, depending on whether
 * its index equals its parent UIPageGroup's selectedPage. Start snaps to the right look at once,
 * and Update then eases toward it each frame. The group calls SetIndex right after instantiating
 * the dot, before Start runs, so the first look matches the index.
 */
using UnityEngine;

public class UIPageIndicator : MonoBehaviour
{
	Transform thisTransform;
	UIPageGroup pageGroup;
	UIWidget widget;
	int pageIndex = -1;
	public Vector3 selectedScale = new Vector3(32f, 32f, 1f);
	public float selectedAlpha = 0.5f;
	public Vector3 deselectedScale = new Vector3(20f, 20f, 1f);
	public float deselectedAlpha = 0.25f;
	
	void Awake()
	{
		thisTransform = transform;
	}

	void Start()
	{
		pageGroup = transform.parent.GetComponent<UIPageGroup>();
		widget = GetComponent<UIWidget>();
		// Disabling the component here also stops Update, which reads pageGroup and widget without
		// null checks.
		if (pageGroup == null || widget == null)
		{
			enabled = false;
		}
		else
		{
			if (pageIndex == pageGroup.selectedPage)
			{
				thisTransform.localScale = selectedScale;
				widget.alpha = selectedAlpha;
			}
			else
			{
				thisTransform.localScale = deselectedScale;
				widget.alpha = deselectedAlpha;
			}
		}
	}

	public void SetIndex(int _index)
	{
		pageIndex = _index;
	}

	void Update()
	{
		// The blend factor is ten times the frame time. At 60 fps that is about 0.17 of the
		// remaining gap per frame; at 10 fps or slower Lerp clamps it to 1 and the dot snaps.
		float dt = Time.deltaTime * 10f;
		if (pageIndex == pageGroup.selectedPage)
		{
			thisTransform.localScale = Vector3.Lerp(transform.localScale, selectedScale, dt);
			widget.alpha = Mathf.Lerp (widget.alpha, selectedAlpha, dt);
		}
		else
		{
			thisTransform.localScale = Vector3.Lerp(transform.localScale, deselectedScale, dt);
			widget.alpha = Mathf.Lerp (widget.alpha, deselectedAlpha, dt);
		}
	}
}
