/*
 * Drives the in-game tutorial as a page-by-page state machine over TutorialState. It shows one
 * child page at a time and advances when a throw count, a score count or a timer runs out.
 * Enabling through GameManager.OnShowTutorial subscribes to ball-thrown and hole-triggered events,
 * resets the counters and calls NextPage. NextPage increments the state, shows that page and sets
 * up that step's triggers. OnBallThrown and OnPlayerScored count the triggers down and schedule
 * NextPage through Invoke, and each step's duration is reported to the GDK before the state moves
 * on.
 */
using UnityEngine;
using System.Collections.Generic;
using Cymetec.GDK;
using Cymetec.PlatformLogin;


public class UITutorialPanel : UIBasePanel
{
	/// <summary>
	/// Raised on the GetSocial step; when nothing subscribes, GetSocial resets the game and ends
	/// the tutorial itself.
	/// </summary>
	public static event OnTutorialOverEventHandler OnTutorialOver;
	private TutorialState state = TutorialState.Starting;
	/// <summary>
	/// Indexed by TutorialState value, and ShowPage treats pages[p] as state p. That holds only
	/// when every state below Last has a matching child, since Awake skips any state with no child.
	/// </summary>
	private List<TutorialPage> pages = new List<TutorialPage>();
	
	private bool enableThrowTrigger = false;
	/// <summary>
	/// Counts down on every throw even while the trigger is off, so it can go negative; the trigger
	/// fires only with the flag set and the count at exactly zero.
	/// </summary>
	private int throwsUntilTrigger = 0;
	
	private bool enableThrowLimit = false;
	private int throwsUntilLimit = 0;
	
	private bool enableScoreTrigger = false;
	private int scoresUntilTrigger = 0;
	
	private bool skipEnabled = false;
	private bool skippedTutorial = false;
	private Collider skipCollider = null;
	/// <summary>
	/// True while the swipe reminder is showing; the next throw hides it.
	/// </summary>
	private bool showingReminder = false;

	private bool activatedStraightShot = false;
	private bool activatedLaneChargers = false;
	
	private UIWidget[] arrowsStraightShot = new UIWidget[0];
	private UIWidget[] arrowsLaneChargers = new UIWidget[0];
	
	private UIWidget[] skipWidgets = new UIWidget[0];
	private UIWidget[] ticketCounterWidgets = new UIWidget[0];
	private UIWidget[] reminderWidgets = new UIWidget[0];
	private UIWidget[] powerUpWidgets = new UIWidget[0];
	
	/// <summary>
	/// Presses left for each power-up on the current page; each Activate call uses one up even when
	/// the press is refused.
	/// </summary>
	private int laneChargersLeft = 0;
	private int straightShotsLeft = 0;
	
	/// <summary>
	/// Real time when the current step began, used for the duration sent to analytics.
	/// </summary>
	private float stepStartTime = 0;
	
	/// <summary>
	/// The getter always returns true; only the setter matters, and it forwards the value to
	/// GameManager.SetTutorialMode.
	/// </summary>
	private bool allowBallThrowing { get { return true; } set { GameManager.Instance.SetTutorialMode(value); } }
	
