/*
 * At Awake, finds two quality levels by case-insensitive name and flags screens at most 320 wide
 * or 480 tall as low-end in a static field. It applies the low-end level when the device is
 * flagged or low-end is forced, and the regular level otherwise. A level whose name is missing
 * logs a warning, and Unity's current level is kept.
 */
using UnityEngine;
using Cymetec.GDK;
using Logger = Cymetec.GDK.Logger;

public class QualityManager : MonoBehaviour {

    public static bool isLowEndDevice = false;

    public bool forceLowEndDevice = false;
    public string regularQualityLevel = "Fast";
    public string lowEndQualityLevel = "Fastest";
    
    private void Awake()
    {
        var levels = QualitySettings.names;
        int normalLevel = -1, lowEndLevel = -1;
        // If names repeat, the last match wins, and one name can fill both indices.
        for (int i = 0; i < levels.Length; i++)
        {
            if (string.Compare(levels[i], regularQualityLevel, true) == 0)
            {
                normalLevel = i;
            }
            if (string.Compare(levels[i], lowEndQualityLevel, true) == 0)
            {
                lowEndLevel = i;
            }
        }

        if (normalLevel<0) Logger.LogWarning("> Warning: Regular quality level isn't available: " + regularQualityLevel);
        if (lowEndLevel<0) Logger.LogWarning("> Warning: Low end quality level isn't available: " + lowEndQualityLevel);
        
        // Set isLowEndDevice
        isLowEndDevice = (Screen.width <= 320) || (Screen.height <= 480);
        
        // Set quality settings
        if ((forceLowEndDevice || isLowEndDevice) && lowEndLevel>=0)
        {
            QualitySettings.SetQualityLevel(lowEndLevel);
            Logger.Log("> Quality Level set to: " + lowEndQualityLevel + " (LowEnd)");
        }
        else
        {
            // A flagged device with no low-end level still lands here but skips the regular level.
            // For example, width 320 with no matching name keeps the current level.
            if ( !isLowEndDevice && normalLevel>=0 )
            {
                QualitySettings.SetQualityLevel(normalLevel);
                Logger.Log("> Quality Level set to: " + regularQualityLevel + " (Regular)");
            }
            else
            {
                Logger.Log("> Quality Level *Defaulted* to: " + levels[QualitySettings.GetQualityLevel()]); 
            }
        }
    }
}  // QualityManager
