using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Caltenex.WebNetwork;
using Tiger.Common;
using Tiger.OutGame;
using Tiger.OutGame.CardAndTank;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The out-game jobs, each screen placed as its scene holds it, against the game-server stand-in.
public class OutGameJobTests : ServerGameTest
{
	public OutGameJobTests()
	{
		// The game's own start: the global services and the header scene.
		SceneHost.Prefab(typeof(MonoBehaviour), Carried);
		Boot();
		EngineLoop.RunFrames(5);
	}

	static void Until(Func<bool> condition)
	{
		Assert.True(Run(condition));
	}

	// A new user logged in by the title's steps, past the tutorial (the save read back as a later
	// start reads it) and through the out-game's loading; returns the server's record.
	GameServer.User Login()
	{
		Assert.True(Run(OutGame()));
		return server.Users.Find(Data.Instance.local_save.uuid);
	}

	static IEnumerator OutGame()
	{
		yield return LogIn();
		LocalSaveData.Instance.SetTutorialProgress(10000);
		LocalSaveData.Load();
		yield return PlayerStatus.current.LoadData();
	}

	// What the scenes' prefabs carry beyond blank references: each dialog its fade (and hidden),
	// each button its image, each table its content laid out in its
	// scroll view, no page control and icons pressed as buttons.
	internal static void Carried(Component script)
	{
		if (script is DialogControl)
		{
			script.gameObject.AddComponent<CompositeAnimatorGroup>();
			script.gameObject.SetActive(false);
		}
		if (script is Button button) button.targetGraphic = button.gameObject.AddComponent<Image>();
		var scroll = script.GetType().GetField("isScroll");
		if (scroll == null) return;
		scroll.SetValue(script, true);
		script.GetType().GetField("pageControl").SetValue(script, null);
		var content = (RectTransform)script.GetType().GetField("content").GetValue(script);
		content.gameObject.AddComponent<VerticalLayoutGroup>();
		content.SetParent(((Component)script.GetType().GetField("scrollView").GetValue(script)).transform, false);
		((Component)script.GetType().GetField("template").GetValue(script)).gameObject.AddComponent<Button>();
	}

	// The shop lists its categories; an item pressed and its purchase confirmed takes the
	// category's game money and gives the item, and the list shows one purchase fewer left.
	[Fact]
	public void AShopItemBoughtWithGameMoney()
	{
		GameServer.User user = Login();
		int coins = user.Count(GameServer.User.Item, 10000);
		var shop = (Tiger.OutGame.Shop.ShopControl)SceneHost.Place(typeof(Tiger.OutGame.Shop.ShopControl), Carried);
		Until(() => shop.iconList.Count > 0 && shop.iconList[0].gameObject.activeInHierarchy);

		Click(shop.iconList[0].GetComponentInChildren<Button>());
		EngineLoop.RunFrames(2);
		Field<DialogControl>(shop, "_buyConfirmItem").alertButton.onClick.Invoke();
		Until(() => Field<DialogControl>(shop, "_buyResult").gameObject.activeSelf);

		Assert.Equal(2, server.Users.Find(user.uuid).Count(GameServer.User.Item, 30000));
		Assert.Equal(coins - 1000, server.Users.Find(user.uuid).Count(GameServer.User.Item, 10000));
		Assert.Equal(coins - 1000, PlayerStatus.current.FindItem(10000).count);
		Assert.True(Run(ApiControl.ShopList(res => Assert.Equal(2, res.response.replace.game_money_shop_category_list[0].shop_list[0].remain_times))));
	}

