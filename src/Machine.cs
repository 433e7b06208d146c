/*
 * Drives one playable machine. It owns a default and a bonus BucketBoard found among its children
 * and switches between them either instantly or through a coroutine that scrubs a transition
 * animation by hand. It also hands per-machine settings such as colors, clips and sounds to the
 * rest of the game. activeBoard holds the board in use, and inhibitThrowing stays raised while a
 * timed switch runs. Each switch path calls StopAllCoroutines first, so a newer request cancels a
 * running transition.
 */
using System.Collections;
using UnityEngine;

public class Machine : MonoBehaviour
{
	public MachineId machineId = MachineId.Unselected;
	public bool unlocked = true;
	/// <summary>
	/// When above zero, this replaces the duration passed to timed board switches; a request of
	/// zero still switches instantly.
	/// </summary>
	public float transitionOverrideSecs;

	public Texture2D projectorTexture;
	public AudioClip introClip;
	public AnimationClip transitionAnim;
	public AnimationClip scoreBoardLightShowAnim;
	public AnimationClip defaultLightShowAnim;
	public AnimationClip bonusLightShowAnim;
	public Color ballCounterColor = Color.red;
	public Color scoreBoardColor = new Color(1f, 0.67f, 0.043f, 1f);
	public Material[] defaultBallMaterials = new Material[0];
	public float lastBallWaitSecs = 5f;
	public Vector3 scorePanelPosition = new Vector3(0f, 0f, 682.3f);
	public Vector3 bonusIndicatorPosition = new Vector3(185f, 780f, 1182f);
	public bool enableLaneLights = true;
	public bool enableProjectedShadow = true;
	public bool enableProjectedSpotlight = true;

	private AnimationState transAnimState;
	private AnimationState currentAmbientAnimState;
	private BucketBoard defaultBoard;
	private BucketBoard bonusBoard;
	private BucketBoard activeBoard;
	/// <summary>
	/// True from the start of TransitionToBoard until it completes; the instant paths clear it
	/// because a stopped coroutine never reaches its own reset.
	/// </summary>
	private bool inhibitThrowing;

	#region Functions

	void Awake()
	{
		BucketBoard[] boards = GetComponentsInChildren<BucketBoard>();
		for (int i = 0; i < boards.Length; i++)
		{
			// Any board not flagged as default becomes the bonus board, so if there are several
			// such boards the last one found is kept.
			if (boards[i].isDefaultBoard)
				defaultBoard = boards[i];
			else
				bonusBoard = boards[i];
		}

		// Initialize our transition animation
		if (transitionAnim != null)
		{
			AnimationState state = animation[transitionAnim.name];
			if (state != null)
			{
				// The state is parked disabled with zero speed and weight so it never plays by
				// itself; SampleTransitionAnim drives it, with time 0 as the default-board pose
				// and 1 as the bonus pose.
				transAnimState = state;
				state.enabled = false;
				state.speed = 0f;
				state.weight = 0f;
				state.layer = 1;
				state.wrapMode = WrapMode.ClampForever;
			}
		}
		
		// Pre-Initialize the bonus board - need to make sure everything is initialized
		//  before we get signaled for the transition
		if (bonusBoard != null)
			bonusBoard.OnDeactivate();
	}
	
	public void ActivateMachine(bool activate)
	{
		gameObject.SetActive(activate);
		if (activate)
			bonusBoard.OnDeactivate();
	}

	// Handle transitioning to the bonus board
	public void OnChangeToBonusBoard(float transitionSecs)
	{
		// Ignore if we're already the active board
		if (activeBoard == bonusBoard)
			return;

		// Zero means an instant switch: cancel any running transition, swap the boards and snap
		// the animation to its bonus end.
		if (transitionSecs == 0f)
		{
			StopAllCoroutines();
			inhibitThrowing = false;
			bonusBoard.OnActivate();
			defaultBoard.OnDeactivate();
			SampleTransitionAnim(1f);

			activeBoard = bonusBoard;
			activeBoard.StartBoardFX();
		}
		else
		{
			if (transitionOverrideSecs > 0f)
				transitionSecs = transitionOverrideSecs;

			// The object is activated first because Unity cannot start a coroutine on an inactive
			// GameObject.
			NGUITools.SetActiveSelf(gameObject, true);
			StopAllCoroutines();
			StartCoroutine(TransitionToBoard(bonusBoard, transitionSecs));
		}
	}
	
	// Handle resetting to the standard prize board
	public void ResetDefaultBoard(float transitionSecs)
	{
		if (transitionSecs == 0f)
		{
			StopAllCoroutines();
			inhibitThrowing = false;
			defaultBoard.OnActivate();
			bonusBoard.OnDeactivate();
			SampleTransitionAnim(0f);

			activeBoard = defaultBoard;
		}
		else if (activeBoard != defaultBoard || inhibitThrowing)
		{
			if (transitionOverrideSecs > 0f)
				transitionSecs = transitionOverrideSecs;

			NGUITools.SetActiveSelf(gameObject, true);
			StopAllCoroutines();
			// During a transition toward the bonus board activeBoard is still the default one, so
			// the coroutine below would not deactivate the bonus board it already activated; that
			// is done here instead.
			if (activeBoard == defaultBoard)
				bonusBoard.OnDeactivate();
			StartCoroutine(TransitionToBoard(defaultBoard, transitionSecs));
		}
	}

	private void SampleTransitionAnim(float t)
	{
		// Evaluate our animation at the specified time
		if (transAnimState != null)
		{
			// Enabling at full weight only around the Sample call poses the object at t, and
			// disabling it afterwards keeps the pose without letting the state advance.
			transAnimState.enabled = true;
			transAnimState.speed = 0f;
			transAnimState.weight = 1f;
			transAnimState.normalizedTime = t;
			animation.Sample();
			transAnimState.enabled = false;
		}
	}