	protected override void Awake()
	{
		base.Awake();
		
		// Subscribed once in Awake and removed in UnregisterGameEvents.
		GameManager.OnShowTutorial += new OnShowTutorialEventHandler(OnShowTutorial);
		
		// Looks for a child named after each state below Last; for example, state FlickAFew looks
		// for a child called FlickAFew.
		for (int i = 0; i < (int)TutorialState.Last; ++i)
		{
			var page = base.transform.FindChild(((TutorialState)i).ToString());
			if (page != null)
			{
				var newPage = new TutorialPage();
				// The true argument includes inactive children, so widgets on hidden pages are
				// collected too.
				newPage.widgets = page.GetComponentsInChildren<UIWidget>(true);
				newPage.colliders = page.GetComponentsInChildren<Collider>(true);
				
				var hint = page.FindChild("Hint");
				if (hint != null)
				{
					newPage.hint = hint.GetComponent<UITutorialHint>();
				}
				
				pages.Add(newPage);
			}
		}
		
		// Each of these paths must exist under the panel, because the FindChild result is used
		// with no null check.
		powerUpWidgets = base.transform.FindChild("PowerUps/PowerUpButtons").GetComponentsInChildren<UIWidget>(true);
		arrowsStraightShot = base.transform.FindChild("UsePowerUpCombos/Hint/Arrows0").GetComponentsInChildren<UISprite>(true);
		arrowsLaneChargers = base.transform.FindChild("UsePowerUpCombos/Hint/Arrows1").GetComponentsInChildren<UISprite>(true);
		
		Transform reminder = base.transform.FindChild("SwipeReminder");
		reminderWidgets = reminder.GetComponentsInChildren<UIWidget>(true);
		
		Transform skipButton = base.transform.FindChild("SkipButton/Button");
		skipWidgets = skipButton.GetComponentsInChildren<UIWidget>(true);
		skipCollider = skipButton.collider;
		
		ticketCounterWidgets = base.transform.FindChild("PowerUps/TicketCount").GetComponentsInChildren<UIWidget>(true);
	}

	protected override void UnregisterGameEvents()
	{
		base.UnregisterGameEvents();
		GameManager.OnShowTutorial -= new OnShowTutorialEventHandler(OnShowTutorial);
	}
	
	private void OnShowTutorial(bool enable)
	{
		if (enable)
		{
			// The throw and score handlers are attached only while the tutorial shows, and are
			// detached with the same methods when it hides.
			GameManager.OnBallThrown += new OnBallThrownEventHandler(OnBallThrown);
			Hole.OnHoleTriggered += new Hole.HoleTriggeredEventHandler(OnPlayerScored);
			
			ResetTutorial();
			
			FadeIn(1f);
		}
		else
		{
			// Blocks throws through the property setter before the fade-out starts.
			allowBallThrowing = false;
			
			GameManager.OnBallThrown -= new OnBallThrownEventHandler(OnBallThrown);
			Hole.OnHoleTriggered -= new Hole.HoleTriggeredEventHandler(OnPlayerScored);
			
			FadeOut(0.25f);
		}
	}
	
	private void ResetTutorial()
	{
		// NextPage increments from here, so the first page shown is the state after Starting.
		state = TutorialState.Starting;
		
		skippedTutorial = false;
		
		// Uses zero-length tweens, so no skip button lingers from an earlier run.
		HideSkipButton(true);
		EnablePowerUpButtons(false);
		// Re-enables the widgets that DelayedHideTicketCounter disables, then fades them to
		// transparent.
		EnableWidgets(ticketCounterWidgets, true);
		EnableTicketCounter(false);
		
		// A count of zero turns each trigger off and clears its counter.
		EnableThrowTrigger(0);
		EnableThrowLimit(0);
		EnableScoreTrigger(0);
		
		allowBallThrowing = false;
		activatedStraightShot = false;
		activatedLaneChargers = false;
		
		stepStartTime = Time.realtimeSinceStartup;
		
		NextPage();
	}
	
	private void EnablePowerUpButtons(bool _enable)
	{
		FadeWidgets(powerUpWidgets, _enable ? 1f : 0f);
	}
	
	private void EnableTicketCounter(bool _enable)
	{
		FadeWidgets(ticketCounterWidgets, _enable ? 1f : 0f);
	}
	
	private void EnableThrowTrigger(int numThrows)
	{
		enableThrowTrigger = (numThrows > 0);
		throwsUntilTrigger = numThrows;
	}
	
	private void EnableThrowLimit(int numThrows)
	{
		enableThrowLimit = (numThrows > 0);
		throwsUntilLimit = numThrows;
	}
	
	private void EnableScoreTrigger(int numScores)
	{
		enableScoreTrigger = (numScores > 0);
		scoresUntilTrigger = numScores;
	}
	