	// Presents put into the user's box are listed with their count; one received from its row's
	// open button, then the rest after the confirm dialog, are added to the stock the screen's
	// player status shows (an episode to the talks), and the box lists none after.
	[Fact]
	public void PresentsReceivedIntoTheStock()
	{
		GameServer.User user = Login();
		int drinks = user.Count(GameServer.User.Item, 30000);
		int cash = user.cash_point.free_cash_point;
		user.presents.Add(new NwoPresentInfo { id = user.NextId(), content = new NwoContent { group = GameServer.User.Item, id = 30000, num = 2 }, get_datetime = GameServer.User.Now });
		user.presents.Add(new NwoPresentInfo { id = user.NextId(), content = new NwoContent { group = GameServer.User.CashPoint, id = 0, num = 100 }, get_datetime = GameServer.User.Now });
		user.Give(GameServer.User.Scenario, 5001, 1, 80002);
		server.Users.Save(user);
		var box = (PresentBoxControl)SceneHost.Place(typeof(PresentBoxControl), root =>
		{
			var control = (PresentBoxControl)root;
			control.presentTable.gameObject.AddComponent<CompositeAnimatorGroup>();
			control.historyTable.gameObject.AddComponent<CompositeAnimatorGroup>();
		});
		Until(() => box.presentTable.iconList.Count == 3);
		Until(() => Field<Text>(box.presentTable, "_tableCount").text == "3/" + DBaccessor.DB.Instance.CommonKeyValue.IntValue(7000));

		var drink = box.presentTable.iconList.First(row => row.present.Content.Value == 30000);
		Click(drink.openButton);
		Until(() => Field<DialogControl>(box.presentTable, "_openResultDialog").gameObject.activeSelf);
		Assert.Equal(drinks + 2, server.Users.Find(user.uuid).Count(GameServer.User.Item, 30000));
		Assert.Equal(drinks + 2, PlayerStatus.current.FindItem(30000).count);
		Until(() => Field<Text>(box.presentTable, "_tableCount").text.StartsWith("2/"));

		Field<ButtonAdapter>(box.presentTable, "_allOpenButton").onClick.Invoke();
		EngineLoop.RunFrames(2);
		Field<DialogControl>(box.presentTable, "_allOpenConfirmDialog").confirmButton.onClick.Invoke();
		Until(() => Field<DialogControl>(box.presentTable, "_allOpenResultDialog").gameObject.activeSelf);

		Assert.Equal(cash + 100, PlayerStatus.current.freeCashPoint);
		Assert.True(Data.Instance.network_data.talk_info_list.Single(t => t.talk_id == 5001).is_new);
		Assert.True(Run(ApiControl.PresentList(0, new uint[0], null)));
		Assert.Empty(PlayerStatus.current.presentList);
	}

	// A new user's first touch of a character's figure at Home wins the title that asks for one
	// (insert.degree_list); on the titles screen its icon is chosen and set with the change button
	// (user/setdegree).
	[Fact]
	public void ATitleWonByATouchIsSetOnTheTitlesScreen()
	{
		GameServer.User user = Login();
		ScreenTests.GoHome();
		ScreenTests.TouchFigure(1);
		Until(() => PlayerStatus.current.degreeList.Any(d => d.degreeId == 2 && d.isOpen));
		var titles = (DegreeTableControl)SceneHost.Place(typeof(DegreeTableControl), Carried);
		DegreeIconControl won = null;
		Until(() => (won = titles.iconList.FirstOrDefault(icon => icon.gameObject.activeSelf && icon.degree?.degreeId == 2)) != null);

		Click(won);
		Assert.True(titles.changeButton.interactable);
		titles.changeButton.onClick.Invoke();
		Until(() => server.Users.Find(user.uuid).degree_id == 2);
		Until(() => PlayerStatus.current.degreeId.Value == 2);
	}

	// The user's record changed on the server's side, as the next information gives it.
	void Reload(GameServer.User user)
	{
		server.Users.Save(user);
		Assert.True(Run(ApiControl.UserInfo()));
	}

	// A card the user owns besides the starting stock (in no deck).
	NwoCard SpareCard(GameServer.User user)
	{
		var card = user.GrantCard(100101, null);
		Reload(user);
		return card;
	}

	// The card and tank list with each mode's state, as its scene holds it, opened in the mode given.
	static ListControl PlaceList(ListControl.ListMode mode)
	{
		LocalSaveData.Instance.listMode = mode;
		return (ListControl)SceneHost.Place(typeof(ListControl), root =>
		{
			foreach (var state in new[] { typeof(StateCardLevelUp), typeof(StateCardLock), typeof(StateCardSale), typeof(StateCardTeamEdit), typeof(StateCardAlbum), typeof(StateCardFavorite), typeof(StateTankLevelUp), typeof(StateTankLock), typeof(StateTankSale), typeof(StateTankTeamEdit) })
				root.gameObject.AddComponent(state);
			var sale = root.GetComponent<StateCardSale>();
			sale.cardPrice = new CardPriceControl[5];
			sale.saleResult = new Text[2];
		});
	}

