/*
 * A GameController bound to the attributed test config, state, results and player types; the
 * inventory tests look it up through the GameController tag. Start runs the NUnitLite tests only
 * when Introspection.Testing is set. NewTurn does nothing, and the achievement callbacks store
 * what they receive in public fields and log each achievement.
 */
using System.Collections.Generic;
using Cymetec.GDK;
using UnityEngine;

public class TestGameController : GameController<Cymetec.Tests.AttributedTestTurnConfig, Cymetec.Tests.AttributedTestTurnState, Cymetec.Tests.AttributedTestTurnResults,  Cymetec.Tests.AttributedPlayer>
{	
	public Achievement CompletedAchievement;
	public List<Achievement> SummaryAchievements;
	
	void Start()
	{
		if ( Introspection.Testing )
		{
			NUnitLiteUnityRunner.RunTests();
		}
	}

	
	#region GameController methods
	
	public override void NewTurn() {}

	public override void AchievementComplete(Achievement achievement)
	{
		CompletedAchievement = achievement;
		achievement.LogAchievement();
	}

	public override void AchievementSummary(List<Achievement> achievements)
	{
		// The list is stored by reference, not copied, and every entry is logged in order.
		SummaryAchievements = achievements;
		foreach(Achievement achievement in achievements)
		{
			achievement.LogAchievement();
		}
	}

	#endregion
}
