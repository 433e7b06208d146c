/*
 * Publishes unscaled time since startup to all shaders each frame as the global vector _RealTime.
 */
using UnityEngine;

public class UIRealTimeUpdate : MonoBehaviour 
{
	void Update () 
	{
		float t = Time.realtimeSinceStartup;
		// At t = 40 s the vector is (2, 40, 80, 120).
		Vector4 rtVec4 = new Vector4(t / 20f, t, t * 2f, t * 3f);
		Shader.SetGlobalVector("_RealTime", rtVec4);
	}
}
