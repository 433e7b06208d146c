/*
 * Extends the GDK player with a score list and picks awards by commodity key: seven fixed keys
 * count as power-ups, and the first "Stars" award is the ticket award.
 */
using Cymetec.GDK;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

[MyPlayer]
public class SBPlayer : Cymetec.GDK.Player
{
	[Copy]
	public List<int> PlayerScores = new List<int>();
	
	public List<PlayerAward> GetPowerUpAwards(SBGameController controller)
	{
		if (this.Awards == null)
		{
			return null;
		}
		
		// Keys must match exactly; no match gives an empty list, while a null Awards gives null.
		return this.Awards.FindAll(a => a.CommodityKey == "TripleBall" || a.CommodityKey == "LaneCharger" || a.CommodityKey == "StraightShot"
			|| a.CommodityKey == "SweetShot" || a.CommodityKey == "ClusterBall" || a.CommodityKey == "SlowTime" || a.CommodityKey == "MultiBall"
		);
	}

	[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
	public PlayerAward GetTicketAward(SBGameController controller)
	{
		
		if (this.Awards == null)
		{
			return null;
		}
		
		return this.Awards.Find(a => a.CommodityKey == "Stars");
	}
}
