/*
 * Declares the turn config, turn results, turn state and player types that the tests use to build
 * games. Each type is marked with its own test attribute, and fields tagged [Copy] sit beside
 * plain ones. Each constructor sets fixed defaults so that tests can check against known values,
 * such as Foo = 66 on a new player.
 */
using System.Collections.Generic;
using Cymetec.GDK;

namespace Cymetec.Tests
{
	[MyTestTurnConfig]
    public class AttributedTestTurnConfig : TurnConfig<AttributedPlayer>
    {
		[Copy]
		public string LevelName;
		
		public AttributedTestTurnConfig() : base()
		{ 
            LevelName = "DefaultLevel";
			GameId = "TestGameId";
		}
		
		/// <summary>
		/// The copy constructor takes only LevelName from the source. GameId is set to the fixed
		/// test value, not copied.
		/// </summary>
		public AttributedTestTurnConfig(AttributedTestTurnConfig config) : base()
		{ 
            LevelName = config.LevelName;
			GameId = "TestGameId";
		}
    }

	[MyTestTurnResults]
    public class AttributedTestTurnResults : TurnResults
    {
		[Copy]
		public int Foo;
		
		[Copy]
		public string LevelName;
		
		public AttributedTestTurnResults() : base() 
		{ 
			Foo = -134;
			LevelName = "Kazakstan";
		}
    }

	[MyTestTurnState]
    public class AttributedTestTurnState : TurnState
    {
        public string Qux;
		public List<int> SomeList;
		
        public AttributedTestTurnState() : base()
        { 
            Qux = "Banana";
			SomeList = new List<int>();
			SomeList.Add(57);
			SomeList.Add(59);
			SomeList.Add(7123);
		}
    }

    [MyTestPlayer]
    public class AttributedPlayer : Player
    {
		[Copy]
		public int Foo;
		
        public AttributedPlayer() : base()
        { 
			Foo = 66;
		}
    }
}
