/*
 * Game-context analytics event for the machine selection screen, holding counts of swipes,
 * purchase clicks, tickets and money spent and downloads, plus lists of unlocked machines,
 * download times, version mismatches and failure reasons.
 */
using System.Collections.Generic;

public class SBMachineSelectionEvent : GameContextEvent 
{
    public int SwipesLeft = 0;
    public int SwipesRight = 0;
    public int TicketsHeldAfterSelection = 0;
    public int TicketsSpent = 0;
    /// <summary>
    /// Money is kept in whole cents, unlike the float Price used by the purchase and prompt events.
    /// </summary>
    public int MoneySpentInCents = 0;
    public int NumMachineSelections = 0;
    public bool DisplayedOnSaleBadge = false;
    public int PurchaseClicksTickets = 0;
    public int PurchaseClicksDollars = 0;
    public int NumDownloadRequests = 0;
    public int NumDownloadSuccesses = 0;
    public int NumDownloadFailures = 0;
    public int NumForcedDeletions = 0;
    public List<string> MachinesUnlockedByPlayer = new List<string>();
    public List<float> DownloadTimes = new List<float>();
    public List<string> VersionMismatches = new List<string>();
    public List<string> DownloadFailureReasons = new List<string>();
   
    public override string GetEventName()
    {
        return "MachineSelection";
    }
}
