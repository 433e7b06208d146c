/*
 * Shows a bonus sprite next to the score. Each frame, Update shows the sprite while the bonus
 * round is active, unless the scroller override is visible, which hides it. Bonus events flash the
 * sprite for a set time, and selecting a machine moves it to that machine's position.
 */
using UnityEngine;
using System.Collections;

public class UIBonusIndicator : MonoBehaviour {
	public UITextScroller scrollerOverride;
	UIPanel panel;
	UISprite sprite;
	bool flashing = false;
	Transform thisTransform;
	public Vector3 offsetFromScore = new Vector3(9f, 6f, 0f);
	Vector3 originalPosition = Vector3.zero;
	
	private void Awake() {
		panel = transform.parent.GetComponent<UIPanel>();
		sprite = GetComponent<UISprite>();
		thisTransform = transform;
		originalPosition = thisTransform.localPosition;
		MachineManager.OnMachineSelected += OnMachineSelected;
	}
	
	private void OnDestroy() {
		MachineManager.OnMachineSelected -= OnMachineSelected;
	}

	private void OnEnable() {
		// Game events are heard only while enabled. Disabling also stops any flash and hands the
		// sprite back to Update.
		GameManager.OnBonusBoardActivated += OnBonusBoardActivated;
		GameManager.OnBonusBallReceived += OnBonusBallReceived;
	}
	
	private void OnDisable() {
		GameManager.OnBonusBoardActivated -= OnBonusBoardActivated;
		GameManager.OnBonusBallReceived -= OnBonusBallReceived;
		StopAllCoroutines();
		flashing = false;
	}
	
	private void OnMachineSelected(MachineId selectedMachineId) {
		// reset previous machine position to avoid weird showing on season UI
		thisTransform.localPosition = originalPosition;
		Machine machine = GameManager.GetActiveMachine();
		if (machine != null) {
			// NGUI skips position checks for static panels, so the flag is cleared while the
			// sprite moves.
			panel.widgetsAreStatic = false;
			thisTransform.localPosition = machine.bonusIndicatorPosition;
			panel.widgetsAreStatic = true;
		}
	}

	
	private void OnBonusBoardActivated() {
		flashing = true;
		StartCoroutine(FlashIndicator(4.5f));
	}
	
	private void OnBonusBallReceived() {
		flashing = true;
		StartCoroutine(FlashIndicator(2.5f));
	}
	
	private void Update() {
		if(scrollerOverride != null && scrollerOverride.IsVisible()) {
			sprite.enabled = false;
		} else if(!flashing) {
			sprite.enabled = GameManager.Instance.IsBonusRoundActivated();
		}
	}
	
	IEnumerator FlashIndicator(float flashingSecs) {
		float elapsedTime = 0f;
		float startTime = Time.realtimeSinceStartup;
		// Elapsed time is read before each 0.6 s cycle (0.4 s shown, 0.2 s hidden). A 2.5 s flash
		// therefore runs six cycles, about 3.6 s.
		while (elapsedTime < flashingSecs) {
			elapsedTime = Time.realtimeSinceStartup - startTime;
			yield return new WaitForSeconds(0.4f);
			sprite.enabled = false;
			yield return new WaitForSeconds(0.2f);
			sprite.enabled = true;
		}
		flashing = false;
	}
}
