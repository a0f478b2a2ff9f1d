using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void BootLoadsTheFirstSceneAndRunsFrames()
	{
		EngineLoop.Boot(typeof(SceneName).Assembly, SceneName.Title);
		EngineLoop.RunFrames(10);

		Assert.Equal(SceneName.Title, SceneManager.GetActiveScene().name);
		Assert.Equal(10, Time.frameCount);
	}
}
