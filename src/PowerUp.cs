/*
 * Holds a power-up's inspector data and the hooks the ball code calls through its life.
 * OnActivated saves the ball's current material and applies the power-up's own. OnDeactivated or
 * PostThrow restores that saved material and removes any BallWantsCollision component. Subclasses
 * override hooks such as OnActivated, OnCollision and PostThrow, and call the base version first
 * so the material bookkeeping in lastBallMaterial still runs.
 */
using UnityEngine;
using System.Collections.Generic;

/*
** Base class for shift powerups. Shared functionality belongs in the parent class.
*/
public class PowerUp : MonoBehaviour {
	public string displayName = "Display Name";
	public string description = "...";
	public PowerUpType powerUpType;
	public bool unlocked = true;
	public bool isPrimaryPowerUp;
	public bool isDeprecated;
	public bool isInventoryItem;
	public bool wantsCollisions;
	public bool isTiltEnabled = true;
	public BonusFlags powerUpBonus;
	public Color countColor = Color.red;
	public Color descriptionColor = Color.white;
	public Color highlightColor = new Color(0.99f, 0.85f, 0.7f, 1f);

	private int cachedInventoryCount = 0;
	public int count {
		get { return cachedInventoryCount; }
		set { cachedInventoryCount = value; }
	}

	private decimal cachedCost = 0m;
	public decimal cost {
		get { return cachedCost; }
		set { cachedCost = value; }
	}

	public GameObject ballTrailPrefab;
	public Material ballMaterial;
	public AudioClip powerUpSound;
	public AudioClip throwSound;

	protected Material lastBallMaterial;
	/// <summary>
	/// Filled with this power-up's own type in Start, and passed by subclasses to ThrowBall for
	/// balls they spawn, so it is empty before Start runs.
	/// </summary>
	protected List<PowerUpType> defaultPowerUpType = new List<PowerUpType>();

	#region MonoBehaviour implementation

	protected virtual void Start() {
		defaultPowerUpType.Add(powerUpType);
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Keeps only the cup flags of powerUpBonus; GetLaneBonus does the same with the lane flags.
	/// </summary>
	public BonusFlags GetCupBonus() {
		return (powerUpBonus & BonusFlags.AnyCupBonus);
	}

	public BonusFlags GetLaneBonus() {
		return (powerUpBonus & BonusFlags.AnyLaneBonus);
	}

	/// <summary>
	/// Returns the caller's default when no override is set; the trail and throw-sound getters
	/// follow the same rule.
	/// </summary>
	public Material GetBallMaterial(Material defaultMaterial) {
		if(ballMaterial == null) return defaultMaterial;
		return ballMaterial;
	}

	public GameObject GetBallTrailPrefab(GameObject defaultTrail) {
		if(ballTrailPrefab == null) return defaultTrail;
		return ballTrailPrefab;
	}

	public virtual AudioClip GetThrowSound(AudioClip defaultSound) {
		if(throwSound == null) return defaultSound;
		return throwSound;
	}

	public virtual void OnActivated(Ball ball) {
		if(powerUpSound != null) {
			GameManager.Instance.PlaySound(powerUpSound, 0.8f);
		}

		if(ball != null) {
			lastBallMaterial = ball.GetCurrentMaterial();

			if(ballMaterial != null) {
				ball.SetMaterial(ballMaterial);
			}
		}
	}

	/// <summary>
	/// Unlike OnActivated, this dereferences ball without a null check, so callers must pass a
	/// ball.
	/// </summary>
	public virtual void OnDeactivated(Ball ball) {
		// Outside of OnThrow, will be exiting without deactivation on PostThrow()
		if(lastBallMaterial != null) {
			ball.SetMaterial(lastBallMaterial);
			// Clearing the saved material after restoring makes a later PostThrow or OnDeactivated
			// in the same activation skip the restore.
			lastBallMaterial = null;
		}

		BallWantsCollision wantsCollisionComponent = ball.GetComponent<BallWantsCollision>();
		if(wantsCollisionComponent != null) {
			GameObject.Destroy(wantsCollisionComponent);
		}
	}

	public virtual void PreThrow(Ball ball) {

	}

	public virtual void OnThrow(Ball ball, Vector3 startPt, Vector3 throwVector, float throwVelocity, GameObject ballTrailPrefab) {
		ball.DoThrow(startPt, throwVector, throwVelocity);
	}

	public virtual bool WantsCollisions() {
		return wantsCollisions;
	}

	public virtual bool OnCollision(Ball ball, ContactPoint contact) {
		return false;
	}

	public virtual void PostThrow(Ball ball) {
		if(lastBallMaterial != null) {
			ball.SetMaterial(lastBallMaterial);
			lastBallMaterial = null;
		}

		BallWantsCollision wantsCollisionComponent = ball.GetComponent<BallWantsCollision>();
		if(wantsCollisionComponent != null) {
			GameObject.Destroy(wantsCollisionComponent);
		}
	}
	#endregion

}
