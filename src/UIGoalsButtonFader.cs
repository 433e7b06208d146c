using UnityEngine;

// The 'Goals' buttons sits in the bottom right corner of the in-game UI. Except for when
// it is sliding in from off-screen, the UIBasePanel class handles the alpha value of
// this anchored panel by default. Due to that, the only down side is that it gets rendered
// with the 'Back' and 'Pause' buttons on the top of the bottom right corner.
// We want to make the 'Goals' button appear AFTER the UI panel slides onto the screen.
// We also want the 'Goals' button to be hidden when the UIGoalsPanel is visible.
// This script handles that logic.
//
public class UIGoalsButtonFader : MonoBehaviour
{
	private UIPanelAlpha panelAlpha;
	private float targetAlpha;
	private UIWidget[] widgets = new UIWidget[0];

	private void Awake()
	{
		panelAlpha = transform.parent.GetComponent<UIPanelAlpha>();
		widgets = transform.GetComponentsInChildren<UIWidget>(true);		// true = include inactive
	}

	private void LateUpdate()
	{
		// Without a UIPanelAlpha on the parent this does nothing, so the widgets keep whatever
		// alpha they already have.
		if (panelAlpha != null)
		{
			if (UIGoalsPanel.isShowing)
			{
				// Dynamically hide the 'Goals' widgets, to properly handle the very
				// first machine.
				for (int i = 0; i < widgets.Length; ++i)
				{
					widgets[i].alpha = 0f;
				}
				targetAlpha = 0f;
			}

			// Once the alpha value has changed to 1.0, we fade in our own stuff after a short delay.
			else if (targetAlpha == 0f)
			{
				targetAlpha = 1f;
				Invoke("DelayedFadeInWidgets", 0.25f);
			}
		}
	}

	private void DelayedFadeInWidgets()
	{
		FadeWidgets(widgets, targetAlpha);
	}

	/// <summary>
	/// If immediate is true the alpha is set at once; otherwise each widget is tweened over 0.25
	/// seconds.
	/// </summary>
	private void FadeWidgets(UIWidget[] widgets, float alpha, bool immediate = false)
	{
		if (widgets == null) return;

		for (int i = 0; i < widgets.Length; ++i)
		{
			if (immediate)
			{
				widgets[i].alpha = alpha;
			}
			else
			{
				// The tween starts from the widget's current alpha, so a widget that is part-way
				// visible does not jump back.
				TweenAlpha.Begin(widgets[i].gameObject, 0.25f, alpha);
			}
		}
	}
}
