using UnityEngine;
using System.Collections.Generic;
using Cymetec.GDK;

// Detailed information about each cached machine
public class CachedMachine
{
	public MachineId machineId = MachineId.Unselected;
	public Machine machine;
	/// <summary>
	/// Time.time of the last selection, used to pick the least recently used machine to unload.
	/// </summary>
	public float lastUsedTime;

	public CachedMachine(Machine _machine, float _time)
	{
		machine = _machine;
		machineId = machine.GetMachineId();
		lastUsedTime = _time;
	}
}

public class MachineManager : MonoBehaviour
{
	#region Static members

	private static bool settingActiveMachine = false;
	public static event OnMachineSelectedEventHandler OnMachineSelected;
	
	#endregion

	#region Public members

	public List<MachineDef> machineDefs = new List<MachineDef>();
	public int maxCachedMachines = 4;

	#endregion


	#region Private members

	private Transform thisTransform;
	private Machine activeMachine;
	private BetterList<CachedMachine> cachedMachines = new BetterList<CachedMachine>();

	#endregion


	#region Functions

	private void Awake()
	{
		thisTransform = transform;

		for (int i = 0; i < machineDefs.Count; i++)
		{
			MachineDef mDefinition = machineDefs[i];
			if (mDefinition.preloadedMachineObject != null)
			{
				mDefinition.preloadedMachineObject.transform.localPosition = Vector3.zero;
				mDefinition.preloadedMachineObject.SetActive(false);			// Default to off when preloaded
				// Preloaded machines join the cache up front and count toward maxCachedMachines.
				cachedMachines.Add(new CachedMachine(mDefinition.preloadedMachineObject.GetComponent<Machine>(), Time.time));
			}
		}
	}

	private void UnloadLeastRecentlyUsedMachine()
	{
		// Makes room for exactly one new machine, and only once the cache is full.
		if (cachedMachines.size < maxCachedMachines)
			return;

		// Find the machine that has been inactive the longest
		float minTime = 999999f;
		int idx = -1;
		for (int m = 0; m < cachedMachines.size; m++)
		{
			// Never unload a machine without a selected id, nor the active one
			if (cachedMachines[m].machine.GetMachineId() == MachineId.Unselected || cachedMachines[m].machine == activeMachine)
				continue;

			if (cachedMachines[m].lastUsedTime < minTime)
			{
				minTime = cachedMachines[m].lastUsedTime;
				idx = m;
			}
		}

		// If every cached machine is Unselected or active nothing is removed and the cache can grow
		// past the limit.
		if (idx > -1)
		{
			// Found one that's been inactive long enough... time to unload!
			Destroy(cachedMachines[idx].machine.gameObject);
			cachedMachines.RemoveAt(idx);
		}
	}

	public bool AddCachedMachine(GameObject machineBundlePrefab, bool activateMachine)
	{
		UnloadLeastRecentlyUsedMachine();

		// Instantiate it into the world
		GameObject instantiatedMachine = Instantiate(machineBundlePrefab) as GameObject;
		if (instantiatedMachine != null)
		{
			// The clone keeps the prefab name instead of gaining the "(Clone)" suffix.
			instantiatedMachine.name = machineBundlePrefab.name;
			instantiatedMachine.transform.parent = thisTransform;
			instantiatedMachine.transform.localPosition = Vector3.zero;

			Machine m = instantiatedMachine.GetComponent<Machine>();

			// Cache the new machine
			cachedMachines.Add(new CachedMachine(m, Time.time));

			// If requested, activate the newly cached machine
			if (activateMachine && !SetActiveMachine(m.GetMachineId(), null))
			{
				Logger.LogError("Error: Could not activate newly cached machine! - " + machineBundlePrefab.name, Logger.Channel.ASSET_LOADING);
				return false;
			}
		}
		else
		{
			Logger.LogError("Error: Could not load machine bundle! - " + machineBundlePrefab.name, Logger.Channel.ASSET_LOADING);
			return false;
		}

		return true;
	}

	// The currently unlocked machines known to the machine manager
	public List<MachineDef> GetMachineDefs()
	{
		return machineDefs;
	}

	// The number of machine prefabs cached in memory
	public int GetNumMachines()
	{
		return cachedMachines.Count;
	}

	public Machine GetActiveMachine()
	{
		return activeMachine;
	}

	public MachineDef GetActiveMachineDef()
	{
		if (activeMachine != null)
		{
			for (int i = 0; i < machineDefs.Count; i++)
			{
				if (activeMachine.machineId == machineDefs[i].machineId)
				{
					return machineDefs[i];
				}
			}
		}

		// No valid active machine?  What!!
		return machineDefs[0];
	}

	public MachineDef GetMachineDef(MachineId machineId)
	{
		for (int i = 0; i < machineDefs.Count; i++)
		{
			if (machineDefs[i].machineId == machineId)
			{
				return machineDefs[i];
			}
		}
		// Useful default?
		return machineDefs[0];
	}

	public string GetMachineDisplayName(MachineId machineId)
	{
		for (int i = 0; i < machineDefs.Count; i++)
		{
			if (machineDefs[i].machineId == machineId)
			{
				return machineDefs[i].GetDisplayName();
			}
		}
		return machineId.ToString();
	}

	public string GetActiveMachineName()
	{
		if (activeMachine == null)
			return "Unselected";

		return activeMachine.GetMachineName();
	}
	
