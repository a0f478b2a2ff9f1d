/*
 * Checks that GlobalCanvasControl keeps one instance: a second copy is destroyed within a frame,
 * only one "GlobalCanvas" is created, and that canvas survives loading "Home" while the first
 * control does not.
 */
using Tiger.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's hierarchy, lifecycle and frame loop, through the game's own MonoBehaviour helpers.
public class EngineTests : GameTest
{
	[Fact]
	public void GlobalCanvasIsMadeOnceAndOutlivesSceneLoads()
	{
		var first = new GameObject("GlobalObject").AddComponent<GlobalCanvasControl>();
		var copy = new GameObject("Copy").AddComponent<GlobalCanvasControl>();
		Assert.Same(first, GlobalCanvasControl.current);
		EngineLoop.RunFrame();

		// Unity's == reports a destroyed object as null.
		Assert.True(copy == null);
		var canvas = GlobalCanvasControl.GlobalCanvasObject;
		Assert.Equal("GlobalCanvas", canvas.name);
		Assert.Single(System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name == "GlobalCanvas"));

		var load = SceneManager.LoadSceneAsync("Home");
		Assert.True(EngineLoop.RunUntil(() => load.isDone, 5));
		Assert.True(first == null);
		Assert.False(canvas == null);
		Assert.True(canvas.activeInHierarchy);
	}
}