	// The card list in sell mode: a card pressed, the sale confirmed in its dialog, and the card
	// is gone from the stock and the list while its price is added to the coins.
	[Fact]
	public void ACardSoldFromTheList()
	{
		GameServer.User user = Login();
		NwoCard spare = SpareCard(user);
		int coins = user.Count(GameServer.User.Item, 10000);
		var list = PlaceList(ListControl.ListMode.CardSale);
		var sell = list.GetComponent<StateCardSale>();
		Until(() => list.cardTableControl.iconList.Any(i => i.gameObject.activeSelf && i.card?.id == spare.id));

		Click(list.cardTableControl.iconList.First(i => i.card?.id == spare.id).GetComponentInChildren<Button>());
		sell.confirmButton.onClick.Invoke();
		EngineLoop.RunFrames(2);
		sell.saleConfirmDialog.confirmButton.onClick.Invoke();
		Until(() => sell.saleResultDialog.gameObject.activeSelf);

		Assert.DoesNotContain(server.Users.Find(user.uuid).cards, c => c.id == spare.id);
		Assert.DoesNotContain(PlayerStatus.current.cardList, c => c.id == spare.id);
		Assert.Equal(coins + 100, server.Users.Find(user.uuid).Count(GameServer.User.Item, 10000));
		Assert.Equal(coins + 100, PlayerStatus.current.FindItem(10000).count);
		Assert.Equal("100", sell.saleResult[0].text);
	}

	// The tank list's sale button lists the tanks that may be sold, a locked one not among them; two
	// pressed and their sale confirmed leave the stock and pay their prices.
	[Fact]
	public void TwoTanksSoldFromTheTankList()
	{
		GameServer.User user = Login();
		var sold = new[] { user.GrantTank(1003, null), user.GrantTank(1004, null) };
		long locked = user.GrantTank(1004, null).id;
		user.tanks.Last().isLock = true;
		Reload(user);
		int coins = user.Count(GameServer.User.Item, 10000);
		var list = PlaceList(ListControl.ListMode.TankLevelUp);
		var tanks = list.tankTableControl;
		Until(() => tanks.iconList.Any(i => i.gameObject.activeSelf));
		// The newest first, where the user finds the tanks just had.
		Click(tanks.sortOrderControl);
		Until(() => tanks.iconList.Any(i => i.gameObject.activeSelf && i.tank?.id == locked));

		list.GetComponent<StateTankLevelUp>().saleButton.onClick.Invoke();
		Until(() => !tanks.iconList.Any(i => i.gameObject.activeSelf && i.tank?.id == locked));
		EngineLoop.RunFrames(2);
		Assert.DoesNotContain(tanks.dataList, t => t.id == locked);
		foreach (var tank in sold) Click(tanks.iconList.First(i => i.gameObject.activeSelf && i.tank?.id == tank.id).GetComponentInChildren<Button>());
		Assert.Equal(2, tanks.selectedCount.Value);
		var sell = list.GetComponent<StateTankSale>();
		sell.confirmButton.onClick.Invoke();
		EngineLoop.RunFrames(2);
		sell.confirmDialog.confirmButton.onClick.Invoke();
		Until(() => sell.resultDialog.gameObject.activeSelf);

		Assert.DoesNotContain(server.Users.Find(user.uuid).tanks, t => sold.Any(s => s.id == t.id));
		Assert.Contains(server.Users.Find(user.uuid).tanks, t => t.id == locked);
		Assert.DoesNotContain(PlayerStatus.current.tankList, t => sold.Any(s => s.id == t.id));
		Assert.Equal(coins + 700, server.Users.Find(user.uuid).Count(GameServer.User.Item, 10000));
		Assert.Equal(coins + 700, PlayerStatus.current.FindItem(10000).count);
		Assert.Equal("700", sell.saleResult.text);
	}

