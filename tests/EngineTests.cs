using System.Collections.Generic;
using brivovio;
using Tiger.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's hierarchy, lifecycle and frame loop, through the game's own MonoBehaviour helpers.
public class EngineTests : GameTest
{
	[Fact]
	public void CreatedObjectsAreFoundByNameAndPathUntilDestroyedAtFrameEnd()
	{
		var root = TBmonoBehaviour.CreateGameObject<TBmonoBehaviour>("Root");
		var panel = TBmonoBehaviour.CreateGameObject<TBmonoBehaviour>("Panel", root.gameObject);
		var button = TBmonoBehaviour.CreateGameObject<TBmonoBehaviour>("Button", panel.gameObject);

		Assert.Same(button.transform, TBmonoBehaviour.SearchTrnasform(root.transform, "Button"));
		Assert.Same(panel, TBmonoBehaviour.SearchTrnasform<TBmonoBehaviour>(root.transform, "Panel"));
		Assert.Same(button.gameObject, TBmonoBehaviour.SearchAssignPass(root.transform, "Panel/Button"));
		var all = new List<TBmonoBehaviour>();
		TBmonoBehaviour.SearchTrnasform(root.transform, ref all);
		Assert.Equal(new[] { root, panel, button }, all);

		Object.Destroy(panel.gameObject);
		Assert.NotNull(TBmonoBehaviour.SearchAssignPass(root.transform, "Panel/Button"));
		EngineLoop.RunFrame();

		Assert.Null(TBmonoBehaviour.SearchAssignPass(root.transform, "Panel/Button"));
		Assert.Null(TBmonoBehaviour.SearchTrnasform(root.transform, "Button"));
		Assert.True(button == null);
		Assert.Equal(0, root.transform.childCount);
	}

	[Fact]
	public void GlobalCanvasIsMadeOnceAndOutlivesSceneLoads()
	{
		var first = new GameObject("GlobalObject").AddComponent<GlobalCanvasControl>();
		var copy = new GameObject("Copy").AddComponent<GlobalCanvasControl>();
		Assert.Same(first, GlobalCanvasControl.current);
		EngineLoop.RunFrame();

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