	private void NextPage()
	{
		// After a skip, no further steps are reported, since skippedTutorial stays true until
		// ResetTutorial.
		if (!skippedTutorial)
		{
			SaveTutorialAnalytics();
		}
		
		// The enum steps by one, so the pages run in TutorialState declaration order.
		state = state + 1;
		
		ShowPage(state);
		
		switch (state)
		{
			case TutorialState.FlickAFew:
				// Throwing opens after one second, and the third throw advances the page.
				Invoke("DelayedAllowThrowing", 1f);
				EnableThrowTrigger(3);
				break;
			case TutorialState.HitCups:
				// Cancels any pending swipe reminder left from the previous page.
				CancelInvoke("ShowThrowingHint");
				Invoke("DelayedAllowThrowing", 1f);
				EnableThrowTrigger(2);
				EnableTicketCounter(true);
				break;
			case TutorialState.TiltYourDevice:
				// Cancels any pending allow before scheduling a new one 1.5 seconds out, so two
				// never stack.
				CancelInvoke("DelayedAllowThrowing");
				Invoke("DelayedAllowThrowing", 1.5f);
				Invoke("DelayedEnableSkipButton", 1.5f);
				EnableThrowTrigger(1);
				EnableTiltSprites(true);
				break;
			case TutorialState.UseStraightShot:
				CancelInvoke("DelayedAllowThrowing");
				// Throws stay blocked until ActivateStraightShot opens them, and the limit of one
				// closes them again after that throw.
				allowBallThrowing = false;
				straightShotsLeft = 1;
				EnablePowerUpButtons(true);
				EnableTiltSprites(false);
				EnableThrowLimit(1);
				break;
			case TutorialState.UsePowerUpCombos:
				allowBallThrowing = false;
				straightShotsLeft = 1;
				laneChargersLeft = 1;
				EnableThrowLimit(1);
				break;
			case TutorialState.SetupBonusBoard:
				skipEnabled = false;
				allowBallThrowing = false;
				// SetupBonusBoard schedules the next page itself after 2.1 seconds.
				SetupBonusBoard();
				break;
			case TutorialState.UnlockBonusBoards:
				skipEnabled = true;
				allowBallThrowing = true;
				straightShotsLeft = 1;
				laneChargersLeft = 1;
				// The count is the number of rolling balls plus one; with 2 balls rolling, 3
				// scores advance the page.
				EnableScoreTrigger(GameManager.Instance.NumRollingBalls() + 1);
				break;
			case TutorialState.FinishTutorial:
				skipEnabled = false;
				allowBallThrowing = false;
				FinishTutorial();
				break;
			case TutorialState.GetSocial:
				GetSocial();
				break;
		}
		
		// On Last, the skip button is left as it is.
		if (state != TutorialState.Last)
		{
			if (skipEnabled)
			{
				ShowSkipButton();
			}
			else
			{
				HideSkipButton();
			}
		}
	}
	
	private void SaveTutorialAnalytics()
	{
		// States at or below Null are not reported.
		if (state > TutorialState.Null)
		{
			// Truncated to whole seconds, so a 4.9 second step reports 4.
			int durationSeconds = (int)(Time.realtimeSinceStartup - stepStartTime);
			string identifier = skippedTutorial ? (state.ToString() + "_Skipped") : state.ToString();
			GameManager.GetGDK().HandleTutorialStep((int)state, durationSeconds, identifier);
			// Restarts the clock so the next step is measured from here.
			stepStartTime = Time.realtimeSinceStartup;
		}
	}
	
	private void ShowPage(TutorialState page)
	{
		for (int p = 0; p < pages.Count; ++p)
		{
			bool show = (page == (TutorialState)p);
			
			for (int w = 0; w < pages[p].widgets.Length; ++w)
			{
				pages[p].widgets[w].enabled = show;
				// Alpha is zeroed on every page, and the shown page then fades up from 0.
				pages[p].widgets[w].alpha = 0.0f;
			}
			
			for (int c = 0; c < pages[p].colliders.Length; ++c)
			{
				pages[p].colliders[c].enabled = show;
			}
			
			if (show)
			{
				// Starting is never faded in; its widgets stay enabled at alpha 0.
				if (page != TutorialState.Starting)
				{
					FadeWidgets(pages[p].widgets, 1f);
				}
				
				if (pages[p].hint != null)
				{
					pages[p].hint.OnFadeIn();
				}
			}
		}
	}
	
