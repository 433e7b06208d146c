// Stand-in for NUnitLite's Unity runner: runs the calling assembly's tests through NUnit's own
// runner API and logs the totals.
using System.Collections.Generic;
using System.Reflection;
using NUnit.Framework.Api;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;

public static class NUnitLiteUnityRunner
{
	public static ITestResult RunTests()
	{
		NUnitTestAssemblyRunner runner = new NUnitTestAssemblyRunner(new DefaultTestAssemblyBuilder());
		runner.Load(Assembly.GetCallingAssembly(), new Dictionary<string, object>());
		ITestResult result = runner.Run(TestListener.NULL, TestFilter.Empty);
		UnityEngine.Debug.Log(string.Format("NUnitLite: {0} passed, {1} failed", result.PassCount, result.FailCount));
		return result;
	}
}
