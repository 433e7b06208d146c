/*
 * Moves the camera and its field of view in response to game events: a tilt offset driven by
 * GameManager.tilt, eased moves to machine-select and scoreboard views, slow-motion zooms on the
 * last ball, and a sine shake. Update applies tilt every frame, and coroutines take the transform
 * over. The flags zoomEnabled, enableCameraTilt and enableScoreBoardTilt decide whether Update
 * writes the position. Timed moves measure realtimeSinceStartup, so they keep their length when
 * Time.timeScale is lowered.
 */
using UnityEngine;
using System.Collections;

public class ZoomCamera : MonoBehaviour {
	Transform thisTransform;
	float originalFOV;
	float targetFOV;
	bool zoomEnabled;
	float fovVelocity;
	bool selectingMachine;
	bool viewingScoreBoard;
	bool enableScoreBoardTilt;

	public bool triggerCameraShake;
	public AudioClip shakeSound;
	public GameObject shakeSoundPlayAtObject; // if null play at current camera
	public float startingShakeDistance = 0.8f;
	public float decreasePercentage = 0.75f;
	public float shakeSpeed = 55f;
	public int numberOfShakes = 15;
	public int shakeFalloff = 4;

	Vector3 originalPosition = Vector3.zero;
	Vector3 originalAngles = Vector3.zero;
	public bool enableCameraTilt = true;
	/// <summary>
	/// Used as absolute x coordinates for the tilt end positions in Awake, not added to the
	/// original x.
	/// </summary>
	public float tiltLeftOffset  = 0.18f;
	public float tiltRightOffset = -0.18f;

	Vector3 tiltLeftPos = Vector3.zero;
	Vector3 tiltRightPos = Vector3.zero;
	Vector3 leftTiltDelta = Vector3.zero;
	Vector3 rightTiltDelta = Vector3.zero;
	Vector3 tiltVelocity = Vector3.zero;
	Vector3 tiltDelta = Vector3.zero;
	public float forwardTiltAmount = 3;
	public float backTiltAmount = 3;

	public Vector3 machineSelectPosition = Vector3.zero;
	public Vector3 machineSelectRestorePosition = Vector3.zero;
	public Vector3 scoreBoardPosition = Vector3.zero;
	public Vector3 scoreBoardAngles = Vector3.zero;

	public static float globalZoomTimeScale = 0.5f;

	IEnumerator zoomRoutine;

	// Use this for initialization
	void Awake() {
		thisTransform = this.transform;
		// Captures the starting pose and FOV that every reset and restore returns to.
		originalPosition = thisTransform.position;
		originalAngles = thisTransform.eulerAngles;

		tiltLeftPos  = originalPosition;
		tiltLeftPos.x = tiltLeftOffset;
		tiltRightPos = originalPosition;
		tiltRightPos.x = tiltRightOffset;

		targetFOV = originalFOV = camera.fieldOfView;
	}

	void Start() {
		// If the original x is 0, leftTiltDelta is (-0.18, 0, 0) and rightTiltDelta is (0.18, 0,
		// 0).
		leftTiltDelta  = thisTransform.position - tiltLeftPos;
		rightTiltDelta = thisTransform.position - tiltRightPos;

		// Each subscription here has a matching removal in OnDestroy; a handler added to one list
		// must also go in the other, or the static events keep calling a destroyed camera.
		GameManager.OnGameReset += OnGameReset;
		GameManager.OnSelectMachine += OnMachineSelect;
		GameManager.OnEnableGameSummary += OnShowGameSummary;
		GameManager.OnPauseGame += OnShowPause;
		GameManager.OnLastBall += OnLastBall;
		UITutorialEnding.OnTutorialZoom += OnTutorialZoom;
	}

	void OnDestroy() {
		GameManager.OnGameReset -= OnGameReset;
		GameManager.OnSelectMachine -= OnMachineSelect;
		GameManager.OnEnableGameSummary -= OnShowGameSummary;
		GameManager.OnPauseGame -= OnShowPause;
		GameManager.OnLastBall -= OnLastBall;
		UITutorialEnding.OnTutorialZoom -= OnTutorialZoom;
	}

