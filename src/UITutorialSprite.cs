/*
 * Tags an object with a TutorialSprite id so the tutorial panel can find it.
 */
using UnityEngine;

public class UITutorialSprite : MonoBehaviour
{
	public TutorialSprite spriteId;
}
