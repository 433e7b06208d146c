/*
 * Logs a warning with the object's name and the time on every enable and disable.
 */
using UnityEngine;

public class UIActiveDebug : MonoBehaviour {
    void OnEnable() {
        Debug.LogWarning(name + " ENABLED : " + Time.time);
    }

    void OnDisable() {
        Debug.LogWarning(name + " DISABLED : " + Time.time);
    }
}