	// The tank list's lock mode: a tank's lock changed, then thrown away in the back button's
	// discard dialog, is as it was; from the sale mode the home button then goes straight home.
	[Fact]
	public void ATankLockThrownAwayIsNotAskedAgainOnTheWayHome()
	{
		GameServer.User user = Login();
		long id = user.tanks[0].id;
		var list = PlaceList(ListControl.ListMode.TankLevelUp);
		var tanks = list.tankTableControl;
		Until(() => tanks.iconList.Any(i => i.gameObject.activeSelf && i.tank?.id == id));
		var levelUp = list.GetComponent<StateTankLevelUp>();
		levelUp.lockButton.onClick.Invoke();
		Until(() => list.GetComponent<StateTankLock>().animator.gameObject.activeSelf);
		EngineLoop.RunFrames(2);
		Click(tanks.iconList.First(i => i.gameObject.activeSelf && i.tank?.id == id).GetComponentInChildren<Button>());
		Assert.True(PlayerStatus.current.tankList.Single(t => t.id == id).isLock);

		var header = HeaderControl.GetCurrent();
		header.backButton.onClick.Invoke();
		Confirm(header.confirmDialog);
		Until(() => levelUp.animator.gameObject.activeSelf);
		Assert.False(PlayerStatus.current.tankList.Single(t => t.id == id).isLock);
		EngineLoop.RunFrames(2);
		levelUp.saleButton.onClick.Invoke();
		EngineLoop.RunFrames(5);
		header.homeButton.onClick.Invoke();
		EngineLoop.RunFrames(5);
		Assert.False(header.confirmDialog.gameObject.activeSelf);
		Home(false);
		Assert.False(PlayerStatus.current.tankList.Single(t => t.id == id).isLock);
	}