	// Coroutine: Perform an animated transition from the current active board to the specified board
	private IEnumerator TransitionToBoard(BucketBoard board, float transitionSecs)
	{
		inhibitThrowing = true;
		board.OnActivate();

		bool triggeredShake = false;

		// Blend the boards back and forth
		if (activeBoard != null)
		{
			// If stopping board FX returns a non-zero value, we need to delay
			//  before starting our transition animation
			float delaySecs = activeBoard.StopBoardFX();
			if (delaySecs > 0f)
			{
				yield return new WaitForSeconds(delaySecs);
			}
		}

		board.PlayRevealSound();

		float elapsedTime = 0f;
		// Real time is used, so the blend keeps its length even when Time.timeScale changes.
		float startTime = Time.realtimeSinceStartup;
		while (elapsedTime < transitionSecs)
		{
			elapsedTime = Time.realtimeSinceStartup - startTime;

			// Use a curve to sample our animation
			float t = GameUtils.SmoothStep(0f, 1f, Mathf.Clamp01(elapsedTime / transitionSecs));
			if (board.isDefaultBoard)
			{
				// Reverse transition when transitioning back to the default board
				t = 1f - t;
			}
			SampleTransitionAnim(t);
			yield return 0; // Suspend our coroutine

			// The test uses t after any reversal, and the flag lets the camera shake fire at most
			// once per transition.
			if (!triggeredShake && t > 0.9f)
			{
				GameManager.TriggerCameraShake(0.005f, 0.75f, 75f, 3, 1, GameManager.Instance.shakeSoundClip);
				triggeredShake = true;
			}
		}

		// Switch board references & deactivate
		if (activeBoard != null && activeBoard != board)
		{
			// The previous board is deactivated only after the blend, so both boards stay active
			// while it runs.
			activeBoard.OnDeactivate();
		}
	
		activeBoard = board;
		activeBoard.StartBoardFX();
		inhibitThrowing = false;
	}

	public string GetMachineName()
	{
		return machineId.ToString();
	}

	public MachineId GetMachineId()
	{
		return machineId;
	}

	private int lastExclamation = -1;
	public string[] exclamations = new string[]
	{
		"WOW!",
		"SUPER!",
		"AMAZING!",
		"SHAZAM!",
		"AWESOME!",
		"ON FIRE!",
		"FEVER!",
		"DUDE!"
	};
	public string GetExclamationText()
	{
		// Select a random exclamation
		int exclamationIdx = Random.Range(0, exclamations.Length);
		// Draws again until the index differs from the previous pick; lastExclamation starts at
		// -1, so the first draw is always accepted, and Random.Range with int arguments excludes
		// the upper bound.
		while (exclamationIdx == lastExclamation)
		{
			exclamationIdx = Random.Range(0, exclamations.Length);
		}
		lastExclamation = exclamationIdx;
		return exclamations[exclamationIdx];
	}

	public GameObject GetDefaultTrailPrefab()
	{
		if (activeBoard != null)
			return activeBoard.GetDefaultTrailPrefab();
		return null;
	}

	public Material[] GetDefaultBallMaterials()
	{
		return defaultBallMaterials;
	}

	public Texture2D GetProjectorTexture()
	{
		return projectorTexture;
	}

	public float GetLastBallWaitSecs()
	{
		// The configured wait applies only in bonus rounds; otherwise it is a fixed 5 seconds.
		if (GameManager.Instance.IsBonusRound())
			return lastBallWaitSecs;
		return 5f;
	}

	public AudioClip GetBumpSound()
	{
		if (activeBoard != null)
			return activeBoard.GetBumpSound();
		return null;
	}

	public AudioClip GetThrowSound()
	{
		if (activeBoard != null)
			return activeBoard.GetThrowSound();
		return null;
	}

	public AnimationClip GetBonusLightShowAnim()
	{
		return bonusLightShowAnim;
	}

	public AnimationClip GetDefaultLightShowAnim()
	{
		return defaultLightShowAnim;
	}

	public AnimationClip GetScoreBoardLightShowAnim()
	{
		return scoreBoardLightShowAnim;
	}

	public int PlayIntroSound()
	{
		if (introClip != null)
			return GameManager.Instance.PlaySound(introClip, 0.8f);
		// -1 means no intro clip is set; otherwise the value comes from GameManager.PlaySound.
		return -1;
	}

	public Color GetBallCounterColor()
	{
		return ballCounterColor;
	}

	public Color GetScoreBoardColor()
	{
		return scoreBoardColor;
	}

	public bool InhibitThrowing()
	{
		return inhibitThrowing;
	}

	public void StartAmbientAnim(AnimationClip ambientAnim, float speed = 1f)
	{
		AnimationState state = animation[ambientAnim.name];
		if (state != null)
		{
			// Stored so RestartAmbientAnim can rewind it; layer 0 keeps it beneath the transition
			// clip on layer 1.
			currentAmbientAnimState = state;
			state.enabled = true;
			state.speed = speed;
			state.weight = 1f;
			state.layer = 0;
			state.wrapMode = WrapMode.Loop;
			animation.CrossFade(state.name);
		}
	}

	public void StopAmbientAnim(AnimationClip ambientAnim)
	{
		animation.Stop(ambientAnim.name);
		// Cleared whichever clip was stopped, so RestartAmbientAnim does nothing afterwards.
		currentAmbientAnimState = null;
	}

	public void RestartAmbientAnim()
	{
		if (currentAmbientAnimState != null)
			currentAmbientAnimState.normalizedTime = 0f;
	}

	#endregion
}
