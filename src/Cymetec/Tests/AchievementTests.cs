/*
 * NUnit tests drive a TestGameController found in the running Unity scene. They check that
 * achievement progress tracking and custom statistic tracking refuse bad arguments and accept good
 * ones. They also check that simulated bridge messages written as JSON become the controller's
 * completed and summary achievement records. SetUpTests looks up the controller before each test,
 * so every test needs a scene object tagged GameController that carries that component. The
 * message tests compare the parsed records with Achievement objects built by the GetValid helpers,
 * whose field values are chosen to equal those written in the two JSON constants.
 */
using NUnit.Framework;
using Cymetec.GDK;
using System.Collections.Generic;
using UnityEngine;

namespace Cymetec.Tests
{
    [TestFixture]
    public class AchievementTests
    {
        // Constants
        private const string TEST_INVALID_GAME_ID = "-1";
        private const string TEST_INVALID_METRIC = "";
        private const string TEST_INVALID_NAME = "";
        /// <summary>
        /// Both this negative change and a change of zero are expected to be refused, so only
        /// positive quantity changes count as valid.
        /// </summary>
        private const int TEST_INVALID_QUANTITY_CHANGE = -1;
        private const int TEST_INVALID_VALUE = -1;
        /// <summary>
        /// The minimum enum members serve as out-of-range values, and TrackCustomStatistic is
        /// expected to return false for them.
        /// </summary>
        private const AggregationMethodEnum TEST_INVALID_AGGREGATION = AggregationMethodEnum.MIN_AGGREGATION_METHOD;
        private const ConditionEnum TEST_INVALID_CONDITION = ConditionEnum.MIN_CONDITION;

        private const string TEST_VALID_GAME_ID = "TestGameId";
        private const string TEST_VALID_TITLE = "TestAchievement";
        private const string TEST_VALID_METRIC = "TestMetric";
        private const string TEST_VALID_VALID_TO = "TestValidTo";
        private const string TEST_VALID_INTERNAL_METRIC = "TestInternalMetric";
        private const string TEST_VALID_METADATA = "TestMetadata";
        private const string TEST_VALID_MOD = "";
        /// <summary>
        /// GetValidAchievement appends these suffixes to every string field it sets; with
        /// TEST_VALID_MOD_2 the Title becomes "TestAchievement2" and the Metric becomes
        /// "TestMetric2", which match the second entry in the summary JSON.
        /// </summary>
        private const string TEST_VALID_MOD_2 = "2";
        private const string TEST_VALID_NAME = "TestName";
        private const int TEST_VALID_ID = 1;
        private const int TEST_VALID_ID_2 = 2;
        private const int TEST_VALID_PROGRESS = 1;
        /// <summary>
        /// Both summary JSON entries carry MetricProgress 0, which this value matches, while
        /// TEST_VALID_PROGRESS (1) matches the MetricProgress of the completion JSON.
        /// </summary>
        private const int TEST_VALID_PROGRESS_2 = 0;
        private const int TEST_VALID_QUANTITY = 1;
        private const int TEST_VALID_QUANTITY_CHANGE = 1;
        private const int TEST_VALID_REWARD_TYPE = 1;
        private const int TEST_VALID_REWARD_COMMODITY_ID = 1;
        private const int TEST_VALID_ORDER = 1;
        private const int TEST_VALID_COIN_PRICE = 1;
        private const int TEST_VALID_SCOPE = 1;
        private const int TEST_VALID_REWARD_QUANTITY = 1;
        private const int TEST_VALID_VALUE = 1;
        private const AggregationMethodEnum TEST_VALID_AGGREGATION = AggregationMethodEnum.Add;
        private const ConditionEnum TEST_VALID_CONDITION = ConditionEnum.TurnOver;