	// The detail of a card (the list's choice), with the growth layers its buttons open held for
	// their scenes.
	static Tiger.OutGame.CardDetail.CardDetailControl PlaceDetail(NwoCard card)
	{
		PlayerStatus.current.targetCard = PlayerStatus.current.FindCard(card.id);
		SceneHost.Hold("CardLevelUp_002", typeof(Tiger.OutGame.CardLevelUp.CardLevelUpControl), root => Field<Tiger.OutGame.CardLevelUp.ItemGroupTable>(root, "_itemTable").template.item = new ItemStepControl[3]);
		SceneHost.Hold("CardLimitUp_002", typeof(Tiger.OutGame.CardLimitUp.CardLimitUpControl), root => typeof(Tiger.OutGame.CardLimitUp.CardLimitUpControl).GetField("_materialItem", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(root, new ItemIconControl[6]));
		var detail = (Tiger.OutGame.CardDetail.CardDetailControl)SceneHost.Place(typeof(Tiger.OutGame.CardDetail.CardDetailControl), root => ((Tiger.OutGame.CardDetail.CardDetailControl)root)._detailUI._status = new Tiger.OutGame.CardDetail.StatusUI[3]);
		EngineLoop.RunFrames(2);
		return detail;
	}

	// The detail's level-up layer: each item stepped up as often as given, the level-up confirmed.
	// Returns the exp the layer previewed for them.
	static string LevelUp(Tiger.OutGame.CardDetail.CardDetailControl detail, params (uint item, int steps)[] items)
	{
		detail._detailUI._level._levelUpButton.onClick.Invoke();
		Tiger.OutGame.CardLevelUp.CardLevelUpControl levelUp = null;
		Until(() => (levelUp = UnityEngine.Object.FindObjectOfType<Tiger.OutGame.CardLevelUp.CardLevelUpControl>())?.isOpen.Value == true);
		Until(() => levelUp.GetComponentsInChildren<ItemStepControl>().Any(i => i.item?.item_id == items[0].item));
		EngineLoop.RunFrames(2);
		foreach (var (item, steps) in items)
			for (int i = 0; i < steps; i++) levelUp.GetComponentsInChildren<ItemStepControl>().First(c => c.item?.item_id == item).stepUp.onClick.Invoke();
		string preview = Field<Text>(levelUp, "_expPoint").text;
		Field<ButtonAdapter>(levelUp, "_button").onClick.Invoke();
		EngineLoop.RunFrames(2);
		Field<DialogControl>(levelUp, "_confirmDialog").confirmButton.onClick.Invoke();
		Until(() => !levelUp.isOpen.Value);
		return preview;
	}

	// The detail's limit-break (or evolution) button and the limit-up layer's confirm; the layer
	// once it has closed, or the layer while still open when the scene changes.
	static Tiger.OutGame.CardLimitUp.CardLimitUpControl LimitUp(ButtonAdapter button)
	{
		Assert.True(button.gameObject.activeInHierarchy);
		button.onClick.Invoke();
		Tiger.OutGame.CardLimitUp.CardLimitUpControl limitUp = null;
		Until(() => (limitUp = UnityEngine.Object.FindObjectOfType<Tiger.OutGame.CardLimitUp.CardLimitUpControl>())?.isOpen.Value == true);
		EngineLoop.RunFrames(2);
		Field<ButtonAdapter>(limitUp, "_confirm").onClick.Invoke();
		EngineLoop.RunFrames(2);
		Field<DialogControl>(limitUp, "_confirmDialog").confirmButton.onClick.Invoke();
		return limitUp;
	}

	// The card detail of the card the list chose (at its fourth limit level, two levels under its
	// cap): its level-up layer with an item of the card's attribute (its exp 1.5 times, CommonKeyValue
	// 2000) and one stepped up past the cap raises it to the cap only (CardRarityDef limit_level),
	// spending the items and their coins; its limit break then pays
	// CardEvolution's material and coins and raises the cap, the exp kept past the old one raising
	// its level. Levelled to its last cap, it evolves (the rarity-up's cost paid) into its next
	// card, through the rarity-up effect to its detail.
	[Fact]
	public void ACardLevelledToItsCapLimitBrokenAndEvolved()
	{
		GameServer.User user = Login();
		user.items.Add(new NwoItem { item_id = 60003, value = 3 });
		user.items.Add(new NwoItem { item_id = 61002, value = 1 });
		user.items.Add(new NwoItem { item_id = 80001, value = 1 });
		user.items.Add(new NwoItem { item_id = 80002, value = 1 });
		NwoCard card = user.GrantCard(100103, null);
		card.level = 38;
		card.limit_break_level = 3;
		Reload(user);
		int coins = user.Count(GameServer.User.Item, 10000);
		var detail = PlaceDetail(card);

		// 500 * 1.5 + 2500 exp from level 38 would reach level 45; the cap at limit level 3 is 40.
		Assert.Equal("3,250", LevelUp(detail, (61002, 1), (60003, 1)));
		NwoCard levelled = server.Users.Find(user.uuid).cards.Single(c => c.id == card.id);
		Assert.Equal(40, levelled.level);
		Assert.Equal(7030 + 3250 - 7800, levelled.exp);
		Assert.Equal(coins - 300, PlayerStatus.current.FindItem(10000).count);
		Assert.True(detail._detailUI.card.isLevelMax);

		var limitUp = LimitUp(detail._detailUI._limitBreakButton);
		Until(() => !limitUp.isOpen.Value);
		Assert.Equal(4, server.Users.Find(user.uuid).cards.Single(c => c.id == card.id).limit_break_level);
		Assert.Equal(0, server.Users.Find(user.uuid).Count(GameServer.User.Item, 80001));
		Assert.Equal(coins - 400, server.Users.Find(user.uuid).Count(GameServer.User.Item, 10000));
		Assert.Equal(50, detail._detailUI.card.LevelMax);
		// The 10,280 exp kept past the old cap reach level 45 under the new one.
		var level = detail._detailUI._level;
		Assert.Equal(("Lv 45/50", "Next: 70 EXP", 380f / 450), (level._cardLevel.text, level._nextPoint.text, level._expBar.fillAmount));

		// The first item reaches the new cap, so the second step is refused and only one is spent.
		LevelUp(detail, (60003, 2));
		Assert.Equal(50, server.Users.Find(user.uuid).cards.Single(c => c.id == card.id).level);
		SceneHost.Hold("CardRarityUpEffect", typeof(Tiger.OutGame.CardLimitUp.CardRarityUpEffectControl));
		SceneHost.Hold("CardDetail_002", typeof(Tiger.OutGame.CardDetail.CardDetailControl), root => ((Tiger.OutGame.CardDetail.CardDetailControl)root)._detailUI._status = new Tiger.OutGame.CardDetail.StatusUI[3]);
		LimitUp(detail._detailUI._evolutionButton);
		// A skip pressed while the screen is blocked is dropped; the effect's end, once free, shows the result.
		var effect = Press<Tiger.OutGame.CardLimitUp.CardRarityUpEffectControl>("CardRarityUpEffect", e => { GameControl.SetBlockObject(e.content); return e.skipButton; });
		GameControl.SetBlockObject(null);
		Until(() => effect.resultDialog.gameObject.activeSelf);
		EngineLoop.RunFrames(2);
		effect.resultDialog.closeButton.onClick.Invoke();
		Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "CardDetail_002");
		var evolved = UnityEngine.Object.FindObjectOfType<Tiger.OutGame.CardDetail.CardDetailControl>();
		Until(() => evolved._detailUI.card?.card_id == 100104);

		levelled = server.Users.Find(user.uuid).cards.Single(c => c.id == card.id);
		Assert.Equal(100104u, levelled.card_id);
		Assert.Equal(1, levelled.level);
		Assert.Equal(0, server.Users.Find(user.uuid).Count(GameServer.User.Item, 80002));
		Assert.Equal(coins - 1650, PlayerStatus.current.FindItem(10000).count);
		Assert.Equal(1, evolved._detailUI.card.level);
	}

