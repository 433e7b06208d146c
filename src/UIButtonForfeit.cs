/*
 * Drives the in-game forfeit button. It shows a restart icon in tournaments and a forfeit icon
 * otherwise, greys out and blocks presses once the game is over or forfeited, and on click sends
 * Command.ForfeitGame to GameManager.
 */
using UnityEngine;

public class UIButtonForfeit : MonoBehaviour {
	public AudioClip audioClip;
	UISprite icon;
	UIButtonPressed buttonPressed;
	Color enabledColor = Color.white;
	Color disabledColor = Color.grey;
	bool allowed = true;
	bool lastAllowed = true;
	
	private void Awake() {
		icon = transform.FindChild("Icon").GetComponent<UISprite>();
		buttonPressed = GetComponent<UIButtonPressed>();
	}
	
	private void OnEnable() {
		if (GameManager.Instance != null && GameManager.GetGDK() != null) {
			if (GameManager.GetGDK().IsTournament) {
				buttonPressed.SetIconSprite("ui_icon_restart");
			} else {
				buttonPressed.SetIconSprite("ui_icon_forfeit");
			}
		}
	}
	
	private void Update() {
		if (GameManager.Instance != null && GameManager.GetGDK() != null) {
			allowed = !GameManager.GetGDK().IsGameOver && !GameManager.GetGDK().IsGameForfeited;
			
			if (allowed != lastAllowed) {
				buttonPressed.SetAllowPressing(allowed);
				// The icon's current alpha is copied into both colors, so changing the tint keeps
				// any fade.
				enabledColor.a = icon.alpha;
				disabledColor.a = icon.alpha;
				icon.color = allowed ? enabledColor : disabledColor;
				lastAllowed = allowed;
			}
		} else {
			// With no game manager or controller, the button counts as allowed.
			allowed = lastAllowed = true;
		}
	}
 	
	private void OnClick() {
		if (enabled && allowed) {
			NGUITools.PlaySound(audioClip);
			GameManager.Instance.SendMessage("OnCommand", Command.ForfeitGame, SendMessageOptions.DontRequireReceiver);
		}
	}
}