	private void DelayedEnableSkipButton()
	{
		// The flag is set first, because ShowSkipButton does nothing while it is false.
		skipEnabled = true;
		ShowSkipButton();
	}
	
	private void SkipTutorial()
	{
		// Presses are ignored while skipping is off.
		if (skipEnabled)
		{
			skippedTutorial = true;
			SaveTutorialAnalytics();
			
			skipEnabled = false;
			HideSkipButton();
			// NextPage then increments from UnlockBonusBoards and runs the step after it.
			state = TutorialState.UnlockBonusBoards;
			NextPage();
		}
	}
	
	private void ShowSkipButton()
	{
		if (skipEnabled)
		{
			for (int i = 0; i < skipWidgets.Length; ++i)
			{	
				TweenAlpha.Begin(skipWidgets[i].gameObject, 0.25f, 1f);
			}
			
			// The collider is enabled at once, so the button can be pressed while its alpha is
			// still tweening up.
			skipCollider.enabled = true;
		}
	}
	
	private void HideSkipButton(bool immediate = false)
	{
		for (int i = 0; i < skipWidgets.Length; ++i)
		{	
			// Zero duration when immediate, otherwise a 0.25 second fade.
			TweenAlpha.Begin(skipWidgets[i].gameObject, immediate ? 0f : 0.25f, 0f);
		}
		
		skipCollider.enabled = false;
	}

	private void OnBallThrown(int hole, BonusFlags flags)
	{
		// Any throw dismisses the reminder first.
		if (showingReminder)
		{
			FadeWidgets(reminderWidgets, 0f);
			showingReminder = false;
		}
		else if (state == TutorialState.FlickAFew && throwsUntilTrigger > 1)
		{
			// A weak first flick on the first page stops throwing and shows the swipe reminder
			// after half a second.
			if (Ball.lastThrowVelocityScale < 0.25f)
			{
				allowBallThrowing = false;
				Invoke("ShowThrowingHint", 0.5f);
			}
		}
		
		// Both counters fall on every throw, whether or not their trigger is on.
		throwsUntilTrigger--;
		
		// For example, FlickAFew sets 3: the third throw reaches 0, fades the hint and calls
		// NextPage half a second later.
		if (throwsUntilTrigger == 0 && enableThrowTrigger)
		{
			FadeOutActiveHints(0f);
			Invoke("NextPage", 0.5f);
			enableThrowTrigger = false;
			allowBallThrowing = false;
		}
		
		throwsUntilLimit--;
		
		// Closes throwing once the allowed number of throws has been used; on UseStraightShot that
		// is after one throw.
		if (throwsUntilLimit == 0 && enableThrowLimit)
		{
			enableThrowLimit = false;
			allowBallThrowing = false;
		}
		
		if (state == TutorialState.UnlockBonusBoards)
		{
			FadeOutActiveHints(0f);
		}
	}
	
	private int OnPlayerScored(int hole, int points, BallType ballType, bool wasThrownDuringBonus, BonusFlags flags, BonusFlags laneFlags, BonusFlags powerUpFlags, List<PowerUpType> activePowerUpTypes)
	{
		// Counts every hole trigger; the handler always returns 0 to the Hole event.
		scoresUntilTrigger--;
		
		// Fires only at exactly zero, and the enable flag is not cleared here, so later scores
		// push the counter below zero without firing again.
		if (scoresUntilTrigger == 0 && enableScoreTrigger)
		{
			Invoke("NextPage", 0.5f);
		}
		
		return 0;
	}
	
	private UISprite FindTutorialSprite(TutorialSprite spriteId, bool inactive = false)
	{
		// Searches all active child tags on each call and returns the first match, or null.
		var components = GetComponentsInChildren<UITutorialSprite>(inactive);
		for (int i = 0; i < components.Length; ++i)
		{
			if (components[i].spriteId == spriteId)
			{
				return components[i].GetComponent<UISprite>();
			}
		}
		return null;
	}
	
