/*
 * Shows how many points the current player trails by, polling GameManager each frame and rewriting
 * the label only when the absolute difference changes.
 */
using UnityEngine;

public class UIPointsBehind : MonoBehaviour
{
	int lastPoints = 0;
	UILabel label;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	void Update()
	{
		int points = Mathf.Abs(GameManager.Instance.CurrentPlayerScoreDifference());
		if (lastPoints != points)
		{	
			// The points use group separators, for example 1500 as "1,500" in English cultures,
			// inside a colour tag.
			label.text = string.Format("YOU ARE BEHIND\nBY [FF2200]{0}[-] POINTS", points.ToString("n0"));
		}

		lastPoints = points;
	}
}
