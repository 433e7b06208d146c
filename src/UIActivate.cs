/*
 * On Awake, activates every UIBasePanel and UIAutoEnablePanel GameObject under this one, inactive
 * ones included, so their own setup can run.
 */
using UnityEngine;

public class UIActivate : MonoBehaviour {
    void Awake() {
		UIBasePanel[] panels = GetComponentsInChildren<UIBasePanel>(true);
        for (int i = 0; i < panels.Length; ++i) {
            NGUITools.SetActiveSelf(panels[i].gameObject, true);
        }
		
		UIAutoEnablePanel[] enablePanels = GetComponentsInChildren<UIAutoEnablePanel>(true);
        for (int i = 0; i < enablePanels.Length; ++i) {
            NGUITools.SetActiveSelf(enablePanels[i].gameObject, true);
        }
    }
}
