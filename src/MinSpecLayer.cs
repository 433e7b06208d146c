/*
 * Holds two public integers, layer and minDevice (default 3); Awake does nothing.
 */
using UnityEngine;
using Cymetec.GDK;

public class MinSpecLayer : MonoBehaviour {

    public int layer;
    public int minDevice = 3;

    private void Awake()
    {
    }

}
