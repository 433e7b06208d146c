/*
 * Tells the player how many more tickets the selected machine needs by comparing its parsed ticket
 * cost with the current ticket balance.
 */
using UnityEngine;

public class UIMoreTicketsLabel : UIDataLabel
{
	/// <summary>
	/// Starts as a value Refresh never produces, so the first refresh always writes the label.
	/// </summary>
	string lastText = "*";

	protected override void Refresh()
	{
		if (UIMachineSelectPanel.selected != null)
		{
			int cost = 0;
			if (!int.TryParse(UIMachineSelectPanel.selected.GetTicketCost(), out cost))
			{
				cost = 0;
			}

			int ticketBalance = GameManager.GetGDK().GetTicketBalance();

			string s = string.Empty;
			if (ticketBalance < cost)
			{
				// For example, a cost of 50 and a balance of 30 give "YOU NEED 20 MORE TICKETS TO
				// UNLOCK". With enough tickets the string stays empty.
				s = string.Format("(YOU NEED {0} MORE TICKETS TO UNLOCK)", cost - ticketBalance);
			}

			if (s != lastText)
			{
				label.text = s;
				lastText = s;
			}
		}
	}
}
