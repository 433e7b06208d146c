using UnityEngine;
using System.Collections;
using Cymetec.GDK;

/// <summary>
/// One row of the goals panel: the goal's title, its reward and a check mark. A completed goal pays
/// out in StartRewardAnim: after the delay SetState gave it, the check mark pops in and the reward
/// label pulses with a ticket sound per ticket, which takes GetAwardDelayTime seconds.
/// </summary>
public class UIGoalItem : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel rewardLabel;
	public UIWidget checkMark;

	/// <summary>
	/// Each ticket takes secsPerTicket; past maxTicks the rest are paid out silently, so a big
	/// reward does not hold up the panel.
	/// </summary>
	public float secsPerTicket = 0.1f;
	public int maxTicks = 15;

	/// <summary>
	/// How much bigger the check mark and the reward label start before shrinking back, and how long
	/// that takes.
	/// </summary>
	public float popScale = 1.5f;
	public float popSecs = 0.25f;

	private AchievementStatus status = AchievementStatus.Incomplete;
	private int rewardQty;
	private float awardDelay;

	private UIWidget[] widgets;
	private Vector3 checkScale = Vector3.one;
	private Vector3 rewardScale = Vector3.one;

	private void Awake()
	{
		Init();
	}

	/// <summary>
	/// Also run from SetState and Hide, which can come before Awake while the panel keeps the row
	/// inactive.
	/// </summary>
	private void Init()
	{
		if (widgets != null)
		{
			return;
		}

		widgets = GetComponentsInChildren<UIWidget>(true);
		if (checkMark != null)
		{
			checkScale = checkMark.transform.localScale;
		}
		if (rewardLabel != null)
		{
			rewardScale = rewardLabel.transform.localScale;
		}
	}

	/// <summary>
	/// Shows the row with the goal's title and reward. A completed goal's check mark only appears
	/// when its reward animation runs, delaySecs after that is started.
	/// </summary>
	public void SetState(string title, AchievementStatus _status, int _rewardQty, float delaySecs)
	{
		Init();
		StopAllCoroutines();

		status = _status;
		rewardQty = _rewardQty;
		awardDelay = delaySecs;

		ShowWidgets(true);

		if (titleLabel != null)
		{
			titleLabel.text = title;
		}

		if (rewardLabel != null)
		{
			rewardLabel.text = (rewardQty > 0) ? "+" + rewardQty : string.Empty;
			rewardLabel.transform.localScale = rewardScale;
		}

		if (checkMark != null)
		{
			checkMark.enabled = false;
			checkMark.transform.localScale = checkScale;
		}
	}

	/// <summary>
	/// Hides every widget of the row, the divider included, until the next SetState.
	/// </summary>
	public void Hide()
	{
		Init();
		StopAllCoroutines();
		ShowWidgets(false);
	}

	public bool IsCompleted()
	{
		return status == AchievementStatus.Complete;
	}

	/// <summary>
	/// How long the reward animation of a reward this size takes, not counting its start delay.
	/// For example 5 tickets take 0.5 seconds and 40 take 1.5.
	/// </summary>
	public float GetAwardDelayTime(int qty)
	{
		return Mathf.Clamp(qty, 0, maxTicks) * secsPerTicket;
	}

	/// <summary>
	/// Run by the goals panel on this row; its timing is in game time, like the panel's Invokes.
	/// </summary>
	public IEnumerator StartRewardAnim()
	{
		if (awardDelay > 0f)
		{
			yield return new WaitForSeconds(awardDelay);
		}

		if (checkMark != null)
		{
			checkMark.enabled = true;
			Pop(checkMark.transform, checkScale);
		}

		int ticks = Mathf.Clamp(rewardQty, 0, maxTicks);
		for (int i = 0; i < ticks; ++i)
		{
			if (GameManager.Instance != null)
			{
				GameManager.PlayUISound(UISound.RewardTicket);
			}

			if (rewardLabel != null)
			{
				Pop(rewardLabel.transform, rewardScale);
			}

			yield return new WaitForSeconds(secsPerTicket);
		}
	}

	private void Pop(Transform target, Vector3 restScale)
	{
		target.localScale = restScale * popScale;
		TweenScale.Begin(target.gameObject, popSecs, restScale);
	}

	private void ShowWidgets(bool show)
	{
		for (int i = 0; i < widgets.Length; ++i)
		{
			if (widgets[i] != null)
			{
				widgets[i].enabled = show;
			}
		}
	}
}
