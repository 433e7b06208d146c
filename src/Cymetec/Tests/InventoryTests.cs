/*
 * Exercises inventory lookups and adjustments through the TestGameController found on the scene
 * object tagged GameController. SetUp saves UnlimitedCoins and UnlimitedStars, turns both off, and
 * TearDown restores the saved values so the change does not outlast the test. Each adjust test
 * first credits coins with the helper, then expects the call to refuse an empty key, an oversized
 * decrease or an empty memo.
 */
using System;
using UnityEngine;
using NUnit.Framework;
using Cymetec.GDK;

namespace Cymetec.Tests
{
	[TestFixture()]
	public class InventoryTests
	{
		private Inventory _inventory;
		private TestGameController _testGameController;

		private const int TEST_INVALID_COMMODITY_ID = -1;
		private const int TEST_INVALID_QUANTITY = -1;
		/// <summary>
		/// A decrease far larger than the 10 coins the helper credits, which the test expects to be
		/// refused.
		/// </summary>
		private const int TEST_INVALID_QUANTITY_CHANGE = -1000000;
		private const string TEST_INVAILD_COMMODITY_KEY = "";
		private const int TEST_INVALID_DEBIT = -1;
		private const int TEST_INVALID_CREDIT = -1;
		private const string TEST_INVALID_MEMO = "";
		
		private const int TEST_VALID_COMMODITY_ID = 3;
		private const int TEST_VALID_COMMODITY_ID_2 = 4;
		private const int TEST_VALID_QUANTITY = 9;
		private const int TEST_VALID_QUANTITY_2 = 12;
		private const int TEST_VALID_QUANTITY_CHANGE_INC = 1;
		private const int TEST_VALID_QUANTITY_CHANGE_DEC = -1;
		private const string TEST_VAILD_COMMODITY_KEY = "Coins";
		private const string TEST_VALID_MEMO = "TestMemo";
		private const int TEST_VALID_DEBIT = 1;
		private const int TEST_VALID_CREDIT = 10;


		private bool _oldUnlimCoins;
		private bool _oldUnlimStars;

		[SetUp]
		public void SetUp()
		{
			_oldUnlimCoins = Configuration.UnlimitedCoins;
			_oldUnlimStars = Configuration.UnlimitedStars;
			
			Configuration.UnlimitedCoins = false;
			Configuration.UnlimitedStars = false;
			
			// Looked up again before every test. FindGameObjectWithTag returns null when no object
			// carries the tag, and then GetComponent would throw.
			_testGameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<TestGameController>();
			_inventory = new Inventory();
		}

		[TearDown]
		public void TearDown()
		{
			Configuration.UnlimitedCoins = _oldUnlimCoins;
			Configuration.UnlimitedStars = _oldUnlimStars;
		}
		
		#region Helper methods
		
		private InventoryLineItem GetValidLineItem()
		{
			return new InventoryLineItem { CommodityKey = TEST_VAILD_COMMODITY_KEY, 
				Quantity = TEST_VALID_QUANTITY};
		}

		private InventoryLineItem GetValidLineItem2()
		{
			return new InventoryLineItem { CommodityKey = TEST_VAILD_COMMODITY_KEY, 
				Quantity = TEST_VALID_QUANTITY_2 };
		}
		
		/// <summary>
		/// Credits TEST_VALID_CREDIT (10) coins with a valid memo, which gives the adjust tests a
		/// balance to move.
		/// </summary>
		private void AddValidCurrencyToInventory()
		{
			_testGameController.CreditCoins( TEST_VALID_CREDIT, TEST_VALID_MEMO );
		}
		
		#endregion
		
		// Runs before the tests that credit coins, as NUnitLite's declaration order ran it.
		[Test, Order(1)]
		public void TestGetInventoryQuantityInvalid()
		{
			// Zero is expected because no credit has yet reached the shared controller, whose
			// balance carries over from one test to the next.
			Assert.AreEqual( 0,
				_testGameController.GetInventoryQuantity(TEST_VAILD_COMMODITY_KEY));
		}

		[Test]
		public void TestAdjustInventoryQuantityByInvalidKey()
		{
			// An empty commodity key with an otherwise valid change and memo must be rejected.
			bool adjusted = 
			_testGameController.AdjustInventoryQuantity( String.Empty, TEST_VALID_QUANTITY_CHANGE_INC, TEST_VALID_MEMO, true );
			Assert.IsFalse( adjusted );
		}
		
		[Test]
		public void TestAdjustInventoryQuantityByValidKey()
		{
			AddValidCurrencyToInventory();
			
			// +1 and then -1 against a balance of at least 10. Both must succeed, and together
			// they leave the balance unchanged.
			bool adjusted = _testGameController.AdjustInventoryQuantity( TEST_VAILD_COMMODITY_KEY, TEST_VALID_QUANTITY_CHANGE_INC, TEST_VALID_MEMO, true );
			Assert.IsTrue( adjusted );
			
			adjusted = _testGameController.AdjustInventoryQuantity( TEST_VAILD_COMMODITY_KEY, TEST_VALID_QUANTITY_CHANGE_DEC, TEST_VALID_MEMO, true );
			Assert.IsTrue( adjusted );
		}
		
		[Test]
		public void TestAdjustInventoryQuantityWithInvalidChange()
		{
			AddValidCurrencyToInventory();
			bool adjusted = 
			_testGameController.AdjustInventoryQuantity( TEST_VAILD_COMMODITY_KEY, TEST_INVALID_QUANTITY_CHANGE, TEST_VALID_MEMO, true );
			Assert.IsFalse( adjusted );
		}
		
		[Test]
		public void TestAdjustInventoryQuantityWithInvalidMemo()
		{
			AddValidCurrencyToInventory();
			bool adjusted = 
			_testGameController.AdjustInventoryQuantity( TEST_VAILD_COMMODITY_KEY, TEST_VALID_QUANTITY_CHANGE_INC, String.Empty, true );
			// Only the memo is invalid here, so rejection must come from the memo check alone.
			Assert.IsFalse( adjusted );
		}
	}
}
