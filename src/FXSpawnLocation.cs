using UnityEngine;

/// <summary>
/// Places the object once at startup, then removes itself.
/// </summary>
public class FXSpawnLocation : MonoBehaviour
{
    // config params
    public bool useLocalPosition = false;
    public Vector3 spawnPosition = Vector3.zero;

    void Awake()
    {
        if (useLocalPosition)
        {
            transform.localPosition = spawnPosition;
        }
        else
        {
            // World mode ignores the parent, so the object lands at the same spot however it is
            // parented.
            transform.position = spawnPosition;
        }

        // helper script that is not used at runtime
        Destroy(this);
    }
}
