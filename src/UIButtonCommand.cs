/*
 * On click, plays the optional sound and sends OnCommand with commandId to the target. When
 * includeChildren is set, it sends to the target and each of its active descendants.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Button Command")]
public class UIButtonCommand : MonoBehaviour {
	public GameObject commandTarget;
	public Command commandId;
	public bool includeChildren;
	public AudioClip soundClip;
	string commandStr = "OnCommand";

	void OnClick () {
		if (enabled) Send();
	}
	
	/// <summary>
	/// Notify the specified object of the click event.
	/// </summary>
	
	void Send () {
		// Command.None sends nothing and plays no sound.
		if(commandId == Command.None) {
			return;
		}
		
		// Without a target, GameManager's object is used and kept for later clicks.
		if(commandTarget == null) {
			commandTarget = GameManager.Instance.gameObject;
		}
		
		if (soundClip != null) 
			NGUITools.PlaySound(soundClip);
					
		if (includeChildren) {
			Transform[] transforms = commandTarget.GetComponentsInChildren<Transform>();
			for (int i = 0, imax = transforms.Length; i < imax; ++i) {
				Transform t = transforms[i];
				t.gameObject.SendMessage(commandStr, commandId, SendMessageOptions.DontRequireReceiver);
			}
		} else {
			commandTarget.SendMessage(commandStr, commandId, SendMessageOptions.DontRequireReceiver);
		}		
	}
}
