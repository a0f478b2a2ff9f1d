using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using AssetBundles;
using Caltenex.WebNetwork;
using DBaccessor;
using Tiger.Common;
using Tiger.OutGame;
using Tiger.OutGame.CardAndTank;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The out-game jobs against the game-server stand-in, started in-process on a free port.
public class OutGameJobTests : GameTest
{
	readonly GameServer.Server server;
	readonly ApiControl api;

	public OutGameJobTests()
	{
		server = new GameServer.Server(GameServer.Server.FreePort(), Path.Combine(DataPath, "server"));
		server.Start();
		NetworkData.base_url = server.Url.TrimEnd('/');
		// The game's own start: the global services and the header scene.
		EngineLoop.Boot(typeof(GameControl).Assembly);
		EngineLoop.RunFrames(5);
		api = GameObject.Find("GlobalObject").GetComponent<ApiControl>();
		// The sound service the start's sound prefab carries.
		api.gameObject.AddComponent<Sound.SoundManager>();
		SceneHost.Prefab(typeof(MonoBehaviour), Carried);
	}

	public override void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}

	// Runs a request coroutine to its end.
	void Run(IEnumerator request)
	{
		bool done = false;
		api.StartCoroutine(Then(request, () => done = true));
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done && clock.ElapsedMilliseconds < 10000)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(done);
	}

	static IEnumerator Then(IEnumerator request, Action done)
	{
		yield return request;
		done();
	}

	// A new user registered and logged in as the title's steps do it (master data included);
	// returns the server's record.
	GameServer.User Login()
	{
		Run(LogIn());
		return server.Users.Find(Data.Instance.local_save.uuid);
	}

	static IEnumerator LogIn()
	{
		yield return ApiControl.ApiInit(NetworkData.base_url);
		yield return ApiControl.UserCreate("Tester");
		yield return ApiControl.Prelogin();
		AssetBundleManager.SetSourceAssetBundleURL(Data.Instance.network_data.res_url, Data.Instance.network_data.res_version);
		yield return DB.Instance.DownloadAll();
		yield return DB.Instance.Load(DB.ReadMode.DOWNLOAD);
		yield return ApiControl.Login();
		yield return ApiControl.UserInfo();
		LocalSaveData.Instance.SetTutorialProgress(10000);
		LocalSaveData.Load();
		// The out-game's own loading, its asset-bundle step taken as done: the sound system bundle
		// it ends with is not served.
		typeof(GameControl).GetField("ab", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GameControl.current, AssetBundleManager.Instance);
		yield return PlayerStatus.current.LoadData();
	}

	// Frames, in real time, until the condition holds (requests take real time).
	static void Until(Func<bool> condition)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition() && clock.ElapsedMilliseconds < 10000)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(condition());
	}

	// What the scene's prefabs carry beyond blank references: each dialog its fade (and hidden),
	// each page mark its toggle, each table its content laid out in its scroll view, no page
	// control and icons pressed as buttons.
	static void Carried(Component script)
	{
		if (script is DialogControl)
		{
			script.gameObject.AddComponent<CompositeAnimatorGroup>();
			script.gameObject.SetActive(false);
		}
		if (script is PageControl) new GameObject("Toggle").AddComponent<Toggle>().transform.SetParent(script.transform, false);
		var scroll = script.GetType().GetField("isScroll");
		if (scroll == null) return;
		scroll.SetValue(script, true);
		script.GetType().GetField("pageControl").SetValue(script, null);
		var content = (RectTransform)script.GetType().GetField("content").GetValue(script);
		content.gameObject.AddComponent<VerticalLayoutGroup>();
		content.SetParent(((Component)script.GetType().GetField("scrollView").GetValue(script)).transform, false);
		((Component)script.GetType().GetField("template").GetValue(script)).gameObject.AddComponent<Button>();
	}

	static T Field<T>(object script, string name)
	{
		return (T)script.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(script);
	}

	static void Click(Component target)
	{
		ExecuteEvents.Execute<IPointerClickHandler>(target.gameObject, new PointerEventData(EventSystem.current), (h, d) => h.OnPointerClick((PointerEventData)d));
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
		Run(ApiControl.ShopList(res => Assert.Equal(2, res.response.replace.game_money_shop_category_list[0].shop_list[0].remain_times)));
	}

	// Presents put into the user's box are listed; receiving all of them after the confirm dialog
	// adds them to the stock the screen's player status shows, and the box lists none after.
	[Fact]
	public void PresentsReceivedIntoTheStock()
	{
		GameServer.User user = Login();
		int drinks = user.Count(GameServer.User.Item, 30000);
		int cash = user.cash_point.free_cash_point;
		user.presents.Add(new NwoPresentInfo { id = user.NextId(), content = new NwoContent { group = GameServer.User.Item, id = 30000, num = 2 }, get_datetime = GameServer.User.Now });
		user.presents.Add(new NwoPresentInfo { id = user.NextId(), content = new NwoContent { group = GameServer.User.CashPoint, id = 0, num = 100 }, get_datetime = GameServer.User.Now });
		server.Users.Save(user);
		var box = (PresentBoxControl)SceneHost.Place(typeof(PresentBoxControl), root =>
		{
			var control = (PresentBoxControl)root;
			control.presentTable.gameObject.AddComponent<CompositeAnimatorGroup>();
			control.historyTable.gameObject.AddComponent<CompositeAnimatorGroup>();
		});
		Until(() => box.presentTable.iconList.Count == 2);
		// What the table's fade-in animation does in the scene.
		box.presentTable.gameObject.SetActive(true);

		Field<ButtonAdapter>(box.presentTable, "_allOpenButton").onClick.Invoke();
		EngineLoop.RunFrames(2);
		Field<DialogControl>(box.presentTable, "_allOpenConfirmDialog").confirmButton.onClick.Invoke();
		Until(() => Field<DialogControl>(box.presentTable, "_allOpenResultDialog").gameObject.activeSelf);

		Assert.Equal(drinks + 2, server.Users.Find(user.uuid).Count(GameServer.User.Item, 30000));
		Assert.Equal(drinks + 2, PlayerStatus.current.FindItem(30000).count);
		Assert.Equal(cash + 100, PlayerStatus.current.freeCashPoint);
		Run(ApiControl.PresentList(0, new uint[0], null));
		Assert.Empty(PlayerStatus.current.presentList);
	}

	// A card the user owns besides the starting stock (in no deck), as the next information gives it.
	NwoCard SpareCard(GameServer.User user)
	{
		var card = new NwoCard { id = user.NextId(), card_id = 100101, level = 1 };
		user.cards.Add(card);
		server.Users.Save(user);
		Run(ApiControl.UserInfo());
		return card;
	}

	// The card list in sell mode: a card pressed, the sale confirmed in its dialog, and the card
	// is gone from the stock and the list while its price is added to the coins.
	[Fact]
	public void ACardSoldFromTheList()
	{
		GameServer.User user = Login();
		NwoCard spare = SpareCard(user);
		int coins = user.Count(GameServer.User.Item, 10000);
		LocalSaveData.Instance.listMode = ListControl.ListMode.CardSale;
		var list = (ListControl)SceneHost.Place(typeof(ListControl), root =>
		{
			foreach (var state in new[] { typeof(StateCardLevelUp), typeof(StateCardLock), typeof(StateCardSale), typeof(StateCardTeamEdit), typeof(StateCardAlbum), typeof(StateCardFavorite), typeof(StateTankLevelUp), typeof(StateTankLock), typeof(StateTankSale), typeof(StateTankTeamEdit) })
				root.gameObject.AddComponent(state);
			var sale = root.GetComponent<StateCardSale>();
			sale.cardPrice = new CardPriceControl[5];
			sale.saleResult = new Text[2];
		});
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
	// is spent or given, and the error reaches the shared error handler, not the draw's scene.
	[Fact]
	public void ADrawWithTooLittleToPayIsRefused()
	{
		GameServer.User user = Login();
		var gasha = PlaceGasha();
		int cards = user.cards.Count;
		user.cash_point.free_cash_point = 99;
		server.Users.Save(user);
		ApiCore failed = null;
		api.onError.AddListener(res => failed = res);
		string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

		Draw(gasha, 0);
		Until(() => failed != null);

		Assert.Equal(GameServer.User.Short, failed.Result);
		Assert.Equal(99, server.Users.Find(user.uuid).cash_point.free_cash_point);
		Assert.Equal(cards, server.Users.Find(user.uuid).cards.Count);
		Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}
}
