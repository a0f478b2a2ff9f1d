using System.Linq;
using System.Reflection;
using Tiger.Common;
using Tiger.InGame;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The tutorial, from a new user's registration at the title to its end.
public class TutorialTests : ServerGameTest
{
	// Until the scene is loaded and its load is done (Home's holds the tutorial until then), then
	// its first frames.
	static void In(string scene)
	{
		Assert.True(Run(() => SceneManager.GetActiveScene().name == scene && !GameControl.IsLoading()));
		EngineLoop.RunFrames(2);
	}

	static void Set(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
	}

	// Job 25: a new user registers from the title, which starts the tutorial and sends them home for
	// its draw; the drawn card bound lands in the stock. From Home's quest button the tutorial stage's
	// detail leads to deck select, which starts it once a helper is chosen; its battle runs by itself
	// with the user's own team to the result, which finishes it and goes back to the title, whose talk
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
		BattleJobTests.HoldStoryScreens();
		BattleJobTests.HoldBattle();
		BattleJobTests.HoldResult();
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
		var title = Title();

		// The policy agreed and a name registered, the title starts the tutorial.
		title.startButton.onClick.Invoke();
		Confirm(title.userPolicyConfirmDialog);
		Assert.True(Run(() => title.registerDialog.gameObject.activeSelf));
		EngineLoop.RunFrames(5);
		title.registerInput.text = "Tester";
		Confirm(title.registerDialog);
		Confirm(title.userNameDialog);
		var home = Home(false);
		Assert.True(LocalSaveData.Instance.IsTutorial());
		Assert.Equal(TutorialStateControl.TutorialState.Home_00, TutorialStateControl.tutorialNowState);
		var user = server.Users.Find(Data.Instance.local_save.uuid);
		Assert.Equal("Tester", user.user_name);

		home.gashaButton.onClick.Invoke();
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
		home = Home(false);
		Assert.Equal(400u, LocalSaveData.Instance.tutorial_progress);
		Assert.Contains(user.cards, c => c.card_id == user.tutorial_card);
		Assert.Contains(PlayerStatus.current.cardList, c => c.info.uid == user.tutorial_card);

		// The stage select holds the tutorial stage alone; its detail's sortie goes to deck select.
		home.questButton.onClick.Invoke();
		BattleJobTests.PressStage(9001);
		StageDetailControl detail = null;
		Assert.True(Run(() => (detail = Find<StageDetailControl>()) != null && Field<DialogControl>(detail, "stageDetailDialog").gameObject.activeSelf));
		EngineLoop.RunFrames(30);
		Assert.Equal("First Drill", Field<UnityEngine.UI.Text>(detail, "stageTitle").text);
		Field<ButtonAdapter>(detail, "gotoQuestButton").onClick.Invoke();
		In("DeckSelect_002");
		var deckSelect = Find<DeckSelectControl>();
		Assert.True(Run(() => deckSelect.supportTeamControl.iconList.Count == 1));
		EngineLoop.RunFrames(2);
		// The tutorial's helper row shows its name and its type's icon.
		var helper = deckSelect.supportTeamControl.iconList[0];
		Assert.Equal("Miyu", helper.nameText.text);
		Assert.True(Run(() => helper.friendIcon.sprite != null));
		// The deck is the user's own first team.
		var team = user.decks[0].team_list[0];
		Assert.Equal(team.tank_id, PlayerStatus.current.currentDeck.team[0].tank.data.id);
		Assert.Equal(team.members.Where(m => m != 0), PlayerStatus.current.currentDeck.team[0].card.Where(c => c != null).Select(c => c.data.id));
		// A sortie with no helper chosen starts nothing; the next, with the helper, starts the stage.
		deckSelect.operationButton.onClick.Invoke();
		EngineLoop.RunFrames(10);
		Assert.Equal("DeckSelect_002", SceneManager.GetActiveScene().name);
		Assert.Equal(0u, user.playing_stage);
		helper.selectButton.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		helper.selectButton.onClick.Invoke();
		Assert.NotNull(deckSelect.supportTeamControl.currentBattleFriend);
		deckSelect.operationButton.onClick.Invoke();
		In("Battle");
		Assert.Equal(1200u, LocalSaveData.Instance.tutorial_progress);
		Assert.Equal(9001u, user.playing_stage);
		Assert.True(Run(() => BattleManager.Instance != null && BattleManager.Instance.Info.Team.GetMembers(TeamID.Own).Any(m => m != null)));

		// The tutorial battle runs by itself to the result, which finishes it.
		ResultControl resultScreen = null;
		Assert.True(Run(() => SceneManager.GetActiveScene().name == "Result" && (resultScreen = Find<ResultControl>())?.CurrentPanel is StageResultPanelControl panel && panel.IsFinishedUpdate));
		Assert.Equal(GameStatus.BattleResult.Win, GameStatus.CurrentResult);
		Assert.Equal(1300u, LocalSaveData.Instance.tutorial_progress);
		Assert.True(user.tutorial_battle_done);
		// Its panels, the experience's and the (empty) drops', then its finish.
		BattleJobTests.PressResult(resultScreen.NextGroup);
		Assert.True(Run(() => resultScreen.CurrentPanel == resultScreen.ItemResultPanel && ((ItemResultPanelControl)resultScreen.ItemResultPanel).IsFinishedUpdate));
		BattleJobTests.PressResult(resultScreen.RetryFinishGroup);
		In("Title");
		// The title's login goes on from the talk into the game.
		Assert.True(Run(() => !LocalSaveData.Instance.IsTutorial()));
		Assert.True(Run(() => SceneManager.GetActiveScene().name == "LoginBonus" || SceneManager.GetActiveScene().name == "Home"));
		Assert.False(TitleControl.tutorialEnd);
		Assert.Equal(10000u, LocalSaveData.Instance.tutorial_progress);

		// A second start from the same data folder: the title's start goes straight into the game.
		EngineLoop.Reset();
		Program.HoldScenes();
		title = Title();
		Assert.False(LocalSaveData.Instance.IsTutorial());
		title.startButton.onClick.Invoke();
		Assert.True(Run(() => SceneManager.GetActiveScene().name == "Home"));
		Assert.False(title.registerDialog.gameObject.activeSelf);
		Assert.Equal(10000u, LocalSaveData.Instance.tutorial_progress);
	}

	// The start, on to the title's start button behind the store key.
	static TitleControl Title()
	{
		EngineLoop.Boot(typeof(GameControl).Assembly);
		TitleControl title = null;
		Assert.True(Run(() => (title = Find<TitleControl>()) != null && Data.Instance.network_data.res_url != null));
		EngineLoop.RunFrames(60);
		Assert.True(Run(ScreenTests.BehindStoreKey(title)));
		return title;
	}
}
