using System.Collections.Generic;
using Caltenex.WebNetwork;
using Tiger.OutGame;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class OutGameTests : GameTest
{
	static HomeBanner Banner(int priority)
	{
		return new HomeBanner(new NwoHomeBanner { priority = priority, bundle = "banner", image = "b" + priority });
	}

	// Home's banner strip shows the server's banners highest priority first.
	[Fact]
	public void HomeBannersSortHighestPriorityFirst()
	{
		var banners = new List<HomeBanner> { Banner(2), Banner(5), Banner(-1), Banner(3) };
		banners.Sort();

		Assert.Equal(new[] { 5, 3, 2, -1 }, banners.ConvertAll(b => b.Priority));
	}

	// Scene changes and dialogs wait on a group's fade: it ends when its own animators have played
	// through, and a group with nothing to play ends at once.
	[Fact]
	public void FadeEndsWhenItsAnimatorsHavePlayedThrough()
	{
		var root = new GameObject("Fade");
		var group = root.AddComponent<CompositeAnimatorGroup>();
		var fadeIn = AddAnimator(root, "0", 0.5f);
		var fadeOut = AddAnimator(root, "1", 0.5f);
		Assert.Same(group, CompositeAnimatorGroup.FindGroup("0", "1"));
		Assert.Null(CompositeAnimatorGroup.FindGroup("1", "0"));

		bool done = false;
		group.FadeOut().onComplete.Subscribe(_ => done = true);
		EngineLoop.RunFrame();
		Assert.False(done);
		Assert.True(group.isPlaying.Value);

		Assert.True(EngineLoop.RunUntil(() => done, 300));
		Assert.Equal(1.0f, fadeOut.Seek);
		Assert.Equal(0.0f, fadeIn.Seek);
		Assert.False(group.isPlaying.Value);

		var empty = new GameObject("Empty").AddComponent<CompositeAnimatorGroup>();
		bool emptyDone = false;
		empty.FadeIn().onComplete.Subscribe(_ => emptyDone = true);
		Assert.True(emptyDone);
	}

	// A dialog's blocker closes it on a tap, unless blockers are switched off for the screen.
	[Fact]
	public void BlockerTapReachesItsListenersUnlessBlockersAreDisabled()
	{
		var canvas = new GameObject("Canvas");
		var dialog = new GameObject("Dialog");
		dialog.transform.SetParent(canvas.transform, false);
		var blocker = dialog.AddComponent<BlockerControl>();
		int clicks = 0, shown = 0;
		blocker.onClick.AddListener(() => clicks++);
		blocker.Show(() => shown++);

		var tap = canvas.GetComponentsInChildren<Button>();
		Assert.Single(tap);
		Assert.Equal(0, tap[0].transform.GetSiblingIndex());
		tap[0].OnPointerClick(new PointerEventData(EventSystem.current));
		Assert.Equal(1, clicks);
		Assert.Equal(1, shown);

		BlockerControl.isDisableBlocker = true;
		try
		{
			tap[0].OnPointerClick(new PointerEventData(EventSystem.current));
			Assert.Equal(1, clicks);
		}
		finally
		{
			BlockerControl.isDisableBlocker = false;
		}

		blocker.Hide();
		Assert.False(tap[0].gameObject.activeSelf);
	}

	// A flick follows the screen's y, which grows upwards: a swipe down raises onDown, one up onUp.
	[Fact]
	public void FlickDirectionFollowsTheScreensY()
	{
		var target = new GameObject("Flick");
		target.AddComponent<Image>();
		var flick = target.AddComponent<FlickControl>();
		EngineLoop.RunFrame();
		string seen = "";
		flick.onUp.Subscribe(_ => seen += "up ");
		flick.onDown.Subscribe(_ => seen += "down ");
		foreach (float y in new[] { 250f, 750f })
			ExecuteEvents.Execute<IEndDragHandler>(target, new PointerEventData(EventSystem.current) { pressPosition = new Vector2(0, 500), position = new Vector2(0, y), clickTime = Time.unscaledTime }, (h, d) => h.OnEndDrag((PointerEventData)d));
		Assert.Equal("down up ", seen);
	}

	static CompositeAnimator AddAnimator(GameObject parent, string group, float duration)
	{
		var go = new GameObject(group);
		go.transform.SetParent(parent.transform, false);
		var animator = go.AddComponent<CompositeAnimator>();
		animator.group = group;
		animator.duration = duration;
		return animator;
	}
}
