/*
 * Enables or disables child widgets and buttons depending on whether the selected bonus items
 * include every flag in bonusItem. Start applies the state instantly. Update applies it again with
 * a 0.1 s color tween only when the match result changes. Setting disabledWhenMatching inverts the
 * rule.
 */
using UnityEngine;

public class UIBonusItemEnabled : MonoBehaviour {
	public BonusItems bonusItem = BonusItems.BonusHoles;
	public bool disabledWhenMatching = true;
	UIWidget[] widgets;
	UIButton[] buttons;
	Color enabledColor = Color.white;
	Color disabledColor = new Color(1f,1f,1f,0f);
	bool lastMatching = false;

	private void Awake() {
		widgets = GetComponentsInChildren<UIWidget>(true);
		buttons = GetComponentsInChildren<UIButton>(true);
	}
	
	private void Start() {
		BonusItems activeMachineBonusItems = GameManager.Instance.GetSelectedBonusItems();
		// Every bit must be set: with bonusItem A|B, a selection holding only A does not match.
		bool matching = ( (activeMachineBonusItems & bonusItem) == bonusItem);
		if (matching) {
			EnableWidgets(!disabledWhenMatching, true);
		} else {
			EnableWidgets(disabledWhenMatching, true);
		}
	}
	
	private void Update() {
		BonusItems activeMachineBonusItems = GameManager.Instance.GetSelectedBonusItems();
		bool matching = ( (activeMachineBonusItems & bonusItem) == bonusItem);
		
		if (matching != lastMatching) {
			if (matching) {
				EnableWidgets(!disabledWhenMatching, false);
			} else {
				EnableWidgets(disabledWhenMatching, false);
			}
		}
		lastMatching = matching;
	}
	
	void EnableWidgets(bool enable, bool immediate = false) {
		for (int i = 0; i < widgets.Length; ++i) {
			// Widgets named Background keep their color, but every button is still switched.
			if (widgets[i].name != "Background") {
				TweenColor t = TweenColor.Begin(widgets[i].gameObject, immediate ? 0f : 0.1f, enable ? enabledColor : disabledColor);
				t.method = UITweener.Method.EaseOut;
			}
		}
		for (int i = 0; i < buttons.Length; ++i) {
			buttons[i].isEnabled = enable;
		}
	}
}
