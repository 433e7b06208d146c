/*
 * Empty marker component: UIActivate activates any GameObject that carries it.
 */
using UnityEngine;

public class UIAutoEnablePanel : MonoBehaviour {

}
