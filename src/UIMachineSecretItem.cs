/*
 * Fades a panel in while the selected machine is available, still locked and secret, and out
 * otherwise. Update calls Refresh every frame, but Refresh acts only when the target alpha or the
 * selected machine changes. On enable it sets the alpha at once instead of fading.
 */
using UnityEngine;
using System.Collections;

public class UIMachineSecretItem : MonoBehaviour
{
    public float           fadeDelaySecs;

    private UIPanelAlpha   panelAlpha;
    private float          lastTargetAlpha = -1f;
    private MachineId      lastMachine = MachineId.Unselected;

    void Awake()
    {
        this.panelAlpha = this.GetComponent<UIPanelAlpha>();

        this.panelAlpha.alpha = 0f;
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
            float targetAlpha = (UIMachineSelectPanel.selected.IsAvailable() && !UIMachineSelectPanel.selected.IsUnlocked() && UIMachineSelectPanel.selected.IsSecret()) ? 1f : 0f;

            // A change of machine restarts the fade even when the target alpha stays the same.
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
        // Only fades in are delayed by fadeDelaySecs. WaitForSeconds counts scaled time, while the
        // fade itself counts real time.
        if (toAlpha == 1f)
        {
            if (fadeDelaySecs > 0)
            {
                yield return new WaitForSeconds(fadeDelaySecs);
            }
        }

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

        // The loop ends on the first frame past 0.1 seconds, so this sets the exact final alpha.
        panelAlpha.SetAlpha(toAlpha);
    }
}