	// A card's active skill pressed on its detail opens the skill-up layer; skill books stepped up
	// and confirmed after the server's stock has fallen short of them (spent since the layer loaded)
	// are refused: nothing is spent, the skill stays at its level and the refusal goes to the shared
	// error handler, while the layer stays open.
	[Fact]
	public void ASkillUpShortOfItsBooksIsRefused()
	{
		GameServer.User user = Login();
		user.items.Add(new NwoItem { item_id = 71002, value = 2 });
		NwoCard card = user.GrantCard(100103, null);
		Reload(user);
		int coins = user.Count(GameServer.User.Item, 10000);
		SceneHost.Hold("CardSkillUp_002", typeof(Tiger.OutGame.CardLevelUp.CardSkillUpControl), root => Field<Tiger.OutGame.CardLevelUp.ItemGroupControl>(root, "_itemGroup").item = new ItemStepControl[3]);
		var detail = PlaceDetail(card);

		detail._detailUI.GetComponentsInChildren<SkillIconControl>().Single(i => i.skill.index == 1).button.onClick.Invoke();
		Tiger.OutGame.CardLevelUp.CardSkillUpControl skillUp = null;
		Until(() => (skillUp = UnityEngine.Object.FindObjectOfType<Tiger.OutGame.CardLevelUp.CardSkillUpControl>())?.IsOpen == true);
		EngineLoop.RunFrames(2);
		var books = skillUp.GetComponentsInChildren<ItemStepControl>().Single(i => i.item?.item_id == 71002);
		books.stepUp.onClick.Invoke();
		books.stepUp.onClick.Invoke();
		user = server.Users.Find(user.uuid);
		user.items.Single(i => i.item_id == 71002).value = 1;
		server.Users.Save(user);
		ApiCore failed = null;
		ApiControl.current.onError.AddListener(res => failed = res);
		Field<ButtonAdapter>(skillUp, "_button").onClick.Invoke();
		EngineLoop.RunFrames(2);
		Field<DialogControl>(skillUp, "_confirmDialog").confirmButton.onClick.Invoke();
		Until(() => failed != null);
		EngineLoop.RunFrames(10);

		Assert.Equal(GameServer.User.Short, failed.Result);
		Assert.Equal(1, server.Users.Find(user.uuid).Count(GameServer.User.Item, 71002));
		Assert.Equal(coins, server.Users.Find(user.uuid).Count(GameServer.User.Item, 10000));
		Assert.Equal(1, server.Users.Find(user.uuid).cards.Single(c => c.id == card.id).skill_1_level);
		Assert.Equal(1, PlayerStatus.current.FindCard(card.id).skill[1].skillLevel);
		Assert.True(skillUp.IsOpen);
	}

