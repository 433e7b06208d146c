/*
 * Shows or hides this panel whenever GameManager raises OnEnableReplayScreen, subscribing in Awake
 * and removing the handler in UnregisterGameEvents.
 */
using UnityEngine;

public class UIReplayPanel : UIBasePanel
{
	protected override void Awake()
	{
		base.Awake();
		GameManager.OnEnableReplayScreen += OnEventTogglePanel;
	}
	protected override void UnregisterGameEvents()
	{
		base.UnregisterGameEvents();
		GameManager.OnEnableReplayScreen -= OnEventTogglePanel;
	}

	protected override void OnEventTogglePanel (bool enable)
	{
		ShowPanel(enable);
	}
}
