/*
 * Scoring cups and small structs that bundle effect objects and event data. Each Hole gets its id
 * from SetHoleId and follows GameManager.OnChangeBonusHole to show or clear its bonus marker. When
 * a ball enters the trigger, the cup bonus, the ball's power-up bonus and its lane bonus are
 * merged. Listeners then get OnHoleTriggered, a score sound and effects play, and the ball is
 * hidden. Magnet holes also run a per-frame coroutine that pulls in the current magnet ball once
 * it is near.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public struct EventParms
{
    public int hole;
    public BonusFlags flags;

    public EventParms(int _hole, BonusFlags _flags)
    {
        hole = _hole;
        flags = _flags;
    }
}

public struct Trail
{
    public GameObject prefab;
    public TrailRenderer trail;
    public ParticleSystem[] particles;

    public Trail(GameObject _prefab, TrailRenderer _trail, ParticleSystem[] _particles)
    {
        prefab = _prefab;
        trail = _trail;
        particles = _particles;
    }
}

public struct Bonus
{
    public GameObject prefab;
    public BonusFX bonusFX;
    public ParticleSystem[] particles;

    public Bonus(GameObject _prefab, BonusFX _bonusFX, ParticleSystem[] _particles)
    {
        prefab = _prefab;
        bonusFX = _bonusFX;
        particles = _particles;
    }
}

/// <summary>
/// The constructor turns off emission on each legacy emitter passed in; a null array is allowed.
/// </summary>
public struct FX
{
    public GameObject prefab;
    public GameObject go;
    public ParticleSystem[] particles;
    public ParticleEmitter[] emitters;

    public FX(GameObject _prefab, GameObject _go, ParticleSystem[] _particles, ParticleEmitter[] _emitters)
    {
        prefab = _prefab;
        go = _go;
        particles = _particles;
        emitters = _emitters;
        if (emitters != null)
        {
            for (int i = 0; i < emitters.Length; ++i)
            {
                emitters[i].emit = false;
            }
        }
    }
}

public class Hole : MonoBehaviour
{
    #region Events
    public delegate int HoleTriggeredEventHandler(int hole, int points, BallType ballType, 
        bool wasThrownDuringBonus, BonusFlags overrideFlags, BonusFlags laneFlags, BonusFlags powerUpFlags,
        List<PowerUpType> activePowerUps);
    /// <summary>
    /// Static, so one subscription receives every hole; the hole id tells them apart. The handler's
    /// int result is not read here.
    /// </summary>
    public static event HoleTriggeredEventHandler OnHoleTriggered;
    #endregion

    public int points = 0;
    public bool isMagnetHole = false;
    public bool shakeCamera = false;

    [HideInInspector]
    public GameObject defaultBonusPrefab;
    [HideInInspector]
    public GameObject defaultScoreFXPrefab;
    [HideInInspector]
    public GameObject bonus2xScoreFXPrefab;
    [HideInInspector]
    public GameObject bonus3xScoreFXPrefab;
    [HideInInspector]
    public GameObject bonus4xScoreFXPrefab;
    [HideInInspector]
    public GameObject bonus6xScoreFXPrefab;
    [HideInInspector]
    public GameObject bonus8xScoreFXPrefab;
    [HideInInspector]
    public GameObject bonus9xScoreFXPrefab;
    [HideInInspector]
    public GameObject bonus12xScoreFXPrefab;
    [HideInInspector]
    public GameObject bonus16xScoreFXPrefab;
    [HideInInspector]
    public GameObject bonusBallScoreFXPrefab;

    [HideInInspector]
    public AudioClip bonus2xScoreSound;
    [HideInInspector]
    public AudioClip bonus3xScoreSound;
    [HideInInspector]
    public AudioClip bonus4xScoreSound;
    [HideInInspector]
    public AudioClip bonusBallScoreSound;

    /// <summary>
    /// Starts as five empty slots; picking a null clip plays nothing unless a bonus clip replaces
    /// it.
    /// </summary>
    [HideInInspector]
    public AudioClip[] defaultScoreSounds = new AudioClip[5];

    public float fxHeight = 0.1f;
    public float bonusHeight = 0.25f;

    public bool spawnFxAtImpact = false;
    public bool spawnFxAsChild = false;

    public bool allowBonuses = true;

    public GameObject notifyWhenHit;
    public bool disableWhenHit = false;

    private Transform thisTransform;
    /// <summary>
    /// Stays -1 until SetHoleId. A broadcast of -1 means clear all holes, so an unassigned hole
    /// reacts only to that.
    /// </summary>
    private int hole = -1;
    private int lastSoundIdx = -1;
    /// <summary>
    /// None when no bonus is shown; read when a ball scores.
    /// </summary>
    private BonusFlags activeBonus;
    private BonusFX bonusFX;
    private GameObject magnetHoleFX;

    private void Awake()
    {
        thisTransform = transform;
        hole = -1;
    }

    private void OnEnable()
    {
        GameManager.OnChangeBonusHole += OnChangeBonusHole;
        // A hole that disabled its collider on a hit becomes hittable again whenever it is
        // enabled.
        if (disableWhenHit)
        {
            collider.enabled = true;
        }        
    }

    private void OnDisable()
    {
        GameManager.OnChangeBonusHole -= OnChangeBonusHole;
    }

    public void SetHoleId(int id)
    {
        hole = id;
    }

    public int GetHoleId()
    {
        return hole;
    }

    /// <summary>
    /// An id of -1 clears every hole, and any other id is ignored unless it matches this hole. The
    /// old marker is removed before the new one starts, so a hole has at most one.
    /// </summary>
    private void OnChangeBonusHole(int _hole, BonusFlags flags)
    {
        if (_hole == -1)
        {
            // Always turn off bonus
            DisableBonusObject();
            return;
        }
        else if (_hole != hole)
        {
            return;
        }

        // Turn off preexisting bonus
        DisableBonusObject();

        // Determine the bonus to use
        GameObject requestedBonus = defaultBonusPrefab;
        activeBonus = flags;

        // Always spawn a bonus
        if (requestedBonus != null)
        {
            Vector3 pos = thisTransform.position + thisTransform.up * bonusHeight;
            bonusFX = GameManager.Instance.StartBonus(requestedBonus, pos, flags);
        }
    }

    private void DisableBonusObject()
    {
        activeBonus = BonusFlags.None;
        if (bonusFX != null)
        {
            bonusFX.Hide();
            bonusFX = null;
        }
    }

    /// <summary>
    /// Drops the display-only flags, then maps the exact cup and lane pair to the prefab for their
    /// product: Bonus3x with BonusLane4x gives the 12x prefab. A lane bonus alone uses the
    /// same-factor prefab, and every other value, None included, gives null.
    /// </summary>
    GameObject GetPrefabForBonusFlags(BonusFlags flags)
    {
        flags &= ~(BonusFlags.ShakeCamera | BonusFlags.ShowStars);
        switch (flags)
        {
            case BonusFlags.Bonus2x:
                return bonus2xScoreFXPrefab;
            case BonusFlags.Bonus3x:
                return bonus3xScoreFXPrefab;
            case BonusFlags.Bonus4x:
            case BonusFlags.Bonus2x | BonusFlags.BonusLane2x:
                return bonus4xScoreFXPrefab;
            case BonusFlags.Bonus3x | BonusFlags.BonusLane2x:
            case BonusFlags.Bonus2x | BonusFlags.BonusLane3x:
                return bonus6xScoreFXPrefab;
            case BonusFlags.Bonus4x | BonusFlags.BonusLane2x:
            case BonusFlags.Bonus2x | BonusFlags.BonusLane4x:
                return bonus8xScoreFXPrefab;
            case BonusFlags.Bonus3x | BonusFlags.BonusLane3x:
                return bonus9xScoreFXPrefab;
            case BonusFlags.Bonus4x | BonusFlags.BonusLane3x:
            case BonusFlags.Bonus3x | BonusFlags.BonusLane4x:
                return bonus12xScoreFXPrefab;
            case BonusFlags.Bonus4x | BonusFlags.BonusLane4x:
                return bonus16xScoreFXPrefab;
            
            case BonusFlags.BonusLane2x:
                return bonus2xScoreFXPrefab;
            case BonusFlags.BonusLane3x:
                return bonus3xScoreFXPrefab;
            case BonusFlags.BonusLane4x:
                return bonus4xScoreFXPrefab;
        }

        return null;
    }

    private void OnTriggerEnter(Collider other)
    {
        Ball ball = other.GetComponent<Ball>();
        BonusFlags flags = activeBonus;
        if (ball.IsHidden())
        {
            // Ball is already going through hiding, ignore it.
            return;
        }
        if (ball.IsWaiting())
        {
            // Ball is waiting for bonus board to report score, ignore it.
            return;
        }

        BonusFlags powerUpFlags = ball.GetPowerUpCupBonus();
        BonusFlags laneFlags = ball.GetLaneBonus();

        // Override bonus flags
        BonusFlags overrideFlags = flags;
        // The power-up bonus replaces the hole's only when its cup bits form the larger number.
        if ((powerUpFlags & BonusFlags.AnyCupBonus) > (flags & BonusFlags.AnyCupBonus))
        {
            overrideFlags = powerUpFlags;
        }

        if (OnHoleTriggered != null)
        {
            // ShakeCamera comes from the inspector setting and ShowStars appears whenever the hole
            // itself had a bonus.
            BonusFlags eventFlags = BonusFlags.None;
            if (shakeCamera)
            {
                eventFlags |= BonusFlags.ShakeCamera;
            }
            if ((flags & BonusFlags.AnyBonus) != 0)
            {
                eventFlags |= BonusFlags.ShowStars;
            }

            if (powerUpFlags != BonusFlags.None && (flags & BonusFlags.AnyCupBonus) != 0)
            {
                // Override animation determined by cup
                if ((powerUpFlags & BonusFlags.AnyCupBonus) > (flags & BonusFlags.AnyCupBonus))
                {
                    eventFlags |= powerUpFlags;
                }
                else
                {
                    eventFlags |= flags;
                }
                // Other powerup only animates lane
                powerUpFlags = BonusFlags.None;
            }
            else
            {
                eventFlags |= flags;
            }

            OnHoleTriggered(hole, points, ball.ballType, ball.bonusBall, eventFlags, laneFlags, powerUpFlags, ball.activePowerUpTypes);
        }

        // Play the sound
        AudioClip soundClip = null;
        AudioClip bonusClip = null;
        if (defaultScoreSounds.Length > 0)
        {
            // Redraws until the pick differs from the previous one. lastSoundIdx is stored only
            // when there are several clips, so with one clip it stays -1 and the loop ends at
            // once.
            int index = Random.Range(0, defaultScoreSounds.Length);
            while (index == lastSoundIdx)
            {
                index = Random.Range(0, defaultScoreSounds.Length);
            }
            if (defaultScoreSounds.Length > 1)
            {
                lastSoundIdx = index;
            }
            soundClip = defaultScoreSounds[index];
        }

        // Determine the score FX to use
        GameObject prefab = defaultScoreFXPrefab;
        GameObject fxPrefab = null;
        // Matched exactly against overrideFlags. A cup 2x, 3x or 4x takes its bonus sound and a
        // combined cup and lane prefab, so Bonus2x with BonusLane3x gives 6x. A bonus ball uses
        // its own prefab plus a lane prefab, and None keeps the default with a lane prefab. Any
        // other value keeps the default prefab and sound.
        switch (overrideFlags)
        {
            case BonusFlags.None:
                {
                    // Lane override graphic
                    fxPrefab = GetPrefabForBonusFlags(laneFlags);
                }
                break;
            case BonusFlags.Bonus2x:
                {
                    bonusClip = bonus2xScoreSound;
                    prefab = GetPrefabForBonusFlags(BonusFlags.Bonus2x | laneFlags);
                }
                break;
            case BonusFlags.Bonus3x:
                {
                    bonusClip = bonus3xScoreSound;
                    prefab = GetPrefabForBonusFlags(BonusFlags.Bonus3x | laneFlags);
                }
                break;
            case BonusFlags.Bonus4x:
                {
                    bonusClip = bonus4xScoreSound;
                    prefab = GetPrefabForBonusFlags(BonusFlags.Bonus4x | laneFlags);
                }
                break;
            case BonusFlags.BonusBall:
                {
                    bonusClip = bonusBallScoreSound;
                    prefab = bonusBallScoreFXPrefab;
                    fxPrefab = GetPrefabForBonusFlags(laneFlags);
                }
                break;
        }

        // Override the sound file
        if (bonusClip != null)
        {
            soundClip = bonusClip;
        }

        // Play sound
        if (soundClip != null)
        {
            GameManager.Instance.PlaySound(soundClip, 0.5f, EmitterChannel.Any, 0f, 1f, false);
        }

        // Spawn FX
        if (prefab != null)
        {
            // Placed fxHeight above the cup or at the ball's position, and parented to the hole
            // only when spawnFxAsChild is set.
            Vector3 pos = thisTransform.position + thisTransform.up * fxHeight;
            if (spawnFxAtImpact)
            {
                pos = other.transform.position;
            }
            GameManager.Instance.StartFX(prefab, pos, thisTransform.rotation, (spawnFxAsChild ? thisTransform : null), 2f);
        }
        // Spawn FX
        if (fxPrefab != null)
        {
            Vector3 pos = thisTransform.position + thisTransform.up * fxHeight;
            if (spawnFxAtImpact)
            {
                pos = other.transform.position;
            }
            GameManager.Instance.StartFX(fxPrefab, pos, thisTransform.rotation, (spawnFxAsChild ? thisTransform : null), 2f);
        }

        // Turned back on by OnEnable or ReenableCollider.
        if (disableWhenHit)
        {
            collider.enabled = false;
        }

        // Notify
        if(notifyWhenHit != null)
        {
            notifyWhenHit.SendMessage("OnNotify", gameObject, SendMessageOptions.DontRequireReceiver);
        }

        // Ball specific settings
        if (flags == BonusFlags.BonusBall)
        {
            // Tested on the hole's own flags, not the override, so only a hole showing the
            // bonus-ball marker awards a free ball.
            GameManager.Instance.IncrementFreeBallCount();
        }
        else if ((flags & BonusFlags.AnyCupBonus) != 0 && ball.IsPowerUpActive(PowerUpType.SweetShot))
        {
            GameManager.GetGDK().Analytics_SweetShotCupSuccess();
        }

        // Cleanup magnet state
        if (ball.IsMagnetBall() && GameManager.Instance.GetMagnetBall() == ball)
        {
            // Only the registered magnet ball clears the magnet holes and its registration.
            GameManager.Instance.ClearTheMagnetHoles();
            GameManager.Instance.SetMagnetBall(null);
        }
        // Prevent further trigger events on the ball
        ball.Hide(true, 0);
    }

    /// <summary>
    /// Does nothing unless isMagnetHole. The effect starts only while none is held, but every call
    /// starts another attraction coroutine.
    /// </summary>
    public void ActivateMagnetHole(GameObject fxPrefab, AudioClip soundFxClip, float attractDistance, float attractVelocity)
    {
        if (isMagnetHole)
        {
            // Activate hole
            Vector3 pos = thisTransform.position + thisTransform.up * fxHeight;
            if (magnetHoleFX == null && fxPrefab != null)
            {
                magnetHoleFX = GameManager.Instance.StartFX(fxPrefab, pos, thisTransform.rotation, null, 0f);
            }
            StartCoroutine(AttractTheBall(pos, soundFxClip, attractDistance, attractVelocity));
        }
    }

    /// <summary>
    /// Polls the current magnet ball each frame while it exists and is active. Once in range it
    /// plays the sound, gives the ball a target point and speed, and ends.
    /// </summary>
    private IEnumerator AttractTheBall(Vector3 attractPos, AudioClip soundFxClip, float attractDistance, float attractVelocity)
    {
        Ball ball = GameManager.Instance.GetMagnetBall();
        while (ball != null && ball.IsStillActive())
        {
            if (ball.IsWaiting())
            {
                yield return 0;
            }
            float distSqr = (attractPos - ball.transform.position).sqrMagnitude;
            if (distSqr < attractDistance)
            {
                // Attract!
                GameManager.Instance.PlaySound(soundFxClip, 0.8f, EmitterChannel.Any, 0f, 1f, false);
                ball.SetTargetPoint(attractPos, attractVelocity);
                break;
            }
            yield return 0;
        }
    }

    /// <summary>
    /// Stopping every coroutine here cancels any attraction still waiting.
    /// </summary>
    public void DeactivateMagnetHole()
    {
        if (magnetHoleFX !=  null)
        {
            GameManager.Instance.EndFX(magnetHoleFX);
            magnetHoleFX = null;
        }

        StopAllCoroutines();
    }

    public void ReenableCollider()
    {
        if (disableWhenHit)
        {
            collider.enabled = true;
        }
    }
}
