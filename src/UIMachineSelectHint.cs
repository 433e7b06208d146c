/*
 * Shows and hides hint panels on the machine select screen through static methods. These forward
 * to the most recently awoken instance and do nothing when none exists. Machine hints and power-up
 * hints are tracked separately, so one of each can be visible. Showing a hint fades out the
 * previous one of its kind, sends OnWillHide and OnWillShow messages to the panels, and fades the
 * new one in. Enabling the component hides any visible hints at once.
 */
using UnityEngine;
using System.Collections;

public class UIMachineSelectHint : MonoBehaviour {

    /// <summary>
    /// Indexed by the MachineHint value cast to int and filled in Awake from the child with each
    /// hint's name. The PowerUp1 and PowerUp2 hints come from the children PowerUp0 and PowerUp1.
    /// </summary>
    private UIPanelAlpha[]          hints = new UIPanelAlpha[5];
    private MachineHint             visibleMachineHint = MachineHint.None;
    private MachineHint             visiblePowerUpHint = MachineHint.None;
    /// <summary>
    /// Set in Awake, so the static methods reach the last instance to awake.
    /// </summary>
    private static UIMachineSelectHint hintManager = null;

    void Awake()
    {
        hintManager = this;

        hints[(int)MachineHint.EnoughTickets] = this.transform.FindChild("EnoughTickets").GetComponent<UIPanelAlpha>();
        hints[(int)MachineHint.NotEnoughTickets] = this.transform.FindChild("NotEnoughTickets").GetComponent<UIPanelAlpha>();
        hints[(int)MachineHint.PowerUp1] = this.transform.FindChild("PowerUp0").GetComponent<UIPanelAlpha>();
        hints[(int)MachineHint.PowerUp2] = this.transform.FindChild("PowerUp1").GetComponent<UIPanelAlpha>();
        hints[(int)MachineHint.SecretMachine] = this.transform.FindChild("SecretMachine").GetComponent<UIPanelAlpha>();
    }

    void OnEnable()
    {
        HideAllHintsInternal(true);
    }

    private void ShowMachineHintInternal(MachineHint hint, int parm)
    {
        // Hide the hint if one is already visible
        if (visibleMachineHint != MachineHint.None)
        {
            // SendMessage with DontRequireReceiver lets a hint panel react to hiding without
            // requiring any handler.
            hints[(int)visibleMachineHint].SendMessage("OnWillHide", SendMessageOptions.DontRequireReceiver);
            StartCoroutine(FadePanel(hints[(int)visibleMachineHint], 0f));
        }

        visibleMachineHint = hint;

        hints[(int)hint].SendMessage("OnWillShow", SendMessageOptions.DontRequireReceiver);
        StartCoroutine(FadePanel(hints[(int)hint], 1f));
    }

    private void ShowPowerUpHintInternal(MachineHint hint, PowerUpType powerUp)
    {
        // Hide the hint if one is already visible
        if (visiblePowerUpHint != MachineHint.None)
        {
            hints[(int)visiblePowerUpHint].SendMessage("OnWillHide", SendMessageOptions.DontRequireReceiver);
            StartCoroutine(FadePanel(hints[(int)visiblePowerUpHint], 0f));
        }

        visiblePowerUpHint = hint;

        // Only panels with a UIPowerUpHint component get the power-up's name, description and
        // colors; others just fade in.
        UIPowerUpHint powerUpHint = hints[(int)hint].GetComponent<UIPowerUpHint>();

        if(powerUpHint != null)
        {
            powerUpHint.SetHint(PowerUps.GetPowerUpName(powerUp),
                PowerUps.GetPowerUpDescription(powerUp),
                PowerUps.GetPowerUpCountColor(powerUp),
                PowerUps.GetPowerUpDescriptionColor(powerUp));
        }

        hints[(int)hint].SendMessage("OnWillShow", SendMessageOptions.DontRequireReceiver);
        StartCoroutine(FadePanel(hints[(int)hint], 1f));
    }

    public static void ShowMachineHint(MachineHint hint, int parm = 0)
    {
        if (hintManager != null)
        {
            hintManager.ShowMachineHintInternal(hint, parm);
        }
    }

    public static void ShowPowerUpHint(MachineHint hint, PowerUpType powerUp)
    {
        if (hintManager != null)
        {
            hintManager.ShowPowerUpHintInternal(hint, powerUp);
        }
    }

    private void HideAllHintsInternal(bool immediate)
    {
        // Hide any open machine hint
        if (visibleMachineHint != MachineHint.None)
        {
            hints[(int)visibleMachineHint].SendMessage("OnWillHide", SendMessageOptions.DontRequireReceiver);

            // Immediate hiding writes alpha 0 directly, as on enable, instead of running a 0.1
            // second fade.
            if (immediate)
            {
                hints[(int)visibleMachineHint].alpha = 0f;
            }
            else
            {
                StartCoroutine(FadePanel(hints[(int)visibleMachineHint], 0f));
            }
        }

        // Hide any powerup hint
        if (visiblePowerUpHint != MachineHint.None)
        {
            hints[(int)visiblePowerUpHint].SendMessage("OnWillHide", SendMessageOptions.DontRequireReceiver);

            if (immediate)
            {
                hints[(int)visiblePowerUpHint].alpha = 0f;
            }
            else
            {
                StartCoroutine(FadePanel(hints[(int)visiblePowerUpHint], 0f));
            }
        }

        // Both kinds are cleared even when nothing was visible, so the next show fades out
        // nothing.
        visibleMachineHint = visiblePowerUpHint = MachineHint.None;
    }

    private void HidePowerUpHintInternal()
    {
        // Hide the open power up hint
        if (visiblePowerUpHint != MachineHint.None)
        {
            hints[(int)visiblePowerUpHint].SendMessage("OnWillHide", SendMessageOptions.DontRequireReceiver);
            // Unlike HideAllHints, this always fades and leaves any machine hint in place.
            StartCoroutine(FadePanel(hints[(int)visiblePowerUpHint], 0f));
        }

        visiblePowerUpHint = MachineHint.None;
    }
    
    public static void HideAllHints(bool immediate)
    {
        if (hintManager != null)
        {
            hintManager.HideAllHintsInternal(immediate);
        }
    }

    public static void HidePowerUpHint()
    {
        if (hintManager != null)
        {
            hintManager.HidePowerUpHintInternal();
        }
    }

    private IEnumerator FadePanel(UIPanelAlpha panel, float toAlpha)
    {
        float fromAlpha = panel.alpha;
        float fadeTime = 0.1f;
        
        float elapsedTime = 0f;
        float startTime = Time.realtimeSinceStartup;
        while (elapsedTime < fadeTime)
        {
            elapsedTime = Time.realtimeSinceStartup - startTime;

            // t is elapsed real time over 0.1 seconds, so after 0.05 seconds a fade from 0 to 1
            // sits at 0.5.
            float t = elapsedTime / fadeTime;

            panel.alpha = Mathf.Clamp01(Mathf.Lerp(fromAlpha, toAlpha, t));

            yield return 0;
        }

        panel.alpha = toAlpha;
    }
}
