/*
 * Marks a lane with a 2x, 3x or 4x bonus. It follows GameManager.OnChangeBonusLane, activates the
 * matching child and fades the tinted materials in. A ball crossing while the bonus is visible
 * receives the bonus and its trail prefab. The bonus then fades out and the GameManager's lane
 * timer is reset. Materials are collected once in Awake, and all children start hidden.
 */
using UnityEngine;
using System.Collections;

public class LaneBonus : MonoBehaviour
{
    public GameObject trail2x;
    public GameObject trail3x;
    public GameObject trail4x;

    public Color color2x = Color.cyan;
    public Color color3x = Color.magenta;
    public Color color4x = Color.red;

    private Transform thisTransform;
    private int lane = -1;

    private Transform bonus2x;
    private Transform bonus3x;
    private Transform bonus4x;

    public AudioClip powerUpClip;

    private Material[] materials = new Material[0];
    private BonusFlags activeBonus;
    private GameObject activeTrail;
    private Color fxColor = Color.white;

    private bool visible;

    private void Awake()
    {
        thisTransform = transform;

        bonus2x = thisTransform.FindChild("bonus_2x");
        bonus3x = thisTransform.FindChild("bonus_3x");
        bonus4x = thisTransform.FindChild("bonus_4x");

        // Reading Renderer.material gives each renderer its own instance, so tint changes stay on
        // this object.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        materials = new Material[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            materials[i] = renderers[i].material;
        }

        NGUITools.SetActiveChildren(gameObject, false);
    }

    private void OnEnable()
    {
        GameManager.OnChangeBonusLane += OnChangeBonusLane;
    }

    private void OnDisable()
    {
        GameManager.OnChangeBonusLane -= OnChangeBonusLane;
    }

    public void SetLaneId(int id)
    {
        lane = id;
    }

    public int GetLaneId()
    {
        return lane;
    }

    private void OnChangeBonusLane(int _lane, BonusFlags flags)
    {
        // An id of -1 clears every lane; another id affects only the lane that matches.
        if (_lane == -1)
        {
            // Always turn off bonus
            Hide();
            return;
        }
        else if (_lane != lane)
        {
            return;
        }

        activeBonus = flags;
        Show(flags);
    }

    private void OnTriggerEnter(Collider other)
    {
        // Hide clears visible at once, so a single pass awards the bonus to just one ball.
        if (visible)
        {
            Ball ball = other.GetComponent<Ball>();
            if (powerUpClip != null)
            {
                GameManager.Instance.PlaySound(powerUpClip, 0.2f, EmitterChannel.Any, 0f, 1f, false);
            }
            // Ball status effect
            ball.SetLaneBonus(activeBonus, activeTrail);

            Hide();
            // Reset the FX timer
            GameManager.Instance.TriggerLaneBonusReset();
        }
    }

    // Visibility
    public void Show(BonusFlags flags)
    {
        // Other flags leave the children unchanged and fade in white with no trail.
        visible = true;
        fxColor = Color.white;

        switch (flags)
        {
            case BonusFlags.BonusLane2x:
                NGUITools.SetActive(bonus2x.gameObject, true);
                NGUITools.SetActive(bonus3x.gameObject, false);
                NGUITools.SetActive(bonus4x.gameObject, false);
                fxColor = color2x;
                activeTrail = trail2x;
                break;
            case BonusFlags.BonusLane3x:
                NGUITools.SetActive(bonus2x.gameObject, false);
                NGUITools.SetActive(bonus3x.gameObject, true);
                NGUITools.SetActive(bonus4x.gameObject, false);
                fxColor = color3x;
                activeTrail = trail3x;
                break;
            case BonusFlags.BonusLane4x:
                NGUITools.SetActive(bonus2x.gameObject, false);
                NGUITools.SetActive(bonus3x.gameObject, false);
                NGUITools.SetActive(bonus4x.gameObject, true);
                fxColor = color4x;
                activeTrail = trail4x;
                break;
        }

        // Stops any running fade so two fades don't fight over the tint.
        StopAllCoroutines();
        StartCoroutine(FadeElements(Fade.In, 0.5f, fxColor));
    }

    public void Hide()
    {
        // Fades out only if shown; the state resets immediately while the fade continues.
        if (visible)
        {
            StopAllCoroutines();
            StartCoroutine(FadeElements(Fade.Out, 0.25f, fxColor));
        }
        activeBonus = BonusFlags.None;
        activeTrail = null;
        visible = false;
    }

    /// <summary>
    /// Runs on realtimeSinceStartup, so Time.timeScale does not affect it. With fadeTimeSecs 0.25
    /// and 0.1 s elapsed, alpha is 0.4 fading in and 0.6 fading out. Fading in sets each tint to
    /// endColor, capped at its alpha; fading out only lowers the current alpha.
    /// </summary>
    private IEnumerator FadeElements(Fade inOut, float fadeTimeSecs, Color endColor)
    {
        float elapsedTime = 0;
        float startTime = Time.realtimeSinceStartup;
        while (elapsedTime < 0.5f)
        {
            elapsedTime = Time.realtimeSinceStartup - startTime;
            float alpha = inOut == Fade.In ? Mathf.Clamp01(elapsedTime / fadeTimeSecs) : 1f - Mathf.Clamp01(elapsedTime / fadeTimeSecs);

            for (int i = 0; i < materials.Length; ++i)
            {
                Color color = materials[i].GetColor("_TintColor");
                if (inOut == Fade.In)
                {
                    color = endColor;
                    color.a = Mathf.Min(alpha, endColor.a);
                }
                else
                {
                    color.a = Mathf.Min(alpha, color.a);
                }

                materials[i].SetColor("_TintColor", color);
            }

            yield return 0;
        }

        // Turn off graphics
        if (inOut == Fade.Out)
        {
            NGUITools.SetActiveChildren(gameObject, false);
        }
    }
}
