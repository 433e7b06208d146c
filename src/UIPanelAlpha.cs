using UnityEngine;

/// <summary>
/// One alpha for a whole panel: every UIWidget under this object is shown at this alpha times the
/// alpha of any UIPanelAlpha above it, so 0 hides them all and 1 shows them all. Widgets under a
/// nested UIPanelAlpha belong to that one; it is refreshed whenever this one changes, so a hint
/// faded to 0 inside a panel stays hidden while the panel fades in.
/// </summary>
public class UIPanelAlpha : MonoBehaviour
{
	private float currentAlpha = 1f;

	/// <summary>
	/// Setting a new value pushes it to the widgets at once; setting the value it already has does
	/// nothing.
	/// </summary>
	public float alpha
	{
		get { return currentAlpha; }
		set
		{
			if (value != currentAlpha)
			{
				SetAlpha(value);
			}
		}
	}

	/// <summary>
	/// Sets the alpha and pushes it to the widgets even if it has not changed, which also covers
	/// widgets added or activated under the panel since the last push.
	/// </summary>
	public void SetAlpha(float newAlpha)
	{
		currentAlpha = newAlpha;
		Apply(AlphaAbove(transform.parent));
	}

	/// <summary>
	/// The widgets are looked up on every push (inactive ones too), so nothing is cached that could
	/// go stale.
	/// </summary>
	private void Apply(float parentAlpha)
	{
		float finalAlpha = parentAlpha * currentAlpha;

		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		for (int i = 0; i < widgets.Length; ++i)
		{
			if (Owner(widgets[i].transform) == this)
			{
				widgets[i].alpha = finalAlpha;
			}
		}

		UIPanelAlpha[] nested = GetComponentsInChildren<UIPanelAlpha>(true);
		for (int i = 0; i < nested.Length; ++i)
		{
			if (nested[i] != this && Owner(nested[i].transform.parent) == this)
			{
				nested[i].Apply(finalAlpha);
			}
		}
	}

	/// <summary>
	/// The nearest UIPanelAlpha on the transform or its parents.
	/// </summary>
	private static UIPanelAlpha Owner(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			UIPanelAlpha owner = t.GetComponent<UIPanelAlpha>();
			if (owner != null)
			{
				return owner;
			}
		}
		return null;
	}

	/// <summary>
	/// The product of the alphas of every UIPanelAlpha on the transform and its parents; 1 if there
	/// are none.
	/// </summary>
	private static float AlphaAbove(Transform t)
	{
		float product = 1f;
		for (UIPanelAlpha owner = Owner(t); owner != null; owner = Owner(owner.transform.parent))
		{
			product *= owner.currentAlpha;
		}
		return product;
	}
}
