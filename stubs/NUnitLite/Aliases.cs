// Stand-in for the NUnitLite types that the first commit's NUnit/ fragments name and that the NUnit
// package holds under another namespace: each name points at the NUnit package's own type.
global using ITest = NUnit.Framework.Interfaces.ITest;
global using ITestResult = NUnit.Framework.Interfaces.ITestResult;
global using ITestCaseData = NUnit.Framework.Interfaces.ITestCaseData;
global using TestOutput = NUnit.Framework.Interfaces.TestOutput;
