using NUnit.Framework;
using UnityEngine;

/// <summary>
/// The test scene, loaded once for the run as the Unity test scene was: the object tagged
/// "GameController" carrying TestGameController that the first commit's tests look up.
/// </summary>
[SetUpFixture]
public class TestScene
{
	[OneTimeSetUp]
	public void Load()
	{
		GameObject controller = new GameObject("TestGameController");
		controller.tag = "GameController";
		controller.AddComponent<TestGameController>();
	}
}