	private UIWidget[] FindActiveHintWidgets()
	{
		// Only active hint objects are searched, since no includeInactive argument is passed.
		var components = GetComponentsInChildren<UITutorialHint>();
		for (int i = 0; i < components.Length; ++i)
		{
			if (components[i].hint == state)
			{
				return components[i].GetComponentsInChildren<UIWidget>();
			}
		}
		return null;
	}
	
	private void EnableWidgets(UIWidget[] widgets, bool enable)
	{
		for (int i = 0; i < widgets.Length; ++i)
		{
			widgets[i].enabled = enable;
		}
	}
	
	private void FadeWidgets(UIWidget[] widgets, float alpha, bool immediate = false)
	{
		if (widgets == null)
			return;
		
		for (int i = 0; i < widgets.Length; ++i)
		{
			if (immediate)
			{				
				widgets[i].alpha = alpha;
			}
			else
			{
				// TweenAlpha.Begin is called with the alpha the widget should end at, and it fades
				// there over 0.25 seconds from the current value, so a widget halfway through a fade
				// does not jump.
				TweenAlpha.Begin(widgets[i].gameObject, 0.25f, alpha);
			}
		}
	}
	
	private void FadeOutActiveHints(float delay)
	{
		// Finds the hint tagged with the current state, fades its widgets out after the delay, and
		// stops at the first match.
		var components = GetComponentsInChildren<UITutorialHint>();
		for (int i = 0; i < components.Length; ++i)
		{
			if (components[i].hint == state)
			{
				UIWidget[] hintWidgets = components[i].GetComponentsInChildren<UIWidget>();
				for (int j = 0; j < hintWidgets.Length; ++j)
				{
					UITweener tween = TweenAlpha.Begin(hintWidgets[j].gameObject, 0.25f, 0f);
					tween.delay = delay;
				}
				components[i].OnFadeOut();
				break;
			}
		}
		
		// The skip button hides even when no hint matched.
		HideSkipButton();
	}
	
	private void DelayedAllowThrowing()
	{
		allowBallThrowing = true;
	}
	
	private void EnableTiltSprites(bool enable)
	{
		// Sent to every child object of the panel, which must handle the named method.
		BroadcastMessage(enable ? "OnEnableTiltSprites" : "OnDisableTiltSprites");
	}
	
	private void ShowThrowingHint()
	{
		// Does nothing if the page has moved on during the 0.5 second delay.
		if (state == TutorialState.FlickAFew)
		{
			if (!showingReminder)
			{
				FadeWidgets(reminderWidgets, 1f);
				showingReminder = true;
			}
			
			// Throwing reopens after 0.25 seconds, and the reminder hides after 2.5 seconds unless
			// a throw hides it first.
			Invoke("DelayedAllowThrowing", 0.25f);
			Invoke("HideThrowingHint", 2.5f);
		}
	}
	
	private void HideThrowingHint()
	{
		if (showingReminder)
		{
			FadeWidgets(reminderWidgets, 0f);
			showingReminder = false;
		}
	}
	
	private void ActivateLaneChargers()
	{
		if (laneChargersLeft > 0)
		{
			if (state == TutorialState.UsePowerUpCombos || state == TutorialState.UnlockBonusBoards)
			{
				UISprite buttonSprite = FindTutorialSprite(TutorialSprite.LaneChargerButton);
				// A press counts only when the button sprite is fully opaque, that is, once the
				// power-up buttons have finished fading in.
				if (buttonSprite != null && buttonSprite.alpha == 1f)
				{
					GameManager.Instance.AddActivePowerUp(PowerUpType.LaneChargers);
					
					if (state == TutorialState.UsePowerUpCombos)
					{
						// On the combo page, throwing opens only after both power-ups have been
						// pressed.
						ActivateComboPowerUp(PowerUpType.LaneChargers);
					}
					else
					{
						// Reached on UnlockBonusBoards, where one press is enough to open
						// throwing.
						EnableScoreTrigger(GameManager.Instance.NumRollingBalls() + 1);
						allowBallThrowing = true;
						
						FadeOutActiveHints(0f);
					}
				}
			}
			
			laneChargersLeft--;
		}
	}
	
