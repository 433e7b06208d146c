/*
 * One tile in the machine grid. Init finds the child sprites, picks the icon and badge from the
 * machine id and badge type, and may change the shared MachineDef's secret and available flags.
 * Each frame the tile shows the selection sprite or the shadow, depending on whether its def is
 * UIMachineSelectPanel.selected. Pressing scales it to 95 percent, and clicking an available
 * machine previews it through the owning panel.
 */
using UnityEngine;
using static SBSchema;

public class UIMachineItem : MonoBehaviour
{
	private MachineId machineId = MachineId.Unselected;
	private MachineDef def;
	private UIMachineSelectPanel machineSelectPanel;
	private Transform thisTransform;

    private UISprite icon;
    private UISprite selection;
	private UISprite badge;
    private UISprite shadow;

	private Vector3 pressedScale = new Vector3(0.95f, 0.95f, 0.95f);
	private Vector3 defaultScale = Vector3.one;

	private void Awake()
	{
		thisTransform = transform;
		defaultScale = thisTransform.localScale;
	}

	/// <summary>
	/// Must run before the first Update, which reads the sprites found here.
	/// </summary>
	public void Init(	MachineDef _def,
	                 	UIMachineSelectPanel _panel,
	                 	MachineId _machineId,
	                 	BadgeType _badgeType)
	{
		def = _def;
		machineSelectPanel = _panel;
		machineId = _machineId;

        icon      = transform.FindChild("Icon").GetComponent<UISprite>();
        selection = transform.FindChild("Selection").GetComponent<UISprite>();
        badge     = transform.FindChild("Badge").GetComponent<UISprite>();
        shadow    = transform.FindChild("Shadow").GetComponent<UISprite>();

        icon.spriteName = "icon_machine_" + _machineId.ToString().ToLower();
        // A secret machine keeps the secret icon only while it is locked and still for sale, with
        // its selection sprite dropped to the shadow's depth. Otherwise it gets a New badge and
        // its def is marked not secret.
        if (_badgeType == BadgeType.Secret) {
            if (!def.IsUnlocked() && GameManager.GetGDK().SecretMachineIsAvailableForPurchase()) 
			{
                selection.depth = shadow.depth;
                icon.spriteName = "icon_machine_secret";
            }
            else 
			{
                // user has already paid for it or has access to it
                _badgeType = BadgeType.New;
                def.secret = false;
            }
        }

        icon.MakePixelPerfect();

        // Coming-soon machines are dimmed and marked unavailable on the def, so OnClick and the
        // grid's next and previous lookups skip them.
        if (_badgeType == BadgeType.ComingSoon)
        {
            icon.alpha = 0.5f;
            def.available = false;
        }

        badge.enabled = (_badgeType != BadgeType.None);
        if (badge.enabled)
        {
            badge.spriteName = "icon_badge_" + _badgeType.ToString().ToLower();
            badge.MakePixelPerfect();
        }

		// Called directly so the selection and shadow sprites are correct before the first frame.
		Update();
	}

	public MachineId GetMachineId()
    {
		return machineId;
	}

	public bool IsAvailable()
    {
		return def.available;
	}

    public bool IsSecret()
    {
        return def.IsSecret();
    }

    /// <summary>
    /// Restores the real icon and a New badge, raises the selection sprite above the icon and marks
    /// the def unlocked. If this machine is currently selected, the panel previews it again.
    /// </summary>
    public void UnlockSecretMachine()
    {
        icon.spriteName = "icon_machine_" + def.machineId.ToString().ToLower();
        icon.MakePixelPerfect();

        selection.depth = icon.depth + 1;
        def.secret = false;
        def.unlocked = true;

        badge.spriteName = "icon_badge_new";
        badge.MakePixelPerfect();

        if (UIMachineSelectPanel.selected == def && machineSelectPanel != null)
        {
            machineSelectPanel.OnPreviewMachine(machineId, ScrollMode.EnsureVisible, true);
        }
    }

	private void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			UITweener tweener = TweenScale.Begin(gameObject, 0.1f, Vector3.Scale(defaultScale, pressedScale));
			if (tweener != null)
			{
				tweener.method = UITweener.Method.EaseInOut;
				tweener.style = UITweener.Style.Once;
			}
		}
		else
		{
			UITweener tweener = TweenScale.Begin(gameObject, 0.1f, defaultScale);
			if (tweener != null)
			{
				tweener.method = UITweener.Method.EaseInOut;
				tweener.style = UITweener.Style.Once;

			}
		}
	}

	private void OnClick()
	{
		// If this is a 'Coming Soon' (and therefore unselectable) machine, don't proceed
		if (def.available && machineSelectPanel != null)
		{
            machineSelectPanel.OnPreviewMachine(machineId, ScrollMode.EnsureVisible, false);
		}
	}

	private void Update()
	{
	    // Compares by reference, so exactly one of selection and shadow is on at any time.
	    selection.enabled = UIMachineSelectPanel.selected == def;
	    shadow.enabled = UIMachineSelectPanel.selected != def;
	}
}
