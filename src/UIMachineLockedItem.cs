/*
 * Fades this panel to 1 while the selected machine is available, not unlocked and not secret, and
 * to 0 otherwise. Update checks every frame but starts a new fade only when the target alpha or
 * the selected machine changes. Enabling resets the cached values and sets the alpha at once,
 * without fading.
 */
using UnityEngine;
using System.Collections;

public class UIMachineLockedItem : MonoBehaviour
{
    public float fadeDelaySecs = 0.0f;

    private UIPanelAlpha panelAlpha;
    /// <summary>
    /// -1 never equals a target of 0 or 1, so the next Refresh always acts.
    /// </summary>
    private float lastTargetAlpha = -1f;
    private MachineId lastMachine = MachineId.Unselected;

    void Awake()
    {
        panelAlpha = GetComponent<UIPanelAlpha>();
        panelAlpha.alpha = 0.0f;
    }

    private void OnEnable()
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
            float targetAlpha = (UIMachineSelectPanel.selected.IsAvailable()
                                 && !UIMachineSelectPanel.selected.IsUnlocked()
                                 && !UIMachineSelectPanel.selected.IsSecret())
                                ? 1f
                                : 0f;

            // A change of machine restarts the fade even when the target stays 1, which runs the
            // fade-in delay again while the alpha is already at 1.
            if (force || lastTargetAlpha != targetAlpha || lastMachine != UIMachineSelectPanel.selected.machineId)
            {
                lastTargetAlpha = targetAlpha;
                lastMachine = UIMachineSelectPanel.selected.machineId;
                StopAllCoroutines();

                if (force)
                    panelAlpha.SetAlpha(targetAlpha);
                else
                    StartCoroutine(FadePanel(targetAlpha));
            }
        }
    }

    private IEnumerator FadePanel(float toAlpha)
    {
        // Only fades in are delayed; fades out start at once.
        if (toAlpha == 1f && fadeDelaySecs > 0f)
        {
            yield return new WaitForSeconds(fadeDelaySecs);
        }

        float fromAlpha = panelAlpha.alpha;

        const float fadeTime = 0.1f;

        float elapsedTime = 0;
        float startTime = Time.realtimeSinceStartup;

        // On the last pass t can be above 1, which Clamp01 limits, and the final SetAlpha makes
        // the end value exact.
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
