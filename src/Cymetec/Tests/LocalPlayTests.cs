/*
 * Runs one local-play progression on a two-player config built from the attributed test types. It
 * checks that the turn leaves the first player and that the turn index advances.
 */
using NUnit.Framework;
using Cymetec.GDK;

namespace Cymetec.Tests
{
	[TestFixture]
    public class LocalPlayTests
    {
        public LocalPlayTests ()
        {
        }

        [Test]
        /// <summary>
        /// Simulates two players. 
        /// False negative: Changing the number of players or for some reason computer play stinks
        /// </summary>
        public void TestLocalPlayProgression()
        {
            AttributedTestTurnConfig config = new AttributedTestTurnConfig();
			config.Players.Add(new AttributedPlayer());
			config.Players.Add(new AttributedPlayer());
			
			// Player 0 is set as the device player and holds the turn, which is the state the
			// progression starts from.
			config.Players[0].IsDevice = true;
			config.Players[0].IsPlayersTurn = true;
			
			AttributedTestTurnResults results = new AttributedTestTurnResults();
			
			AttributedTestTurnConfig outConfig = LocalPlay.GenericProgressGame<AttributedTestTurnConfig, AttributedTestTurnResults, AttributedPlayer>( config, results);
			
			Assert.IsNotNull( outConfig );
			Assert.AreEqual (outConfig.Players[0].IsPlayersTurn, false);
			// Starting from a new config, the returned config is expected at turn index 2.
			Assert.AreEqual( outConfig.CurrentTurnIndex, 2);
        }

    }
}
