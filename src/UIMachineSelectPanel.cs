/*
 * Drives the machine select screen. It keeps the selected MachineDef in a static field that other
 * UI items read, previews machines as the player swipes or the grid requests, and starts play on
 * the selected machine. GameManager's select-machine and my-arcade events open the panel in two
 * modes, which differ in toggling the scoreboard, allowing play and showing onboarding overlays.
 * Each preview fades out the power-up items, scrolls the grid and loads the screenshot. It then
 * blocks switching and play until the screenshot animation has run, after which AllowPlayAgain
 * brings the power-ups back.
 */
using UnityEngine;

public class UIMachineSelectPanel : UIBasePanel
{
	/// <summary>
	/// Null while the panel is disabled; set on enable and on each preview.
	/// </summary>
	public static MachineDef			selected = null;

    public UIMachineScreenshots         screenshots;

    public AudioClip                    machineSelectClip;
    public AudioClip                    secretIntroAudioClip;

    private GameObject                  menus3d;
    private MachineManager              machineManager;
    private UIMachineGrid               machineGrid;
    /// <summary>
    /// A gate shared by previewing, swiping and playing; it is false while a screenshot animation
    /// runs.
    /// </summary>
    private bool                        allowSwitchAndPlay;

    private GameObject                  powerUpParent;
    private GameObject                  ticketCountParent;
    private UIMachinePowerUpItem        powerUp0;
    private UIMachinePowerUpItem        powerUp1;

    public static bool                  isMyArcade = false;

    protected bool					    showHideScoreboard = true;  // Show or hide the balls scoreboard.
    protected bool					    allowPlaying = true;        // Allow the player to play.
    protected bool					    allowNuxOverlays = true;    // Allow NUX overlays or not.

    /// <summary>
    /// Sound channel of the current intro clip, or -1 when none is tracked; a new preview fades it
    /// out first.
    /// </summary>
    private int                         lastIntroChannel = -1;

    protected override void Awake()
    {
        base.Awake();

		RegisterGameEvents();

		Transform parent                = transform.FindChild("DraggableMachineGrid/MachineGrid");
        
        this.menus3d                    = GameObject.Find("UI Root (3D)");
        this.machineManager             = GameManager.GetMachineManager();
        this.machineGrid                = parent.GetComponent<UIMachineGrid>();
        this.powerUpParent              = transform.FindChild("MachinePowerUps").gameObject;
        this.ticketCountParent          = transform.FindChild("TicketCount").gameObject;
        this.powerUp0                   = transform.FindChild("MachinePowerUps/PowerUp0").GetComponent<UIMachinePowerUpItem>();
        this.powerUp1                   = transform.FindChild("MachinePowerUps/PowerUp1").GetComponent<UIMachinePowerUpItem>();
    }

    protected virtual void RegisterGameEvents()
    {
		GameManager.OnSelectMachine     += OnSelectMachine;
		GameManager.OnShowMyArcade      += OnShowMyArcade;
	}

    protected override void UnregisterGameEvents()
    {
        base.UnregisterGameEvents();

		GameManager.OnSelectMachine     -= OnSelectMachine;
		GameManager.OnShowMyArcade      -= OnShowMyArcade;
	}

    protected override void OnHandleBackButtonPressed()
    {
        GameManager.Instance.ShowUI(UI.Loading, false, false, 0);

        if ( ! isMyArcade )
        {
            GameManager.Instance.ReturnToMenu();
        }
        else
        {
            GameManager.Instance.ReturnToMenu();
        }
    }

    /// <summary>
    /// Returns true for Ready and for loading or downloading, and false for any other status. Play
    /// starts only on Ready.
    /// </summary>
    private bool OnPlayMachineLoadingCallback(MachineLoadStatus status)
    {
        switch (status)
        {
            case MachineLoadStatus.Ready:

                DoPlaySelectedMachine();
                break;

            case MachineLoadStatus.LoadingFromDisk:
            case MachineLoadStatus.Downloading:

                return true;

            default:
                return false;
        }
        
        return true;
    }

