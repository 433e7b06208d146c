/*
 * Spawns extra free balls fanned around a ball's direction when it hits a surface roughly facing
 * the ramp normal, with a themed material and trail for each, plus an effect and a sound.
 * OnCollision puts the spawned balls and the original into clusterBalls, which IgnoreCollision
 * walks both at once and again when ReEnableCollision fires a quarter second later, so the list
 * has to hold the same balls until then.
 */
using UnityEngine;

/*
** Cluster Ball power up, exactly the same as Multi-Ball but with flair!
*/
public class ClusterBall : PowerUp {
	public GameObject clusterExplosionPrefab;
	public AudioClip clusterExplosionSound;

	public int numAdditionalBalls = 3;
	public float directionVariance = 0.02f;	// width in percentage (1% is approx. 6px at current screen resolution)
	public float deltaWidth = 600f; // width of original ball path in pixels
	public Material[] clusterBallMaterials = new Material[0];
	public GameObject[] clusterBallTrailPrefabs = new GameObject[0];

	/// <summary>
	/// Copied into numAdditionalBalls at the start of every collision, so it overrides any value
	/// set on the instance.
	/// </summary>
	public static int globalNumClusterBalls = 3;

	float minLaunchForce = 3.5f;
	float maxLaunchForce = 5.5f;

	BetterList<Ball> clusterBalls = new BetterList<Ball>();
	Vector3 rampNormal = new Vector3(0f, 0.573f, -0.819f);

	private int maxVariations = 3;

	void Awake() {
		// Materials and trails are picked as idx modulo this count, so it is the shorter array's
		// length to keep both indexes in range.
		maxVariations = Mathf.Min(clusterBallMaterials.Length, clusterBallTrailPrefabs.Length);
	}

	public override bool OnCollision(Ball ball, ContactPoint contact) {
		numAdditionalBalls = globalNumClusterBalls;
		float dot = Vector3.Dot(rampNormal, contact.normal);

		// A dot product above 0.9 means the contact normal is within about 26 degrees of the ramp
		// normal; any other hit returns false and spawns nothing.
		if(dot > 0.9f) {
			if(clusterExplosionPrefab != null) {
				GameManager.Instance.StartFX(clusterExplosionPrefab, ball.transform.position, Quaternion.identity, null, 2.0f);
			}

			if(clusterExplosionSound != null) {
				GameManager.Instance.PlaySound(clusterExplosionSound, 0.8f);
			}

			clusterBalls.Clear();
			Vector3 throwVector = ball.rigidbody.velocity.normalized;

			// Spawn the cluster balls
			for(int i=0; i<numAdditionalBalls; i++) {
				Ball additionalBall = GameManager.Instance.FindFreeBall();
				clusterBalls.Add(additionalBall);
				LaunchClusterBall(i, additionalBall, ball.transform, throwVector);
			}

			clusterBalls.Add(ball);

			IgnoreCollision(true);
			Invoke("ReEnableCollision", 0.25f);
			return true;
		}

		return false;
	}

	void IgnoreCollision(bool ignore) {
		for(int i=0; i<clusterBalls.Count; i++)
			for(int j=0; j<clusterBalls.Count; j++)
				if(i != j) Physics.IgnoreCollision(clusterBalls[i].collider, clusterBalls[j].collider, ignore);
	}

	void ReEnableCollision() {
		IgnoreCollision(false);
	}

	void LaunchClusterBall(int idx, Ball clusterBall, Transform origin, Vector3 velocity) {
		Vector3 pos = origin.position + velocity*1.0f;
		// With the defaults, 600 * 0.02 * 0.01 gives 0.12, so the aim point one unit ahead of the
		// ball is shifted by up to 0.12 in x.
		float dw = (deltaWidth*directionVariance*0.01f);	// convert to percentage
		pos.x += Random.Range(-dw, dw);

		Vector3 throwVector = (pos - origin.position).normalized;

		clusterBall.SetMaterial(clusterBallMaterials[idx % maxVariations]);
		clusterBall.ThrowBall(origin.position, Vector3.zero, throwVector, Random.Range(minLaunchForce, maxLaunchForce), 0f, 0f, clusterBallTrailPrefabs[idx % maxVariations], defaultPowerUpType, BallType.PowerupSpawn);
	}

}
