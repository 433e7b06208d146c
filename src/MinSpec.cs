/*
 * Destroys its own GameObject at Awake when QualityManager flags a low-end device.
 */
using UnityEngine;

public class MinSpec : MonoBehaviour
{    
	void Awake () {
        if (QualityManager.isLowEndDevice)
        {
            Destroy( gameObject );
        }
    }
}
