using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using AssetBundles;
using DBaccessor;
using Message;
using Tiger.Common;
using Tiger.InGame;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

public class BattleJobTests : ServerGameTest
{
	public BattleJobTests()
	{
		// The game's own start: the global services, the Photon manager and the header scene.
		Boot();
		EngineLoop.RunFrames(5);
		var photon = new GameObject("PhotonManager");
		UnityEngine.Object.DontDestroyOnLoad(photon);
		photon.AddComponent<Tiger.Photon.PhotonManager>();
	}

	// A new user registered and logged in as the title's steps do it, master data included.
	static void LoggedIn()
	{
		Assert.True(Run(LogIn("tester")));
	}

	// What the Battle scene holds: the manager with its views (two team cameras, five player panels
	// with two skill buttons each) and closed dialogs with their fades, the generator, the sound
	// manager, the talk managers, the direction tool, the reactions and the screen fader.
	internal static void HoldBattle()
	{
		SceneHost.Hold("Battle", typeof(BattleManager), m =>
		{
			Program.Dialogs(m);
			var players = m.GetComponentInChildren<Tiger.InGame.UI.PlayerTeamStatus>(true);
			var flags = BindingFlags.Instance | BindingFlags.NonPublic;
			for (int i = 0; i < 5; i++)
			{
				var panel = new GameObject("Player" + i, typeof(RectTransform)).AddComponent<Tiger.InGame.UI.PlayerStatus>();
				panel.transform.SetParent(players.transform, false);
				var skills = new GameObject("Skills", typeof(RectTransform)).AddComponent<Tiger.InGame.UI.SkillControlBundle>();
				skills.transform.SetParent(panel.transform, false);
				typeof(Tiger.InGame.UI.SkillControlBundle).GetField("_controllers", flags).SetValue(skills, new Tiger.InGame.UI.SkillControl[2]);
				typeof(Tiger.InGame.UI.PlayerStatus).GetField("_skillControlBundle", flags).SetValue(panel, skills);
			}
			var views = m.GetComponentInChildren<BattleView>(true);
			typeof(BattleView).GetField("teamCameras", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(views, new Camera[2]);
			// A damage reaction shows a base and an overlay caption and number.
			foreach (var reaction in m.GetComponentsInChildren<Tiger.InGame.UI.Reaction>(true))
			{
				typeof(Tiger.InGame.UI.Reaction).GetField("captions", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(reaction, new Tiger.InGame.UI.CaptionView[2]);
				typeof(Tiger.InGame.UI.Reaction).GetField("numbers", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(reaction, new Tiger.InGame.UI.NumbersView[2]);
			}
		});
		SceneHost.Hold("Battle", typeof(RandomValueGenerator));
		SceneHost.Hold("Battle", typeof(BattleCharaTalkManager));
		SceneHost.Hold("Battle", typeof(BattleRivalTalkManager));
		SceneHost.Hold("Battle", typeof(Tiger.InGame.Directions.DirectionTool));
		SceneHost.Hold("Battle", typeof(Tiger.InGame.UI.ReactionResources));
		SceneHost.Hold("Battle", typeof(ScreenFader), s => s.gameObject.name = "ScreenFader");
		// The tanks' animators carry a controller (with no clips), the field's tank locator a place
		// for each of the five tanks of a side.
		SceneHost.Prefab(typeof(Animator), a => ((Animator)a).runtimeAnimatorController = new RuntimeAnimatorController());
		SceneHost.Prefab(typeof(AssignLocator), l => typeof(AssignLocator).GetField("positions", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(l, Enumerable.Range(0, 5).Select(i => new GameObject("position" + i).transform).ToArray()));
		// A drop view shows a downed rival's drops each by an icon of its own (four of them), an image
		// that fades in.
		SceneHost.Prefab(typeof(Tiger.InGame.UI.DropView), v => typeof(Tiger.InGame.UI.DropView).GetField("instances", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(v, Enumerable.Range(0, 4).Select(i =>
			{
				var icon = new GameObject("icon" + i, typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(CompositeAnimatorGroup));
				icon.AddComponent<CompositeAnimator>().group = "0";
				icon.transform.SetParent(v.transform, false);
				return icon.AddComponent<Tiger.InGame.UI.DropIcon>();
			}).ToArray()));
	}

	// What the Result scene holds: the result screen with its panels (a stage's, a PvP match's, the
	// first clear's with three reward icons, the items'), and a next and a finish button in their
	// groups, which call the screen's next and finish.
	internal static void HoldResult()
	{
		SceneHost.Hold("Result", typeof(ResultControl), root =>
		{
			var result = (ResultControl)root;
			Panel<StageResultPanelControl>(result, "_stageResultPanel");
			Panel<PvpResultPanel>(result, "_pvpResultPanel");
			typeof(FirstClearPanelControl).GetField("_rewardIcons", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(Panel<FirstClearPanelControl>(result, "_firstClearPanel"), new RewardIconControl[3]);
			Panel<ItemResultPanelControl>(result, "_itemResultPanel");
			Button(result.NextGroup, result.OnNext);
			Button(result.RetryFinishGroup, result.OnFinish);
		});
	}

	static void Button(CompositeAnimatorGroup group, UnityEngine.Events.UnityAction press)
	{
		var button = new GameObject("Button", typeof(RectTransform)).AddComponent<UnityEngine.UI.Button>();
		button.transform.SetParent(group.transform, false);
		button.onClick.AddListener(press);
	}

	static T Panel<T>(ResultControl result, string field) where T : ResultPanelBase
	{
		var panel = new GameObject(typeof(T).Name, typeof(RectTransform)).AddComponent<T>();
		panel.transform.SetParent(result.transform, false);
		typeof(ResultControl).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(result, panel);
		return panel;
	}

	// The button a result screen's group holds.
	internal static void PressResult(CompositeAnimatorGroup group)
	{
		group.GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.Invoke();
	}

	// An actor as a builder leaves it: its spec, attribute and place in a team.
	class Fighter : Actor
	{
		public Fighter(int hp, int attack, int defense, int reload, TeamID team = TeamID.Own, int index = 0)
		{
			currentSpec = new BattleParameter();
			currentSpec.Core.MaxHP = hp;
			currentSpec.Core.HP = hp;
			currentSpec.Core.Attack = attack;
			currentSpec.Core.Defense = defense;
			currentSpec.Core.Reload = reload;
			attribute = new BattleAttribute(1);
			JoinTeam = new TeamIndex(team, index) { uniqueId = index };
			var gauge = new Tiger.InGame.Additional.ActionGauge();
			gauge.Initialize(new brivovio.TBFixedDecimal(1));
			activeSkillController = new Tiger.InGame.Additional.ActiveSkillController(new Tiger.InGame.Additional.ActionGaugeController(2, gauge));
		}
	}

	// A skill button: the place its order holds in the queue (0: none).
	class SkillButton : ISkillControl
	{
		public uint number;
		public void SetOrderNumber(uint orderNumber) { number = orderNumber; }
		public void SetStandbySpriteProvider(Tiger.InGame.UI.IStandbySpriteProvider provider) { }
		public void SetIcon(Sprite iconSprite) { }
		public void SetSleep(bool isSleep) { }
		public bool IsSleep() { return false; }
		public void Standby() { }
		public void Unstandby() { }
		public bool IsStandby() { return false; }
		public void SetBlindProgress(bool isBlind) { }
		public bool IsBlindProgress() { return false; }
		public void ApplyProgress(float rate, int count) { }
		public void SetVisible(bool isVisible) { }
		public bool IsVisible() { return true; }
		public void SetPause(bool isPause) { }
		public bool IsPause() { return false; }
	}

	// Solo skill orders queue in the order given, at most five: a sixth pushes out the oldest, and
	// ordering a queued skill again takes it back; a queued skill's slot is locked.
	[Fact]
	public void SkillOrdersQueueUpToFiveAndToggle()
	{
		// Accepted orders ready their actions in the battle's action processor.
		LoggedIn();
		SceneHost.Place(typeof(BattleManager));
		Assert.True(Run(() => BattleManager.Instance.ActionProcessor != null));
		var builder = new SkillOrderServiceBuilder();
		builder.SetThrottle(new SkillRegisterLimit(5)).SetOrderSender(new SendSkillOrderDirectly(builder.Receiver)).SetEventer(new SkillOrderServiceEventForSingle());
		SkillOrderService service = builder.Create();
		var actors = Enumerable.Range(0, 6).Select(i => new Fighter(100, 10, 10, 50, TeamID.Own, i)).ToArray();
		var buttons = actors.Select(a => new SkillButton()).ToArray();
		for (int i = 0; i < actors.Length; i++)
		{
			service.CreateProvider(new SkillProperty { owner = actors[i], slotIndex = 0, actionParamUid = 2 }, buttons[i]);
		}

		for (int i = 0; i < 5; i++) Assert.True(service.Receive(TeamID.Own, (uint)i, 0, 2, 1));
		Assert.Equal(new uint[] { 1, 2, 3, 4, 5, 0 }, buttons.Select(b => b.number));
		Assert.True(actors[0].ActiveSkill.IsLocked(0));

		service.Receive(TeamID.Own, 5, 0, 2, 1);
		Assert.Equal(new uint[] { 0, 1, 2, 3, 4, 5 }, buttons.Select(b => b.number));
		Assert.False(actors[0].ActiveSkill.IsLocked(0));

		service.Receive(TeamID.Own, 2, 0, 2, 1);
		Assert.Equal(new uint[] { 0, 1, 0, 2, 3, 4 }, buttons.Select(b => b.number));
	}

	// The damage formula's parts and the heal with the battle's constants (CommonKeyValue 20000-20010).
	[Fact]
	public void DamageAndRecoveryFollowTheBattleConstants()
	{
		LoggedIn();
		var from = new Fighter(1000, 100, 10, 100);
		var to = new Fighter(1000, 10, 40, 100);
		var main = new BATTLEACTIONPARAM_MAIN { baseScale = 65536, correctionByRemainingMember2 = 32768, subTargetDefenseScale = 16384 };

		Assert.Equal(100, BattleCalculator.CalculateAttack(from, main).GetInt());
		Assert.Equal(40, BattleCalculator.CalculateDefense(to).GetInt());
		// The attack scale adds the correction for the members left; it never goes below zero.
		Assert.Equal(98304, BattleCalculator.CalculateAttackScale(from, main, 0, 2).Get());
		Assert.Equal(65536, BattleCalculator.CalculateAttackScale(from, main, 0, 1).Get());
		main.correctionByRemainingMember1 = -131072;
		Assert.Equal(0, BattleCalculator.CalculateAttackScale(from, main, 0, 0).Get());
		Assert.Equal(49152, BattleCalculator.CalculateDefenseScale(to, main).Get());
		// A critical hit or a block scales the damage, both at once cancel out.
		Assert.Equal(98304, BattleCalculator.CalculateDamageScaleByEffectivity(from, to, true, false).Get());
		Assert.Equal(32768, BattleCalculator.CalculateDamageScaleByEffectivity(from, to, false, true).Get());
		Assert.Equal(65536, BattleCalculator.CalculateDamageScaleByEffectivity(from, to, true, true).Get());
		// A heal of 33 % of the maximum HP is cut down to tens.
		Assert.Equal(320, BattleCalculator.CalculateRecovery(from, BattleCalculator.GetConvertedRate(33), 0));
	}

	// A rival's plan picks its actions by weight (none of weight 0) until its use limit.
	[Fact]
	public void RivalPlanPicksByWeightUntilItsLimit()
	{
		LoggedIn();
		var rng = new GameObject("Random").AddComponent<RandomValueGenerator>();
		rng.Initialize(7);
		var plan = new Tiger.InGame.AI.Decision.Plan(rng);
		plan.Initialize(null, DB.Instance.BattleAI[2]);
		uint chosen = 0;

		Assert.True(plan.MightAction(ref chosen));
		Assert.Equal(2u, chosen);
		chosen = 0;
		Assert.True(plan.MightAction(ref chosen));
		Assert.Equal(2u, chosen);
		chosen = 0;
		Assert.False(plan.MightAction(ref chosen));
		Assert.Equal(0u, chosen);
		Assert.True(plan.IsLimit);
	}

	// Turns go to the higher reload first, then the lower place in the team, then the own team.
	[Fact]
	public void TurnsGoByReloadThenPlaceThenTeam()
	{
		var slow = new Fighter(100, 10, 10, 50, TeamID.Own, 1);
		var fast = new Fighter(100, 10, 10, 80, TeamID.Rival, 2);
		var rival = new Fighter(100, 10, 10, 50, TeamID.Rival, 0);
		var own = new Fighter(100, 10, 10, 50, TeamID.Own, 0);
		var turns = new System.Collections.Generic.List<Actor> { slow, fast, rival, own };

		new TurnActorSort().Sort(turns);

		Assert.Equal(new Actor[] { fast, own, rival, slow }, turns);
	}

	// The screens before the battle as their scenes hold them: the stage list, the detail's drops and
	// the deck screen's helpers and the shop's items and categories scroll (each stage's banner and each
	// icon its button), the deck screen has five team slots; every dialog has its fades and starts closed.
	internal static void HoldStoryScreens()
	{
		SceneHost.Hold("StageSelect_002", typeof(Tiger.OutGame.StageSelect.StageSelectControl), root =>
		{
			var table = root.GetComponentInChildren<Tiger.OutGame.StageSelect.StageIconTable>(true);
			Scrolls(table, table.content, table.scrollView, table.template);
			// The event chapters and their stages are laid out in a column of the event list's scroll view.
			var events = root.GetComponentInChildren<Tiger.OutGame.StageSelect.EventStageIconTable>(true);
			events.layout._isVertical = true;
			events.layout._scrollView = events.scrollView;
			events.scrollView.viewport = (RectTransform)events.scrollView.transform;
			Program.Dialogs(root);
		});
		SceneHost.Hold("EpisodeSelect", typeof(Tiger.OutGame.StageSelect.ChapterIconTable), root =>
		{
			var table = (Tiger.OutGame.StageSelect.ChapterIconTable)root;
			Scrolls(table, table.content, table.scrollView, table.template);
		});
		SceneHost.Hold("StageDetail", typeof(StageDetailControl), root =>
		{
			var items = root.GetComponentInChildren<StageDetailItemTable>(true);
			Scrolls(items, items.content, items.scrollView, null);
			Program.Dialogs(root);
			// The skip result's rank-up effect fades in and out by groups of its own.
			var rankUp = Field<CompositeAnimatorGroup>(Field<PlayerRankUpEffectControl>(Field<SpeedResultDialog>(root, "skipResultDialog"), "_rankUpEffect"), "_effectAnimator");
			(rankUp.fadeInGroup, rankUp.fadeOutGroup) = ("in", "out");
			Program.Fades(rankUp);
		});
		SceneHost.Hold("Talk", typeof(TalkSDControl), root =>
		{
			// The whole talk fades in from black and out to it, each line to its own fade color; the back
			// log starts closed, each of its blocks naming its speaker above the lines.
			var talk = (TalkSDControl)root;
			talk.overallFade.gameObject.AddComponent<UnityEngine.UI.RawImage>();
			Field<TalkFade>(talk, "fade").gameObject.AddComponent<UnityEngine.UI.RawImage>();
			talk.overallFadeTime = 0.5f;
			var log = Field<TalkLog>(talk, "talkLog").talkBackLog;
			foreach (string part in new[] { "Name", "Serif" }) new GameObject(part, typeof(UnityEngine.UI.Text)).transform.SetParent(log.logTempBase.transform, false);
			log.gameObject.SetActive(false);
			Program.Dialogs(root);
		});
		SceneHost.Hold("DeckSelect_002", typeof(DeckSelectControl), root =>
		{
			var deck = (DeckSelectControl)root;
			deck.unitButton = new ButtonAdapter[5];
			deck.teamCardIcon = new CardIconControl[5];
			deck.teamTankIcon = new TankIconControl[5];
			deck.teamUnknownIcon = new UnityEngine.UI.Image[5];
			// The helper list scrolls, its content in its scroll view; it has no page dots.
			var helpers = deck.supportTeamControl;
			helpers.pageControl = deck.pvpRivalListControl.pageControl = null;
			helpers.isScroll = true;
			helpers.content.SetParent(helpers.scrollView.transform, false);
			// The sort dialog's orders, one on at a time.
			var orders = deck.sortDialog.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
			deck.sortOrderToggle = Enumerable.Range(0, 3).Select(i => new GameObject("Order" + i, typeof(RectTransform)).AddComponent<UnityEngine.UI.Toggle>()).ToList();
			deck.sortOrderToggle.ForEach(t => { t.transform.SetParent(deck.sortDialog.transform, false); t.group = orders; });
			Program.Dialogs(root);
		});
		// A helper's select button is a toggle in its prefab.
		SceneHost.Prefab(typeof(DeckFriendTeamControl), helper => ((DeckFriendTeamControl)helper).selectButton.gameObject.AddComponent<UnityEngine.UI.Toggle>());
		SceneHost.Hold("Shop", typeof(Tiger.OutGame.Shop.ShopControl), root =>
		{
			var shop = (Tiger.OutGame.Shop.ShopControl)root;
			Scrolls(shop, shop.content, shop.scrollView, shop.template);
			var tabs = Field<Tiger.OutGame.Shop.ShopCategoryTable>(shop, "_category");
			Scrolls(tabs, tabs.content, tabs.scrollView, tabs.template);
			Program.Dialogs(root);
		});
	}

	// A list that scrolls, five icons in view: its content laid out in its scroll view, no page dots;
	// each icon (banner) is its own button.
	static void Scrolls(MonoBehaviour table, RectTransform content, UnityEngine.UI.ScrollRect view, MonoBehaviour banner)
	{
		table.GetType().GetField("pageControl").SetValue(table, null);
		table.GetType().GetField("isScroll").SetValue(table, true);
		table.GetType().GetField("pageSize").SetValue(table, 5);
		content.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
		content.SetParent(view.transform, false);
		if (banner == null) return;
		banner.gameObject.AddComponent<UnityEngine.UI.Button>();
		banner.GetType().GetField("_button", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(banner, banner.gameObject.AddComponent<ButtonAdapter>());
	}

	static string Active()
	{
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
	}

	// A logged-in user past the tutorial goes from Home's quest button to the stage select, with the
	// Talk, Battle and Result scenes held: the first visit opens the chapters, where the first
	// chapter's opening plays; it is chosen.
	static void OpenStageSelect()
	{
		LoggedIn();
		LocalSaveData.Instance.SetTutorialProgress(10000);
		HoldStoryScreens();
		HoldBattle();
		HoldResult();
		OpenChapter(Home());
	}

	// Home's quest button to the chapters, where the first chapter is chosen.
	static void OpenChapter(HomeControl home)
	{
		home.questButton.onClick.Invoke();
		Tiger.OutGame.StageSelect.ChapterIconControl chapter = null;
		Assert.True(Run(() => (chapter = Find<Tiger.OutGame.StageSelect.ChapterIconTable>()?.iconList.FirstOrDefault(i => i.gameObject.activeInHierarchy)) != null
			&& Field<ButtonAdapter>(chapter, "_button").interactable));
		Click(chapter);
	}

	// A new player's first clear from Home (the first stage's, its talk played), finished back to
	// the stage select, then the complete stage's skip three times, each for a speed ticket the
	// player holds, its result closed once its effects (the last one's rank-up) end: they bring it
	// to the level that opens the go-out and the club.
	internal static void ClearFirstStages(HomeControl home)
	{
		OpenChapter(home);
		Sortie(Detail(101));
		PlayTalk("Result");
		Finish();
		var detail = Detail(101);
		var result = Field<SpeedResultDialog>(detail, "skipResultDialog");
		var rankUp = Field<PlayerRankUpEffectControl>(result, "_rankUpEffect");
		for (int skip = 1; skip <= 3; skip++)
		{
			// The skip answers once the stage is complete: its first clear met its challenge, no continue.
			EngineLoop.RunFrames(30);
			var speed = Field<ButtonAdapter>(detail, "speedButton");
			Assert.True(speed.interactable);
			speed.onClick.Invoke();
			Confirm(Field<DialogControl>(detail, "skipConfirm"));
			if (skip == 3)
			{
				Assert.True(Run(() => Field<UnityEngine.UI.Text>(rankUp, "_rankNum").text == "2" && Field<bool>(rankUp, "_isFinished")));
				Field<UnityEngine.UI.Button>(rankUp, "_button").onClick.Invoke();
			}
			Assert.True(Run(() => result.Dialog.gameObject.activeSelf && result.Dialog.confirmButton.interactable));
			Confirm(result.Dialog);
		}
	}

	// The stages the stage select's list shows, once it shows the first.
	static uint[] Listed()
	{
		System.Func<uint[]> shown = () => Find<Tiger.OutGame.StageSelect.StageIconTable>()?.iconList.Where(i => i.gameObject.activeInHierarchy && i.Data != null).Select(i => i.Data.StageId).ToArray() ?? new uint[0];
		Assert.True(Run(() => Active() == "StageSelect_002" && !GameControl.IsLoading() && shown().Contains(101u)));
		EngineLoop.RunFrames(10);
		return shown();
	}

	// A stage's banner pressed on the stage select's list.
	internal static void PressStage(uint stageId)
	{
		Tiger.OutGame.StageSelect.StageIconControl icon = null;
		Assert.True(Run(() => (icon = Find<Tiger.OutGame.StageSelect.StageIconTable>()?.iconList.FirstOrDefault(i => i.gameObject.activeInHierarchy && i.Data?.StageId == stageId)) != null));
		EngineLoop.RunFrames(10);
		Click(icon);
	}

	// A battle stage's banner pressed opens its detail.
	static StageDetailControl Detail(uint stageId)
	{
		PressStage(stageId);
		StageDetailControl detail = null;
		Assert.True(Run(() => (detail = Find<StageDetailControl>()) != null && Field<DialogControl>(detail, "stageDetailDialog").gameObject.activeSelf));
		return detail;
	}

	// The detail's sortie goes to the deck screen, whose confirm starts the stage into the Talk scene
	// (a stage played before with no talk, into its battle); picks, given, is what is done on the deck screen first.
	static void Sortie(StageDetailControl detail, System.Action<DeckSelectControl> picks = null)
	{
		EngineLoop.RunFrames(30);
		Field<ButtonAdapter>(detail, "gotoQuestButton").onClick.Invoke();
		DeckSelectControl deck = null;
		Assert.True(Run(() => Active() == "DeckSelect_002" && (deck = Find<DeckSelectControl>()) != null));
		EngineLoop.RunFrames(30);
		picks?.Invoke(deck);
		deck.operationButton.onClick.Invoke();
		var confirm = Field<DialogControl>(deck, "_editConfirmDialog");
		Assert.True(Run(() => confirm.gameObject.activeInHierarchy));
		EngineLoop.RunFrames(30);
		confirm.confirmButton.onClick.Invoke();
		Assert.True(Run(() => Active() == "Talk" || Active() == "Battle"));
	}

	// A talk shown in auto mode to its last line: the lines it showed.
	static System.Collections.Generic.List<string> PlayTalk(string next)
	{
		Assert.True(Run(() => Active() == "Talk" && Find<TalkSDControl>() != null));
		var talk = Find<TalkSDControl>();
		var text = Field<TalkLog>(talk, "talkLog").mainText;
		Assert.True(Run(() => !string.IsNullOrEmpty(text.text)));
		talk.autoOnButton.onClick.Invoke();
		// A line is shown whole when its mark to go on shows.
		var mark = Field<TalkLog>(talk, "talkLog").standByMark;
		var lines = new System.Collections.Generic.List<string>();
		Assert.True(Run(() =>
		{
			if (mark != null && mark.activeSelf && !lines.Contains(text.text)) lines.Add(text.text);
			return Active() == next && !GameControl.IsLoading();
		}));
		return lines;
	}

	// The result's finish, pressed once the server has settled the battle, goes back to the stage select.
	static void Finish()
	{
		Assert.True(Run(() => Active() == "Result" && ResultData.current.AfterData != null));
		PressResult(Find<ResultControl>().RetryFinishGroup);
		Assert.True(Run(() => Active() == "StageSelect_002" && !GameControl.IsLoading()));
	}

	// Job 13: a limited event chapter, locked, is unlocked for an unlock ticket bought in the shop, and
	// its stage opens. Only a story chapter's first stage is open. Its banner pressed opens its detail with its
	// drops, each with its mini icon; its sortie goes to the deck screen, whose confirm starts it (its stamina taken); its talk
	// plays to its end and on to the battle, which runs by itself to the result (its no-continue
	// challenge met). Its clear opens the next two stages. The talk-only one is read (stage/talk),
	// its talk skipped. Back on the complete stage, a skip with no speed ticket offers the shop, where
	// one is bought; back on the stage, the skip takes the ticket and stamina and gives drops and exp.
	[Fact]
	public void StoryStageIsPlayedFromTheStageSelectAndSkipped()
	{
		OpenStageSelect();
		GameServer.User User() => server.Users.Find(Data.Instance.local_save.uuid);
		int stamina = User().stamina;
		Assert.Equal(new uint[] { 101 }, Listed());
		// Another player, whose first team, with an empty seat, the deck select lists as a helper.
		server.Users.Create("uuid-other", "Other").decks[0].team_list[0].members[2] = 0;
		SupportTeamControl helpers = null;
		SceneHost.Prefab(typeof(SupportTeamControl), s => helpers = (SupportTeamControl)s);

		// An item of the shop, pressed and its purchase confirmed, is paid for with game money; the
		// header's back goes back to the stage select.
		void Buy(uint itemId, int price)
		{
			Tiger.OutGame.Shop.ShopControl store = null;
			Tiger.OutGame.Shop.ShopItemIcon item = null;
			Assert.True(Run(() => Active() == "Shop" && (store = Find<Tiger.OutGame.Shop.ShopControl>()) != null
				&& (item = store.iconList.FirstOrDefault(i => i.gameObject.activeInHierarchy && i.Item.Products.Any(p => p.item_id == itemId))) != null));
			int coins = User().Count(GameServer.User.Item, 10000);
			EngineLoop.RunFrames(10);
			Click(item.GetComponent<UnityEngine.UI.Button>());
			var buy = Field<DialogControl>(store, "_buyConfirmItem");
			Assert.True(Run(() => buy.gameObject.activeSelf));
			EngineLoop.RunFrames(30);
			buy.alertButton.onClick.Invoke();
			var bought = Field<DialogControl>(store, "_buyResult");
			Assert.True(Run(() => bought.gameObject.activeSelf));
			Assert.Equal(1, User().Count(GameServer.User.Item, itemId));
			Assert.Equal(coins - price, User().Count(GameServer.User.Item, 10000));
			EngineLoop.RunFrames(30);
			bought.closeButton.onClick.Invoke();
			Assert.True(Run(() => !bought.gameObject.activeSelf));
			HeaderControl.GetCurrent().backButton.onClick.Invoke();
		}

		// The event view lists the limited chapter locked. Its unlock button, with no unlock ticket,
		// offers the shop, where one is bought; back on the event view, its unlock confirmed takes the
		// ticket and opens the chapter, whose banner lists its stage, and the stage's banner opens its
		// detail. The story button goes back to the story's stages.
		Field<ButtonAdapter>(Find<Tiger.OutGame.StageSelect.StageSelectControl>(), "_toEvent").onClick.Invoke();
		Tiger.OutGame.StageSelect.EventIconControl Limited()
		{
			Tiger.OutGame.StageSelect.EventIconControl icon = null;
			Assert.True(Run(() => Active() == "StageSelect_002" && !GameControl.IsLoading()
				&& (icon = Find<Tiger.OutGame.StageSelect.EventStageIconTable>()?.iconList.FirstOrDefault(i => i.gameObject.activeInHierarchy && i.Data?.EventId == 1002)) != null));
			EngineLoop.RunFrames(30);
			return icon;
		}
		DialogControl Unlock()
		{
			var icon = Limited();
			Assert.True(icon.Data.IsLock);
			Click(Field<ButtonAdapter>(icon, "_unlockButton").targetButton);
			var table = Find<Tiger.OutGame.StageSelect.EventStageIconTable>();
			DialogControl dialog = null;
			Assert.True(Run(() => (dialog = new[] { "_unlockShopDialog", "_unlockDialog" }.Select(d => Field<DialogControl>(table, d)).FirstOrDefault(d => d.gameObject.activeSelf)) != null));
			EngineLoop.RunFrames(30);
			dialog.confirmButton.onClick.Invoke();
			return dialog;
		}
		Assert.Equal("_unlockShopDialog", Unlock().name);
		Buy(DBaccessor.ITEMINFO.UnlockTicket, 500);
		Assert.Equal("_unlockDialog", Unlock().name);
		var limited = Limited();
		Assert.True(Run(() => !limited.Data.IsLock));
		Assert.Equal(0, User().Count(GameServer.User.Item, DBaccessor.ITEMINFO.UnlockTicket));
		Assert.InRange(User().unlocked_chapters[1002] - GameServer.User.Now, 7190, 7200);
		Click(Field<ButtonAdapter>(limited, "_bannerButton").targetButton);
		Tiger.OutGame.StageSelect.StageIconControl stage = null;
		Assert.True(Run(() => (stage = limited.transform.parent.GetComponentsInChildren<Tiger.OutGame.StageSelect.StageIconControl>().FirstOrDefault(i => i.Data?.StageId == 201)) != null));
		EngineLoop.RunFrames(10);
		Assert.Equal("Limited Match", Field<UnityEngine.UI.Text>(stage, "_title").text);
		Click(stage.Button.targetButton);
		StageDetailControl eventDetail = null;
		Assert.True(Run(() => (eventDetail = Find<StageDetailControl>()) != null && Field<DialogControl>(eventDetail, "stageDetailDialog").gameObject.activeSelf));
		Field<ButtonAdapter>(eventDetail, "cancelButton").onClick.Invoke();
		Assert.True(Run(() => !Field<DialogControl>(eventDetail, "stageDetailDialog").gameObject.activeSelf));
		Field<ButtonAdapter>(Find<Tiger.OutGame.StageSelect.StageSelectControl>(), "_toStory").onClick.Invoke();

		var detail = Detail(101);
		var items = Field<StageDetailItemTable>(detail, "itemTalbe");
		Assert.Equal(new uint[] { 60001 }, items.dataList.Select(i => i.item_id));
		Assert.True(Run(() => items.iconList.Any(i => i.item?.item_id == 60001 && i.miniIcon.sprite != null)));
		Assert.False(Field<ButtonAdapter>(detail, "speedButton").interactable);
		// The deck select's sort reads the leader's rank; sorted by login time, the helper row reads its last login.
		Sortie(detail, deck =>
		{
			Assert.Equal("Rank", deck.sortOrderText.text);
			deck.sortButton.onClick.Invoke();
			Assert.True(Run(() => deck.sortDialog.gameObject.activeInHierarchy));
			EngineLoop.RunFrames(30);
			Click(deck.sortOrderToggle[2]);
			deck.sortDialog.confirmButton.onClick.Invoke();
			Assert.True(Run(() => helpers.iconList.Any(h => h.friendTeam?.player.playerName == "Other" && h.dateText.text == "Last login a moment ago")));
		});
		// The deck select's helper row showed its type's icon and its leader, the first seat's card.
		Assert.Contains(helpers.iconList, h => h.friendTeam.player.playerName == "Other" && h.friendIcon.sprite != null
			&& h.cardIcon.card.card_id == 100101 && h.friendTeam.player.card.card_id == 100101);

		Assert.Equal(new[] { "The practice match starts today.", "Then let's warm up the tanks.", "Forward!" }, PlayTalk("Battle"));
		Assert.Equal(stamina - 5, User().stamina);
		// The battle's time runs on the device's clock from its first wave: a second goes by in it. The
		// Result shows the cleared stage's best time, the time the battle sent in its challenge log.
		Assert.True(Run(() => BattleManager.Instance != null && (long)Get(BattleManager.Instance.Challange, "Begin_LocalUnix") != 0));
		System.Threading.Thread.Sleep(1100);
		StageResultPanelControl panel = null;
		Assert.True(Run(() => Active() == "Result" && (panel = Find<ResultControl>()?.CurrentPanel as StageResultPanelControl) != null && panel.IsFinishedUpdate));
		int sent = ResultData.current.ChallengeList[(int)challenge_log_def.BATTLE_TIME];
		Assert.True(sent >= 1);
		Assert.Equal($"{sent / 60}:{sent % 60:00}", ((UnityEngine.UI.Text)Get(panel, "_bestTime")).text);
		Finish();
		Assert.Equal(1, User().stages[101].challenge_state);
		Assert.Equal(new uint[] { 103, 102, 101 }, Listed());

		// The talk-only stage's talk, skipped and the skip confirmed, goes back to the stage select.
		PressStage(103);
		Assert.True(Run(() => Active() == "Talk" && Find<TalkSDControl>() != null));
		var talk = Find<TalkSDControl>();
		Assert.True(Run(() => !string.IsNullOrEmpty(Field<TalkLog>(talk, "talkLog").mainText.text)));
		talk.skipButton.onClick.Invoke();
		var skipTalk = Field<DialogControl>(talk, "confirmDialog");
		Assert.True(Run(() => skipTalk.gameObject.activeSelf));
		EngineLoop.RunFrames(30);
		skipTalk.confirmButton.onClick.Invoke();
		Assert.True(Run(() => Active() == "StageSelect_002" && !GameControl.IsLoading()));
		Assert.True(User().stages[103].is_cleared);

		detail = Detail(101);
		var speed = Field<ButtonAdapter>(detail, "speedButton");
		Assert.True(speed.interactable);
		speed.onClick.Invoke();
		var shop = Field<DialogControl>(detail, "shopConfirm");
		Assert.True(Run(() => shop.gameObject.activeSelf));
		EngineLoop.RunFrames(30);
		Field<ButtonAdapter>(detail, "shopConfirmTicket").onClick.Invoke();

		// The shop's speed ticket, bought with game money; the header's back goes back to the stages.
		Buy(DBaccessor.ITEMINFO.SpeedTicket, 300);
		Listed();

		detail = Detail(101);
		speed = Field<ButtonAdapter>(detail, "speedButton");
		int exp = User().exp, levelItems = User().Count(GameServer.User.Item, 60001);
		speed.onClick.Invoke();
		var skip = Field<DialogControl>(detail, "skipConfirm");
		Assert.True(Run(() => skip.gameObject.activeSelf));
		EngineLoop.RunFrames(30);
		skip.confirmButton.onClick.Invoke();
		Assert.True(Run(() => Field<SpeedResultDialog>(detail, "skipResultDialog").Dialog.gameObject.activeSelf));
		Assert.Equal(0, User().Count(GameServer.User.Item, DBaccessor.ITEMINFO.SpeedTicket));
		Assert.Equal(stamina - 10, User().stamina);
		Assert.Equal(exp + 30, User().exp);
		Assert.Equal(levelItems + 2, User().Count(GameServer.User.Item, 60001));
	}

	// A battle retired (the retire dialog's yes, the continue dialog's cancel) reaches the server as
	// a loss: the stage is settled uncleared and the game goes back to the stage select.
	[Fact]
	public void RetiredBattleReachesTheServerAsALoss()
	{
		StartStage(101);
		Assert.True(Run(() => BattleManager.Instance != null && BattleManager.Instance.Info.Team.GetMembers(TeamID.Own).Any(m => m != null)));

		Tiger.InGame.UI.BattleFixUI.Instance.SystemUI.DoRetire();

		Assert.True(Run(() => Active() == "StageSelect_002"));
		var user = server.Users.All().Single();
		Assert.Equal(0u, user.playing_stage);
		Assert.False(user.stages[101].is_cleared);
		Assert.Equal(GameStatus.BattleResult.Lose, GameStatus.CurrentResult);
	}

	static object Get(object target, string field)
	{
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}

	// A stage started as a user starts it, from its detail's sortie through the Talk scene to its
	// battle: the first stage's talk plays on to it; a later stage opens with the first one's clear,
	// which is played first, and having no talk goes on to its battle at once.
	static void StartStage(uint stageId)
	{
		OpenStageSelect();
		Sortie(Detail(101));
		if (stageId == 101)
		{
			PlayTalk("Battle");
			return;
		}
		PlayTalk("Result");
		Finish();
		Sortie(Detail(stageId));
		Assert.True(Run(() => Active() == "Battle"));
	}

	// A new user's Home keeps the go-out and the club locked below the level that opens them
	// (CommonKeyValue 22003, 22005): their buttons take no press. Three stages cleared, each
	// played from the stage select to its result and finished, bring the level to it; Home's walk
	// and guild buttons then open their screens.
	[Fact]
	public void StageClearsRaiseTheLevelThatOpensTheGoOutAndTheClub()
	{
		OpenStageSelect();
		Sortie(Detail(101));
		PlayTalk("Result");
		Finish();
		HomeControl home = Home();
		int level = DB.Instance.CommonKeyValue.IntValue(22003);
		Assert.Equal(level, DB.Instance.CommonKeyValue.IntValue(22005));
		Assert.True(PlayerStatus.current.playerLevel.Value < level);
		Assert.False(home.walkButton.interactable);
		Assert.False(home.guildButton.interactable);
		Click(home.walkButton.targetButton);
		Click(home.guildButton.targetButton);
		EngineLoop.RunFrames(30);
		Assert.Equal("Home", Active());

		home.questButton.onClick.Invoke();
		Listed();
		Sortie(Detail(102));
		Finish();
		// The second clear's 40 brings 30 + 40 + 40 = 110, 10 into level 2 (from 100): the Result counts
		// the 40 up to 190 to go of the level's 200, its bar and the Header's at 10 of them.
		Sortie(Detail(102));
		StageResultPanelControl panel = null;
		Assert.True(Run(() => Active() == "Result" && (panel = Find<ResultControl>()?.CurrentPanel as StageResultPanelControl) != null && panel.IsFinishedUpdate));
		object bar = Get(panel, "_playerExp");
		Assert.Equal(40, Get(bar, "_resultExp"));
		Assert.Equal("Next 190", ((UnityEngine.UI.Text)Get(bar, "_nextExpLabel")).text);
		Assert.Equal(0.05f, ((UnityEngine.UI.Image)Get(bar, "_afterExpBar")).fillAmount, 3);
		Finish();
		Assert.Equal(level, server.Users.All().Single().level);

		home = Home();
		Assert.Equal(level, PlayerStatus.current.playerLevel.Value);
		Assert.Equal(0.05f, Find<HeaderControl>().expBar.fillAmount, 3);
		// Logged in again, as a returning user is, the Header's bar stays at the level's 10.
		Assert.True(Run(ApiControl.Prelogin()));
		Assert.True(Run(ApiControl.Login()));
		Assert.Equal(0.05f, Find<HeaderControl>().expBar.fillAmount, 3);
		Click(home.walkButton.targetButton);
		Assert.True(Run(() => Active() == "Walk" && !GameControl.IsLoading()));
		home = Home();
		Click(home.guildButton.targetButton);
		Assert.True(Run(() => Active() == "Guild"));
	}

	// Job 14: a stage started from its detail's sortie runs by itself (auto) to the Result
	// scene, which settles it with the server: the rivals' drops, the first clear's and the met
	// challenge's rewards and the clear's experience are in the stock the next user/information brings.
	// The screen's panels show the answer: the experience, then the first clear's reward, then the drops,
	// which the battle screen's drop counter counted as each rival went down.
	[Fact]
	public void AutoBattleRunsToTheResultAndTakesItsRewards()
	{
		StartStage(101);
		var counter = Tiger.InGame.UI.BattleFixUI.Instance.DropUI;

		Assert.True(Run(() => ResultData.current.AfterData != null));
		Assert.Equal("Result", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(GameStatus.BattleResult.Win, GameStatus.CurrentResult);
		Assert.True(ResultData.current.IsFirstClear);
		var user = server.Users.All().Single();
		Assert.True(user.stages[101].is_cleared);
		Assert.Equal(30, user.exp);
		PlayerStatus.current.itemList = null;
		Assert.True(Run(ApiControl.UserInfo()));
		// The stage's one challenge (its reward: 3) is met or not as the battle's draws fell.
		Assert.Equal(1 + 3 + 3 * user.stages[101].challenge_state, PlayerStatus.current.itemList.Single(i => i.item_id == 30000).count);
		Assert.Equal(2, PlayerStatus.current.itemList.Single(i => i.item_id == 60001).count);

		// The clear's 30 experience fills the bar to 30 of the 100 to the next rank.
		var result = UnityEngine.Object.FindObjectOfType<ResultControl>();
		Assert.True(Run(() => result.CurrentPanel is StageResultPanelControl panel && panel.IsFinishedUpdate));
		Assert.Equal(0.3f, ((UnityEngine.UI.Image)Get(Get(result.CurrentPanel, "_playerExp"), "_afterExpBar")).fillAmount, 3);
		PressResult(result.NextGroup);
		Assert.True(Run(() => result.CurrentPanel == result.FirstClearPanel));
		var rewards = (RewardIconControl[])Get(result.FirstClearPanel, "_rewardIcons");
		Assert.Equal(new[] { true, false, false }, rewards.Select(i => i.gameObject.activeSelf));
		Assert.Equal((30000u, 3), (rewards[0].Reward.Value, rewards[0].Reward.Num));
		PressResult(result.NextGroup);
		var items = (ItemResultPanelControl)result.ItemResultPanel;
		Assert.True(Run(() => result.CurrentPanel == items && items.IsFinishedUpdate));
		var drops = ((ResultItemContent)Get(items, "_drop")).GetContents();
		Assert.Equal(new[] { 60001u, 60001u }, drops.Select(d => ((RewardIconControl)Get(d, "_rewardIcon")).Reward.Value));
		Assert.Equal("2", ((UnityEngine.UI.Text)Get(Get(counter, "_normal"), "_countText")).text);
		PressResult(result.RetryFinishGroup);
		Assert.True(Run(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StageSelect_002"));
	}

	// The player skills: a team leader's active skill gives its panel a skill button, which the user
	// presses once its gauge is full; the skill fires on the tank's turn (the battle counts it).
	[Fact]
	public void ASkillChosenByTheUserFires()
	{
		StartStage(102);

		Actor leader = null;
		Assert.True(Run(() => BattleManager.Instance != null && (leader = BattleManager.Instance.Info.Team.GetMember(TeamID.Own, 0)) != null));
		Assert.Equal(1, leader.ActiveSkill.GetSlotNum);
		Assert.Equal(3u, leader.ActiveSkill.GetActionUid(0));
		var panel = Tiger.InGame.UI.BattleFixUI.Instance.Players.FindTarget(leader);
		var buttons = ((Tiger.InGame.UI.SkillControl[])Get(Get(panel, "_skillControlBundle"), "_controllers"));
		Assert.Equal(new[] { true, false }, buttons.Select(b => b.gameObject.activeSelf));
		Assert.True(Run(() => leader.ActiveSkill.IsExecutable(0)));
		buttons[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
		Assert.True(Run(() => ((int[])Get(BattleManager.Instance.Challange, "Skill_member"))[0] == 1));
	}

	// A first clear is a win the answer records as the clear of a stage not cleared before, whether
	// or not the stage gives a reward for it (stage 102 gives none): the first clear's panel shows
	// no reward. Stage 102 has no talk: its sortie passes through the Talk scene to its battle.
	[Fact]
	public void AStageWithNoFirstClearRewardIsClearedFirst()
	{
		StartStage(102);

		Assert.True(Run(() => ResultData.current.AfterData != null));
		Assert.True(server.Users.All().Single().stages[102].is_cleared);
		Assert.True(ResultData.current.IsFirstClear);
		var result = UnityEngine.Object.FindObjectOfType<ResultControl>();
		Assert.True(((RewardIconControl[])Get(result.FirstClearPanel, "_rewardIcons")).All(i => !i.gameObject.activeSelf));
	}

	// Job 14's relay: a turn's end sent before the relay reaches that turn waits for it.
	[Fact]
	public void RelayEndsEachTurnOnceInOrderAndKeepsLaterSignals()
	{
		var photon = Tiger.Photon.PhotonManager.Instance;
		Assert.True(Run(() => photon.Initialized));
		PhotonNetwork.offlineMode = true;
		photon.BattleStart();
		photon.Send_RpcCommand(Tiger.Photon.RPCCommandCode.CLIENT_LOAD_END, true, 1L);
		photon.Send_RpcCommand(Tiger.Photon.RPCCommandCode.CLIENT_TURN_END, true, 2L);
		photon.Send_RpcCommand(Tiger.Photon.RPCCommandCode.CLIENT_TURN_END, true, 1L);
		// The relay may carry several signals in one frame: its frames are read in order.
		var rpc = (Tiger.Photon.InGame.RPCCommandManager)typeof(Tiger.Photon.PhotonManager).GetField("_rpc", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(photon);
		var frames = new System.Collections.Generic.List<string>();
		int read = 0;
		System.Func<bool> readAll = () =>
		{
			for (; read < photon.RPCLastSerialNo(); read++)
			{
				var queue = new System.Collections.Generic.Queue<Tiger.Photon.InGame.RPCCommandData>();
				rpc.GetRPCCommandQueue(read + 1, ref queue);
				frames.AddRange(queue.Select(command => command.CommandCode + ":" + command.Parameters[0]));
			}
			return frames.Count >= 3;
		};
		Assert.True(Run(readAll));
		System.Threading.Thread.Sleep(200);
		readAll();
		photon.EndRPCBattle();
		Assert.Equal(new[] { Tiger.Photon.RPCCommandCode.LOAD_END + ":1", Tiger.Photon.RPCCommandCode.TURN_END + ":1", Tiger.Photon.RPCCommandCode.TURN_END + ":2" }, frames.ToArray());
	}
}
