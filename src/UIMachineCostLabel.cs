/*
 * Shows the ticket or IAP cost of the machine selected in UIMachineSelectPanel, chosen by
 * unlockType, and writes the label only when the cost string changes.
 */
using UnityEngine;

public class UIMachineCostLabel : UIDataLabel
{
    public UnlockType unlockType;
    private string lastCost = string.Empty;

    protected override void Refresh() 
	{
        if (UIMachineSelectPanel.selected != null)
        {
            var cost = unlockType == UnlockType.WithTickets ? UIMachineSelectPanel.selected.GetTicketCost() : UIMachineSelectPanel.selected.GetIAPCost();
            if (cost != lastCost)
            {
                label.text = cost;
                lastCost = cost;
            }
        }
	}
}
