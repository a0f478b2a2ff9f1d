using System.Reflection;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OutGame2Tests : GameTest
{
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	// A tap's burst: each shown particle travels from the start to its own end as the effect's
	// fade-in plays, and the effect hides itself when the fade has ended.
	[Fact]
	public void TapBurstParticlesTravelAndTheEffectHidesWhenDone()
	{
		var root = new GameObject("TapEffect");
		root.AddComponent<RectTransform>();
		var group = root.AddComponent<CompositeAnimatorGroup>();
		var template = new GameObject("Particle");
		template.AddComponent<RectTransform>();
		template.AddComponent<Image>();
		var particle = template.AddComponent<CompositeAnimator>();
		particle.usePosition = true;
		particle.useRotation = true;
		particle.duration = 0.5f;
		template.transform.SetParent(root.transform, false);

		var effect = root.AddComponent<TapEffect>();
		Set(effect, "_particleTemp", particle);
		Set(effect, "_minParticleNum", 3);
		Set(effect, "_maxParticleNum", 3);
		Set(effect, "_minEndPos", new Vector3(0, 50, 0));
		Set(effect, "_maxEndPos", new Vector3(0, 50, 0));
		Set(effect, "_minEndRot", 90f);
		Set(effect, "_maxEndRot", 90f);
		Set(effect, "_minScale", 1f);
		Set(effect, "_maxScale", 1f);
		effect.Initialize();
		Assert.False(template.activeSelf);

		effect.OneShot(new Vector3(10, 20, 0));
		var particles = root.GetComponentsInChildren<CompositeAnimator>(false);
		Assert.Equal(3, particles.Length);
		Assert.True(group.isPlaying.Value);

		Assert.True(EngineLoop.RunUntil(() => !root.activeSelf, 300));
		foreach (var p in particles)
		{
			Assert.Equal(1.0f, p.Seek);
			Assert.Equal(50f, p.positionTo.magnitude, 3);
			Assert.Equal(p.positionTo.x, p.transform.localPosition.x, 3);
			Assert.Equal(p.positionTo.y, p.transform.localPosition.y, 3);
			Assert.Equal(90f, p.transform.localRotation.eulerAngles.z, 2);
		}
	}

	// A delayed element holds still until its delay is over, and its group reports the delay.
	[Fact]
	public void DelayedElementWaitsBeforeItMoves()
	{
		var root = new GameObject("Telop");
		var group = root.AddComponent<CompositeAnimatorGroup>();
		var element = root.AddComponent<CompositeAnimator>();
		element.group = "0";
		element.delay = 0.3f;
		element.duration = 0.3f;

		group.FadeIn();
		EngineLoop.RunFrame();
		Assert.False(group.IsFinishedDelay);
		Assert.Equal(0.0f, element.Seek);

		Assert.True(EngineLoop.RunUntil(() => group.IsFinishedDelay, 100));
		Assert.True(group.isPlaying.Value);
		Assert.True(EngineLoop.RunUntil(() => !group.isPlaying.Value, 100));
		Assert.Equal(1.0f, element.Seek);
	}

	// The start: the game's own start-up builds the global object with its services, loads the
	// header scene beside the title, and a scene change goes through the engine.
	[Fact]
	public void StartBuildsTheGlobalObjectAndSceneChangesLoad()
	{
		EngineLoop.Boot(typeof(GameControl).Assembly);
		EngineLoop.RunFrames(5);

		var global = GameObject.Find("GlobalObject");
		Assert.NotNull(global);
		Assert.NotNull(global.GetComponent<GameControl>());
		Assert.NotNull(global.GetComponent<ApiControl>());
		Assert.NotNull(global.GetComponent<Tiger.Common.Data>());
		Assert.NotNull(global.GetComponent<Tiger.Common.LocalNotification>());
		Assert.True(EngineLoop.RunUntil(() => DBaccessor.DB.IsReady, 60));
		Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByName("Header").isLoaded);

		GameControl.GotoScene("Title", false, false, false);
		Assert.True(EngineLoop.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Title", 300));
	}
}