	public bool IsZooming() {
		return zoomEnabled;
	}

	void OnGameReset(bool restored) {
		// While machine select or the scoreboard owns the camera, the pose is left alone, but FOV
		// and time scale are still reset.
		if(!selectingMachine && !viewingScoreBoard) {
			this.StopAllCoroutines();

			thisTransform.position  = originalPosition + tiltDelta;
			thisTransform.rotation  = Quaternion.Euler(originalAngles);
			enableCameraTilt        = true;
			enableScoreBoardTilt    = false;
			zoomEnabled             = false;
		}

		camera.fieldOfView  = originalFOV;
		Time.timeScale      = GameManager.globalTimeScale;
	}

	public void OnCameraReset() {
		selectingMachine 	= false;
		viewingScoreBoard 	= false;

		OnGameReset(false);
	}

	void OnMachineSelect(bool _enabled) {
		if(_enabled) {
			this.StopAllCoroutines();

			selectingMachine = true;
			enableCameraTilt = false;

			// A zero vector counts as unset and falls back to the original position;
			// scoreBoardPosition is checked the same way.
			if(machineSelectPosition != Vector3.zero) {
				thisTransform.position = machineSelectPosition;
			} else {
				thisTransform.position = originalPosition;
			}

			thisTransform.rotation = Quaternion.Euler(originalAngles);
		} else {
			this.gameObject.SetActive(true);

			// Jumps to the restore point; RestoreCameraPosition then eases back to rest over 1.5
			// seconds and turns tilt on again.
			thisTransform.position = machineSelectRestorePosition;
			StartCoroutine(RestoreCameraPosition(1.5f));

			selectingMachine = false;
		}
	}

	// Timer summary pass-through
	void OnShowGameSummary(bool _enabled, bool immediate, bool allowPlay) {
		// Stops any running move or zoom so two coroutines never write the transform at once; a
		// zoom cut short gives back tilt, FOV and the game's time scale.
		this.StopAllCoroutines();
		zoomEnabled = false;
		Time.timeScale = GameManager.globalTimeScale;

		if(_enabled) {
			viewingScoreBoard 	= true;
			enableCameraTilt 	= false;

			if(scoreBoardPosition != Vector3.zero) {
				// Immediate snaps to the scoreboard pose and hands it to Update's scoreboard tilt;
				// otherwise MoveCameraPosition eases there over one second and enables that tilt
				// at the end.
				if(immediate) {
					enableScoreBoardTilt = true;
					thisTransform.position = scoreBoardPosition;
					thisTransform.rotation = Quaternion.Euler(scoreBoardAngles);
				} else {
					StartCoroutine(MoveCameraPosition(scoreBoardPosition, scoreBoardAngles, 1f));
				}
			} else {
				thisTransform.position = originalPosition;
			}
		} else {
			StartCoroutine(RestoreCameraPosition(1f));
			viewingScoreBoard 	= false;
		}
	}

	void OnShowPause(bool _enabled) {
		OnShowGameSummary(_enabled, false, false);
	}

	void OnTutorialZoom(Transform _zoom, float timeSecs) {
		if(_zoom != null) {
			zoomEnabled = true;
			// Setting zoomEnabled keeps Update from writing position or FOV during the move and
			// after it, until other code clears the flag.
			StartCoroutine(MoveCameraPosition(_zoom.position, _zoom.eulerAngles, timeSecs));
		}
	}