        /// <summary>
        /// Field values here mirror GetValidCompletedAchievement: Id 1, MetricQuantity 1,
        /// MetricProgress 1 and strings without a suffix. Changing this text or that helper on its
        /// own makes TestHandleAchievementCompleteMessage fail.
        /// </summary>
        private const string TEST_VALID_ACHIEVEMENT_COMPLETE_JSON = "{" +
                                                                    "\"Message\":1016," +
                                                                    "\"Config\":{" +
                                                                        "\"Achievement\":{" +
                                                                            "\"Id\":1," +
                                                                            "\"Title\":\"TestAchievement\"," +
                                                                            "\"Metric\":\"TestMetric\"," +
                                                                            "\"MetricQuantity\":1," +
                                                                            "\"MetricProgress\":1," +
                                                                            "\"Status\":2," +
                                                                            "\"RewardType\":1," +
                                                                            "\"RewardCommodityId\":1," +
                                                                            "\"ValidTo\":\"TestValidTo\"," +
                                                                            "\"InternalMetric\":\"TestInternalMetric\"," +
                                                                            "\"Order\":1," +
                                                                            "\"CoinPrice\":1," +
                                                                            "\"Scope\":1," +
                                                                            "\"RewardQuantity\":1," +
                                                                            "\"Metadata\":\"TestMetadata\"" +
                                                                        "}" +
                                                                    "}" +
                                                                "}";

        /// <summary>
        /// Holds two achievements in Id order 1 then 2, and the second one uses strings with a "2"
        /// suffix. The order matters because TestHandleAchievementSummaryMessage compares entries
        /// by index against GetValidAchievementSummaryList.
        /// </summary>
        private const string TEST_VALID_ACHIEVEMENT_SUMMARY_JSON = "{" +
                                                                   "\"Message\":1017," +
                                                                   "\"Config\":{" +
                                                                        "\"Achievements\":[" +
                                                                            "{" +
                                                                                "\"Id\":1," +
                                                                                "\"Title\":\"TestAchievement\"," +
                                                                                "\"Metric\":\"TestMetric\"," +
                                                                                "\"MetricQuantity\":1," +
                                                                                "\"MetricProgress\":0," +
                                                                                "\"Status\":0," +
                                                                                "\"RewardType\":1," +
                                                                                "\"RewardCommodityId\":1," +
                                                                                "\"ValidTo\":\"TestValidTo\"," +
                                                                                "\"InternalMetric\":\"TestInternalMetric\"," +
                                                                                "\"Order\":1," +
                                                                                "\"CoinPrice\":1," +
                                                                                "\"Scope\":1," +
                                                                                "\"RewardQuantity\":1," +
                                                                                "\"Metadata\":\"TestMetadata\"" +
                                                                            "}," +
                                                                            "{" +
                                                                                "\"Id\":2,"+
                                                                                "\"Title\":\"TestAchievement2\"," +
                                                                                "\"Metric\":\"TestMetric2\"," +
                                                                                "\"MetricQuantity\":1," +
                                                                                "\"MetricProgress\":0," +
                                                                                "\"Status\":0," +
                                                                                "\"RewardType\":1," +
                                                                                "\"RewardCommodityId\":1," +
                                                                                "\"ValidTo\":\"TestValidTo2\"," +
                                                                                "\"InternalMetric\":\"TestInternalMetric2\"," +
                                                                                "\"Order\":1," +
                                                                                "\"CoinPrice\":1," +
                                                                                "\"Scope\":1," +
                                                                                "\"RewardQuantity\":1," +
                                                                                "\"Metadata\":\"TestMetadata2\"" +
                                                                            "}" +
                                                                        "]" +
                                                                    "}" +
                                                                "}";


        /// <summary>
        /// Stays null until SetUpTests runs, and is replaced before every test.
        /// </summary>
        private TestGameController _testGameController = null;

        /// <summary>
        /// With its defaults this builds an incomplete achievement with no progress. Title, Metric,
        /// ValidTo, InternalMetric and Metadata get the mod suffix, and the remaining numeric
        /// fields are fixed at 1. Status is stored as the int value of the enum.
        /// </summary>
        private Achievement GetValidAchievement(int id = TEST_VALID_ID, string mod = TEST_VALID_MOD, int progress = 0, AchievementStatus status = AchievementStatus.Incomplete)
        {
            Achievement achievement = new Achievement()
            {
                Id = id,
                Title = TEST_VALID_TITLE + mod,
                Metric = TEST_VALID_METRIC + mod,
                MetricQuantity = TEST_VALID_QUANTITY,
                MetricProgress = progress,
                Status = (int)status,
                RewardType = TEST_VALID_REWARD_TYPE,
                RewardCommodityId = TEST_VALID_REWARD_COMMODITY_ID,
                ValidTo = TEST_VALID_VALID_TO + mod,
                InternalMetric = TEST_VALID_INTERNAL_METRIC + mod,
                Order = TEST_VALID_ORDER,
                CoinPrice = TEST_VALID_COIN_PRICE,
                Scope = TEST_VALID_SCOPE,
                RewardQuantity = TEST_VALID_REWARD_QUANTITY,
                Metadata = TEST_VALID_METADATA + mod
            };

            return achievement;
        }

