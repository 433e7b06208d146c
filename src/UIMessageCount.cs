/*
 * Shows the unread chat message count as a badge, taking the current value from GameManager when
 * enabled and then following OnChatCountUpdated events until disabled.
 */
using UnityEngine;

public class UIMessageCount : MonoBehaviour
{
	UILabel label;
	UISprite sprite;
	int count = 0;

	void Awake()
	{
		label = transform.FindChild("Count").GetComponent<UILabel>();
		sprite = transform.FindChild("CountBackground").GetComponent<UISprite>();
	}

	void OnEnable()
	{
		GameManager.OnChatCountUpdated += OnChatCountUpdated;
		if (GameManager.Instance != null)
		{
			count = GameManager.Instance.UnReadMessageCount;
			UpdateCount();
		}
	}

	void OnDisable()
	{
		GameManager.OnChatCountUpdated -= OnChatCountUpdated;
	}

	void OnChatCountUpdated(int unreadCount)
	{
		count = unreadCount;
		UpdateCount();
	}

	void UpdateCount()
	{
		label.text = count.ToString("n0");
		// The background and the number are hidden at zero or below, but the text is still updated
		// so it is correct when the badge shows again.
		sprite.gameObject.SetActive(count > 0);
		label.gameObject.SetActive(count > 0);
	}
}
