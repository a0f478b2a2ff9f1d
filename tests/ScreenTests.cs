using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AssetBundles;
using DBaccessor;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The screens as their scenes hold them, from the start against the game-server stand-in.
public class ScreenTests : ServerGameTest
{
	// The start with the Header, Title (unless the title's steps are run by hand), LoginBonus and
	// Home roots placed as their scenes hold them.
	void Start(bool title = true)
	{
		Boot(title);
	}

	// Initialize's steps behind the store key: the master data downloaded and loaded, then the start button.
	internal static IEnumerator BehindStoreKey(TitleControl title)
	{
		var network = Data.Instance.network_data;
		AssetBundleManager.SetSourceAssetBundleURL(network.res_url, network.res_version);
		yield return AssetBundleManager.Initialize(AssetBundleManager.ManifestType.Web);
		yield return new WaitUntil(() => DB.IsReady);
		LocalSaveData.Load();
		yield return DB.Instance.DownloadAll();
		LocalSaveData.Instance.res_version = network.res_version;
		LocalSaveData.Save();
		yield return DB.Instance.Load(2);
		yield return SystemIdentifer.GetIdentifer();
		title.startButton.gameObject.SetActive(true);
		GameControl.SetBlockObject(null);
	}

	TitleControl Title()
	{
		Start();
		TitleControl title = null;
		Assert.True(Run(() => (title = UnityEngine.Object.FindObjectOfType<TitleControl>()) != null && Data.Instance.network_data.res_url != null));
		// Initialize runs on to the store key, where it stops.
		EngineLoop.RunFrames(60);
		Assert.True(Run(BehindStoreKey(title)));
		return title;
	}

	static LoginBonusControl OpenPanel()
	{
		foreach (var panel in UnityEngine.Object.FindObjectsOfType<LoginBonusControl>())
		{
			if (panel.openItemDialog.gameObject.activeInHierarchy) return panel;
		}
		return null;
	}

	// Passes the login bonuses the way a user does (each panel's reward dialog, then its bonus
	// dialog) to Home; gives the bonuses shown.
	static List<uint> PassLoginBonuses()
	{
		var shown = new List<uint>();
		while (true)
		{
			LoginBonusControl panel = null;
			Assert.True(Run(() => SceneManager.GetActiveScene().name == "Home" || (panel = OpenPanel()) != null));
			if (panel == null) return shown;
			shown.Add(panel.loginBonus.bonusID);
			EngineLoop.RunFrames(10);
			panel.openItemDialog.closeButton.onClick.Invoke();
			Assert.True(Run(() => !panel.openItemDialog.gameObject.activeSelf));
			panel.bonusDialog.closeButton.onClick.Invoke();
			Assert.True(Run(() => !panel));
		}
	}

	// The start, then the title's steps for a new user past the tutorial.
	void LoggedIn()
	{
		Start(false);
		Assert.True(Run(() => ApiControl.current != null));
		Assert.True(Run(LogIn()));
		LocalSaveData.Instance.SetTutorialProgress(10000);
	}

	// Job 5: a new user goes through the policy dialog and the register dialog (an empty name is
	// refused with its alert) to user/create and login, and on to the login bonus; the next run
	// from the same data folder logs the same user straight in, to Home.
	[Fact]
	public void NewUserRegistersAndReturningUserLogsStraightIn()
	{
		var title = Title();
		title.startButton.onClick.Invoke();
		Assert.True(Run(() => title.userPolicyConfirmDialog.gameObject.activeSelf));
		EngineLoop.RunFrames(5);
		title.userPolicyConfirmDialog.confirmButton.onClick.Invoke();
		Assert.True(Run(() => title.registerDialog.gameObject.activeSelf));
		EngineLoop.RunFrames(5);
		title.registerInput.text = " ";
		title.registerDialog.confirmButton.onClick.Invoke();
		var alert = HeaderControl.GetCurrent().confirmDialog;
		Assert.True(Run(() => alert.gameObject.activeSelf));
		EngineLoop.RunFrames(5);
		// The title's system messages, built into the app, are there before any download.
		Assert.Equal("Enter a user name.", alert.messageText.text);
		Assert.Equal("User name", alert.titleText.text);
		Assert.False(title.userNameDialog.gameObject.activeSelf);
		alert.alertButton.onClick.Invoke();
		Assert.True(Run(() => !alert.gameObject.activeSelf));
		title.registerDialog.Show();
		Assert.True(Run(() => title.registerDialog.gameObject.activeSelf));
		EngineLoop.RunFrames(5);
		title.registerInput.text = "Tester";
		title.registerDialog.confirmButton.onClick.Invoke();
		Assert.True(Run(() => title.userNameDialog.gameObject.activeSelf));
		EngineLoop.RunFrames(5);
		// The tutorial is another part's path: this player has been through it.
		Data.Instance.local_save.tutorial_progress = 10000;
		title.userNameDialog.confirmButton.onClick.Invoke();
		Assert.True(Run(() => SceneManager.GetActiveScene().name == "LoginBonus"));
		var user = Assert.Single(server.Users.All());
		Assert.Equal("Tester", user.user_name);

		EngineLoop.Reset();
		title = Title();
		title.startButton.onClick.Invoke();
		Assert.True(Run(() => SceneManager.GetActiveScene().name == "Home"));
		Assert.False(title.registerDialog.gameObject.activeSelf);
		Assert.Single(server.Users.All());
		Assert.Equal(user.user_profile_id, PlayerStatus.current.playerIdValue);
	}