        /// <summary>
        /// Uses Id 1, progress 1 and Complete status, the values expected after the completion JSON
        /// has been handled.
        /// </summary>
        private Achievement GetValidCompletedAchievement()
        {
            return GetValidAchievement(TEST_VALID_ID, TEST_VALID_MOD, TEST_VALID_PROGRESS, AchievementStatus.Complete);
        }

        /// <summary>
        /// Returns null for any id other than TEST_VALID_ID or TEST_VALID_ID_2. Both known ids get
        /// progress 0 and the default Incomplete status.
        /// </summary>
        private Achievement GetValidSummaryAchievement(int id)
        {
            if (id == TEST_VALID_ID)
            {
                return GetValidAchievement(id, TEST_VALID_MOD, TEST_VALID_PROGRESS_2);
            }
            else if (id == TEST_VALID_ID_2)
            {
                return GetValidAchievement(id, TEST_VALID_MOD_2, TEST_VALID_PROGRESS_2);
            }

            return null;
        }

        /// <summary>
        /// The order of this list, id 1 then id 2, must match the order of the array in the summary
        /// JSON.
        /// </summary>
        private List<Achievement> GetValidAchievementSummaryList()
        {
            return new List<Achievement>()
            {
                GetValidSummaryAchievement(TEST_VALID_ID),
                GetValidSummaryAchievement(TEST_VALID_ID_2)
            };
        }

        [SetUp]
        public void SetUpTests()
        {
            // Runs before every test. FindGameObjectWithTag returns null when no active object
            // carries the tag, and in that case the chained GetComponent call throws before the
            // test body starts.
            _testGameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<TestGameController>();
        }

        [Test]
        public void TestTrackProgressWithInvalidGameID()
        {
            // The game ID "-1" and a null game ID must both be refused while the metric and
            // quantity stay valid.
            bool trackProgressResult = _testGameController.TrackProgress(TEST_INVALID_GAME_ID, TEST_VALID_METRIC, TEST_VALID_QUANTITY);
            Assert.IsFalse(trackProgressResult);

            trackProgressResult = _testGameController.TrackProgress(null, TEST_VALID_METRIC, TEST_VALID_QUANTITY);
            Assert.IsFalse(trackProgressResult);
        }

        [Test]
        public void TestTrackProgressWithInvalidMetric()
        {
            // An empty metric and a null metric must both be refused.
            bool trackProgressResult = _testGameController.TrackProgress(TEST_VALID_GAME_ID, string.Empty, TEST_VALID_QUANTITY);
            Assert.IsFalse(trackProgressResult);

            trackProgressResult = _testGameController.TrackProgress(TEST_VALID_GAME_ID, null, TEST_VALID_QUANTITY);
            Assert.IsFalse(trackProgressResult);
        }

        [Test]
        public void TestTrackProgressWithInvalidQuantityChange()
        {
            // A quantity change of -1 and a quantity change of 0 must both return false.
            bool trackProgressResult = _testGameController.TrackProgress(TEST_VALID_GAME_ID, TEST_VALID_METRIC, TEST_INVALID_QUANTITY_CHANGE);
            Assert.IsFalse(trackProgressResult);

            trackProgressResult = _testGameController.TrackProgress(TEST_VALID_GAME_ID, TEST_VALID_METRIC, 0);
            Assert.IsFalse(trackProgressResult);
        }

