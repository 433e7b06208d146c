/*
 * Fills a hint box with text and colours. The box has three named children: a background sprite, a
 * title and a description. The title and the description share one text colour, and Awake must
 * find all three children before SetHint is used.
 */
using UnityEngine;

public class UIPowerUpHint : MonoBehaviour
{
	UISprite background;
	UILabel title;
	UILabel description;

	void Awake()
	{					
		background = transform.FindChild("Background").GetComponent<UISprite>();
		title = transform.FindChild("Title").GetComponent<UILabel>();
		description = transform.FindChild("Description").GetComponent<UILabel>();
	}

	public void SetHint(string _title, string _description, Color _bgColor, Color _textColor)
	{
		title.text = _title;
		title.color = _textColor;
		description.text = _description;
		description.color = _textColor;
		background.color = _bgColor;
	}
}
