/*
 * On a hit roughly facing the ramp normal, splits a ball in two. The original is pushed along one
 * side of its path, and a free ball is thrown along the other side at the same speed. An effect
 * and a sound play, and the two balls ignore collisions with each other for a quarter second.
 */
using UnityEngine;

/*
** Multi Ball power up special action
*/
public class MultiBall : PowerUp {
	public GameObject multiExplosionPrefab;
	public AudioClip multiExplosionSound;

	public float directionVariance = 0.02f;	// width in percentage (1% is approx. 6px at current screen resolution)
	public float deltaWidth = 600f;	// width of original ball path in pixels

	BetterList<Ball> multiBalls = new BetterList<Ball>();
	Vector3 rampNormal = new Vector3(0f, 0.573f, -0.819f);

	public override bool OnCollision(Ball ball, ContactPoint contact) {
		if(Vector3.Dot(rampNormal, contact.normal) > 0.9f) {
			if(multiExplosionPrefab != null) {
				GameManager.Instance.StartFX(multiExplosionPrefab, ball.transform.position, Quaternion.identity, null, 2.0f);
			}

			if(multiExplosionSound != null) {
				GameManager.Instance.PlaySound(multiExplosionSound, 0.8f);
			}

			multiBalls.Clear();
			// Order matters: LaunchMultiBalls treats index 0 as the original ball and index 1 as
			// the new one.
			multiBalls.Add(ball);
			multiBalls.Add(GameManager.Instance.FindFreeBall());
			LaunchMultiBalls(ball.transform.position, ball.rigidbody.velocity.normalized, ball.rigidbody.velocity.magnitude);

			IgnoreCollision(true);
			Invoke("ReEnableCollision", 0.25f);
			return true;
		}

		return false;
	}

	void IgnoreCollision(bool ignore) {
		for(int i=0; i<multiBalls.Count; i++)
			for(int j=0; j<multiBalls.Count; j++)
				if(i != j) Physics.IgnoreCollision(multiBalls[i].collider, multiBalls[j].collider, ignore);
	}

	void ReEnableCollision() {
		IgnoreCollision(false);
	}

	void LaunchMultiBalls(Vector3 origin, Vector3 throwVector, float throwVelocity) {
		Vector3 pos = origin + throwVector*1.0f;
		// The defaults give 600 * 0.02 * 0.01 = 0.12, so the aim points one unit ahead sit 0.12
		// left and right in x and spread the two balls evenly.
		Vector3 dw = new Vector3(deltaWidth*directionVariance*0.01f, 0f, 0f);	// convert to percentage

		Vector3 throwVector1 = (pos - dw - origin).normalized;
		Vector3 throwVector2 = (pos + dw - origin).normalized;

		multiBalls[0].ApplyBumperForce(throwVector1*throwVelocity);
		multiBalls[1].ThrowBall(origin, Vector3.zero, throwVector2, throwVelocity, 0f, 0f, ballTrailPrefab, defaultPowerUpType, BallType.PowerupSpawn);
	}

}
