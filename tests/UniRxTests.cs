using System.Collections;
using Tiger.OutGame;
using UniRx;
using UnityEngine;
using Xunit;

// Game components whose work rests on UniRx streams, run on the engine's frames.
public class UniRxTests : GameTest
{
	static CompositeAnimatorGroup AddFadeGroup(float duration)
	{
		var go = new GameObject("dialog");
		var group = go.AddComponent<CompositeAnimatorGroup>();
		var element = new GameObject("element");
		element.transform.SetParent(go.transform);
		var animator = element.AddComponent<CompositeAnimator>();
		animator.group = group.fadeInGroup;
		animator.duration = duration;
		return group;
	}

	// A coroutine yielding a fade's onComplete goes on once the fade has run its time on the game clock.
	[Fact]
	public void CoroutineWaitsForTheFadeToComplete()
	{
		var group = AddFadeGroup(1f);
		bool done = false;
		IEnumerator Show()
		{
			yield return group.FadeIn().onComplete.ToYieldInstruction();
			done = true;
		}
		group.StartCoroutine(Show());
		EngineLoop.RunFrames(30);
		Assert.False(done);
		Assert.True(EngineLoop.RunUntil(() => done, 60));
		Assert.InRange(Time.time, 0.9f, 1.2f);
	}

	// A skipped fade, or one with nothing to play, does not hold the coroutine.
	[Fact]
	public void SkippedOrEmptyFadeDoesNotWait()
	{
		var group = AddFadeGroup(1f);
		int steps = 0;
		IEnumerator Show()
		{
			yield return group.FadeIn(true).onComplete.ToYieldInstruction();
			steps++;
			yield return group.FadeOut().onComplete.ToYieldInstruction();
			steps++;
		}
		group.StartCoroutine(Show());
		Assert.Equal(2, steps);
	}
}
