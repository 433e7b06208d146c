/*
 * Shows this panel for GameManager's loading and idle events, and shows the pop-over button only
 * on the idle screen. Each time the panel is enabled, the in-game UI is hidden 0.3 s later.
 */
using UnityEngine;

public class UILoadingPanel : UIBasePanel
{
	private GameObject popOverButton;

	protected override void Awake()
	{
		base.Awake();

		GameManager.OnEnableLoadingScreen += OnShowLoadingUI;
        GameManager.OnEnableIdleScreen += OnShowIdleUI;

		// The child path is looked up once; if it is absent, the .gameObject access throws here.
		popOverButton = transform.FindChild("OverlayPanel/PopOverButton").gameObject;
	}

	protected override void UnregisterGameEvents()
	{
		base.UnregisterGameEvents();

		GameManager.OnEnableLoadingScreen -= OnShowLoadingUI;
        GameManager.OnEnableIdleScreen -= OnShowIdleUI;
	}

	private void OnShowLoadingUI(bool enable)
	{
        ShowPanel(enable);
        popOverButton.SetActive(false);
    }

    private void OnShowIdleUI(bool enable)
    {
        ShowPanel(enable);
        popOverButton.SetActive(enable);
    }

    protected override void OnPanelEnabled(bool enable)
    {
        if (enable)
        {
            Invoke("DelayedInGameDisable", 0.3f);
        }
    }

	private void DelayedInGameDisable()
	{
		UIBasePanel.HideInGameUI();
	}
}
