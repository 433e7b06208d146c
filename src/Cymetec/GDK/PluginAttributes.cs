/*
 * Declares marker attributes that carry no data, so their presence alone tags a class, field or
 * property. MyTurnState, MyTurnResults, MyTurnConfig and MyPlayer mark a game's turn types, and
 * each has a MyTest counterpart. Copy, AllPlayers and ThisPlayerOnly can only be placed on fields
 * and properties.
 */
#pragma warning disable
using System;
using UnityEngine;

namespace Cymetec.GDK {

	/// <summary>
	/// AllowMultiple is false for every attribute here, so each can appear at most once on a given
	/// target.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class MyTurnState : System.Attribute
        {}

        [System.AttributeUsage(System.AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class MyTurnResults : System.Attribute
        {}

        [System.AttributeUsage(System.AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class MyTurnConfig : System.Attribute
        {}

        /// <summary>
        /// The player markers apply only to classes, unlike the state, results and config markers,
        /// which also fit fields and properties.
        /// </summary>
        [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
        public class MyPlayer : System.Attribute
        {}

        [System.AttributeUsage(System.AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class MyTestTurnState : System.Attribute
        {}

        [System.AttributeUsage(System.AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class MyTestTurnResults : System.Attribute
        {}

        [System.AttributeUsage(System.AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class MyTestTurnConfig : System.Attribute
        {}

        [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false)]
        public class MyTestPlayer : System.Attribute
        {}

		[System.AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class Copy : System.Attribute
        {}

		[System.AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class AllPlayers : System.Attribute
        {}

		[System.AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
        public class ThisPlayerOnly : System.Attribute
        {}
}
