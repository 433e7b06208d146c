/*
 * Shows a machine's screenshot on one of two renderers that take turns, and animates the swap.
 * SelectMachine loads a new texture only when the machine changes or force is set. LoadScreenshot
 * flips curIdx between slots 0 and 1 and loads the texture from Resources into that slot's
 * material. It then unloads the texture it replaced and plays the slot's forward or backward
 * animation, returning the animation's run time so the caller can block input that long. OnEnable
 * resets the slots so that the next load shows without animation.
 */
using UnityEngine;

public class UIMachineScreenshots : MonoBehaviour {

    private Animation                   animator;
    private int                         unloadedScreenshots;

    private float                       animationSpeed = 2.0f;
    /// <summary>
    /// Slot i of each array belongs to renderer machine_i and to its animations UI_MS_ShowMachine i
    /// and UI_MS_ShowMachineBackwards i.
    /// </summary>
    private AnimationState[]            animsForward = new AnimationState[2];
    private AnimationState[]            animsBackward = new AnimationState[2];
    private Material[]                  materials = new Material[2];
    private Renderer[]                  screenShots = new Renderer[2];
    private int                         curIdx = -1;
    private MachineId[]                 loadedMachines = new MachineId[2];
    private MachineId                   currentMachine = MachineId.Unselected;
    /// <summary>
    /// True after a reset, so the first load after enabling shows its screenshot at once and
    /// returns a wait of 0.
    /// </summary>
    private bool                        skipAnim = true;

    public int loadedShots              { get { return unloadedScreenshots; } set { unloadedScreenshots = value; } }

	void Awake () {
		this.animator                       = animation;
		for(int i                           = 0; i < 2; ++i) {
            this.animsForward[i]                = this.animator["UI_MS_ShowMachine" + i];
            this.animsForward[i].speed          = this.animationSpeed;
            this.animsBackward[i]               = this.animator["UI_MS_ShowMachineBackwards" + i];
            this.animsBackward[i].speed         = this.animationSpeed;
		}
        this.screenShots[0]                 = this.transform.FindChild("machine_0").renderer;
        this.screenShots[1]                 = this.transform.FindChild("machine_1").renderer;
		this.materials[0]                   = screenShots[0].material;
		this.materials[1]                   = screenShots[1].material;

		this.loadedMachines[0]              = MachineId.Unselected;
		this.loadedMachines[1]              = MachineId.Unselected;
	}

    void OnEnable()
    {
        ResetScreenshotPositions();
    }

    void ResetScreenshotPositions()
    {
        currentMachine                      = MachineId.Unselected;
        this.curIdx                         = -1;
        this.skipAnim                       = true;

		// Samples both slot 1 clips at time 0 to pose the objects at their start, then disables
		// the clips so they do not keep playing.
		this.animsForward[1].enabled = true;
        this.animsForward[1].weight         = 1.0f;
		this.animsForward[1].normalizedTime = 0f;
        this.animator.Sample();
		this.animsForward[1].enabled = false;

        this.animsBackward[1].enabled       = true;
        this.animsBackward[1].weight        = 1.0f;
		this.animsBackward[1].normalizedTime = 0f;
		this.animator.Sample();
		this.animsBackward[1].enabled = false;
        
        EnableScreenshots();
    }

    void OnDisable()
    {
        animator.Stop();
    }

	public void Show(MachineId machineId)
    {
        this.gameObject.SetActive(true);
    }

    public float SelectMachine(MachineDef def, ScrollDir dir, bool force)
    {
        if (force || def.machineId != this.currentMachine)
        {
    		this.currentMachine                 = def.machineId;
            return LoadScreenshot(def, dir);
        }

        return 0f;
	}

	public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    private void EnableScreenshots()
    {
        for (int i                          = 0; i < screenShots.Length; ++i)
        {
            // A renderer with no texture is hidden instead of drawing an empty material.
            screenShots[i].enabled          = (this.materials[i].mainTexture != null);
        }
    }

    private float LoadScreenshot(MachineDef def, ScrollDir dir)
    {
        // Starting from -1, the slot index runs 0, 1, 0, 1 across loads.
        this.curIdx = (this.curIdx + 1) % 2;

        Texture prevTexture = materials[curIdx].mainTexture;
        Texture oppositeTexture = materials[(curIdx == 0 ? 1 : 0)].mainTexture;
        
        GameManager.ShowLoadingIndicator();

		string resourcePath                 = "Screenshots/machine_" + def.machineId.ToString().ToLower() + "_shot" + "0";
		if (def.IsSecret())
		{
			resourcePath							= "Screenshots/machine_secret_shot0";
		}
        this.materials[curIdx].mainTexture      = Resources.Load(resourcePath) as Texture;

        // Unload the displaying resource
        if (prevTexture != null && materials[curIdx].mainTexture != prevTexture && prevTexture != oppositeTexture)
        {
            // The old texture is released only if it was replaced and is not also on the other
            // slot, whose renderer still draws it.
            Resources.UnloadAsset(prevTexture);
        }

        GameManager.HideLoadingIndicator();

        EnableScreenshots();

        // Kill existing animation and play new animation
        float waitToAllowClick = 0f;

        if (!skipAnim)
        {
            if (dir == ScrollDir.Forward)
            {
                // The wait equals clip length over playback speed, so a 1 second clip at speed 2
                // blocks clicks for 0.5 seconds.
                waitToAllowClick            = animsForward[curIdx].length / this.animationSpeed;
                this.animator.Play(this.animsForward[curIdx].name);
            }
            else
            {
                waitToAllowClick            = animsBackward[curIdx].length / this.animationSpeed;
                this.animator.Play(this.animsBackward[curIdx].name);
            }
        }

        skipAnim                            = false;

        return waitToAllowClick;
    }
}
