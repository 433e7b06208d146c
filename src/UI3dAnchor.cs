/*
 * Keeps this UI object over a world-space target. Each frame the target's viewport position, from
 * the camera that draws its layer, is mapped into the UI camera's world space, then floored to
 * whole local units with z set to 0.
 */
using UnityEngine;

public class UI3dAnchor : MonoBehaviour {
	public Transform target;
	Camera gameCamera;
	Camera uiCamera;
	
	void Awake () {
		if(target == null) {
			Destroy(this);
			return;
		}
		
		gameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
		uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}
	
	void Update () {
		Vector3 pos = gameCamera.WorldToViewportPoint(target.position);
		transform.position = uiCamera.ViewportToWorldPoint(pos);
		
		// Floor local values to keep them pixel aligned
		pos = transform.localPosition;
		pos.x = Mathf.FloorToInt(pos.x);
		pos.y = Mathf.FloorToInt(pos.y);
		pos.z = 0f;
		transform.localPosition = pos;
	}
}