	// Update is called once per frame
	void Update() {
		Vector3 newTiltDelta = Vector3.zero;
		// For example, tilt.x of -0.5 moves halfway to leftTiltDelta, about -0.09 in x with the
		// default offsets; tilt.z of -1 with forwardTiltAmount 3 targets originalFOV - 3.
		newTiltDelta += Vector3.Lerp(Vector3.zero, GameManager.tilt.x < 0 ? leftTiltDelta : rightTiltDelta, Mathf.Abs(GameManager.tilt.x));
		targetFOV = originalFOV + GameManager.tilt.z*(GameManager.tilt.z < 0 ? forwardTiltAmount : backTiltAmount);
		tiltDelta = Vector3.SmoothDamp(tiltDelta, newTiltDelta, ref tiltVelocity, 10f*Time.deltaTime, 1f);

		if(!GameManager.tiltEnabled) {
			tiltDelta = GameManager.noTilt;
			targetFOV = originalFOV;
		}

		// Position is written only when a tilt mode is on and zoomEnabled is false, so coroutines
		// that move the camera rely on these flags to keep Update from overwriting them.
		if(enableCameraTilt || enableScoreBoardTilt) {
			if(!zoomEnabled) {
				if(enableScoreBoardTilt) {
					thisTransform.position = scoreBoardPosition + tiltDelta;
				} else {
					thisTransform.position = originalPosition + tiltDelta;
				}
			}
		}

		if(!zoomEnabled) {
			// The smoothed value is stored back in targetFOV, so the FOV moves toward the tilt
			// target over several frames at no more than 60 degrees per second.
			targetFOV = Mathf.SmoothDamp(camera.fieldOfView, targetFOV, ref fovVelocity, Time.deltaTime*10f, 60f);
			if(camera.fieldOfView != targetFOV) {
				camera.fieldOfView = targetFOV;
			}
		}

		if(triggerCameraShake) {
			triggerCameraShake = false;

			if(shakeSound) {
				if(shakeSoundPlayAtObject != null) {
					GameManager.Instance.PlaySoundAt(shakeSoundPlayAtObject.transform.position,
													 shakeSound, 1f, EmitterChannel.Reserved);
				 } else {
				 	GameManager.Instance.PlaySound(shakeSound, 1f, EmitterChannel.Reserved);
				 }
			}

			StartCoroutine(CameraShake());
		}
	}

	public void OnLastBall(int hole, BonusFlags flags) {
		if(zoomEnabled || GameManager.Instance.IsPowerUpActive(PowerUpType.SlowMoBall)) return;	// can happen when zoom not triggered for slomo ball

		// The FOV-only zoom holds for up to 6 seconds, then takes 1.4 * 0.65 = 0.91 seconds to
		// return.
		StartCoroutine(FOVZoomTheCamera(1.4f));
	}

	IEnumerator FOVZoomTheCamera(float timeSecs) {
		Ball lastBallThrown = GameManager.Instance.GetLastBallThrown();
		zoomEnabled = true;

		Vector3 startPosition = thisTransform.position;
		float elapsedTime = 0f;
		float startTime = Time.realtimeSinceStartup;

		// Don't kick off until the waiting ball has left the building
		yield return null;

		elapsedTime = 0f;
		startTime = Time.realtimeSinceStartup;

		while(elapsedTime < 6f) {
			elapsedTime = Time.realtimeSinceStartup - startTime;

			if(lastBallThrown != null && !lastBallThrown.IsWaiting() && lastBallThrown.gameObject.activeSelf) {
				float length = 1.0f;
				// After the first second, the eased value stays at its end, 24 plus 0.4 per
				// elapsed second, so at 3 seconds the FOV is 25.2 and widens slowly while the ball
				// rolls.
				camera.fieldOfView = FOVEase(Mathf.Min(elapsedTime, length), originalFOV, 24f - originalFOV + (elapsedTime*0.4f), length);
			}

			if(lastBallThrown != null && (lastBallThrown.IsWaiting() || !lastBallThrown.gameObject.activeSelf))
				break;

			yield return 0;
		}

		yield return new WaitForSeconds(0.25f);

		elapsedTime = 0f;
		startTime = Time.realtimeSinceStartup;
		timeSecs *= 0.65f;
		float fov = camera.fieldOfView;

		while(elapsedTime < timeSecs) {
			elapsedTime = Time.realtimeSinceStartup - startTime;
			// Eases from the zoomed FOV back to targetFOV, which Update keeps refreshing from the
			// tilt, while the position returns to rest and tiltDelta is blended back in.
			camera.fieldOfView = FOVEase(elapsedTime, fov, targetFOV - fov, timeSecs);

			float t = elapsedTime/timeSecs;
			thisTransform.position = GameUtils.SmoothStep(startPosition, originalPosition, t) + Vector3.Lerp(Vector3.zero, tiltDelta, t);
			yield return 0;
		}

		camera.fieldOfView = targetFOV;
		zoomEnabled = false;
	}

