using System.Collections;
using Tiger.OutGame;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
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

	static Button AddHoldButton(System.Action onHold)
	{
		var go = new GameObject("button");
		var button = go.AddComponent<Button>();
		go.AddComponent<HoldControl>().onHold.AddListener(() => onHold());
		EngineLoop.RunFrame();
		return button;
	}

	static PointerEventData Press(GameObject target)
	{
		return new PointerEventData(null) { eligibleForClick = true, pointerPress = target, rawPointerPress = target };
	}

	// A press held for the threshold on the game clock fires onHold once and cancels the tap.
	[Fact]
	public void HoldingAButtonFiresOnHoldAfterTheThreshold()
	{
		int held = 0;
		var button = AddHoldButton(() => held++);
		var press = Press(button.gameObject);
		PointerDown(button.gameObject, press);
		EngineLoop.RunFrames(30);
		Assert.Equal(0, held);
		Assert.True(EngineLoop.RunUntil(() => held == 1, 60));
		Assert.False(press.eligibleForClick);
		Assert.Null(press.pointerPress);
		EngineLoop.RunFrames(120);
		Assert.Equal(1, held);
	}

	// A release before the threshold drops that press; the stream is armed again for the next one.
	[Fact]
	public void ReleasingEarlyCancelsTheHoldAndRearmsIt()
	{
		int held = 0;
		var button = AddHoldButton(() => held++);
		var first = Press(button.gameObject);
		PointerDown(button.gameObject, first);
		EngineLoop.RunFrames(30);
		PointerUp(button.gameObject, first);
		EngineLoop.RunFrames(120);
		Assert.Equal(0, held);
		Assert.True(first.eligibleForClick);

		PointerDown(button.gameObject, Press(button.gameObject));
		Assert.True(EngineLoop.RunUntil(() => held == 1, 90));
		PointerDown(button.gameObject, Press(button.gameObject));
		Assert.True(EngineLoop.RunUntil(() => held == 2, 90));
	}

	// A control that turns non-interactable while held does not fire.
	[Fact]
	public void HoldIsDroppedWhenTheControlIsNotInteractable()
	{
		int held = 0;
		var button = AddHoldButton(() => held++);
		PointerDown(button.gameObject, Press(button.gameObject));
		button.interactable = false;
		EngineLoop.RunFrames(120);
		Assert.Equal(0, held);
	}

	// A fade runs as a coroutine on the game clock; Skip stops it at the target colour.
	[Fact]
	public void TalkFadeRunsToItsColourAndSkipStopsIt()
	{
		var go = new GameObject("fade");
		var image = go.AddComponent<RawImage>();
		image.color = Color.black;
		var fade = go.AddComponent<TalkFade>();
		fade.PlayFade(1f, Color.white);
		Assert.True(fade.IsPlaying());
		EngineLoop.RunFrames(30);
		Assert.InRange(image.color.r, 0.3f, 0.7f);
		Assert.True(EngineLoop.RunUntil(() => !fade.IsPlaying(), 60));
		Assert.Equal(Color.white, image.color);

		fade.PlayFade(1f, Color.clear);
		EngineLoop.RunFrames(10);
		fade.Skip();
		Assert.False(fade.IsPlaying());
		Assert.Equal(Color.clear, image.color);
		Assert.False(go.activeSelf);
		image.color = Color.red;
		EngineLoop.RunFrames(90);
		Assert.Equal(Color.red, image.color);
	}

	// A hatch follows its open flag from Start on, and stops once its object is destroyed.
	[Fact]
	public void HatchFollowsItsFlagUntilDestroyed()
	{
		var go = new GameObject("tank");
		var hatch = go.AddComponent<Tiger.InGame.HatchCover>();
		var cover = new GameObject("cover").transform;
		var settings = new Tiger.InGame.HatchCoverSettings { cover = cover, localOffset = new Vector3(0f, 1f, 0f) };
		typeof(Tiger.InGame.HatchCover).GetField("covers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(hatch, new[] { settings });
		hatch.Open = false;
		EngineLoop.RunFrame();
		Assert.Equal(Vector3.zero, cover.localPosition);
		hatch.Open = true;
		Assert.Equal(new Vector3(0f, 1f, 0f), cover.localPosition);
		hatch.Open = false;
		Assert.Equal(Vector3.zero, cover.localPosition);

		Object.Destroy(go);
		EngineLoop.RunFrame();
		hatch.Open = true;
		Assert.Equal(Vector3.zero, cover.localPosition);
	}
}
