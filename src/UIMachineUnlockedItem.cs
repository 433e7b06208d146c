/*
 * Fades a panel in while the selected machine is available, unlocked and not secret outside
 * my-arcade mode, and out otherwise. Update calls Refresh each frame, but Refresh acts only when
 * the target alpha or the selected machine changes. It sets the alpha directly on enable.
 */
using UnityEngine;
using System.Collections;

public class UIMachineUnlockedItem : MonoBehaviour
{
    private UIPanelAlpha   panelAlpha;
    private float          lastTargetAlpha = -1f;
    private MachineId      lastMachine = MachineId.Unselected;

    void Awake()
    {
        this.panelAlpha = this.GetComponent<UIPanelAlpha>();

        // Starts fully visible until the forced Refresh in OnEnable sets the real alpha.
        this.panelAlpha.alpha = 1f;
    }

    void OnEnable()
    {
        lastTargetAlpha = -1f;
        lastMachine = MachineId.Unselected;

        Refresh(true);
    }

    void Update()
    {
        Refresh();
    }

    private void Refresh(bool force = false)
    {
        if (UIMachineSelectPanel.selected != null)
        {
            // For example, an unlocked non-secret machine gives 1, but the same machine in
            // my-arcade mode gives 0.
            float targetAlpha = (!UIMachineSelectPanel.isMyArcade && UIMachineSelectPanel.selected.IsAvailable() && UIMachineSelectPanel.selected.IsUnlocked() && !UIMachineSelectPanel.selected.IsSecret()) ? 1f : 0f;

            if (force || targetAlpha != lastTargetAlpha || lastMachine != UIMachineSelectPanel.selected.machineId)
            {
                lastTargetAlpha = targetAlpha;
                lastMachine = UIMachineSelectPanel.selected.machineId;

                StopAllCoroutines();

                if (force)
                {
                    panelAlpha.SetAlpha(targetAlpha);
                }
                else
                {
                    StartCoroutine(FadePanel(targetAlpha));
                }
            }
        }
    }

    private IEnumerator FadePanel(float toAlpha)
    {
        // Fades over 0.1 seconds of real time from whatever alpha is current, so an interrupted
        // fade resumes from where it stopped.
        float fromAlpha = panelAlpha.alpha;
        float fadeTime = 0.1f;
        
        float elapsedTime = 0f;
        float startTime = Time.realtimeSinceStartup;
        while (elapsedTime < fadeTime)
        {
            elapsedTime = Time.realtimeSinceStartup - startTime;

            float t = elapsedTime / fadeTime;

            panelAlpha.SetAlpha(Mathf.Clamp01(Mathf.Lerp(fromAlpha, toAlpha, t)));

            yield return 0;
        }

        panelAlpha.SetAlpha(toAlpha);
    }
}