    public void OnPlaySelectedMachine()
    {
        if (!this.allowPlaying || !this.allowSwitchAndPlay) { return; }

        // Play needs a selection that the machine manager reports as both available and unlocked.
        if (selected == null                            ||
            !machineManager.IsMachineAvailable(selected.machineId) ||
            !machineManager.IsMachineUnlocked(selected.machineId))
        {
			return;
		}

        // Attempt to load the machine, if it returns false, then we've already called this callback which means
        // This machine is already loaded!
        if (!machineManager.SetActiveMachine(selected.machineId, OnPlayMachineLoadingCallback))
        {
            return;
        }

        DoPlaySelectedMachine();
	}

    private void DoPlaySelectedMachine()
    {
        // Hints are cleared immediately instead of faded before the game continues.
        UIMachineSelectHint.HideAllHints(true);
        GameManager.Instance.OnCommand(Command.ContinueGame);
        GameManager.GetGDK().HandleLeaveMachineSelect();

        PlayMachineSelectSound();
    }

    public MachineDef GetSelectedMachineDef()
    {
		return selected;
	}

	public MachineId GetSelectedMachineId()
    {
        // Returns MachineId.Unselected when nothing is selected.
        return (selected == null) ? MachineId.Unselected : selected.machineId;
	}

    private void OnSelectMachine(bool enable)
    {
		if (enable)
		{
			showHideScoreboard  = true;
			allowPlaying        = true;
			allowNuxOverlays    = true;
			isMyArcade          = false;
		}

        ShowPanel(enable);
	}

	private void OnShowMyArcade(bool enable)
    {
		if (enable)
		{
			showHideScoreboard  = false;
			allowPlaying        = false;
			allowNuxOverlays    = false;
			isMyArcade          = true;
		}

        ShowPanel(enable);
	}
    
    private MachineDef GetInitialSelection()
    {
        if (!isMyArcade)
        {
            // Normally the first selection comes from the GDK game settings; in my-arcade mode it
            // is the cheapest locked machine.
            SBSchema.MachineSelectConfig config = GameManager.GetGDK().Config.GameSettings.GetMachineSelectConfig();

            return machineManager.GetMachineDef(config.SelectedMachine);
        }
        else
        {
            return machineManager.FindCheapestLockedMachine();
        }
    }

    protected override void OnPanelEnabled(bool enable)
    {
        if (enable)
        {
            GameManager.GetGDK().HandleEnterMachineSelect();

            this.allowSwitchAndPlay     = true;

            InputHandler.OnSwipe        += OnSwipe;
		
			// Set before the Refresh broadcast and the preview below, both of which read it.
			selected = GetInitialSelection();
            machineGrid.RefreshIcons();

            BroadcastMessage("Refresh", true, SendMessageOptions.DontRequireReceiver);

            panel.Refresh();
            machineManager.SetActiveMachine(MachineId.Unselected, null);
    
            if (screenshots != null)
			{
				screenshots.Show(selected.machineId);
			}
            
            // The Classic machine scrolls the grid to its beginning, and any other initial machine
            // is centered. force makes the preview run even though selected already equals this
            // machine.
            ScrollMode scrollMode = (selected.machineId == MachineId.Classic) ? ScrollMode.Beginning : ScrollMode.Centering;
            OnPreviewMachine(selected.machineId, scrollMode, true);
 
			if (allowNuxOverlays && GameManager.GetGDK().ShowMachineSelectTicketNuxOverlay)
			{
				GameManager.Instance.ShowMachineNUX();
			}
        }
        else
        {
			selected = null;
            InputHandler.OnSwipe -= OnSwipe;

			lastIntroChannel = -1;

            if (screenshots != null)
            {
                screenshots.Hide();
            }
        }
		
		// In normal mode the 3D menu root is hidden while this panel shows and restored when it
		// hides; my-arcade mode leaves it alone.
		if (showHideScoreboard && menus3d != null)
		{
			GameUtils.SetActiveSelf(menus3d, !enable);
		}
	}

