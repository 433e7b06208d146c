/*
 * One reward entry in a UIRewardPanel, made of an icon, its shadow and a "+count" label. Init
 * hides it. ShowItem sets the content, fades every widget except the shadow in, and shrinks the
 * item from ten times its size to normal. When that tween ends, ShowFinished fades the shadow in,
 * plays the panel's sound and spawns its particle effect. The panel passed to Init supplies the
 * sound and particles, so Init must come before ShowFinished runs.
 */
using UnityEngine;

public class UIRewardItem : MonoBehaviour
{
	Transform thisTransform;
	UISprite icon;
	UISprite shadow;
	UILabel count;

	UIRewardPanel rewardManager;
	/// <summary>
	/// Filled in Awake with every UIWidget under the item, including inactive ones and the icon,
	/// shadow and count.
	/// </summary>
	UIWidget[] widgets = new UIWidget[0];

	static float tweenTime = 0.5f;
	static float alphaTweenTime = 0.03f;
	static Vector3 fromScale = new Vector3(10f, 10f, 10f);

	void Awake()
	{
		thisTransform = transform;
		icon = thisTransform.Find("Icon").GetComponent<UISprite>();
		shadow = thisTransform.Find("Shadow").GetComponent<UISprite>();
		count = thisTransform.Find("Count").GetComponent<UILabel>();
		widgets = thisTransform.GetComponentsInChildren<UIWidget>(true);
	}

	public void Init(UIRewardPanel _rewardManager)
	{
		rewardManager = _rewardManager;
		HideItem();
	}

	public void HideItem()
	{
		gameObject.SetActive(false);
		for (int i = 0; i < widgets.Length; ++i)
		{
			// All alphas go to 0 so the next ShowItem fades in from invisible.
			widgets[i].alpha = 0f;
		}
	}

	public void ShowItem(string _spriteName, int _count, float _shadowOffset, Vector3 spriteSize, Color countColor)
	{
		gameObject.SetActive(true);
		icon.spriteName = _spriteName;
		// A zero vector means the sprite's native pixel size is used; any other value becomes the
		// icon's scale.
		if (spriteSize == Vector3.zero)
		{
			icon.MakePixelPerfect();
		}
		else
		{
			icon.transform.localScale = spriteSize;
		}
		
		count.text = "+" + _count;
		count.color = countColor;
		Vector3 pos = shadow.transform.localPosition;
		pos.y = _shadowOffset;
		shadow.transform.localPosition = pos;

		for (int i = 0; i < widgets.Length; ++i)
		{
			// The shadow is left out here and faded in later by ShowFinished.
			if (widgets[i] != shadow)
			{
				TweenAlpha.Begin(widgets[i].gameObject, tweenTime, 1f);
			}
		}

		thisTransform.localScale = fromScale;
		TweenScale.Begin(gameObject, tweenTime, Vector3.one);

		// Called when the 0.5 s scale and alpha tweens end.
		Invoke("ShowFinished", tweenTime);
	}

	void ShowFinished()
	{
		// The shadow reaches 0.75 alpha in 0.03 s, almost at once.
		TweenAlpha.Begin(shadow.gameObject, alphaTweenTime, 0.75f);
		GameManager.Instance.PlaySound(rewardManager.GetSoundFX(), 0.8f, EmitterChannel.Any, 0f, 1f, false);

		GameObject clone = Instantiate(rewardManager.GetParticleFX()) as GameObject;
		if (clone != null)
		{
			clone.transform.parent = thisTransform;
			clone.transform.localPosition = Vector3.zero;
			clone.transform.localRotation = Quaternion.identity;
			// The particle clone is parented to this item and destroyed after 1 s.
			Destroy(clone, 1f);
		}
	}
}
