/*
 * Puts a fixed prompt to pull further ahead on the label each time the object is enabled.
 */
using UnityEngine;

public class UIPointsAhead : MonoBehaviour
{
	UILabel label;

	void Awake()
	{
		label = GetComponent<UILabel>();
	}

	void OnEnable()
	{
		if (label != null)
		{
			if (GameManager.Instance.IsLastRound())
			{	
				label.text = "PULL FURTHER AHEAD!";
			}
			else
			{
				label.text = "PULL FURTHER AHEAD!";
			}
		}
	}
}
