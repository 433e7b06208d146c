/*
 * Builds a row of page indicator dots from indicatorPrefab and centres them horizontally around
 * centerPos. Each UIPageIndicator reads selectedPage from this group to decide how to draw itself.
 * SetPageCount, or the OnSetPageCount message, replaces the existing dots, and OnPageSelected
 * changes which one is highlighted.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPageGroup : MonoBehaviour
{
	public GameObject indicatorPrefab;
	public int selectedPage = 0;
	public Vector3 centerPos = new Vector3(0f, -445f, 0f);
	public int horzSpacing = 32;
	public int defaultPageCount = 5;

	List<UIPageIndicator> pageIcons = new List<UIPageIndicator>();

	void Awake()
	{

	}

	public void SetPageCount(int count)
	{
		// Existing dots are destroyed before new ones are made, so repeated calls do not pile up
		// icons.
		for (int i = 0; i < pageIcons.Count; ++i)
		{
			Destroy(pageIcons[i].gameObject);
		}
		pageIcons.Clear();

		for (int i = 0; i < count; ++i)
		{
			GameObject indicator = Instantiate(indicatorPrefab) as GameObject;
			if (indicator != null)
			{
				indicator.name = "PageIcon" + i;
				indicator.transform.parent = transform;
				indicator.transform.localPosition = Vector3.zero;
				// New dots start with the same active state as this group.
				GameUtils.SetActiveSelf(indicator.gameObject, GameUtils.IsActive(this.gameObject));

				UIPageIndicator pageIndicator = indicator.GetComponent<UIPageIndicator>();
				if (pageIndicator != null)
				{
					pageIndicator.SetIndex(i);
					pageIcons.Add(pageIndicator);
				}
			}
		}

		RecalcLayout();
	}

	void RecalcLayout()
	{
		int count = pageIcons.Count;
		// The first dot sits half the row's width left of centre. For example, 5 dots at spacing
		// 32 start at -64 and land at -64, -32, 0, 32 and 64.
		float pos = -((count - 1) * horzSpacing * 0.5f);

		for (int i = 0; i < count; ++i)
		{
			Vector3 iconPos = centerPos;
			iconPos.x = pos;
			pageIcons[i].transform.localPosition = iconPos;
			pos += horzSpacing;
		}
	}

	public void OnPageSelected(int page)
	{
		// Out-of-range pages are ignored and the previous selection stays.
		if (page >= 0 && page < pageIcons.Count)
		{
			selectedPage = page;
		}
	}

	public void OnSetPageCount(int count)
	{
		SetPageCount(count);
	}
}
