/*
 * Runs one ball through a throw. Awake caches components and hides the ball, and Init parks it
 * kinematic at a spawn point in the waiting state. ThrowBall turns a swipe speed into a launch: it
 * either applies an override launch directly or hands the launch to the primary power-up. Update
 * and FixedUpdate then watch for the time-out, reversal, magnet capture and player tilt, while
 * collision callbacks drive the rolling sound and the switch to finishing. The static velocity and
 * tilt values are shared by every ball, and Hide ends the throw and either re-spawns the ball
 * through ReloadBall or marks it unused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ball : MonoBehaviour
{
    /// <summary>
    /// Launch speed range. Each ball's Awake copies these into the static globals, and ThrowBall
    /// copies the globals back, so the last ball to wake sets the range every ball throws with.
    /// </summary>
    public float minVelocity = 4.5f;
    public float maxVelocity = 13.0f;
    /// <summary>
    /// Replaced by globalTiltForce each time Tilt applies a force.
    /// </summary>
    public float tiltVelocity = 18f;

    /// <summary>
    /// Shared by every Ball instance, so a change affects the next ThrowBall or Tilt of any ball.
    /// </summary>
    public static float globalMinVelocity = 4.5f;
    public static float globalMaxVelocity = 13.0f;
    public static float globalTiltForce = 18f;
    /// <summary>
    /// Tilt multiplies a negative z tilt by the forward scalar and any other z tilt by the backward
    /// scalar, flipping its sign in both cases.
    /// </summary>
    public static float globalTiltForwardScalar = 0.6f;
    public static float globalTiltBackwardScalar = 1.0f;

    /// <summary>
    /// Normalised 0..1 launch speed of the latest throw by any ball, written in ThrowBall.
    /// </summary>
    public static float lastThrowVelocityScale = 1.0f;

    /// <summary>
    /// Maps the normalised swipe speed to a normalised launch speed, where an output of 0 gives
    /// minVelocity and 1 gives maxVelocity; it must be assigned before ThrowBall runs.
    /// </summary>
    public AnimationCurve velocityCurve;

    public AudioClip throwSound;
    public AudioClip rollSound;
    public AudioClip bumpSound;

    private bool isBonusBall;
    private bool isUsed;
    private bool doesWantCollisions;
    private BallType _ballType;

    public bool bonusBall{get{return isBonusBall;} set{isBonusBall = value;}  }
    public bool used{get{return isUsed;} set{isUsed = value;}  }
    public bool wantsCollisions{get{return doesWantCollisions;} set{doesWantCollisions = value;}  }
    public BallType ballType{get{return _ballType;} set{_ballType = value;}  }

    private List<PowerUpType> _activePowerUpTypes = new List<PowerUpType>();
    /// <summary>
    /// Set by Init from GameManager.InverseGutterPos of the spawn position, with queueSpeed reset
    /// to zero.
    /// </summary>
    public float queuePos;
    public float queueSpeed;
    /// <summary>
    /// ThrowBall assigns the caller's list here by reference, so later changes the caller makes to
    /// that list show up here.
    /// </summary>
    public List<PowerUpType> activePowerUpTypes{get{return _activePowerUpTypes;} set{_activePowerUpTypes = value;}  }

    /// <summary>
    /// Only x and z are ever written, so the tilt force stays horizontal.
    /// </summary>
    private Vector3 tilt = Vector3.zero; 
    private Material defaultMaterial;
    private TrailRenderer activeTrail;

    private Transform thisTransform;
    private Rigidbody ball;
    private SphereCollider sphere;
    private AudioSource emitter;

    /// <summary>
    /// isWaiting means spawned but not yet thrown; isRolling means thrown, tiltable and subject to
    /// the time-out; isFinishing means it has touched layer 9; isStuck means it was found asleep
    /// while finishing and is waiting for autoHideTime.
    /// </summary>
    private bool isWaiting = true;
    private bool isRolling = false;
    private bool isFinishing;
    private bool isStuck;
    private float autoHideTime;
    private float sleepCheckTime;
    private BonusFlags laneFlags = BonusFlags.None;
    /// <summary>
    /// Set to 4 s after ThrowBall. Once it passes while the ball is still rolling, Update starts
    /// RollOffTheTable.
    /// </summary>
    private float tableTimeOutTime;
    private float rollOffSecs = 5f;
    /// <summary>
    /// Keeps Update from starting a second RollOffTheTable for the same throw; cleared when the
    /// ball is hidden.
    /// </summary>
    private bool timedOut;

    /// <summary>
    /// The power-up that drives the launch, trail, throw sound and tilt permission; null between
    /// throws.
    /// </summary>
    private PowerUp primaryPowerUp;
    /// <summary>
    /// Power-up objects for the current throw, cleared by Hide, HideImmediate and HideFX.
    /// </summary>
    private BetterList<PowerUp> activePowerUps = new BetterList<PowerUp>();
    /// <summary>
    /// Set by the first SetTargetPoint. It blocks tilt at once and ends rolling after
    /// targetTimeOut.
    /// </summary>
    private bool isMagnetized;
    private float targetTimeOut;

    private float targetVelocity = 7.5f;
    private Vector3 targetPos = Vector3.zero;

    /// <summary>
    /// Only its z is used: the throw start is pulled back toward this z, and the roll-off pushes
    /// toward it.
    /// </summary>
    private static Vector3 tableStartPos = new Vector3(0, 0, -0.4f);

    public float minFingerVelocity = 2000f; // To find these vaules use the SBBall test scene and read out the 'var swipeVelocity = Time.deltaTime' value in OnSwipeDrag. Move at varying speeds and capture high and low.
    public float maxFingerVelocity = 12000f;
    private DebugWorldLine debugWorldLine;
    private DebugBallLine ballLineRenderer;

    private float ballTimer = 0;
    private int lineIndex = 0;

    /// <summary>
    /// Starts the ball hidden and seeds the global velocity range from this instance. Either debug
    /// lookup is null when no such object exists; both are only touched while debug lines are on.
    /// </summary>
    private void Awake() 
    {
        thisTransform = transform;
        defaultMaterial = renderer.sharedMaterial;
        ball = rigidbody;
        sphere = collider as SphereCollider;
        InitSoundEmitter();

        GameUtils.SetActiveRecursively(gameObject, false);

        ballLineRenderer = (DebugBallLine)FindObjectOfType(typeof(DebugBallLine));
        globalMaxVelocity = maxVelocity;
        globalMinVelocity = minVelocity;

        debugWorldLine = (DebugWorldLine)FindObjectOfType(typeof(DebugWorldLine));
    }

    /// <summary>
    /// Adds a looping roll-sound source that stays muted. Show starts it at zero volume, and
    /// OnCollisionStay unmutes it and scales its volume by speed.
    /// </summary>
    private void InitSoundEmitter()
    {
        emitter = gameObject.AddComponent<AudioSource>();

        if (emitter != null)
        {
            emitter.playOnAwake = false;
            emitter.clip = rollSound;
            emitter.volume = 0.8f;
            emitter.pitch = 1.0f;
            emitter.time = 0;
            emitter.loop = true;
            emitter.mute = true;
            emitter.Stop();
        }
    }

    /// <summary>
    /// Uses the collider's own radius, so any scale on the transform is not included.
    /// </summary>
    public float GetBallWidth()
    {
        return sphere.radius * 2;
    }

    public string GetActiveTrailName()
    {       
        if (activeTrail == null)
            return string.Empty;

        return activeTrail.name;
    }

    public BonusFlags GetPowerUpCupBonus()
    {
        if (primaryPowerUp == null)
            return BonusFlags.None;

        return primaryPowerUp.GetCupBonus();
    }

    /// <summary>
    /// With no primary power-up the answer is None. Otherwise the power-up's own lane bonus wins,
    /// and the flags stored by SetLaneBonus are the fallback.
    /// </summary>
    public BonusFlags GetLaneBonus()
    {
        if (primaryPowerUp == null) 
            return BonusFlags.None;

        if (primaryPowerUp.GetLaneBonus() != BonusFlags.None)
            return primaryPowerUp.GetLaneBonus();

        return laneFlags;
    }

    /// <summary>
    /// The flags are always stored, but a lane trail replaces the current one only when
    /// StraightShot is not among the active power-ups.
    /// </summary>
    public void SetLaneBonus(BonusFlags flags, GameObject trailPrefab)
    {
        laneFlags = flags;

        if (!IsPowerUpActive(PowerUpType.StraightShot)) 
        {
            StartTrail(trailPrefab);
        }
    }

    public bool IsPowerUpActive(PowerUpType powerUp)
    {
        for (int i=0;i<activePowerUps.Count;++i)
        {
            if (activePowerUps[i].powerUpType == powerUp)
            {
                return true;
            }
        }
        return false;
    }

    public PowerUp GetPrimaryPowerUp()
    {
        return primaryPowerUp;
    }

    public PowerUpType GetPrimaryPowerUpType()
    {
        PowerUp powerUp = GetPrimaryPowerUp();
        return (powerUp != null) ? powerUp.powerUpType : PowerUpType.None;
    }

    public bool IsMagnetBall()
    {
        return (primaryPowerUp != null) && (primaryPowerUp.powerUpType == PowerUpType.MagnetHoles);
    }

    /// <summary>
    /// Only the first call per throw takes effect, because isMagnetized stays set until Hide or
    /// HideImmediate. Tilt stops at once, and Update clears isRolling 0.5 s later, which also ends
    /// a running RollOffTheTable.
    /// </summary>
    public void SetTargetPoint(Vector3 pos, float velocity)
    {
        if (isMagnetized)
            return;

        isMagnetized = true;
        targetPos = pos;
        targetVelocity = velocity;
        targetTimeOut = Time.time + 0.5f;
    }

    private void StartTrail(GameObject _trailPrefab)
    {
        // Ends any current trail first, so the ball carries at most one.
        if (activeTrail != null)
            GameManager.Instance.EndTrail(activeTrail);
        activeTrail = GameManager.Instance.StartTrail(_trailPrefab, thisTransform, 0.5f);
    }

    public Material GetCurrentMaterial()
    {
        return renderer.sharedMaterial;
    }

    public void SetMaterial(Material material)
    {
        // A null material restores the one cached in Awake.
        if (material != null)
            renderer.sharedMaterial = material;
        else
            renderer.sharedMaterial = defaultMaterial;
    }

    public bool IsStillActive()
    {
        // True while visible, and also while waiting even if hidden.
        return (gameObject.activeSelf || isWaiting);
    }

    public float GetVelocitySquared()
    {
        return ball.velocity.sqrMagnitude;
    }

    public bool IsRolling()
    {
        // Counts the finishing phase as rolling, but never a ball still waiting to be thrown.
        return gameObject.activeSelf && (isRolling || isFinishing) && !isWaiting;
    }

    public bool IsWaiting()
    {
        return isWaiting;
    }

    public bool IsHidden()
    {
        return !gameObject.activeSelf;
    }

    /// <summary>
    /// When disabled, the body becomes kinematic, gravity-free and non-colliding and is put to
    /// sleep; when enabled, it is fully simulated and woken.
    /// </summary>
    public void EnablePhysics(bool enable)
    {
        // Velocities are cleared only while the body is still dynamic, before it is made kinematic
        // below.
        if (!enable && !ball.isKinematic)
        {
            ball.velocity = Vector3.zero;
            ball.angularVelocity = Vector3.zero;
        }
        ball.isKinematic = !enable;
        ball.useGravity = enable;
        ball.detectCollisions = enable;
        collider.enabled = enable;

        if (enable)
            ball.WakeUp();
        else
            ball.Sleep();
    }

    /// <summary>
    /// Puts the ball into the waiting state at pos. Physics is switched off so the ball stays put,
    /// it gets a random orientation and then it is shown.
    /// </summary>
    public void Init(Vector3 pos, float sleepTime = 1.5f)
    {
        isWaiting = true;
        isBonusBall = GameManager.Instance.IsBonusRound();

        EnablePhysics(false);        
        ball.maxAngularVelocity = 200;
        ball.useConeFriction = false;
        ball.sleepVelocity = 0.1f;

        // spawn position, random rotation
        thisTransform.position = pos;
        thisTransform.rotation = Random.rotation;
        // The body is moved along with the transform so both agree while kinematic.
        ball.position = thisTransform.position;
        ball.rotation = thisTransform.rotation;

        sleepCheckTime = Time.time + sleepTime;

        GameUtils.SetActiveRecursively(gameObject, true);

        queuePos = GameManager.Instance.InverseGutterPos(pos);
        queueSpeed = 0f;
    }

    private AudioClip GetBumpSound()
    {
        // The active machine's clip, when it has one, overrides the ball's own clip.
        AudioClip sound = bumpSound;

        Machine machine = GameManager.GetActiveMachine();
        if (machine != null)
        {
            if (machine.GetBumpSound() != null)
            {
                sound = machine.GetBumpSound();
            }
        }

        return sound;
    }

    private AudioClip GetThrowSound()
    {
        AudioClip sound = throwSound;

        Machine machine = GameManager.GetActiveMachine();
        if (machine != null)
        {
            if (machine.GetThrowSound() != null)
            {
                sound = machine.GetThrowSound();
            }
        }

        return sound;
    }

    /// <summary>
    /// Launches from startPoint along vector without touching state flags, power-ups, trail or
    /// sounds, unlike ThrowBall.
    /// </summary>
    public void DoThrow(Vector3 startPoint, Vector3 vector, float velocity)
    {
        thisTransform.position = startPoint;
        thisTransform.forward = vector;

        EnablePhysics(true);
        ball.position = startPoint;
        ball.rotation = thisTransform.rotation;
        ball.angularVelocity = Vector3.zero;
        ball.velocity = Vector3.zero;
        // VelocityChange ignores mass, so a unit vector with velocity 8 leaves the ball moving at
        // 8 units per second.
        ball.AddForce(vector * velocity, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Example with the defaults and a linear curve: a swipe of 7000 maps to 0.5, which becomes 4.5
    /// + 0.5 × 8.5 = 8.75. Swipes below 2000 or above 12000 clamp to the curve's ends.
    /// </summary>
    private float CalculateSwipeVelocity(float swipeVelocity)
    {
        float value = Mathf.InverseLerp(minFingerVelocity, maxFingerVelocity, swipeVelocity); // normalizes value between 0-1
        value = velocityCurve.Evaluate(value); // skews value based on AnimationCurve
        float scale = maxVelocity - minVelocity;
        swipeVelocity = minVelocity + (value * scale);
        return swipeVelocity;
    }

    /// <summary>
    /// Invalid types are rejected before any state changes. Otherwise the ball is reset to rolling
    /// and the swipe speed is mapped to a launch speed. The branch for the type then sets
    /// power-ups, launch and trail, after which the ball becomes GameManager's active ball and the
    /// sounds play.
    /// </summary>
    public void ThrowBall(Vector3 startPt, Vector3 endPt, Vector3 overrideVector,
                         float overrideVelocity, float swipeVelocity, float swipeDistance, GameObject trailPrefab,
                         List<PowerUpType> powerUps,
                         BallType type)
    {
        if (type == BallType.NotABall)
        {
            Cymetec.GDK.Logger.LogError("Ball: GenericThrowBall: must use valid balltype", Cymetec.GDK.Logger.Channel.DEBUG);
            return;
        }

        EnablePhysics(true);
        ballType = type;
        laneFlags = BonusFlags.None;
        tableTimeOutTime = Time.time + 4f;
        isWaiting = false;
        isRolling = true;
        isStuck = false;
        isFinishing = false;

        // The globals override this instance's range, so every ball throws with the same limits.
        minVelocity = globalMinVelocity;
        maxVelocity = globalMaxVelocity;

        swipeVelocity = CalculateSwipeVelocity(swipeVelocity);
        // A launch speed of 8.75 in the range 4.5..13 gives 0.5, which also sets the throw sound
        // pitch to Lerp(0.6, 0.8, 0.5) = 0.7.
        var vscale = Mathf.InverseLerp(minVelocity, maxVelocity, swipeVelocity);
        lastThrowVelocityScale = vscale;

        Show();

        // Spawned balls ignore the swipe and launch along overrideVector at overrideVelocity. The
        // first listed type becomes primary, so powerUps must hold at least one entry.
        if (type == BallType.PowerupSpawn)
        {
            thisTransform.position = startPt;
            thisTransform.forward = overrideVector;

            ball.position = startPt;
            ball.rotation = thisTransform.rotation;
            ball.angularVelocity = Vector3.zero;
            ball.velocity = Vector3.zero;
            ball.AddForce(overrideVector * overrideVelocity, ForceMode.VelocityChange);

            activePowerUpTypes = powerUps;
            activePowerUps.Add(PowerUps.GetActivePowerUps(powerUps));

            primaryPowerUp = PowerUps.GetActivePowerUp(activePowerUpTypes[0]);
            StartTrail(primaryPowerUp.GetBallTrailPrefab(trailPrefab));
        }

        if (type == BallType.Ball)
        {
            // Pulls the start back along the swipe direction by its z-distance from tableStartPos.
            // With startPt.z = 0.6 the distance is 1.0, and a swipe straight along +z moves the
            // start to z = -0.4.
            Vector3 dir = (endPt - startPt).normalized;
            Vector3 originOnTable = tableStartPos;
            originOnTable.x = startPt.x;
            originOnTable.y = startPt.y;
            float distFromOrigin = Vector3.Distance(startPt, originOnTable);
            startPt +=  -dir * distFromOrigin;

            activePowerUpTypes = powerUps;
            activePowerUps.Add(PowerUps.GetActivePowerUps(powerUps));

            // default power up when none of the active ones is primary
            primaryPowerUp = PowerUps.GetActivePowerUp(PowerUpType.None);

            // The first power-up flagged as primary replaces the default; later ones are ignored.
            for (int i=0;i<activePowerUps.Count;++i)
            {
                if (activePowerUps[i].isPrimaryPowerUp)
                {
                    primaryPowerUp = activePowerUps[i];
                    break;
                }
            }

            // Adds a BallWantsCollision component that forwards contacts to the primary power-up
            // until one is handled.
            if (primaryPowerUp.WantsCollisions())
            {
                BallWantsCollision.AddCollisionHandler(this);
                wantsCollisions = true;
            }

            // Every power-up gets PreThrow before the primary's OnThrow, which receives the
            // adjusted start, direction and speed. This branch applies no force of its own.
            for (int i=0;i<activePowerUps.Count;++i)
            {
                activePowerUps[i].PreThrow(this);                
            }

            GameObject ballTrailPrefab = primaryPowerUp.GetBallTrailPrefab(trailPrefab);
			primaryPowerUp.OnThrow(this, startPt, dir, swipeVelocity, ballTrailPrefab);
            StartTrail(ballTrailPrefab);
        }

        GameManager.Instance.SetActiveBall(this);
        GameManager.Instance.PlaySound(primaryPowerUp.GetThrowSound(GetThrowSound()), 0.5f, EmitterChannel.Any, 0.0f, Mathf.Lerp(0.6f, 0.8f, vscale), false);
        GameManager.Instance.PlaySound(GetBumpSound(), 0.8f, EmitterChannel.Any, Random.Range(0.1f, 0.25f), Random.Range(0.7f, 1.0f), false);

        // Debug-only path that draws the swipe and traces the ball's path; both debug objects must
        // exist in the scene.
        if (SBGameController.debugLines) {
            debugWorldLine.lineRender.SetPosition(0, startPt);
            debugWorldLine.lineRender.SetPosition(1, endPt);
            debugWorldLine.lineRender.SetWidth(0, Mathf.InverseLerp(minFingerVelocity, maxFingerVelocity, swipeVelocity) / 6f);
            StartCoroutine("LineLoop");
        }
    }

    /// <summary>
    /// Replaces the current motion instead of adding to it: velocity and spin are zeroed, then
    /// forceVector is applied as an instant velocity change.
    /// </summary>
    public void ApplyBumperForce(Vector3 forceVector)
    {
        ball.angularVelocity = Vector3.zero;
        ball.velocity = Vector3.zero;
        ball.AddForce(forceVector, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Restarts the roll loop from the beginning, muted and at zero volume, so it is only heard
    /// once OnCollisionStay raises it.
    /// </summary>
    public void Show()
    {
        GameUtils.SetActiveRecursively(gameObject, true);
        ball.WakeUp();

        emitter.time = 0;
        emitter.pitch = 1f;
        emitter.volume = 0.0f;
        emitter.mute = true;
        emitter.Play();
    }

    /// <summary>
    /// Silent reset. Unlike Hide, it plays no sound, leaves the trail in place, skips PostThrow and
    /// the GameManager notification, leaves used untouched and never reloads.
    /// </summary>
    public void HideImmediate()
    {
        GameUtils.SetActiveRecursively(gameObject, false);
        thisTransform.position = Vector3.zero;
        EnablePhysics(false);

        emitter.Stop();
        emitter.mute = true;

        isWaiting = false;
        isRolling = false;
        isMagnetized = false;
        isStuck = false;
        timedOut = false;

        primaryPowerUp = null;
        activePowerUps.Clear();
    }

    public void DetachActiveTrail()
    {
        if (activeTrail == null)
            return;

        GameManager.Instance.DetachTrail(activeTrail);
        // A trail with a lifetime is ended 0.1 s after it would have faded; a trail without one is
        // ended at once.
        if (activeTrail.time > 0)
        {
            Invoke("DelayedHideTrail", activeTrail.time + 0.1f);
        }
        else
        {
            DelayedHideTrail();            
        }
    }

    private void DelayedHideTrail()
    {
        if (activeTrail != null)
        {
            GameManager.Instance.EndTrail(activeTrail);
            activeTrail = null;
        }
    }

    /// <summary>
    /// Ends the effects of a throw but leaves the ball itself visible and simulated.
    /// </summary>
    public void HideFX()
    {
        if (activeTrail != null)
        {
            GameManager.Instance.EndTrail(activeTrail);
            activeTrail = null;
        }

        GameManager.Instance.HideActiveBall(this);

        primaryPowerUp = null;
        activePowerUps.Clear();
    }

    /// <summary>
    /// Ends a throw. PostThrow runs on every active power-up before the list is cleared, and then
    /// the ball is either re-spawned or marked unused.
    /// </summary>
    public void Hide(bool playGutterSound = true, int pointsScored = 0)
    {
        if (playGutterSound)
        {
            GameManager.Instance.PlaySoundAt(thisTransform.position, GetBumpSound(), 0.1f, EmitterChannel.Any, 0.0f, Random.Range(0.4f, 0.7f), false);
        }

        if (activeTrail != null)
        {
            GameManager.Instance.EndTrail(activeTrail);
            activeTrail = null;
        }

        GameManager.Instance.HideActiveBall(this);

        GameUtils.SetActiveRecursively(gameObject, false);
        thisTransform.position = Vector3.zero;
        EnablePhysics(false);

        emitter.Stop();

        isWaiting = false;
        isRolling = false;
        isMagnetized = false;
        isStuck = false;
        timedOut = false;

        for (int i=0;i<activePowerUps.Count;++i)
        {
            activePowerUps[i].PostThrow(this);
        }

        primaryPowerUp = null;
        activePowerUps.Clear();

        // Spawned power-up balls are never reloaded; normal balls reload when GameManager asks.
        if (ballType == BallType.PowerupSpawn)
        {
            isUsed = false;
        }
        else if (GameManager.Instance.ShouldReloadBall())
        {
            ReloadBall();
        }
        else
        {
            isUsed = false;
        }
    }

    /// <summary>
    /// Puts the body to sleep now, so a finishing ball's settle check in Update can start on its
    /// next frame.
    /// </summary>
    public void ForceSleep()
    {
        ball.Sleep();
        sleepCheckTime = 0;
    }

    /// <summary>
    /// Re-enters the waiting state at GameManager's start position, then calls MoveBallToEnd.
    /// </summary>
    public void ReloadBall()
    {
        Init(GameManager.Instance.GetBallStartPos());
        GameManager.Instance.MoveBallToEnd(this);
    }

    public void MuteSounds()
    {
        emitter.mute = true;
    }

    /// <summary>
    /// Debug trace that appends the ball's position to the debug line every 0.015 s, up to 1000
    /// points.
    /// </summary>
    private IEnumerator LineLoop()
	{
        for (int i=0; i<1000; i++) {
        ballLineRenderer.lineRenderer.SetVertexCount(i+1);
        ballLineRenderer.lineRenderer.SetPosition(i, transform.position);
        yield return new WaitForSeconds(0.015f); //Increase wait for less points per line, more variation.
        if (!isRolling) // stops line iteration when the ball isn't rolling. No need to count to 1000 every time
            StopCoroutine("LineLoop");
        }
	}
	
    private void Update()
    {
        // A waiting ball stays silent and skips every other check.
        if (isWaiting)
        {
            emitter.volume = 0.0f;
            emitter.mute = true;
            return;
        }

        // The first sleeping frame while finishing sets a 0.75 s deadline; for example, a ball
        // asleep at t = 10 is hidden on the first sleeping frame after 10.75. isStuck is not
        // cleared if the ball wakes again.
        if (isFinishing && ball.IsSleeping())
        {
            if (isStuck)
            {
                if (Time.time > autoHideTime)
                {
                    Hide(true);
                }
            }
            else
            {
                isStuck = true;
                autoHideTime = Time.time + 0.75f;
            }

            return;
        }

        if (isRolling && !timedOut)
        {
            var vel = ball.velocity;
            // Rolls the ball off when the 4 s deadline passes, or when its motion points back
            // against the default throw direction (dot below -0.1). A ball at rest normalises to
            // zero and gives a dot of 0, so it never trips the reversal test.
            if (Time.time > tableTimeOutTime || Vector3.Dot(vel.normalized, GameManager.Instance.GetDefaultThrowVector()) < -0.1f)
            {
                StartCoroutine(RollOffTheTable(rollOffSecs));
                timedOut = true;
            }
        }

        if (isMagnetized)
        {
            if (Time.time > targetTimeOut)
            {
                // 0.5 s after capture the ball stops rolling, which ends tilt, the time-out check
                // and any roll-off.
                isRolling = false;
            }
        }
    }

    private void FixedUpdate() 
    {
        // Tilt applies only while rolling and not magnetised, and only when there is no primary
        // power-up or the primary power-up allows tilt.
        if (isRolling && !isMagnetized && ((primaryPowerUp == null) || primaryPowerUp.isTiltEnabled))
        {
            Tilt();
        }
    }

    /// <summary>
    /// Pushes the ball with a continuous force from the shared tilt input. For example, z = -0.5
    /// becomes 0.3 and z = 0.5 becomes -0.5; with x = 0 the first gives a force of 0.3 × 18 = 5.4
    /// along z, doubled on low-end devices.
    /// </summary>
    private void Tilt()
    {
        tilt.x = GameManager.tilt.x;
        tilt.z = GameManager.tilt.z;

        if (tilt.z < 0.0f) {
            tilt.z *= -globalTiltForwardScalar;
        } else {
            tilt.z *= -globalTiltBackwardScalar; 
        }

        if (tilt.x != 0f || tilt.z != 0f)
        {
            tiltVelocity = globalTiltForce;
            if (QualityManager.isLowEndDevice)
                rigidbody.AddForce(tilt * tiltVelocity * 2f);
            else
                rigidbody.AddForce(tilt * tiltVelocity);
        }
    }

    /// <summary>
    /// Pushes along z toward tableStartPos.z with a force ramping from 0 to 2 over 2 s (1 at one
    /// second). It runs until isRolling is cleared by layer-9 contact or magnet capture, then
    /// reports a flubbed ball. A ball already at that z gets a zero vector and no push.
    /// </summary>
    private IEnumerator RollOffTheTable(float timeSecs)
    {
        Vector3 offTablePos = ball.position;
        offTablePos.z = tableStartPos.z;
        Vector3 vec = (offTablePos - ball.position).normalized;

        float rampTime = 0;

        while (isRolling)
        {
            rampTime += Time.deltaTime;
            ball.AddForce(vec * (2f * Mathf.Clamp01(rampTime * 0.5f)) );
            yield return 0;
        }

        GameManager.Instance.TrackFlubbedBall();
    }

    private void OnCollisionStay()
    {
        // Roll volume follows squared speed from 0.01 to 4, so a speed of 1 gives about 0.25. Only
        // plain balls in play make this sound.
        if (ballType == BallType.Ball && GameManager.IsSoundEnabled())
        {
            if (isRolling || isFinishing)
            {
                emitter.mute = false;
                emitter.volume = Mathf.InverseLerp(0.01f, 4f, ball.velocity.sqrMagnitude);
            }
        }
    }

    private void OnCollisionExit()
    {
        // Leaving any contact silences the roll until the next OnCollisionStay.
        emitter.mute = true;
        emitter.volume = 0.0f;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Any contact with layer 9 ends rolling and starts finishing. A relative speed above about
        // 1.41 (squared speed above 2) also plays a bump.
        if (collision.gameObject.layer == 9)
        {
            isRolling = false;
            isFinishing = true;

            if (collision.relativeVelocity.sqrMagnitude > 2.0f)
            {
                GameManager.Instance.PlaySoundAt(thisTransform.position, GetBumpSound(), 0.1f, EmitterChannel.Any, 0.0f, Random.Range(0.6f, 0.9f), false);
            }
        }
    }
}
