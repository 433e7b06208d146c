/*
 * Static wrappers pass warnings and errors to Unity's console, but only in development builds or
 * when the release flag is set.
 */
using UnityEngine;

public class Log
{
    static bool enableReleaseLogging;
    public static void Print(object message) {
    }
    public static void Warning(object message) {
        // Outside development builds, these messages are dropped unless enableReleaseLogging is
        // true.
        if (enableReleaseLogging || Debug.isDebugBuild) {
            Debug.LogWarning(message);
        }
    }
    public static void Error(object message) {
        if (enableReleaseLogging || Debug.isDebugBuild) {
            Debug.LogError(message);
        }
    }
}