        /// <summary>
        /// Records 1 for the metric first, then asks to add int.MaxValue on top, which would push
        /// the total past int.MaxValue. The controller is expected to refuse that second call, so
        /// the result depends on the count the controller keeps between the two calls.
        /// </summary>
        public void TestTrackProgessWithQuantityOverflow()
        {
            bool trackProgressResult = _testGameController.TrackProgress(TEST_VALID_GAME_ID, TEST_VALID_METRIC, TEST_VALID_QUANTITY);
            Assert.IsTrue(trackProgressResult);

            trackProgressResult = _testGameController.TrackProgress(TEST_VALID_GAME_ID, TEST_VALID_METRIC, int.MaxValue);
            Assert.IsFalse(trackProgressResult);
        }

        [Test]
        public void TestTrackProgressWithValidData()
        {
            // A valid game ID and metric with a quantity of 1 is the baseline case that must
            // succeed.
            bool trackProgressResult = _testGameController.TrackProgress(TEST_VALID_GAME_ID, TEST_VALID_METRIC, TEST_VALID_QUANTITY);
            Assert.IsTrue(trackProgressResult);
        }


        [Test]
        public void TestTrackStatisticWithInvalidName()
        {
            // Each invalid-statistic test changes exactly one argument from the valid set used in
            // TestTrackStatisticWithValidData, so a failure points at the check for that one
            // argument.
            bool trackStatisticResult = _testGameController.TrackCustomStatistic(TEST_INVALID_NAME, TEST_VALID_VALUE, TEST_VALID_AGGREGATION, TEST_VALID_CONDITION);
            Assert.IsFalse(trackStatisticResult);
        }

        [Test]
        public void TestTrackStatisticWithInvalidValue()
        {
            // A value of -1 must be refused while the name, aggregation and condition stay valid.
            bool trackStatisticResult = _testGameController.TrackCustomStatistic(TEST_VALID_NAME, TEST_INVALID_VALUE, TEST_VALID_AGGREGATION, TEST_VALID_CONDITION);
            Assert.IsFalse(trackStatisticResult);
        }

        [Test]
        public void TestTrackStatisticWithInvalidAggregation()
        {
            bool trackStatisticResult = _testGameController.TrackCustomStatistic(TEST_VALID_NAME, TEST_VALID_VALUE, TEST_INVALID_AGGREGATION, TEST_VALID_CONDITION);
            Assert.IsFalse(trackStatisticResult);
        }

        [Test]
        public void TestTrackStatisticWithInvalidCondition()
        {
            bool trackStatisticResult = _testGameController.TrackCustomStatistic(TEST_VALID_NAME, TEST_VALID_VALUE, TEST_VALID_AGGREGATION, TEST_INVALID_CONDITION);
            Assert.IsFalse(trackStatisticResult);
        }

        [Test]
        public void TestTrackStatisticWithValidData()
        {
            // Name "TestName", value 1, aggregation Add and condition TurnOver together must be
            // accepted.
            bool trackStatisticResult = _testGameController.TrackCustomStatistic(TEST_VALID_NAME, TEST_VALID_VALUE, TEST_VALID_AGGREGATION, TEST_VALID_CONDITION);
            Assert.IsTrue(trackStatisticResult);
        }

        [Test]
        public void TestHandleAchievementCompleteMessage()
        {
            // Parsing and handling the JSON must not throw. Afterwards the controller's
            // CompletedAchievement must match the expected object according to IsTheSameAs.
            Assert.DoesNotThrow(() => _testGameController.SimulateBridgeMessageWithJSON(TEST_VALID_ACHIEVEMENT_COMPLETE_JSON));

            Achievement achievement = GetValidCompletedAchievement();
            Assert.That(_testGameController.CompletedAchievement.IsTheSameAs(achievement));
        }

        [Test]
        public void TestHandleAchievementSummaryMessage()
        {
            Assert.DoesNotThrow(() => _testGameController.SimulateBridgeMessageWithJSON(TEST_VALID_ACHIEVEMENT_SUMMARY_JSON));

            List<Achievement> achievements = GetValidAchievementSummaryList();
            // The loop count comes from the expected list, and entries are compared by index, so
            // the controller must keep the JSON order. If the controller holds fewer than two
            // entries the indexing throws, and any extra entries are never checked.
            for (int i = 0, count = achievements.Count; i < count; ++i)
            {
                Assert.That(_testGameController.SummaryAchievements[i].IsTheSameAs(achievements[i]));
            }
        }
    }
}