	/// <summary>
	/// Quintic smootherstep 6t^5 - 15t^4 + 10t^3 on t/d, with zero slope at both ends; at t = d/2
	/// it returns b + c/2.
	/// </summary>
	float FOVEase(float t, float b, float c, float d) {	// t = current time, b = start value, c = change in value, d = duration
		float ts = (t/=d)*t;
		float tc = ts*t;

		return b+c*(6*tc*ts + -15*ts*ts + 10*tc);
	}

	#pragma warning disable 0414
	#pragma warning restore 0414

	void OnCameraZoom(Transform zoomTransform) {
		if(zoomTransform == null) {
			Log.Error("Error: Null zoom transform!");
			return;
		}

		if(zoomEnabled) {
			// The running zoom is stopped through its stored handle before a new one starts, so
			// two zooms never write the transform together.
			StopCoroutine(zoomRoutine);
			zoomEnabled = false;
		}

		StartCoroutine(zoomRoutine = ZoomTheCamera(zoomTransform, 1.4f));
	}

	IEnumerator ZoomTheCamera(Transform zoomTo, float timeSecs) {
		Vector3 startingPosition = thisTransform.position;
		Vector3 startingAngles   = thisTransform.eulerAngles;

		Vector3 position = zoomTo.position;
		Vector3 angles = zoomTo.eulerAngles;

		Ball lastBallThrown = GameManager.Instance.GetLastBallThrown();
		zoomEnabled = true;
		// Stops any time-scale restore that was started by name earlier, which would otherwise
		// raise the time scale during this new slowdown.
		StopCoroutine("RestoreTimeScale");
		Time.timeScale = globalZoomTimeScale;
		float elapsedTime = 0f;
		float startTime = Time.realtimeSinceStartup;

		while(elapsedTime < timeSecs) {
			elapsedTime = Time.realtimeSinceStartup - startTime;
			float t = Mathf.Clamp01(elapsedTime/timeSecs);

			thisTransform.position = GameUtils.SmoothStep(startingPosition, position, t) + Vector3.Lerp(tiltDelta, Vector3.zero, t);
			thisTransform.eulerAngles = GameUtils.SmoothStep(startingAngles, angles, t);
			yield return 0;
		}

		elapsedTime = 0f;
		startTime = Time.realtimeSinceStartup;
		bool triggeredTimeScale = false;

		while(elapsedTime < 10f) {
			elapsedTime = Time.realtimeSinceStartup - startTime;

			// The time scale starts easing back after 4 seconds of hold, or at once when the ball
			// stops, and this restore is started at most once per zoom.
			if(!triggeredTimeScale && elapsedTime > 4f) {
				StartCoroutine("RestoreTimeScale", 3f);
				triggeredTimeScale = true;
			}

			if(lastBallThrown != null && (lastBallThrown.IsWaiting() || !lastBallThrown.gameObject.activeSelf)) {
				if(!triggeredTimeScale) {
					StartCoroutine("RestoreTimeScale", 3f);
				}
				break;
			}
			yield return 0;
		}

		yield return new WaitForSeconds(0.5f);

		elapsedTime = 0f;
		startTime = Time.realtimeSinceStartup;
		// The return trip takes half the zoom-in time: 0.7 seconds for the 1.4 passed by
		// OnCameraZoom.
		timeSecs *= 0.5f;

		while(elapsedTime < timeSecs) {
			elapsedTime = Time.realtimeSinceStartup - startTime;

			float t = Mathf.Clamp01(elapsedTime/timeSecs);
			thisTransform.position = GameUtils.SmoothStep(position, originalPosition, t) + Vector3.Lerp(Vector3.zero, tiltDelta, t);
			thisTransform.eulerAngles = GameUtils.SmoothStep(angles, originalAngles, t);
			yield return 0;
		}

		zoomEnabled = false;
	}

