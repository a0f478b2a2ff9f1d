using Tiger.OutGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The engine's UI components as the game's own UI scripts use them.
public class EngineSurfaceTests : GameTest
{
	// Any of a slide tab's switch buttons slides the panel in and out; its blocker shows while it is in.
	[Fact]
	public void SwitchButtonsSlideTheTabInAndOut()
	{
		var tab = new GameObject("SlideTab").AddComponent<SlideTabControl>();
		var open = new GameObject("Open").AddComponent<Button>();
		var close = new GameObject("Close").AddComponent<Button>();
		tab.switchButton = new[] { open, close };
		tab.blockerRawImage = new GameObject("Blocker").AddComponent<RawImage>();
		EngineLoop.RunFrame();
		Assert.False(tab.blockerRawImage.gameObject.activeSelf);

		open.OnPointerClick(new PointerEventData(null));
		Assert.True(tab.blockerRawImage.gameObject.activeSelf);

		close.OnPointerClick(new PointerEventData(null));
		Assert.False(tab.blockerRawImage.gameObject.activeSelf);
	}

	// A toggle shows its checkmark while on and its background while off, from the start and on
	// every click.
	[Fact]
	public void ToggleImageShowsTheGraphicOfTheToggleState()
	{
		var toggle = new GameObject("Toggle").AddComponent<Toggle>();
		var background = new GameObject("Background").AddComponent<Image>();
		var checkmark = new GameObject("Checkmark").AddComponent<Image>();
		background.transform.SetParent(toggle.transform, false);
		checkmark.transform.SetParent(toggle.transform, false);
		toggle.targetGraphic = background;
		toggle.graphic = checkmark;
		toggle.gameObject.AddComponent<ToggleImage>();
		EngineLoop.RunFrame();

		Assert.True(background.gameObject.activeSelf);
		Assert.False(checkmark.gameObject.activeSelf);

		toggle.OnPointerClick(new PointerEventData(null));
		Assert.True(toggle.isOn);
		Assert.False(background.gameObject.activeSelf);
		Assert.True(checkmark.gameObject.activeSelf);
		Assert.Same(checkmark, toggle.targetGraphic);

		toggle.OnPointerClick(new PointerEventData(null));
		Assert.True(background.gameObject.activeSelf);
		Assert.False(checkmark.gameObject.activeSelf);
		Assert.Same(background, toggle.targetGraphic);
	}

	// Holding a button past the threshold raises onHold once and cancels the tap; a release before
	// the threshold raises nothing, and neither does a hold on a button that turned non-interactable.
	[Fact]
	public void HoldPastTheThresholdRaisesOnHoldAndCancelsTheTap()
	{
		var events = new GameObject("EventSystem").AddComponent<EventSystem>();
		var button = new GameObject("Button").AddComponent<Button>();
		var hold = button.gameObject.AddComponent<HoldControl>();
		int holds = 0;
		hold.onHold.AddListener(() => holds++);
		EngineLoop.RunFrame();

		var held = new PointerEventData(events) { pointerPress = button.gameObject, eligibleForClick = true };
		PointerDown(button.gameObject, held);
		EngineLoop.RunFrames(30);
		Assert.Equal(0, holds);
		Assert.True(EngineLoop.RunUntil(() => holds > 0, 120));
		Assert.Null(held.pointerPress);
		Assert.False(held.eligibleForClick);
		EngineLoop.RunFrames(120);
		Assert.Equal(1, holds);

		var tapped = new PointerEventData(events) { pointerPress = button.gameObject, eligibleForClick = true };
		PointerDown(button.gameObject, tapped);
		EngineLoop.RunFrames(30);
		PointerUp(button.gameObject, tapped);
		EngineLoop.RunFrames(120);
		Assert.Equal(1, holds);
		Assert.True(tapped.eligibleForClick);

		var locked = new PointerEventData(events) { pointerPress = button.gameObject, eligibleForClick = true };
		PointerDown(button.gameObject, locked);
		button.interactable = false;
		EngineLoop.RunFrames(120);
		Assert.Equal(1, holds);
		Assert.Same(button.gameObject, locked.pointerPress);
	}
}
