using Tiger.OutGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The engine's UI components as the game's own UI scripts use them.
public class EngineSurfaceTests : GameTest
{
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
}