	IEnumerator RestoreTimeScale(float timeSecs) {
		float elapsedTime = 0f;
		float startTime = Time.realtimeSinceStartup;

		while(elapsedTime < timeSecs) {
			elapsedTime = Time.realtimeSinceStartup - startTime;
			float t = Mathf.Clamp01(elapsedTime/timeSecs);

			// Each frame blends from the previous frame's scale rather than a fixed start; the
			// line after the loop sets the exact value.
			Time.timeScale = GameUtils.SmoothStep(Time.timeScale, GameManager.globalTimeScale, t);
			yield return 0;
		}

		Time.timeScale = GameManager.globalTimeScale;
	}

	IEnumerator RestoreCameraPosition(float timeInSecs) {
		// Cleared first so Update stops pinning the camera to the scoreboard position while this
		// move runs.
		enableScoreBoardTilt = false;

		Vector3 currentPosition = thisTransform.position;
		Vector3 currentAngles = thisTransform.eulerAngles;

		float elapsedTime = 0f;
		float startTime = Time.realtimeSinceStartup;

		while(elapsedTime < timeInSecs) {
			elapsedTime = Time.realtimeSinceStartup - startTime;
			float t = Mathf.Clamp01(elapsedTime/timeInSecs);

			thisTransform.position   = GameUtils.SmoothStep(currentPosition, originalPosition + tiltDelta, t);
			thisTransform.rotation   = Quaternion.Euler(GameUtils.SmoothStep(currentAngles, originalAngles, t));
			yield return 0;
		}

		enableCameraTilt = true;
	}

	IEnumerator MoveCameraPosition(Vector3 pos, Vector3 angles, float timeInSecs) {
		Vector3 currentPosition = thisTransform.position;
		Vector3 currentAngles   = thisTransform.eulerAngles;

		float elapsedTime = 0f;
		float startTime = Time.realtimeSinceStartup;

		while(elapsedTime < timeInSecs) {
			elapsedTime = Time.realtimeSinceStartup - startTime;
			float t = Mathf.Clamp01(elapsedTime/timeInSecs);

			thisTransform.position   = GameUtils.SmoothStep(currentPosition, pos + tiltDelta, t);
			thisTransform.rotation   = Quaternion.Euler(GameUtils.SmoothStep(currentAngles, angles, t));

			yield return 0;
		}

		// From here on, Update pins the camera to scoreBoardPosition plus tilt whenever
		// zoomEnabled is false.
		enableScoreBoardTilt = true;
	}

	/// <summary>
	/// Only stores the settings and raises the flag; Update consumes it and starts the shake on its
	/// next frame.
	/// </summary>
	public void OnCameraShake(float startingDistance, float falloffPct, float speed, int shakeCount, int falloff, AudioClip sound, GameObject playAtObject = null) {
		startingShakeDistance   = startingDistance;
		decreasePercentage      = falloffPct;
		shakeSpeed              = speed;
		numberOfShakes          = shakeCount;
		shakeFalloff            = falloff;
		shakeSound              = sound;
		shakeSoundPlayAtObject  = playAtObject;

		triggerCameraShake 		= true;
	}

	IEnumerator CameraShake() {	// standard sin wave

		float hitTime = Time.time;
		int shake = numberOfShakes;
		float shakeDistance = startingShakeDistance;
		while(shake > 0) {
			// One sine cycle ends when timer passes 2π; with shakeSpeed 55 that takes about 0.11
			// seconds of scaled time.
			float timer = (Time.time - hitTime)*shakeSpeed;
			float shakeDelta = Mathf.Sin(timer)*shakeDistance;

			Vector3 localPos  = thisTransform.localPosition;
			localPos.z       += shakeDelta;
			localPos.y       -= shakeDelta;
			thisTransform.localPosition  = localPos;

			if(timer > 2f*Mathf.PI) {
				hitTime = Time.time;

				// With the defaults, 15 cycles run: the first 12 at 0.8, then three at 0.6, 0.45
				// and about 0.34, because the distance shrinks by 0.75 after each cycle that ends
				// with shake at or below 4.
				if(shake <= shakeFalloff)
					shakeDistance *= decreasePercentage;
				shake--;
			}

			yield return 0;
		}
	}

}
