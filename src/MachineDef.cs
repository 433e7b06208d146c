/*
 * Serializable per-machine record holding display name, availability, lock state, unlock costs and
 * text, and two power-up slots; the hidden fields are filled in code by
 * MachineManager.SyncMachinesWithInventory and read back through small getters.
 */
using UnityEngine;

[System.Serializable]
public class MachineDef
{
	public MachineId machineId = MachineId.Unselected;

	public string displayName = string.Empty;

	public bool available = true;

	public bool unlocked = true;

	[HideInInspector]
	public string costIAP = string.Empty;

	[HideInInspector]
	public string costTickets = string.Empty;

	[HideInInspector]
	public string unlockText = string.Empty;

	public GameObject preloadedMachineObject;
	public AudioClip introAudioClip;

	[HideInInspector]
	public bool secret;

	[HideInInspector]
	public PowerUpType powerUpOne;

	[HideInInspector]
	public PowerUpType powerUpTwo;

	public bool IsAvailable()
	{
		return available;
	}

	public bool IsSecret()
	{
		return secret;
	}

	public bool IsUnlocked()
	{
		return unlocked;
	}

	public string GetDisplayName()
	{
		// An empty display name falls back to the MachineId enum name.
		return displayName == string.Empty ? machineId.ToString() : displayName;
	}

	public string GetIAPCost()
	{
		return costIAP;
	}

	public string GetTicketCost()
	{
		return costTickets;
	}

	public string GetUnlockText()
	{
		return unlockText;
	}

	public PowerUpType GetPowerUp(PowerUpIndex idx)
	{
		// Any index other than One returns the second slot.
		return idx == PowerUpIndex.One ? powerUpOne : powerUpTwo;
	}
}
