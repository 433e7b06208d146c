/*
 * Shows the remaining ball count on a label. Normally Update copies GameManager's count, clamped
 * to 0..99, and writes it only when it changes. After a reload, a coroutine overrides the count
 * and steps it up from 0, playing a sound at each step. The label color follows the active
 * machine.
 */
using UnityEngine;
using System.Collections;

public class UIBallCounter : MonoBehaviour {
	UILabel label;
	int ballCountOverride = -1;
	int lastBallsRemaining = -1;
	
	private void Awake() {
		label = GetComponent<UILabel>();
		
		GameManager.OnReloadBalls += OnBallsReloaded;
		MachineManager.OnMachineSelected += OnMachineSelected;
	}
	
	private void OnDestroy() {
		GameManager.OnReloadBalls -= OnBallsReloaded;
		MachineManager.OnMachineSelected -= OnMachineSelected;
	}
	
	private void OnBallsReloaded() {
		ballCountOverride = 0;
		StartCoroutine(IncrementBallCount(0, GameManager.Instance.GetBallsRemaining()));
	}
	
	private void OnMachineSelected(MachineId selectedMachineId) {
		if (GameManager.Instance != null) {
			Machine machine = GameManager.GetMachineManager().GetActiveMachine();
			if (machine != null) {
				label.color = machine.GetBallCounterColor();
			}
		}
	}
	
	IEnumerator IncrementBallCount(int start, int end) {
		yield return new WaitForSeconds(0.1f);
		
		// With end 5, the label shows 0, 1, 2, 3, 4 at 0.1 s steps. Then the override ends and
		// Update shows the real count.
		for (int i = start; i < end; ++i) {
			ballCountOverride = i;
			GameManager.PlayUISound(UISound.BallIncrement, 0.4f, 1f);
			yield return new WaitForSeconds(0.1f);
		}
		
		ballCountOverride = -1;
	}
	
	private void Update() {
		if (ballCountOverride > -1) {
			label.text = ballCountOverride.ToString();
			// Clearing the cache makes Update rewrite the real count once the override ends.
			lastBallsRemaining = -1;
		} else {
			int ballsRemaining = Mathf.Clamp(GameManager.Instance.GetBallsRemaining(), 0, 99);
			if (ballsRemaining != lastBallsRemaining) {
				label.text = ballsRemaining.ToString();
				lastBallsRemaining = ballsRemaining;
			}
		}
	}
}