	// Job 7: the LoginBonus scene shows each bonus of the login answer in turn, the daily one on
	// its own panel, and ends at Home.
	[Fact]
	public void LoginBonusesShownInTurnThenHome()
	{
		LoggedIn();
		var bonuses = PlayerStatus.current.loginBonus.Select(b => b.bonusID).ToList();
		Assert.Equal(new uint[] { 1, 2 }, bonuses);
		GameControl.GotoScene("LoginBonus", false, false, false);
		Assert.True(Run(() => OpenPanel() != null));
		var panels = UnityEngine.Object.FindObjectOfType<LoginBonusSkipControl>().loginBonusPanel;
		Assert.Equal(1u, panels[0].loginBonus.bonusID);
		// Today is day 1 of 5; the daily bonus previews its next special day, day 5 (50 cash points).
		var shown = panels[0].nextItem.transform.parent.GetComponentsInChildren<LoginBonusIconControl>().Where(i => i.transform.parent == panels[0].nextItem.transform.parent && i.gameObject.activeSelf);
		Assert.Contains(shown, i => i.targetItem.item.item_group == 2 && i.targetItem.item.count == 50);
		Assert.Equal("Log in every day to receive it.", panels[0].nextItemText3.text);
		Assert.Equal("You received Coin x1000 today.", panels[0].openItemDialog.messageText.text);
		Assert.Equal(bonuses, PassLoginBonuses());
		Assert.Null(PlayerStatus.current.currentBonus);
	}

	// Job 19: the header's shop button opens the cash shop layer, and pressed again shows it anew;
	// a product pressed opens its detail with the store's price for it, and its purchase stays
	// behind the store key: nothing is paid or granted. The Header's back then goes Home.
	[Fact]
	public void ACashShopProductOpensItsDetailAndItsPurchaseIsRefusedUnpaid()
	{
		LoggedIn();
		SceneHost.Hold("CashShop", typeof(CashShopControl), root =>
		{
			((CashShopControl)root).productButtons = new ButtonAdapter[2];
			Program.Dialogs(root);
		});
		int cash = PlayerStatus.current.totalCashPoint;
		HeaderControl.GetCurrent().shopButton.onClick.Invoke();
		CashShopControl shop = null;
		Assert.True(Run(() => (shop = UnityEngine.Object.FindObjectOfType<CashShopControl>()) != null && shop.itemText.text.Length > 0));
		Assert.Equal("100 cash point\n500 cash point", shop.itemText.text);
		// A second press while the shop shows leaves the detail and the back taking presses.
		HeaderControl.GetCurrent().shopButton.onClick.Invoke();
		EngineLoop.RunFrames(30);

		shop.productButtons[0].onClick.Invoke();
		var detail = shop.giftDetail.Dialog;
		Assert.True(Run(() => detail.gameObject.activeSelf && !detail.IsTween));
		Assert.Equal("cash_point_100", ((CashShopItem)typeof(GiftDetailControl).GetField("_item", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shop.giftDetail)).ProductId);
		// No store price is known behind the key, so the store's cost is the plain 0.
		Assert.Equal("0", ((UnityEngine.UI.Text)typeof(GiftDetailControl).GetField("_price", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shop.giftDetail)).text);
		detail.confirmButton.onClick.Invoke();
		Assert.True(Run(() => !detail.gameObject.activeSelf));
		EngineLoop.RunFrames(30);
		Assert.Equal(cash, PlayerStatus.current.totalCashPoint);
		Assert.Equal(0, server.Users.Find(Data.Instance.local_save.uuid).cash_point.paid_cash_point);
		HeaderControl.GetCurrent().backButton.onClick.Invoke();
		Home(false);
	}