	private void ActivateStraightShot()
	{
		if (straightShotsLeft > 0)
		{
			if (state == TutorialState.UseStraightShot || state == TutorialState.UsePowerUpCombos || state == TutorialState.UnlockBonusBoards)
			{
				UISprite buttonSprite = FindTutorialSprite(TutorialSprite.StraightShotButton);
				if (buttonSprite != null && buttonSprite.alpha == 1f)
				{
					GameManager.Instance.AddActivePowerUp(PowerUpType.StraightShot);
					
					if (state == TutorialState.UsePowerUpCombos)
					{
						ActivateComboPowerUp(PowerUpType.StraightShot);
					}
					else
					{
						// Reached on UseStraightShot and UnlockBonusBoards, where one press opens
						// throwing.
						EnableScoreTrigger(GameManager.Instance.NumRollingBalls() + 1);
						allowBallThrowing = true;
						
						FadeOutActiveHints(0f);
					}
				}
			}
			
			straightShotsLeft--;
		}
	}
	
	private void ActivateComboPowerUp(PowerUpType powerUp)
	{
		if (powerUp == PowerUpType.StraightShot)
		{
			activatedStraightShot = true;
			
			for (int i = 0; i < arrowsStraightShot.Length; ++i)
			{
				arrowsStraightShot[i].enabled = false;
			}
		}
		else if (powerUp == PowerUpType.LaneChargers)
		{
			activatedLaneChargers = true;
			
			for (int i = 0; i < arrowsLaneChargers.Length; ++i)
			{
				arrowsLaneChargers[i].enabled = false;
			}
		}
		
		// Only the second of the two presses sets the score trigger and opens throwing.
		if (activatedStraightShot && activatedLaneChargers)
		{
			EnableScoreTrigger(GameManager.Instance.NumRollingBalls() + 1);
			allowBallThrowing = true;
			FadeOutActiveHints(0f);
		}
	}
	
	private void SetupBonusBoard()
	{
		// Clears old bonuses, turns on the tutorial board, limits bonuses to holes and lanes (mask
		// 1 | 8 = 9), then resets the bonuses.
		GameManager.Instance.ClearTheBonuses();
		GameManager.Instance.ActivateTutorialBonusBoard(true);
		GameManager.Instance.SetBonusItems(BonusItems.BonusHoles | BonusItems.BonusLanes);
		GameManager.Instance.ResetTheBonuses();
		Invoke("NextPage", 2.1f);
	}
	
	private void PlayBonusBoard()
	{
		// Acts only on the UnlockBonusBoards page.
		if (state == TutorialState.UnlockBonusBoards)
		{
			FadeOutActiveHints(0f);
			allowBallThrowing = true;
		}
	}
	
	private void FinishTutorial()
	{
		GameManager.Instance.ActivateTutorialFanfare(true);
		EnablePowerUpButtons(false);
		EnableTicketCounter(false);
		// Disables the widgets once the 0.25 second fade-out has finished.
		Invoke("DelayedHideTicketCounter", 0.25f);
		GameManager.Instance.SetBonusItems(BonusItems.None);
		GameManager.Instance.ClearTheBonuses();
		Invoke("NextPage", 2f);
	}
	
	private void DelayedHideTicketCounter()
	{
		EnableWidgets(ticketCounterWidgets, false);
	}
	
	private void GetSocial()
	{
		GameManager.Instance.ActivateTutorialBonusBoard(false);
		
		// A subscriber takes over ending the tutorial; otherwise the game resets and shows the
		// loading UI, and the GDK then ends the tutorial.
		if (OnTutorialOver != null)
		{
			OnTutorialOver();
		}
		else
		{
			GameManager.Instance.ResetTheGame(false);
			GameManager.Instance.ShowUI(UI.Loading);
			GameManager.GetGDK().EndTutorial();
		}
	}
}
