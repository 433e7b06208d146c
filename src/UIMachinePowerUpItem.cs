/*
 * Displays one power-up slot of a machine: its icon, its owned count and a glow while the power-up
 * is active. Refresh reads the machine from machineSelectPanel when that is set, otherwise
 * GameManager's active machine. Refresh reruns on enable and on GameManager's refresh and
 * power-up-enabled events, which are subscribed only while the component is enabled. Show and Hide
 * slide the item between two anchor offsets.
 */
using UnityEngine;

public class UIMachinePowerUpItem : MonoBehaviour {

    public PowerUpIndex             powerUpIndex;
    public UIMachineSelectPanel     machineSelectPanel;

    private UISprite                icon;
    private UISprite                shadow;
    private UILabel                 count;
    private Transform               glow;
    private ParticleSystem          particles;

    public Vector2                  visibleOffset = Vector2.zero;
    public Vector2                  hiddenOffset = Vector2.zero;

    /// <summary>
    /// Caching the last icon name and count lets Refresh skip resetting the sprite and label when
    /// nothing changed. The -1 forces the first count write.
    /// </summary>
    private string                  lastIconName = string.Empty;
    private int                     lastCount = -1;

    void Awake()
    {
        Transform iconParent            = transform.Find("IconParent");
        // IconParent and Glow are optional children; the icon, shadow and particles stay null
        // without them.
        if (iconParent != null)
        {
            this.icon                   = iconParent.FindChild("Icon").GetComponent<UISprite>();
            this.shadow                 = iconParent.FindChild("Shadow").GetComponent<UISprite>();
        }
        this.count                      = transform.Find("Count").GetComponent<UILabel>();
        this.glow                       = transform.Find("Glow");
        if (this.glow                   != null)
        {
            this.particles              = glow.FindChild("Particles").GetComponent<ParticleSystem>();
        }
    }

    void OnEnable()
    {
        GameManager.OnRefreshPowerUps   += OnRefreshPowerUps;
        GameManager.OnPowerUpEnabled    += OnPowerUpEnabled;

        // Refresh needs GameManager.Instance, so nothing is drawn while it is unset. Both branches
        // end in Refresh.
        if (GameManager.Instance != null)
        {
            if (machineSelectPanel != null)
            {
                Refresh();
            }
            else
            {
                OnPowerUpEnabled(PowerUpType.None);
            }
        }
    }

    void OnDisable()
    {
        GameManager.OnRefreshPowerUps   -= OnRefreshPowerUps;
        GameManager.OnPowerUpEnabled    -= OnPowerUpEnabled;
    }
    
	public void Show()
    {
        Refresh();

		// Tweens the anchor to visibleOffset over 0.1 seconds in one ease-in-out pass; Hide
		// mirrors this toward hiddenOffset.
		UITweener tweener = TweenAnchor.Begin(gameObject, 0.1f, this.visibleOffset);
		if (tweener != null)
		{
			tweener.method = UITweener.Method.EaseInOut;
			tweener.style = UITweener.Style.Once;
		}
    }

    public void Hide()
    {
		UITweener tweener = TweenAnchor.Begin(gameObject, 0.1f, this.hiddenOffset);
		if (tweener != null)
		{
			tweener.method = UITweener.Method.EaseInOut;
			tweener.style = UITweener.Style.Once;
		}
    }

    private void OnRefreshPowerUps()
    {
        Refresh();
    }

    private void Refresh()
    {
        MachineDef machineDef = ((machineSelectPanel != null) ? machineSelectPanel.GetSelectedMachineDef() : GameManager.GetActiveMachineDef());
        bool powerUpEnabled = false;

        PowerUpType powerUp = PowerUpType.None;
        if (machineDef != null)
        {
            powerUp = machineDef.GetPowerUp(powerUpIndex);
            powerUpEnabled = GameManager.Instance.IsPowerUpActive(powerUp);

            // An active power-up uses the highlighted sprite, named with an "_h" suffix.
            string iconName = PowerUps.GetPowerUpIcon(powerUp) + (powerUpEnabled ? "_h" : string.Empty);

            if (this.icon != null && iconName != this.lastIconName)
            {
                this.icon.spriteName = iconName;
                this.icon.MakePixelPerfect();
                this.lastIconName = iconName;
            }

            int powerUpCount = PowerUps.GetPowerUpCount(powerUp);

            if (powerUpCount != lastCount)
            {
                // The "n0" format adds group separators and no decimals, so 12345 shows as 12,345
                // in an English culture.
                this.count.text = powerUpCount.ToString("n0");
                this.lastCount = powerUpCount;
            }

            Color powerUpCountColor = PowerUps.GetPowerUpCountColor(powerUp);
            shadow.color = powerUpCountColor;
            this.count.color = powerUpCountColor;
        }

        if (this.glow != null)
        {
            if (powerUpEnabled)
            {
                if (particles != null)
                {
                    particles.startColor = PowerUps.GetPowerUpHighlightColor(powerUp);
                    // Advancing the particles two seconds before Play makes the glow appear
                    // already in progress rather than starting empty.
                    particles.Simulate(2.0f);
                    particles.Play();
                }
            }
            // With no machine, powerUpEnabled stays false and the glow is hidden.
            this.glow.gameObject.SetActive(powerUpEnabled);
        }
    }

    private void OnPowerUpEnabled(PowerUpType selectedPowerUp)
    {
        Refresh();
    }

}
