using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A marquee on a score board. Each text GameManager sends to this board (OnChangeBonusText) waits
/// out its own delay, then scrolls once across the window from right to left; texts that arrive
/// while one is scrolling wait their turn. A flashing text blinks as it goes. IsVisible is true
/// while a text is on show.
/// </summary>
public class UITextScroller : MonoBehaviour
{
	public ScoreBoardId scoreBoard = ScoreBoardId.MainScoreBoard;

	/// <summary>
	/// The scrolling label; the first one under this object if none is assigned. Its position at
	/// Awake is the centre of the window.
	/// </summary>
	public UILabel label;

	/// <summary>
	/// Sizes are in the label's local units: the window's width, the room one character takes
	/// (used to tell when the end of the text has left the window) and the scrolling speed per
	/// second. With these, a 20-character text is on show for 2.5 seconds.
	/// </summary>
	public float windowWidth = 300f;
	public float charWidth = 15f;
	public float scrollSpeed = 240f;

	/// <summary>
	/// A flashing text is shown and hidden in turn for this long each.
	/// </summary>
	public float flashSecs = 0.15f;

	private class Message
	{
		public string text;
		public bool flashing;
	}

	private Queue<Message> pending = new Queue<Message>();
	private bool scrolling = false;
	private Transform labelTransform;
	private Vector3 homePosition = Vector3.zero;
	private UIPanel panel;

	private void Awake()
	{
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}

		if (label != null)
		{
			labelTransform = label.transform;
			homePosition = labelTransform.localPosition;
			label.enabled = false;
		}

		panel = NGUITools.FindInParents<UIPanel>(gameObject);
	}

	private void OnEnable()
	{
		GameManager.OnChangeBonusText += OnChangeBonusText;
	}

	/// <summary>
	/// Disabling drops the text on show and any still waiting.
	/// </summary>
	private void OnDisable()
	{
		GameManager.OnChangeBonusText -= OnChangeBonusText;

		StopAllCoroutines();
		pending.Clear();
		scrolling = false;
		HideLabel();
	}

	public bool IsVisible()
	{
		return scrolling;
	}

	/// <summary>
	/// Called after the score panel has been moved for another machine. The text keeps scrolling
	/// in the panel's own space; the panel is rebuilt so its clipping follows the move.
	/// </summary>
	public void OnScorePanelPositionChanged()
	{
		if (panel != null)
		{
			panel.Refresh();
		}
	}

	private void OnChangeBonusText(ScoreBoardId board, string text, bool flashing, float delaySecs)
	{
		if (board != scoreBoard || label == null || string.IsNullOrEmpty(text))
		{
			return;
		}

		Message message = new Message();
		message.text = text;
		message.flashing = flashing;

		if (delaySecs > 0f)
		{
			StartCoroutine(QueueAfter(message, delaySecs));
		}
		else
		{
			Queue(message);
		}
	}

	/// <summary>
	/// The delay counts from the call, not from the end of the text before it.
	/// </summary>
	private IEnumerator QueueAfter(Message message, float delaySecs)
	{
		yield return new WaitForSeconds(delaySecs);
		Queue(message);
	}

	private void Queue(Message message)
	{
		pending.Enqueue(message);

		if (!scrolling)
		{
			scrolling = true;
			StartCoroutine(ScrollPending());
		}
	}

	/// <summary>
	/// Runs in real time, so the slow motion of the last-ball zoom does not slow the text.
	/// </summary>
	private IEnumerator ScrollPending()
	{
		while (pending.Count > 0)
		{
			Message message = pending.Dequeue();
			label.text = message.text;

			float startX = homePosition.x + windowWidth * 0.5f;
			float endX = homePosition.x - windowWidth * 0.5f - message.text.Length * charWidth;
			float scrollSecs = (startX - endX) / Mathf.Max(scrollSpeed, 1f);

			float elapsedTime = 0f;
			float startTime = Time.realtimeSinceStartup;

			while (elapsedTime < scrollSecs)
			{
				Vector3 pos = homePosition;
				pos.x = Mathf.Lerp(startX, endX, elapsedTime / scrollSecs);
				labelTransform.localPosition = pos;

				// A flashing text is shown in the even periods and hidden in the odd ones.
				label.enabled = !message.flashing || ((int)(elapsedTime / Mathf.Max(flashSecs, 0.01f)) % 2) == 0;

				yield return 0;
				elapsedTime = Time.realtimeSinceStartup - startTime;
			}

			HideLabel();
		}

		scrolling = false;
	}

	private void HideLabel()
	{
		if (label != null)
		{
			label.enabled = false;
			labelTransform.localPosition = homePosition;
		}
	}
}