	// Home, as the start holds it.
	internal static HomeControl GoHome()
	{
		GameControl.GotoScene("Home", true, false, false);
		return Home(false);
	}

	// Once the curtain over the SD characters lifts, the character's figure shows it can be
	// touched; the user touches it.
	internal static HomeSDChara TouchFigure(uint charaId)
	{
		HomeSDChara sd = null;
		Assert.True(Run(() => (sd = UnityEngine.Object.FindObjectsOfType<HomeSDChara>().FirstOrDefault(s => s.charaId == charaId)) != null && sd.sdCharaControl.setup && sd.tachOK.activeSelf));
		Click(sd);
		return sd;
	}

	// Job 6: Home after a login shows home/information's banners, and each menu open at a new
	// user's level plays its unlock effect once; a new user's first touch of a character's SD figure
	// at home has it talk (character/touch) and grow closer, to the rank whose reward is an
	// episode, and counts for the touch missions, which the mission button's dialog lists from
	// mission/list, a row for each in its tab, and whose cleared steps put their rewards into the
	// present box. The dialog closes and Home's present button goes on to
	// the present box, which lists the rewards. Back at Home by the Header's home button, the
	// Header pops up each cleared mission, a trip to the stage select and back made before;
	// Home's info button then opens the news in a web view.
	[Fact]
	public void HomeShowsBannersMissionsAndATouchedCharacter()
	{
		LoggedIn();
		var user = server.Users.Find(Data.Instance.local_save.uuid);
		SceneHost.Hold("PresentBox", typeof(PresentBoxControl), root =>
		{
			var box = (PresentBoxControl)root;
			box.presentTable.gameObject.AddComponent<CompositeAnimatorGroup>();
			box.historyTable.gameObject.AddComponent<CompositeAnimatorGroup>();
			Program.Dialogs(root);
		});
		HomeControl home = GoHome();
		var banner = (HomeBannerControl)typeof(HomeBannerHolder).GetField("_mainBanner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(home.bannerHolder);
		Assert.Equal("welcome", banner.Data.ImageName);
		// The multiplayer and the match open at level 1 (CommonKeyValue 22004, 22006).
		CloseUnlockEffect(home, "マルチ機能");
		CloseUnlockEffect(home, "対戦機能");
		// A trip to the stage select and back leaves no bookmark panel counted open.
		BattleJobTests.HoldStoryScreens();
		home.questButton.onClick.Invoke();
		Assert.True(Run(() => Find<Tiger.OutGame.StageSelect.ChapterIconTable>() != null && !GameControl.IsLoading()));
		home = Home();

		var chara = PlayerStatus.current.characterList[0];
		var talk = TouchFigure(chara.info.uid).sdCharaControl.talk3DControl;
		Assert.True(Run(() => PlayerStatus.current.characterList[0].Rank == 2));
		Assert.Equal(1, server.Users.Find(user.uuid).characters.First(c => c.character_id == chara.info.uid).touch_count);
		// The character says its line; the skip button ends the talk.
		Assert.True(Run(() => talk.talkText.text == "Welcome back!"));
		talk.skipButton.onClick.Invoke();
		Assert.True(Run(() => !talk.IsPlaying()));

		home.missionButton.onClick.Invoke();
		Assert.True(Run(() => home.bokoDialog.gameObject.activeSelf && MissionTabControl.current == home.bokoNote));
		// The daily tab, then the free one, past its first step.
		var tabs = home.bokoNote.tabToggle.GetComponentsInChildren<UnityEngine.UI.Toggle>();
		Click(tabs[0]);
		var daily = Row(home.bokoNote.dailyMissionTable).mission;
		Assert.Equal((10001u, 1), (daily.missionId, daily.count));
		Click(tabs[2]);
		Assert.False(home.bokoNote.dailyMissionTable.gameObject.activeSelf);
		var free = Row(home.bokoNote.freeMissionTable).mission;
		Assert.Equal((30001u, 1), (free.missionId, free.progress));
		var cleared = PlayerStatus.current.clearedMissionList.Select(m => m.title).ToList();
		Assert.Equal(2, cleared.Count);

		// The dialog closes, and Home takes a press again.
		EngineLoop.RunFrames(5);
		home.bokoDialog.closeButton.onClick.Invoke();
		Assert.True(Run(() => !home.bokoDialog.gameObject.activeSelf));
		home.presentButton.onClick.Invoke();
		Assert.True(Run(() => SceneManager.GetActiveScene().name == "PresentBox" && PlayerStatus.current.presentList.Count == 3));
		// The cleared steps' rewards and the new rank's episode.
		Assert.Contains(PlayerStatus.current.presentList, p => p.Content.Group == ITEMGROUP.Scenario && p.Content.Value == 5001);
		Assert.Contains(PlayerStatus.current.presentList, p => p.Content.Group == ITEMGROUP.Item && p.Content.Value == 30000);
		Assert.Contains(PlayerStatus.current.presentList, p => p.Content.Group == ITEMGROUP.Item && p.Content.Value == 10000);

		// Back at Home, the Header pops up each cleared mission in turn, then closes; no menu's
		// unlock effect plays again.
		HeaderControl.GetCurrent().homeButton.onClick.Invoke();
		var popup = HeaderControl.GetCurrent().missionPopup;
		foreach (string title in cleared)
		{
			Assert.True(Run(() => popup.isPopup.Value && popup.detail.titleText.text == title));
		}
		Assert.True(Run(() => !popup.isPopup.Value));
		home = Find<HomeControl>();
		Assert.Null(home.menuUnlockEffect);
		// The info button opens the news (bookmark 10) in its dialog's web view, shown.
		home.infoButton.onClick.Invoke();
		WebViewObject view = null;
		Assert.True(Run(() => (view = home.infoBookmark.webView.GetComponent<WebViewObject>()) != null && home.infoBookmark.dialog.gameObject.activeSelf));
		Assert.True(Field<bool>(view, "visibility"));
		Assert.StartsWith(BookmarkManager.GetBookmark(10u).url, Field<List<string>>(view, "history").Last());
	}

	// A menu's unlock effect, played at Home, closes by its button once it has shown for 3 s.
	static void CloseUnlockEffect(HomeControl home, string menu)
	{
		MenuUnlockEffect effect = null;
		Assert.True(Run(() => (effect = home.menuUnlockEffect) != null));
		Assert.StartsWith(menu, effect.messageText.text);
		float shown = Time.time;
		Assert.True(Run(() => Time.time >= shown + 3f));
		effect.closeButton.onClick.Invoke();
		Assert.True(Run(() => effect == null));
	}

	// The one row a mission table shows, with its mission's name.
	static MissionIconControl Row(MissionTableControl table)
	{
		MissionIconControl row = null;
		Assert.True(Run(() => (row = table.iconList.SingleOrDefault(i => i.gameObject.activeInHierarchy)) != null));
		Assert.Equal(row.mission.title, row.titleText.text);
		return row;
	}

	// A touch the server refuses (the character is no longer the user's there) shows the Header's
	// error dialog; the talk waits for the request's end, not for its success, and ends itself
	// behind the dialog, so Home takes presses again.
	[Fact]
	public void ARefusedTouchAtHomeEndsItsTalk()
	{
		LoggedIn();
		HomeControl home = GoHome();
		var user = server.Users.Find(Data.Instance.local_save.uuid);
		user.characters.RemoveAll(c => c.character_id == 1);
		server.Users.Save(user);
		var talk = TouchFigure(1).sdCharaControl.talk3DControl;
		var error = HeaderControl.GetCurrent().confirmDialog;
		Assert.True(Run(() => error.gameObject.activeSelf && !error.IsTween));
		Assert.True(Run(() => !talk.IsPlaying()));
		error.alertButton.onClick.Invoke();
		Assert.True(Run(() => !error.gameObject.activeSelf));
		home.missionButton.onClick.Invoke();
		Assert.True(Run(() => home.bokoDialog.gameObject.activeSelf));
	}

	// The Header's error dialog at Home: a returning player's title loads the system messages from
	// the boot tables' group (its bundle kept from the last run); a request made while the server
	// is down shows the Header's error dialog with its title, and its OK sends the request again.
	[Fact]
	public void AFailedRequestAtHomeShowsTheErrorDialogAndItsOkRetries()
	{
		LoggedIn();
		Assert.True(Run(PlayerStatus.current.LoadData()));
		EngineLoop.Reset();
		var title = Title();
		title.startButton.onClick.Invoke();
		Confirm(title.userPolicyConfirmDialog);
		HomeControl home = Home(false);

		server.Dispose();
		home.missionButton.onClick.Invoke();
		var error = HeaderControl.GetCurrent().confirmDialog;
		Assert.True(Run(() => error.gameObject.activeSelf && !error.IsTween));
		Assert.Equal("Error", error.titleText.text);
		Assert.False(home.bokoDialog.gameObject.activeSelf);

		using (var again = new GameServer.Server(server.Port, System.IO.Path.Combine(DataPath, "server")))
		{
			again.Start();
			error.confirmButton.onClick.Invoke();
			Assert.True(Run(() => home.bokoDialog.gameObject.activeSelf));
			Assert.False(error.gameObject.activeSelf);
		}
	}
}