	public bool SetActiveMachine(MachineId machineId, MachineLoadCallback onMachineLoad)
	{
		// A static guard, so a callback or event raised during selection cannot start a nested
		// selection on any manager.
		if (settingActiveMachine)
		{
			if (onMachineLoad != null)
				onMachineLoad(MachineLoadStatus.ReentrantFailure);
			return false;
		}

		settingActiveMachine = true;
		if (machineId == MachineId.Unselected)
		{
			if (activeMachine != null)
				activeMachine.ActivateMachine(false);
			settingActiveMachine = false;
			return false;
		}

		// Attempt to load the specified machine
		Machine machine = GetCachedMachine(machineId, true);
		if (machine == null)
		{
			// Provide an opportunity to present a status indicator if we need to download the machine
			MachineLoadStatus preloadStatus = MachineLoadStatus.Undefined;
			// A machine not yet cached is loaded asynchronously and this call always returns
			// false; the callback reports progress and can cancel by returning false.
			if (GameManager.GetGDK().IsMachinePrefabOnDisk(machineId))
				preloadStatus = MachineLoadStatus.LoadingFromDisk;
			else
			{
				preloadStatus = MachineLoadStatus.Downloading;
				GameManager.GetGDK().Analytics_MachineSelect_DownloadRequested();
			}

			if (onMachineLoad != null && !onMachineLoad(preloadStatus))
			{
				settingActiveMachine = false;
				return false;
			}

			GameManager.GetGDK().LoadMachinePrefab(machineId, onMachineLoad);
			settingActiveMachine = false;
			return false;
		}
		else
		{
			for (int m = 0; m < cachedMachines.Count; m++) 
			{
				// Only the selected machine stays active; every other cached machine is hidden.
				cachedMachines[m].machine.ActivateMachine(machineId == cachedMachines[m].machineId);
			}
		}

		PowerUps.CachePowerUpCounts();

		// If we get here, we have a valid machine to activate
		activeMachine = machine;
		GameManager.SetActiveMachine(machine);

		if (OnMachineSelected != null)
		{
			OnMachineSelected(machineId);
		}

		settingActiveMachine = false;
		return true;
	}

	public bool IsMachineUnlocked(MachineId machineId)
	{
		for (int i = 0; i < machineDefs.Count; i++)
		{
			if (machineDefs[i].machineId == machineId)
			{
				return machineDefs[i].unlocked;
			}
		}
		// Unknown machines count as unlocked but, below, as unavailable.
		return true;	// Default to being unlocked
	}

	public bool IsMachineAvailable(MachineId machineId)
	{
		for (int i = 0; i < machineDefs.Count; i++)
		{
			if (machineDefs[i].machineId == machineId)
			{
				return machineDefs[i].available;
			}
		}
		return false;
	}

	public void SyncMachinesWithInventory()
	{
		var gameController = GameManager.GetGDK();
		var machineConfig = gameController.Config.GameSettings.GetMachineSelectConfig();

		// Sync local machine state 
		for (int i = 0; i < machineDefs.Count; ++i)
		{
			var machineDef = machineDefs[i];
			var machineId = machineDef.machineId;

			machineDef.unlocked = gameController.IsMachineUnlocked(machineId);
			
			var machineEntry = machineConfig.FindMachine(machineId);
			if (machineEntry != null)
			{
				machineDef.available = machineEntry.Badge != SBSchema.BadgeType.ComingSoon;
				// Secret only while still locked, so unlocking a secret machine reveals it.
				machineDef.secret = !machineDef.unlocked && machineEntry.Badge == SBSchema.BadgeType.Secret;
			}

			machineDef.costTickets = gameController.GetMachineUnlockCost(machineId, "Stars");
			machineDef.costIAP = string.Format("${0}", gameController.GetMachineUnlockCost(machineId, "USD"));
			machineDef.unlockText = gameController.GetMachineUnlockText(machineId);

			var machinePupTypes = gameController.GetMachinePowerUpTypes(machineId);
			// Power-ups are kept only when exactly two come back; otherwise the previous values
			// stay.
			if (machinePupTypes.Length == 2)
			{
				machineDef.powerUpOne = machinePupTypes[0];
				machineDef.powerUpTwo = machinePupTypes[1];
			}
			else
			{
				Logger.LogError("Error: Could not retrieve machine power ups - " + machineId, Logger.Channel.ASSET_LOADING);
			}
		}
	}

	// Find a cached instance of the machine
	public Machine GetCachedMachine(MachineId machineId, bool updateLastUsedTime)
	{
		for (int i = 0; i < cachedMachines.Count; i++)
		{
			if (cachedMachines[i].machineId == machineId)
			{
				if (updateLastUsedTime)
					cachedMachines[i].lastUsedTime = Time.time;
				return cachedMachines[i].machine;
			}
		}
		return null;
	}

	// Find the locked machine that is cheapest for us to purchase
	public MachineDef FindCheapestLockedMachine()
	{
		int machineIdxWithCheapestCost = -1;
		int cheapestCost = 999999;
		for (int i = 0; i < machineDefs.Count; i++)
		{
			MachineDef def = machineDefs[i];
			if (def != null && def.IsAvailable() && !def.IsUnlocked())
			{
				int tixCost = 999999;
				// An unparsable ticket cost sorts as 999999, which never beats the starting value,
				// so such machines are never chosen.
				if (!int.TryParse(def.costTickets, out tixCost))
				{
					tixCost = 999999;
				}

				if (tixCost < cheapestCost)
				{
					machineIdxWithCheapestCost = i;
					cheapestCost = tixCost;
				}
			}
		}
		
		// If we didn't find a machine to recommend, return the first one
		if (machineIdxWithCheapestCost == -1)
		{
			return machineDefs[0];
		}

		return machineDefs[machineIdxWithCheapestCost];
	}

	#endregion
}