	// The tank detail's reinforce view shows its level's part material (TankPart) and coins
	// (TankUpgrade); the reinforce pressed spends them, and the tank goes up a level as the detail
	// shows it after the result dialog. A second reinforce follows at once; the third, short of
	// its parts, cannot be pressed. The lock pressed locks the tank.
	[Fact]
	public void ATankReinforcedTwiceUntilItsPartsRunShort()
	{
		GameServer.User user = Login();
		user.items.Add(new NwoItem { item_id = 90001, value = 3 });
		Reload(user);
		int coins = user.Count(GameServer.User.Item, 10000);
		long id = user.tanks[0].id;
		PlayerStatus.current.targetTank = PlayerStatus.current.tankList.Single(t => t.id == id);
		var status = (TankStatusControl)SceneHost.Place(typeof(TankStatusControl), root =>
		{
			typeof(TankStatusControl).GetField("gradeObj", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(root, new GameObject[5]);
			typeof(TankStatusControl).GetField("gradeUpCost", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(root, new TankGradeUpCost[3]);
			// The detail and reinforce panels fade in and out.
			Program.Fades(Field<CompositeAnimatorGroup>(root, "detailAnimatorGroup"));
			Program.Fades(Field<CompositeAnimatorGroup>(root, "gradeUpAnimatorGroup"));
		});
		EngineLoop.RunFrames(5);

		Field<ButtonAdapter>(status, "switchGradeUpButton").onClick.Invoke();
		Until(() => Field<GameObject>(status, "gradeUpObj").activeSelf);
		var cost = Field<TankGradeUpCost[]>(status, "gradeUpCost");
		var reinforce = Field<ButtonAdapter>(status, "gradeUpButton");
		var result = Field<TankLevelUpResultControl>(status, "tankLevelUpResult");
		for (int level = 2; level <= 3; level++)
		{
			Assert.Equal(new uint[] { 90001 }, cost.Where(c => c.gameObject.activeSelf).Select(c => c.costItem.item_id));
			Click(reinforce.targetButton);
			Until(() => result.IsShow());
			EngineLoop.RunFrames(2);
			result.dialog.closeButton.onClick.Invoke();
			Until(() => !result.IsShow());
			Assert.Equal(level, server.Users.Find(user.uuid).tanks.Single(t => t.id == id).level);
			EngineLoop.RunFrames(5);
		}

		Assert.Equal(0, server.Users.Find(user.uuid).Count(GameServer.User.Item, 90001));
		Assert.Equal(coins - 300, server.Users.Find(user.uuid).Count(GameServer.User.Item, 10000));
		Assert.Equal(coins - 300, PlayerStatus.current.FindItem(10000).count);
		Assert.Equal(3, PlayerStatus.current.targetTank.level);
		Assert.Null(cost.Single(c => c.gameObject.activeSelf).costItem);
		Assert.False(reinforce.interactable);
		Click(reinforce.targetButton);
		EngineLoop.RunFrames(10);
		Assert.Equal(3, server.Users.Find(user.uuid).tanks.Single(t => t.id == id).level);

		// The lock pressed locks the tank on the server.
		Assert.False(server.Users.Find(user.uuid).tanks.Single(t => t.id == id).isLock);
		Field<ButtonAdapter>(status, "lockButton").onClick.Invoke();
		Until(() => server.Users.Find(user.uuid).tanks.Single(t => t.id == id).isLock);
	}

	// The unit edit screen: the next deck chosen and shown by its number, filled by the auto deck's
	// dialog and saved; the server keeps the teams the screen shows, and the next information gives
	// them back.
	[Fact]
	public void ADeckSavedFromTheUnitEdit()
	{
		GameServer.User user = Login();
		// The unit edit's team panels carry no luck widgets (the multi matching's show the luck).
		SceneHost.Prefab(typeof(TeamDataControl), team => typeof(TeamDataControl).GetField("_luckImage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(team, null));
		var unit = (UnitWindowControl)SceneHost.Place(typeof(UnitWindowControl), root => typeof(UnitWindowControl).GetField("_teamData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(root, new TeamDataControl[5]));
		Func<bool> waiting = () => Field<object>(unit, "_currentState").ToString() == "WaitUserInput";
		Until(waiting);

		Field<ButtonAdapter>(unit, "_rightArrowButton").onClick.Invoke();
		EngineLoop.RunFrames(2);
		Until(waiting);
		Assert.Equal("Deck 2", Field<UnityEngine.UI.Text>(unit, "_unitNumberText").text);
		Field<ButtonAdapter>(unit, "_autoButton").onClick.Invoke();
		var condition = Field<DialogControl>(Field<object>(unit, "_autoDeckConditionDialog"), "_dialog");
		Until(() => condition.gameObject.activeSelf);
		EngineLoop.RunFrames(2);
		condition.confirmButton.onClick.Invoke();
		EngineLoop.RunFrames(2);
		Until(waiting);
		Field<ButtonAdapter>(unit, "_confirmButton").onClick.Invoke();
		Until(() => server.Users.Find(user.uuid).decks.Single(d => d.deck_id == 2).team_list[0].tank_id != 0);

		var shown = Field<Deck>(unit, "_arrangedDeck");
		Assert.Equal(2, shown.number);
		var saved = server.Users.Find(user.uuid).decks.Single(d => d.deck_id == 2).team_list;
		Assert.Equal(shown.team.Select(t => t.tank_id), saved.Select(t => t.tank_id));
		Assert.Equal(shown.team.SelectMany(t => t.card.Select(c => c?.id ?? 0)), saved.SelectMany(t => t.members));
		Assert.True(Run(ApiControl.UserInfo()));
		Assert.Equal(shown.team.Select(t => t.tank_id), PlayerStatus.current.deckList[1].team.Select(t => t.tank_id));
	}

	// The gasha screen with its two draw buttons, its list loaded.
	GashaControl PlaceGasha()
	{
		var gasha = (GashaControl)SceneHost.Place(typeof(GashaControl), root =>
		{
			((GashaControl)root).gashaButton = new GashaControl.GashaButton[2];
			for (int i = 0; i < 2; i++)
			{
				var slot = new GameObject("gashaButton" + i);
				slot.transform.SetParent(root.transform, false);
				((GashaControl)root).gashaButton[i] = new GashaControl.GashaButton { gashaButton = slot.AddComponent<ButtonAdapter>(), item = slot.AddComponent<ItemIconControl>() };
			}
		});
		Until(() => Field<Gasha>(gasha, "currentGasha") != null);
		return gasha;
	}

	void Draw(GashaControl gasha, int button)
	{
		gasha.gashaButton[button].gashaButton.onClick.Invoke();
		EngineLoop.RunFrames(2);
		gasha.gashaConfirmDialog.alertButton.onClick.Invoke();
	}

	// A draw confirmed on the gasha screen spends its cost and adds its card; the cut, the new
	// card's scene and the result follow from their skip presses, and the result shows the card
	// the server added.
	[Fact]
	public void AGashaDrawAddsItsCards()
	{
		GameServer.User user = Login();
		// Never had the pickup gasha's card: the drawn card is new and gets its own scene.
		user.albums.RemoveAll(a => a.card_id == 100102);
		server.Users.Save(user);
		var owned = user.cards.Select(c => c.id).ToList();
		SceneHost.Hold("GashaCut", typeof(GashaSkipControl));
		SceneHost.Hold("GashaCard", typeof(GashaCardSkipControl), root => ((GashaCardSkipControl)root).cutsceneControl = root.gameObject.AddComponent<GashaCardControl>());
		SceneHost.Hold("GashaResult", typeof(GashaResultControl));

		Draw(PlaceGasha(), 0);
		Press<GashaSkipControl>("GashaCut", cut => cut.skipButton);
		var card = Press<GashaCardSkipControl>("GashaCard", skip => skip.skipButton).GetComponent<GashaCardControl>();
		Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GashaResult");
		var result = UnityEngine.Object.FindObjectOfType<GashaResultControl>();
		EngineLoop.RunFrames(2);

		var added = server.Users.Find(user.uuid).cards.Where(c => !owned.Contains(c.id)).ToList();
		Assert.Single(added);
		Assert.Equal(200, server.Users.Find(user.uuid).cash_point.free_cash_point);
		Assert.Equal(200, PlayerStatus.current.freeCashPoint);
		Assert.Equal(added[0].id, card.cardImage.card.id);
		Assert.Equal(new[] { added[0].id }, result.cardIconStage.GetComponentsInChildren<CardIconControl>().Select(i => i.card.id));
	}

	// In the scene loaded next, the script's button once it listens (after its Start).
	T Press<T>(string scene, Func<T, ButtonAdapter> button) where T : MonoBehaviour
	{
		Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == scene);
		var script = UnityEngine.Object.FindObjectOfType<T>();
		EngineLoop.RunFrames(2);
		button(script).onClick.Invoke();
		return script;
	}

	// A draw the server finds unpaid (the stock spent since the screen loaded) is refused: nothing
	// is spent or given, the refusal goes to the shared error handler (the header's error dialog)
	// and not to the draw, and the draw's scene never comes.
	[Fact]
	public void ADrawWithTooLittleToPayIsRefused()
	{
		GameServer.User user = Login();
		var gasha = PlaceGasha();
		int cards = user.cards.Count;
		user.cash_point.free_cash_point = 99;
		server.Users.Save(user);
		ApiCore failed = null;
		ApiControl.current.onError.AddListener(res => failed = res);
		string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

		Draw(gasha, 0);
		Until(() => failed != null);
		EngineLoop.RunFrames(10);

		Assert.Equal(GameServer.User.Short, failed.Result);
		Assert.Equal(99, server.Users.Find(user.uuid).cash_point.free_cash_point);
		Assert.Equal(cards, server.Users.Find(user.uuid).cards.Count);
		Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}
}
