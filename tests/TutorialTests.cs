using System.Reflection;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tutorial, from a new user's first login to its end.
public class TutorialTests : ServerGameTest
{
	// Until the scene is loaded and its load is done (Home's holds the tutorial until then), then
	// its first frames.
	static void In(string scene)
	{
		Assert.True(Run(() => SceneManager.GetActiveScene().name == scene && !GameControl.IsLoading() && !(scene == "Home" && TutorialStateControl.tutorialStop)));
		EngineLoop.RunFrames(2);
	}

	static void Set(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	// Job 25: the title's tutorial start sends a new user home for the tutorial draw; the drawn card
	// bound lands in the stock; deck select starts the tutorial stage once a helper is chosen; its
	// battle runs by itself to the result, which finishes it and goes back to the title, whose talk
	// ends the tutorial; the next start does not begin it again.
	[Fact]
	public void NewUserGoesThroughTheTutorialOnce()
	{
		Program.HoldScenes();
		SceneHost.Hold("Gasha", typeof(GashaControl), root =>
		{
			// Its draw button.
			var slot = new GameObject("gashaButton");
			slot.transform.SetParent(root.transform, false);
			((GashaControl)root).gashaButton = new[] { new GashaControl.GashaButton { gashaButton = slot.AddComponent<ButtonAdapter>(), item = slot.AddComponent<ItemIconControl>() } };
			Program.Dialogs(root);
		});
		SceneHost.Hold("GashaCut", typeof(GashaSkipControl));
		SceneHost.Hold("GashaResult", typeof(GashaResultControl), Program.Dialogs);
		SceneHost.Hold("DeckSelect_002", typeof(DeckSelectControl), root =>
		{
			var deck = (DeckSelectControl)root;
			deck.teamCardIcon = new CardIconControl[5];
			deck.teamTankIcon = new TankIconControl[5];
			deck.teamUnknownIcon = new UnityEngine.UI.Image[5];
			// The helper list scrolls, its content in its scroll view; it has no page dots.
			var helpers = deck.supportTeamControl;
			helpers.pageControl = deck.pvpRivalListControl.pageControl = null;
			helpers.isScroll = true;
			helpers.content.SetParent(helpers.scrollView.transform, false);
			Program.Dialogs(root);
		});
		SceneHost.Hold("Result", typeof(ResultControl), root =>
		{
			var panel = new GameObject("StageResult");
			panel.transform.SetParent(root.transform, false);
			root.GetType().GetField("_stageResultPanel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(root, panel.AddComponent<StageResultPanelControl>());
		});
		// The title's talk at the tutorial's end, down to its closing step.
		SceneHost.Hold("Title", typeof(TutorialStateControl), root =>
		{
			var states = System.Array.CreateInstance(typeof(TutorialStateControl).GetNestedType("State", BindingFlags.NonPublic), 1);
			var state = System.Activator.CreateInstance(states.GetType().GetElementType());
			state.GetType().GetField("mode").SetValue(state, TutorialStateControl.Setting.EndState);
			states.SetValue(state, 0);
			Set(root, "stateArray", states);
			Set(root, "myState", TutorialStateControl.TutorialState.Title);
		});
		EngineLoop.Boot(typeof(GameControl).Assembly);
		Assert.True(Run(() => ApiControl.current != null));
		Assert.True(Run(LogIn()));
		Assert.True(LocalSaveData.Instance.IsTutorial());

		// What the title runs once the tutorial's download is done.
		Assert.True(Run(TutorialStateControl.StartTutorial()));
		In("Home");
		Assert.Equal(TutorialStateControl.TutorialState.Home_00, TutorialStateControl.tutorialNowState);

		GameControl.GotoScene("Gasha");
		In("Gasha");
		// The draw waits for the tutorial's gasha list.
		Assert.True(Run(() => !TutorialStateControl.tutorialStop));
		var gasha = Find<GashaControl>();
		gasha.gashaButton[0].gashaButton.onClick.Invoke();
		In("GashaCut");
		Find<GashaSkipControl>().skipButton.onClick.Invoke();
		In("GashaResult");
		var result = Find<GashaResultControl>();
		Field<ButtonAdapter>(result, "tutorialGashaConfirmButton").onClick.Invoke();
		In("Home");
		Assert.Equal(400u, LocalSaveData.Instance.tutorial_progress);
		var user = server.Users.Find(Data.Instance.local_save.uuid);
		Assert.Contains(user.cards, c => c.card_id == user.tutorial_card);
		Assert.Contains(PlayerStatus.current.cardList, c => c.info.uid == user.tutorial_card);

		// The unit edit and stage select steps are the team and story screens'; leaving the stage
		// detail saves 1100, from which the title's start goes to deck select.
		LocalSaveData.Instance.SetTutorialProgress(1100);
		Assert.True(Run(TutorialStateControl.StartTutorial()));
		In("DeckSelect_002");
		var deckSelect = Find<DeckSelectControl>();
		Assert.True(Run(() => deckSelect.supportTeamControl.iconList.Count == 1));
		EngineLoop.RunFrames(2);
		// A sortie with no helper chosen starts nothing; the next, with the helper, starts the stage.
		deckSelect.operationButton.onClick.Invoke();
		EngineLoop.RunFrames(10);
		Assert.Equal("DeckSelect_002", SceneManager.GetActiveScene().name);
		Assert.Equal(0u, server.Users.Find(user.uuid).playing_stage);
		var helper = deckSelect.supportTeamControl.iconList[0];
		// The helper's select button is a toggle in its prefab.
		helper.selectButton.gameObject.AddComponent<UnityEngine.UI.Toggle>().isOn = true;
		helper.selectButton.onClick.Invoke();
		Assert.NotNull(deckSelect.supportTeamControl.currentBattleFriend);
		BattleJobTests.HoldBattle();
		deckSelect.operationButton.onClick.Invoke();
		In("Battle");
		Assert.Equal(1200u, LocalSaveData.Instance.tutorial_progress);
		Assert.Equal(9001u, server.Users.Find(user.uuid).playing_stage);

		// The tutorial battle runs by itself to the result, which finishes it.
		Assert.True(Run(() => SceneManager.GetActiveScene().name == "Result" && Find<ResultControl>()?.CurrentPanel != null));
		var resultScreen = Find<ResultControl>();
		Assert.Equal(GameStatus.BattleResult.Win, GameStatus.CurrentResult);
		Assert.Equal(1300u, LocalSaveData.Instance.tutorial_progress);
		Assert.True(server.Users.Find(user.uuid).tutorial_battle_done);
		resultScreen.OnNext();
		In("Title");
		// The title's login goes on from the talk into the game.
		Assert.True(Run(() => !LocalSaveData.Instance.IsTutorial()));
		Assert.True(Run(() => SceneManager.GetActiveScene().name == "LoginBonus" || SceneManager.GetActiveScene().name == "Home"));
		Assert.False(TitleControl.tutorialEnd);
		Assert.Equal(10000u, LocalSaveData.Instance.tutorial_progress);

		// A second start from the same data folder: the title reads the tutorial as done, so its
		// login takes the game's way, not the tutorial's.
		EngineLoop.Reset();
		Program.HoldScenes();
		EngineLoop.Boot(typeof(GameControl).Assembly);
		Assert.True(Run(() => Find<TitleControl>() != null && !Data.Instance.local_save.IsEmpty));
		Assert.False(LocalSaveData.Instance.IsTutorial());
	}
}
