/*
 * Reads and changes the static Configuration and exercises Cache, which the tests share with the
 * game, so each test puts back what it changes: settings restored, Console.Out reset, files
 * deleted. Cache ignores the extension it is given, so saving cache_test.json writes
 * cache_test.txt under persistentDataPath. A key with no file is loaded from the Resources text
 * asset of that name if there is one, otherwise as a new value, and in either case it is written
 * to disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cymetec.GDK;
using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The GDK settings (Resources/gdk.txt), the Logger's channels they open, and the Cache that keeps
/// values in files under persistentDataPath.
/// </summary>
public class ConfigurationTests
{
	[Test]
	public void SettingsAsShippedGrantNothing()
	{
		Assert.IsFalse(Configuration.UnlimitedCoins);
		Assert.IsFalse(Configuration.UnlimitedStars);
		Assert.IsFalse(Configuration.DebugJNI);

		// With unlimited coins and stars off, debiting one more than is held fails.
		Assert.IsFalse(Core.Gdk.DebitCoins(Core.Gdk.GetCoins() + 1, "more than held"));
		Assert.IsFalse(Core.Gdk.DebitStars(Core.Gdk.GetStars() + 1, "more than held"));
	}

	[Test]
	public void LoggingChannelsSettingOpensOnlyThoseChannels()
	{
		// Kept so that finally can restore the shipped settings whatever happens in between.
		GDKConfig settings = Configuration.GetConfigFromValues();
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		// The Logger's lines are caught on Console.Out, which shows which channels printed.
		Console.SetOut(log);
		try
		{
			// With only CACHE open, Cache.Load's line gets through while the ANALYTICS log is
			// dropped.
			Configuration.SetValuesWithConfig(new GDKConfig(settings) { LoggingChannels = (int)Logger.Channel.CACHE });
			Cache.Load<bool>("oldThrowStyle");
			Logger.Log("not shown", Logger.Channel.ANALYTICS);
		}
		finally
		{
			Configuration.SetValuesWithConfig(settings);
			Console.SetOut(stdout);
		}

		StringAssert.Contains("(CACHE) Cache.Load: Loading file oldThrowStyle", log.ToString());
		StringAssert.DoesNotContain("not shown", log.ToString());
	}

	[Test]
	public void CacheSavesUnderPersistentDataPathAsTextAndLoadsBack()
	{
		Dictionary<string, int> scores = new Dictionary<string, int> { { "Classic", 420 } };

		string path = Cache.Save("cache_test.json", scores);

		Assert.AreEqual(Path.Combine(Application.persistentDataPath, "cache_test.txt"), path);
		Assert.IsTrue(Cache.Exists("cache_test"));
		Assert.AreEqual(420, Cache.Load<Dictionary<string, int>>("cache_test")["Classic"]);
		Cache.DeleteCacheFile("cache_test");
		Assert.IsFalse(Cache.Exists("cache_test"));
	}

	[Test]
	public void CacheMissFallsBackToTheResourceElseToANewValueAndWritesIt()
	{
		// A GUID gives a key that no file left over from an earlier run can match.
		string missing = "cache_miss_" + Guid.NewGuid().ToString("N");
		// Deleting gdk first makes Load miss and fall back to Resources/gdk.
		Cache.DeleteCacheFile("gdk");

		GDKConfig fromResource = Cache.Load<GDKConfig>("gdk");
		List<int> fresh = Cache.Load<List<int>>(missing);

		Assert.AreEqual(Resources.Load<TextAsset>("gdk").text, File.ReadAllText(Path.Combine(Application.persistentDataPath, "gdk.txt")));
		Assert.IsFalse(fromResource.UnlimitedCoins);
		// No resource exists for the list key, so a new, empty list is returned and still saved.
		Assert.IsEmpty(fresh);
		Assert.IsTrue(Cache.Exists(missing));
		Cache.DeleteCacheFile("gdk");
		Cache.DeleteCacheFile(missing);
	}
}
