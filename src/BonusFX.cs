/*
 * Shows one of four named child effects for a bonus flag and fades the _TintColor alpha of every
 * child renderer in or out over half a second of real time. Awake caches per-renderer materials
 * and their starting tint, so a fade-in never exceeds each material's original alpha. A completed
 * fade-out tells GameManager.EndBonus. Show and Hide stop any running fade before starting a new
 * one.
 */
using UnityEngine;
using System.Collections;

public class BonusFX : MonoBehaviour
{
    private Transform thisTransform;

    private Transform bonus2x;
    private Transform bonus3x;
    private Transform bonus4x;
    private Transform bonusBall;

    private Material[] materials = new Material[0];
    private Color[] defaultColors = new Color[0];

    private void Awake() 
    {
        thisTransform = transform;

        bonus2x = thisTransform.FindChild("bonus_2x");
        bonus3x = thisTransform.FindChild("bonus_3x");
        bonus4x = thisTransform.FindChild("bonus_4x");
        bonusBall = thisTransform.FindChild("bonus_ball");

        Renderer[] fx = GetComponentsInChildren<Renderer>();
        materials = new Material[fx.Length];
        defaultColors = new Color[fx.Length];

        for (int i=0;i<fx.Length;++i)
        {
            // Renderer.material gives each renderer its own material instance, so fading does not
            // alter shared materials. The starting _TintColor is kept as the fade-in ceiling.
            materials[i] = fx[i].material;
            defaultColors[i] = materials[i].GetColor("_TintColor");
        }

        NGUITools.SetActiveChildren(gameObject, false);
    }

    public void Show(BonusFlags flags)
    {
        NGUITools.SetActiveChildren(gameObject, false);

        // Flags that match no case, such as None or combined flags, leave every child hidden but
        // still run the fade.
        switch (flags)
        {
            case BonusFlags.Bonus2x:
            if (bonus2x != null)
            {
                NGUITools.SetActive(bonus2x.gameObject, true);
            }
            break;
            case BonusFlags.Bonus3x:
            if (bonus3x != null)
            {
                NGUITools.SetActive(bonus3x.gameObject, true);
            }
            break;
            case BonusFlags.Bonus4x:
            if (bonus4x != null)
            {
                NGUITools.SetActive(bonus4x.gameObject, true);
            }
            break;
            case BonusFlags.BonusBall:
            if (bonusBall != null)
            {
                NGUITools.SetActive(bonusBall.gameObject, true);
            }
            break;
        }

        StopAllCoroutines();
        StartCoroutine(FadeElements(Fade.In, 0.5f));
    }

    public void Hide()
    {
        StopAllCoroutines();
        StartCoroutine(FadeElements(Fade.Out, 0.5f));
    }

    /// <summary>
    /// Uses real time, so it keeps the same pace when timeScale is zero. Halfway through, at 0.25 s
    /// of 0.5, alpha is 0.5 in either direction.
    /// </summary>
    private IEnumerator FadeElements(Fade inOut, float fadeTimeSecs)
    {
        float elapsedTime = 0f;
        float startTime = Time.realtimeSinceStartup;

        while (elapsedTime < 0.5f)
        {
            elapsedTime = Time.realtimeSinceStartup - startTime;
            float alpha = (inOut == Fade.In) ? Mathf.Clamp01(elapsedTime / fadeTimeSecs) : (1f - Mathf.Clamp01((elapsedTime / fadeTimeSecs)));

            for (int i=0;i<materials.Length;++i)
            {
                Color color = materials[i].GetColor("_TintColor");

                // Fade-in stops at each material's original alpha, while fade-out only ever lowers
                // the current alpha.
                if (inOut == Fade.In)
                {
                    color.a = Mathf.Min(alpha, defaultColors[i].a);
                }
                else
                {
                    color.a = Mathf.Min(alpha, color.a);
                }

                materials[i].SetColor("_TintColor", color);
            }

            yield return 0;
        }

        // Only a completed fade-out reports back; a fade cut short by Show or Hide does not.
        if (inOut == Fade.Out)
        {
            GameManager.Instance.EndBonus(this);
        }
    }
}
