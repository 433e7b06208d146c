/*
 * Slides a list of goal entries onto the screen when GameManager raises its show-goals event,
 * starts reward animations for completed goals, then slides and fades the panel away. OnShowGoals
 * fills the items and schedules PrepareToAutoHide, which in turn schedules HideGoals; a back
 * press, a thrown ball or a pause can hide the panel sooner. The static isShowing flag is set on
 * show and cleared on every hide path, so other scripts can read it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Cymetec.GDK;

public class UIGoalsPanel : UIBasePanel
{
	public Vector2 visibleOffset = Vector2.zero;
	public Vector2 hiddenOffset = Vector2.zero;
	public float goalsDisplaySecs = 2f;
	public AudioClip throwBallSound;

	private UIGoalItem[] goalItems = new UIGoalItem[0];
	private UIAnchor anchor;
	private float awardDelayTime;

	public static bool isShowing = false;

	protected override void Awake()
	{
		base.Awake();

		GameManager.OnShowGoals		+= OnShowGoals;
		GameManager.OnPauseGame		+= OnPauseGame;
		GameManager.OnBallThrown	+= OnBallThrown;

		anchor = transform.FindChild("Controls").GetComponent<UIAnchor>();
		goalItems = GetComponentsInChildren<UIGoalItem>(true);
	}

	protected override void UnregisterGameEvents()
	{
		base.UnregisterGameEvents();

		GameManager.OnShowGoals		-= OnShowGoals;
		GameManager.OnPauseGame		-= OnPauseGame;
		GameManager.OnBallThrown	-= OnBallThrown;
	}

	protected override void OnHandleBackButtonPressed()
	{
		HideGoals();
	}

	private void OnShowGoals(bool preTurn, List<TrackedAchievement> goalsToShow)
	{
		if (goalsToShow != null && goalsToShow.Count > 0)
		{
			// We typically hide the in-Game UI, but not when the game has ended
			if (!preTurn)
			{
				UIBasePanel.HideInGameUI();
			}
			else
			{
				UIBasePanel.ShowInGameUI();
			}
			isShowing = true;

			// Snapping the anchor to hiddenOffset before showing makes the slide always start from
			// off-screen, even if an earlier hide tween had not finished.
			anchor.relativeOffset = hiddenOffset;
			ShowImmediately();

			UITweener tweener = TweenAnchor.Begin(anchor.gameObject, 0.8f, visibleOffset);
			if (tweener != null)
			{
				tweener.method = UITweener.Method.EaseInOut;
				tweener.style = UITweener.Style.Once;
			}

			// Reward starts are staggered: each completed goal adds its item's award time plus 0.1
			// s. With two completed goals taking 1.0 s and 0.6 s, the second starts at 1.1 s and
			// awardDelayTime ends at 1.7 s, which PrepareToAutoHide adds to the display time.
			awardDelayTime = 0f;
			for (int i = 0; i < goalsToShow.Count; ++i)
			{
				Logger.Log("UIGoalsPanel.OnShowGoals " + goalsToShow[i].TrackedAchievementObj.Title + " - " +
						   ((AchievementStatus) goalsToShow[i].TrackedAchievementObj.Status).ToString(),
						   Logger.Channel.ACHIEVEMENTS);

				goalItems[i].SetState(goalsToShow[i].TrackedAchievementObj.Title.ToUpper(),
									  (AchievementStatus) goalsToShow[i].TrackedAchievementObj.Status,
									  goalsToShow[i].TrackedAchievementObj.RewardQuantity,
									  awardDelayTime);

				if (goalsToShow[i].TrackedAchievementObj.Status == (int) AchievementStatus.Complete)
				{
					awardDelayTime += goalItems[i].GetAwardDelayTime(goalsToShow[i].TrackedAchievementObj.RewardQuantity) + 0.1f;
				}
			}

			// With a single goal the second item is blanked and its divider hidden, so at least
			// two goal items must exist.
			if (goalsToShow.Count == 1)
			{
				goalItems[1].SetState("", AchievementStatus.Incomplete, 0, 0f);
				goalItems[1].Hide();	// hide the divider
			}

			// 0.8 s matches the slide-in tween, so rewards start once the panel has arrived.
			Invoke("PrepareToAutoHide", 0.8f);
		}
		else
		{
			// A null or empty goal list fades the panel out instead of showing it.
			FadeOut(0.25f, 0f);
		}
	}

	private void OnPauseGame(bool enable)
	{
		if (IsVisible())
		{
			FadeOut(0.25f, 0f);

			// Since UIBasePanel doesn't handle this automatically
			isShowing = false;
		}
	}

	private void OnBallThrown(int hole, BonusFlags flags)
	{
		if (IsVisible())
		{
			// Force any reward coroutines to stop
			for (int i = 0; i < goalItems.Length; ++i)
			{
				goalItems[i].StopAllCoroutines();
			}

			HideGoals();
		}
	}

	private void PrepareToAutoHide()
	{
		// First we start the reward animation for the completed goals
		bool hiddenGameUI = false;

		for (int i = 0; i < goalItems.Length; ++i)
		{
			if (goalItems[i].IsCompleted())
			{
		        hiddenGameUI = true;
			    goalItems[i].StartCoroutine(goalItems[i].StartRewardAnim());
			}
		}

		// If there are rewards, we hide the in-Game UI now to make room.
	    if (hiddenGameUI == true)
	    {
		    UIBasePanel.HideInGameUI();
	    }

		// Hide ourselves after a short delay.
		Invoke("HideGoals", awardDelayTime + goalsDisplaySecs);
	}

	private void HideGoals()
	{
	    // Since UIBasePanel doesn't handle this automatically
		isShowing = false;

		UITweener tweener = TweenAnchor.Begin(anchor.gameObject, 0.6f, hiddenOffset);
		if (tweener != null)
		{
			tweener.method = UITweener.Method.EaseInOut;
			tweener.style = UITweener.Style.Once;
		}

		FadeOut(0.25f, 0.25f);
	}
}