    public void OnPreviewMachine(MachineId machineId, ScrollMode scrollMode, bool force)
    {
        if (!this.allowSwitchAndPlay)
        {
            return;
		}

		// curId holds the previous selection, or Unselected. Repeating it is ignored below unless
		// forced or nothing is selected yet.
		MachineId curId = selected == null ? MachineId.Unselected : selected.machineId;

		// sanity
        if (!force && curId != MachineId.Unselected && curId == machineId)
        {
            return;
		}

        //set new machine
        GameManager.GetGDK().Analytics_MachineSelect_MadeSelection();

        selected                    = machineManager.GetMachineDef(machineId);

        PlayMachineIntroSound();
		GameManager.PlayUISound(UISound.PanelSwitch, 0.4f, 1.0f);
        
        HidePowerUps();

        // The grid scrolls first; the direction from curId to the new id then picks the forward or
        // backward screenshot animation.
        machineGrid.OnScrollToMachine(machineId, scrollMode);
        // determine animations
        ScrollDir dir = machineGrid.GetScrollDirection(curId, machineId);
        
        // load screenshots
        float waitToAllowClick      = 0;
        if (screenshots != null)
        {
            waitToAllowClick        = screenshots.SelectMachine(selected, dir, force);
        }

        // wait to allow click 
        allowSwitchAndPlay          = false;
        // Switching and play stay blocked for the animation's length, for example 0.5 seconds, and
        // then AllowPlayAgain reopens them and shows the power-ups. A zero wait reopens them at
        // once.
        if (waitToAllowClick > 0f)
        {
            Invoke("AllowPlayAgain", waitToAllowClick);
        }
        else
        {
            AllowPlayAgain();
        }
    }
        
	private void OnSwipe(SwipeDir dir, Vector2 startPos, Vector2 endPos, float velocity, float distance)
    {
        // Ignore swipes on the 3d space between the reels and credits/leaderboard bar (which has no touch event).
        if ((startPos.y / Screen.height) < 0.51f) // Always register swipes if they're on the credits bar area (bottom 50% -> 0.5)
		{
			// Reached when startPos.y is below 51% of the screen height; only swipes starting
			// higher are handled.
			return;
		}

		if (this.allowSwitchAndPlay)
        {
            if (dir == SwipeDir.Left)
            {
                GameManager.GetGDK().Analytics_MachineSelect_Swipe(true);

                // A left swipe moves to the grid's next machine and a right swipe to the previous
                // one, without force.
                OnPreviewMachine(machineGrid.GetNextMachine(selected.machineId), ScrollMode.Centering, false);
			}
            else if (dir == SwipeDir.Right)
            {
                GameManager.GetGDK().Analytics_MachineSelect_Swipe(false);

                OnPreviewMachine(machineGrid.GetPrevMachine(selected.machineId), ScrollMode.Centering, false);
            }
        }
    }

    private void AllowPlayAgain()
    {
        this.allowSwitchAndPlay = true;
        ShowPowerUps();
    }

    private void HidePowerUps()
    {
        if (selected == null)
        {
            return;
        }

        UIMachineSelectHint.HideAllHints(false);

        powerUp0.Hide();
        powerUp1.Hide();
        // The ticket count is hidden for a secret machine while the power-ups fade out.
        this.ticketCountParent.SetActive(!selected.IsSecret());
    }

    private void ShowPowerUps()
    {
        if (selected == null)
        {
            return;
        }

        if (selected.IsSecret())
        {
            UIMachineSelectHint.ShowMachineHint(MachineHint.SecretMachine);
        }

        // Secret machines show the secret hint in place of their power-up items.
        this.powerUpParent.SetActive(!selected.IsSecret());
        powerUp0.Show();
        powerUp1.Show();
    }

    private void PlayMachineSelectSound()
    {
        int channel = GameManager.Instance.PlaySound(machineSelectClip, 0.2f, EmitterChannel.Any, 0.0f);

        if (channel >= 0)
        {
            // Only a non-negative channel from PlaySound is faded.
            GameManager.Instance.FadeOutSoundChannel(channel, 0.75f, 0.5f);
        }
    }

    private void PlayMachineIntroSound()
    {
        if (selected != null)
        {
            if (lastIntroChannel >= 0)
            {
                GameManager.Instance.FadeOutSoundChannel(lastIntroChannel, 0.0f, 0.5f);
            }

            // Secret machines play secretIntroAudioClip instead of their own intro clip.
            lastIntroChannel = GameManager.Instance.PlaySound((selected.IsSecret() ? secretIntroAudioClip : selected.introAudioClip), 0.2f, EmitterChannel.Any, 0.0f);
        }
    }
}
