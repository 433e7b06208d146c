/*
 * Exercises the GDK tools: MeasuringTool's per-message measurements and frame-rate figures,
 * FPSMeter's half-second refresh, the DataManager cache that loads from disk and refreshes from a
 * loopback HTTP server, and RPC calls whose requests the server records as method, path and body.
 * SetUp and TearDown save and restore Time.timeScale around each test, so a test that changes it
 * does not leak into the next. HighScores and HighScoresRpc read their url from static fields,
 * which each test points at its server before adding the component.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cymetec.GDK;
using NUnit.Framework;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The GDK's tools: the measuring tool, the FPS meter, RPC calls and the DataManager cache.
/// </summary>
public class ToolsTests
{
	/// <summary>
	/// The Id from IUnique is what the cache merges refreshed entries by.
	/// </summary>
	public class HighScore : IUnique<int>
	{
		public int Id { get; set; }
		public string Name;
	}

	/// <summary>
	/// Server data as a game keeps it with the GDK: a DataManager with its url.
	/// </summary>
	public class HighScores : DataManager<HighScore, int>
	{
		/// <summary>
		/// Static so the test can set it before AddComponent.
		/// </summary>
		public static string Url;
		public override string url { get { return Url; } }
	}

	public class HighScoresRpc : RPC<List<HighScore>>
	{
		public static string Url;
		public override string url { get { return Url; } }
	}

	/// <summary>
	/// Reply body for both the cache and the RPC: a success flag and two scores, Ids 1 and 2.
	/// </summary>
	private static readonly byte[] ServerScores = Encoding.UTF8.GetBytes("{\"IsSuccess\":true,\"Data\":[{\"Id\":1,\"Name\":\"one\"},{\"Id\":2,\"Name\":\"two\"}]}");

	private float _timeScale;

	[SetUp]
	public void RealTime()
	{
		// Kept so TearDown can put back whatever scale the game had set.
		_timeScale = Time.timeScale;
		Time.timeScale = 1f;
	}

	[TearDown]
	public void GameTime()
	{
		Time.timeScale = _timeScale;
	}

	/// <summary>
	/// A cache on disk written two hours ago: Id 1 named "old", Id 3 named "three".
	/// </summary>
	private static void StaleCacheOnDisk()
	{
		HighScores.DataCache stale = new HighScores.DataCache();
		// Two hours old, so the cache counts as stale and is refreshed.
		stale.modified = DateTime.Now.AddHours(-2);
		stale.data.Add(new HighScore { Id = 1, Name = "old" });
		stale.data.Add(new HighScore { Id = 3, Name = "three" });
		// Saved under the same key that DeleteCacheFile clears.
		Cache.Save("HighScore", stale);
	}

	[Test]
	public void EachCoreMessageStartsAMeasurementTaggedWithIt()
	{
		// CoreReady alone starts the measurement; its tag is the message's command name.
		Core.Send(CoreApp.CoreReady());
		MeasuringTool.TrackEvent("cache miss Ball");
		Core.Frames(5, 0.02f);

		MeasurementResults results = MeasuringTool.StopMeasuring(false);
		Assert.AreEqual("CommandUnityCoreReady", results.Tag);
		Assert.AreEqual(5, results.FramesRendered);
		Assert.AreEqual(new[] { "cache miss Ball" }, results.Events);
		Assert.IsTrue(MeasuringTool.DoesTagMatchLastTrial("CommandUnityCoreReady"));
	}

	[Test]
	public void MeasurementCountsEachFramesRateCappedAtSixty()
	{
		// Stops any measurement left running, so only the frames below are counted.
		MeasuringTool.StopMeasuring(false);
		MeasuringTool.StartMeasuring("rates");
		// 0.0625 seconds per frame is 16 fps; 0.015625 seconds is 64 fps, capped at 60.
		Core.Frames(3, 0.0625f);
		Core.Frames(2, 0.015625f);

		MeasurementResults results = MeasuringTool.StopMeasuring(false);
		// Frames read 16, 16, 16, 60, 60: the minimum is 16, the maximum 60 and the median the
		// middle value, 16; the counts 3 and 2 are the sizes of the two groups.
		Assert.AreEqual(16, results.MinFramerate);
		Assert.AreEqual(60, results.MaxFramerate);
		Assert.AreEqual(16, results.MedianFramerate);
		Assert.AreEqual(3, results.FramesUnderThirtyFPS);
		Assert.AreEqual(2, results.FramesUnderSixtyFPS);
	}

	[Test]
	public void MeasurementReadsFramesAtTheirRealTimeUnderTheGamesTimeScale()
	{
		// With the game's scale set, the same 0.0625-second frames still read 16 fps.
		Time.timeScale = GameManager.globalTimeScale;
		MeasuringTool.StopMeasuring(false);
		MeasuringTool.StartMeasuring("scaled");
		Core.Frames(3, 0.0625f);

		MeasurementResults results = MeasuringTool.StopMeasuring(false);
		Assert.AreEqual(16, results.MinFramerate);
		Assert.AreEqual(16, results.MaxFramerate);
	}

	[Test]
	public void ShortOrUnknownMeasurementIsNotKeptAsATrial()
	{
		MeasuringTool.StopMeasuring(false);
		MeasuringTool.StartMeasuring("Unknown");
		Core.Frames(5);
		// A measurement tagged Unknown still returns results but is not kept as the last trial.
		Assert.IsNotNull(MeasuringTool.StopMeasuring(false));
		Assert.IsFalse(MeasuringTool.DoesTagMatchLastTrial("Unknown"));

		MeasuringTool.StartMeasuring("short");
		Core.Frames(2);
		// Two frames are too few: StopMeasuring returns null and keeps nothing.
		Assert.IsNull(MeasuringTool.StopMeasuring(false));
		Assert.IsFalse(MeasuringTool.DoesTagMatchLastTrial("short"));
	}

	[Test]
	public void FpsMeterShowsTheRateOncePerHalfSecond()
	{
		FPSMeter meter = new FPSMeter();
		// Three frames of 0.125 seconds make 0.375 seconds, short of half a second, so nothing is
		// shown yet.
		for (int i = 0; i < 3; i++)
		{
			Core.Frames(1, 0.125f);
			meter.Update();
		}
		Assert.AreEqual("", meter.GetFPS());

		Core.Frames(1, 0.125f);
		meter.Update();
		// The fourth frame reaches 0.5 seconds: 4 frames in 0.5 seconds is 8 FPS.
		Assert.AreEqual("8 FPS", meter.GetFPS());
	}

	[Test]
	public void DataIsFetchedOnACacheMissKeptOnDiskAndReadFromThereNextTime()
	{
		using (LoopbackHttp server = new LoopbackHttp())
		{
			server.Files["scores"] = ServerScores;
			HighScores.Url = server.Url("scores");
			User.ThisUser.SessionToken = "TOKEN";
			// With no cache file the component must fetch from the server.
			Cache.DeleteCacheFile("HighScore");
			HighScores scores = new GameObject("HighScores").AddComponent<HighScores>();

			// Empty at first: the fetch finishes later, and valid turns true then.
			Assert.IsEmpty(scores.Data);
			Assert.IsTrue(Loopback.Until(() => scores.valid));
			Assert.AreEqual("two", scores[2].Name);
			Object.Destroy(scores.gameObject);
			// The new instance reads from disk; the single recorded request below shows it made
			// none.
			HighScores restarted = new GameObject("HighScores").AddComponent<HighScores>();
			Assert.AreEqual("two", restarted[2].Name);
			Assert.AreEqual(new[] { "GET /scores?SessionToken=TOKEN " }, server.Requests);
			Object.Destroy(restarted.gameObject);
		}
	}

	[Test]
	public void StaleCacheIsServedAtOnceThenRefreshedAndMergedById()
	{
		using (LoopbackHttp server = new LoopbackHttp())
		{
			server.Files["scores"] = ServerScores;
			HighScores.Url = server.Url("scores");
			StaleCacheOnDisk();
			HighScores scores = new GameObject("HighScores").AddComponent<HighScores>();

			// The stale entry is served at once, before the refresh arrives.
			Assert.AreEqual("old", scores[1].Name);
			Assert.IsTrue(Loopback.Until(() => scores.valid));
			Assert.AreEqual("one", scores[1].Name);
			Assert.AreEqual("three", scores[3].Name);
			// Id 1 is overwritten, 2 is added and 3 is kept, giving three entries.
			Assert.AreEqual(3, scores.Data.Count);
			Object.Destroy(scores.gameObject);
		}
	}

	[Test]
	public void ServerErrorKeepsTheCachedData()
	{
		using (LoopbackHttp server = new LoopbackHttp())
		{
			server.Files["scores"] = ServerScores;
			server.Status = 500;
			HighScores.Url = server.Url("scores");
			StaleCacheOnDisk();
			HighScores scores = new GameObject("HighScores").AddComponent<HighScores>();

			Assert.AreEqual("old", scores[1].Name);
			Assert.IsTrue(Loopback.Until(() => server.Requests.Count > 0));
			// Two more frames let the error response be handled before the checks.
			Core.Frames(2);
			Assert.IsFalse(scores.valid);
			// The two entries from disk are kept and valid stays false.
			Assert.AreEqual(2, scores.Data.Count);
			Object.Destroy(scores.gameObject);
		}
	}

	[Test]
	public void RpcSendsArgumentsInTheQueryOrTheFormPostSendsJsonAndErrorsFail()
	{
		using (LoopbackHttp server = new LoopbackHttp())
		{
			server.Files["scores"] = ServerScores;
			HighScoresRpc.Url = server.Url("scores");
			User.ThisUser.SessionToken = "TOKEN";
			HighScoresRpc rpc = new GameObject("HighScoresRpc").AddComponent<HighScoresRpc>();
			List<RPC<List<HighScore>>.Result> results = new List<RPC<List<HighScore>>.Result>();

			// With both flags false the arguments go in a GET query, "a b" encoded as a+b; with
			// both true they go in a POST form body, the array as URL-encoded JSON.
			rpc.Call(results.Add, false, false, new Dictionary<string, object> { { "game", 7 }, { "name", "a b" } });
			Assert.IsTrue(Loopback.Until(() => results.Count == 1));
			rpc.Call(results.Add, true, true, new Dictionary<string, object> { { "game", 7 }, { "list", new[] { 1, 2 } } });
			Assert.IsTrue(Loopback.Until(() => results.Count == 2));
			// Post sends the object as a JSON body; the session token stays in the query.
			rpc.Post(results.Add, new Request { Game = 3, UserId = 4 });
			Assert.IsTrue(Loopback.Until(() => results.Count == 3));
			// A 500 status fails the call with an error beginning with the status.
			server.Status = 500;
			rpc.Call(results.Add, false, false, null);
			Assert.IsTrue(Loopback.Until(() => results.Count == 4));
			server.Status = 200;
			// A 200 response whose body is not the expected JSON also fails with an error.
			server.Files["scores"] = Encoding.UTF8.GetBytes("<html>busy</html>");
			rpc.Call(results.Add, false, false, null);
			Assert.IsTrue(Loopback.Until(() => results.Count == 5));
			Object.Destroy(rpc.gameObject);

			Assert.AreEqual(new[]
			{
				"GET /scores?SessionToken=TOKEN&game=7&name=a+b ",
				"POST /scores?SessionToken=TOKEN game=7&list=%5b1%2c2%5d",
				"POST /scores?SessionToken=TOKEN {\"Game\":3,\"UserId\":4}",
				"GET /scores?SessionToken=TOKEN ",
				"GET /scores?SessionToken=TOKEN "
			}, server.Requests);
			Assert.IsTrue(results[0].IsSuccess);
			Assert.AreEqual("two", results[0].Data[1].Name);
			Assert.IsFalse(results[3].IsSuccess);
			StringAssert.StartsWith("500", (string)results[3].Error);
			Assert.IsFalse(results[4].IsSuccess);
			Assert.IsNotNull(results[4].Error);
		}
	}
}
