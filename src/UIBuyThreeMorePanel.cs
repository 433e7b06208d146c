using UnityEngine;

/// <summary>
/// The prompt offered when a round's balls are spent: buy three more balls or dismiss. Shown and
/// hidden by GameManager.OnShowThreeMore; GameManager waits through OnWaitForThreeMore while it is
/// open. Its buttons send Command.BuyThreeMore and Command.DismissBuyThreeMore.
/// </summary>
public class UIBuyThreeMorePanel : UIBasePanel
{
	protected override void Awake()
	{
		base.Awake();

		GameManager.OnShowThreeMore += OnShowThreeMore;
		GameManager.OnWaitForThreeMore += OnWaitForThreeMore;
	}

	protected override void UnregisterGameEvents()
	{
		base.UnregisterGameEvents();
		GameManager.OnShowThreeMore -= OnShowThreeMore;
		GameManager.OnWaitForThreeMore -= OnWaitForThreeMore;
	}

	void OnShowThreeMore(bool enable)
	{
		if (enable)
		{
			FadeIn(0f);
		}
		else
		{
			FadeOut(0.25f, 0f);
		}
	}

	bool OnWaitForThreeMore()
	{
		return IsVisible();
	}
}
