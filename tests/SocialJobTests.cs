using System;
using System.IO;
using System.Linq;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 20, 22, 23 and 24: each screen's root script placed as its scene holds it after a login to the
// game-server stand-in, its buttons pressed as a user would.
public class SocialJobTests : ServerGameTest
{
	public SocialJobTests()
	{
		Boot();
		EngineLoop.RunFrames(2);
	}

	// A new user after the title's login steps; returns the server's record of it.
	GameServer.User Login()
	{
		Assert.True(Run(LogIn()));
		return server.Users.Find(Data.Instance.local_save.uuid);
	}

	// The screen's root script in the active scene; its dialogs hidden with the animator group their
	// prefab carries.
	static T Place<T>(Action<T> setup = null) where T : MonoBehaviour
	{
		var root = (T)SceneHost.Place(typeof(T), s =>
		{
			CloseDialogs(s);
			ClearModelParts(s);
			setup?.Invoke((T)s);
		});
		EngineLoop.RunFrames(2);
		return root;
	}

	static void Press(ButtonAdapter button)
	{
		button.onClick.Invoke();
		EngineLoop.RunFrames(2);
	}

	[Fact]
	public void AFriendFollowedByIdAppearsInTheFollowList()
	{
		GameServer.User me = Login();
		GameServer.User other = server.Users.Create("uuid-other", "Other");
		// A page of ten; the page dots' prefab carries the dot it copies.
		var friends = Place<FriendTableControl>(f =>
		{
			f.pageSize = 10;
			new GameObject("Dot").AddComponent<UnityEngine.UI.Toggle>().transform.SetParent(f.pageControl.transform);
		});
		Assert.True(Run(() => friends.dataList == PlayerStatus.current.friendList));

		Press(Field<ButtonAdapter>(friends, "searchButton"));
		Field<UnityEngine.UI.InputField>(friends, "searchIdInput").text = other.user_profile_id.ToString();
		Confirm(Field<DialogControl>(friends, "searchDialog"));
		var follow = Field<DialogControl>(friends, "followDialog");
		Assert.True(Run(() => follow.gameObject.activeSelf));
		Assert.Equal("Follow this player?", follow.messageText.text);
		Confirm(follow);

		Assert.True(Run(() => friends.iconList.Any(i => i.gameObject.activeSelf && i.friend?.friendId == other.user_profile_id)));
		Assert.Equal(new[] { other.user_profile_id }, server.Users.Find(me.uuid).follows);
	}

	[Fact]
	public void OptionsSavedAreReadBackByTheNextScreen()
	{
		Login();
		var config = Place<ConfigControl>();
		config.BGMVolumeSlider.value = 0.25f;
		config.SEMuteButton.isOn = !config.SEMuteButton.isOn;
		config.autoBattleToggle.isOn = true;
		UnityEngine.Object.Destroy(config.gameObject);
		// What is in memory is forgotten: the next screen reads the saved file.
		Data.Instance.local_save = new LocalSaveData();

		var again = Place<ConfigControl>();
		Assert.Equal(0.25f, again.BGMVolumeSlider.value);
		Assert.False(again.SEMuteButton.isOn);
		Assert.True(again.autoBattleToggle.isOn);
		Assert.True(LocalSaveData.Instance.se_mute);
	}

	// The option screen's transfer: an id issued and a password set; on a second device (another data
	// folder) the title's transfer takes them, and the next login is the same user's.
	[Fact]
	public void AnAccountTakenOverInASecondDataFolderLogsInAsTheSameUser()
	{
		GameServer.User user = Login();
		var send = Place<DataLinkageSendControl>(d =>
		{
			d.linkageSelectControl.dialogControl = d.linkageSelectDialog;
			d.idRegistrationControl.idRegistrationDialog = d.idRegistrationDialog;
		});
		send.Open();
		Assert.True(Run(() => send.linkageSelectDialog.gameObject.activeSelf && !send.linkageSelectDialog.IsTween));
		Press(send.linkageSelectControl.buttonIdRegistration);
		Assert.True(Run(() => send.idRegistrationDialog.gameObject.activeSelf));
		string id = send.idRegistrationControl.idSstring;
		send.idRegistrationControl.passwordString = "pass1234";
		Confirm(send.idRegistrationDialog);
		Assert.True(Run(() => send.successDialog.gameObject.activeSelf));

		// The second device: its own data folder, nothing saved yet, the title screen.
		EngineLoop.Reset();
		EngineLoop.Configure(Path.Combine(DataPath, "second"), AssetsPath);
		typeof(LocalSaveData).GetField("_persistentDataPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		Boot();
		EngineLoop.RunFrames(2);
		Assert.True(Run(ApiControl.ApiInit(NetworkData.base_url)));
		var receive = Place<DataLinkageReceiveControl>(d =>
		{
			d.linkageSelectControl.dialogControl = d.linkageSelectDialog;
			d.titleControl.gameObject.SetActive(false);
		});
		receive.Open();
		Assert.True(Run(() => receive.linkageSelectDialog.gameObject.activeSelf && !receive.linkageSelectDialog.IsTween));
		Press(receive.linkageSelectControl.buttonIdRegistration);
		receive.idRegistrationControl.idSstring = id;
		receive.idRegistrationControl.passwordString = "pass1234";
		Confirm(receive.idRegistrationDialog);
		Confirm(receive.differentPlatformDialog);
		Assert.True(Run(() => receive.successDialog.gameObject.activeSelf));

		LocalSaveData.Load();
		Assert.True(Run(ApiControl.Prelogin()));
		Assert.True(Run(ApiControl.Login()));
		Assert.True(PlayerStatus.current.isLogined);
		Assert.Equal(user.user_profile_id, server.Users.Find(Data.Instance.local_save.uuid).user_profile_id);
		Assert.Equal("Tester", PlayerStatus.current.playerName.Value);
	}

	// The walk screen: a character sent to a destination, its start show played; the screen then
	// sends a second character to the next destination. Once the first go-out's time has passed, the
	// result brings the destination's coins and shows the raid boss it found until the user touches
	// the screen. Home then shows its raid button with the boss mark.
	[Fact]
	public void AGoOutDepartsAndItsResultAddsItsItems()
	{
		GameServer.User user = Login();
		LocalSaveData.Instance.SetTutorialProgress(10000);
		int coins = PlayerStatus.current.coin.Value;
		var walk = Walk();
		var slots = walk.GetComponentsInChildren<GooutListData>();
		var select = walk.gooutListControl.destinationSelect;
		foreach (int i in new[] { 0, 1 })
		{
			uint chara = user.characters[i].character_id;
			Assert.True(Run(() => slots[i].nowState == GooutListData.State.GetReady));
			Field<UnityEngine.UI.Button>(slots[i], "getReadyButton").onClick.Invoke();
			Assert.True(Run(() => select.IsOpen()));
			EngineLoop.RunFrames(2);
			var entry = select.GetComponentsInChildren<DestinationSelectData>().First(d => d.charaUid == chara);
			Field<UnityEngine.UI.Button>(entry, "button").onClick.Invoke();
			Confirm(select.dialogControl);
			// The start show plays the character's departure, ends and leaves the screen to the user.
			Assert.True(Run(() => walk.gooutListControl.gooutResult.isPlaying));
			Assert.True(Run(() => !walk.gooutListControl.gooutResult.isPlaying && GameControl.current.blockObject == null));
			Assert.Equal(GooutListData.State.Goout, slots[i].nowState);
			Assert.Equal(chara, server.Users.Find(user.uuid).goout_slots[i].character_id);
		}

		// The go-out's time passes; the user comes back to the screen.
		server.Users.Find(user.uuid).goout_slots[0].endtime_at = GameServer.User.Now - 1;
		UnityEngine.Object.Destroy(walk.gameObject);
		walk = Walk();
		var slot = walk.GetComponentInChildren<GooutListData>();
		Assert.True(Run(() => slot.nowState == GooutListData.State.Result));
		Field<UnityEngine.UI.Button>(slot, "resultButton").onClick.Invoke();

		Assert.True(Run(() => PlayerStatus.current.coin.Value != coins));
		Assert.Equal(coins + 100, PlayerStatus.current.coin.Value);
		Assert.Equal(coins + 100, server.Users.Find(user.uuid).Count(GameServer.User.Item, 10000));
		Assert.Equal(0u, server.Users.Find(user.uuid).goout_slots[0].character_id);
		// The result's show: the coins' panel pressed away, the raid boss the destination revealed shown
		// until the user's touch, then the offer to send the character again declined with the device's
		// back key, which leaves the destination free.
		var result = walk.gooutListControl.gooutResult;
		Assert.True(Run(() => result.itemText.text == "Coin x100"));
		Press(result.itemButton);
		Assert.Single(server.Users.Find(user.uuid).raids);
		Assert.True(Run(() => result.bossDisplayObj.activeSelf && GameControl.current.blockObject == null));
		EngineLoop.RunFrames(2);
		Assert.True(result.bossDisplayObj.activeSelf);
		Input.Touch(Vector2.zero);
		var again = walk.gooutListControl.gooutDialogControl.resultDialog;
		Assert.True(Run(() => again.gameObject.activeSelf && !again.IsTween));
		EngineLoop.RunFrames(2);
		Input.Press(KeyCode.Escape);
		Assert.True(Run(() => !again.gameObject.activeSelf && !result.isPlaying));
		Assert.Equal(GooutListData.State.GetReady, slot.nowState);

		// Home's raid button, with its mark: a boss the user found is alive.
		HomeControl home = Home();
		Assert.True(home.raid.gameObject.activeSelf && home.raidBoss.activeSelf && !home.raidAccept.activeSelf);
	}

	// A row for each of the first two destinations and the character list's entry, as the walk scene
	// holds them.
	static WalkControl Walk()
	{
		return Place<WalkControl>(w =>
		{
			for (int i = 0; i < 2; i++)
				new GameObject("Slot").AddComponent<GooutListData>().transform.SetParent(w.gooutListControl.controlTargetObj.transform);
			w.gooutListControl.destinationSelect.dataBase.AddComponent<DestinationSelectData>();
		});
	}

	// The shop sells character 1 a second costume, once (insert.costume_list); the member screen's
	// costume room lists it beside the default one. The user drags its icon onto the character, who
	// wears it; leaving the room saves it (costume/change), and the next login finds it worn.
	[Fact]
	public void ACostumeBoughtInTheShopIsWornAndStaysAfterTheNextLogin()
	{
		GameServer.User user = Login();
		var shop = (Tiger.OutGame.Shop.ShopControl)SceneHost.Place(typeof(Tiger.OutGame.Shop.ShopControl), root =>
		{
			foreach (var part in root.GetComponentsInChildren<Component>(true)) OutGameJobTests.Carried(part);
		});
		Tiger.OutGame.Shop.ShopItemIcon uniform = null;
		Assert.True(Run(() => (uniform = shop.iconList.FirstOrDefault(i => i.gameObject.activeInHierarchy && i.Item?.ShopId == 101)) != null));
		Assert.Equal("Commander's coat", Field<Text>(uniform, "_itemName").text);
		Click(uniform.GetComponentInChildren<Button>());
		Confirm(Field<DialogControl>(shop, "_buyConfirmCard"));
		Assert.True(Run(() => Field<DialogControl>(shop, "_buyResult").gameObject.activeSelf));
		Assert.Contains(server.Users.Find(user.uuid).costumes, c => c.costume_uid == 1101);
		Assert.Contains(Data.Instance.network_data.costume_list_body, c => c.costume_uid == 1101);
		UnityEngine.Object.Destroy(shop.gameObject);

		MemberDetailControl.globalCharaUid = 1;
		var header = HeaderControl.GetCurrent();
		// The scene's event system: a touch's press selects the button under it.
		new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
		var detail = Place<MemberDetailControl>(m =>
		{
			// The costume room stands beside the detail screen, hidden: a canvas whose list icons
			// are buttons, left of the area over the character that takes a dropped icon; its camera
			// control sits on its camera.
			var room = m.roomControl;
			room.transform.SetParent(null);
			room.gameObject.SetActive(false);
			room.gameObject.AddComponent<Canvas>();
			room.gameObject.AddComponent<GraphicRaycaster>();
			room.cameraControl.gameObject.AddComponent<Camera>();
			var icon = Field<CostumeIcon>(room.bodyCostumeControl, "iconBase");
			icon.gameObject.AddComponent<Image>();
			icon.gameObject.AddComponent<Button>();
			room.horizontalBodyTabStage.position = new Vector3(300f, 540f, 0f);
			room.horizontalDropArea.gameObject.AddComponent<Image>();
			room.horizontalDropArea.position = new Vector3(960f, 540f, 0f);
			room.horizontalDropArea.sizeDelta = new Vector2(600f, 900f);
		});
		Assert.True(Run(() => Field<bool>(detail, "setup")));

		Press(detail.costumeButtuon);
		var room = detail.roomControl;
		var icons = Field<System.Collections.Generic.List<CostumeIcon>>(room.bodyCostumeControl, "iconList");
		Assert.True(Run(() => icons.Count == 2 && !Field<bool>(room, "setupCharaData")));
		Assert.Equal(new uint[] { 1001, 1101 }, icons.Select(i => i.id));
		// A finger on the bought costume's icon (no layout is computed: the list's icons lie on one
		// another, the last on top), moved onto the character and lifted there.
		Vector2 from = icons[1].transform.position, to = room.horizontalDropArea.position;
		for (int step = 0; step <= 10; step++)
		{
			Input.Touch(from + (to - from) * (step / 10f));
			EngineLoop.RunFrame();
		}
		Assert.True(Run(() => icons[1].select && Field<Coroutine>(room, "changeCostumeFunc") == null));
		header.backButton.onClick.Invoke();
		Assert.True(Run(() => PlayerStatus.current.characterList.First(c => c.info.uid == 1).bodyCostume == 1101));
		Assert.Equal(1101, server.Users.Find(user.uuid).characters[0].costume_body_uid);

		Assert.True(Run(ApiControl.Prelogin()));
		Assert.True(Run(ApiControl.Login()));
		Assert.True(Run(ApiControl.UserInfo()));
		Assert.Equal(1101u, PlayerStatus.current.characterList.First(c => c.info.uid == 1).bodyCostume);
	}

	// Job 23: a member's first touch at Home brings it to the rank whose reward is an episode, which
	// the present box receives, its row and the history naming it. Home's room button opens the member select; the member pressed opens
	// its detail, whose episode list lists the episode; pressed, the episode plays in the Talk3D
	// scene (character/talk: no longer new), a touch passing its first line, and ends back at the
	// detail, whose camera button opens the photography screen, where a photograph is taken and saved.
	[Fact]
	public void AMembersEpisodePlaysFromItsDetail()
	{
		GameServer.User user = Login();
		LocalSaveData.Instance.SetTutorialProgress(10000);
		SceneHost.Hold("PresentBox", typeof(PresentBoxControl), root =>
		{
			var box = (PresentBoxControl)root;
			foreach (var part in root.GetComponentsInChildren<Component>(true)) OutGameJobTests.Carried(part);
			box.presentTable.gameObject.AddComponent<CompositeAnimatorGroup>();
			box.historyTable.gameObject.AddComponent<CompositeAnimatorGroup>();
		});
		SceneHost.Hold("MemberSelect", typeof(MemberSelectControl), root =>
		{
			// Each group shows its members in slots.
			var select = (MemberSelectControl)root;
			foreach (var group in new[] { select.groupMain, select.groupSub })
				for (int i = 0; i < 5; i++) new GameObject("Chara", typeof(RectTransform), typeof(MemberSelectChara)).transform.SetParent(group.transform, false);
			CloseDialogs(root);
		});
		SceneHost.Hold("MemberDetail", typeof(MemberDetailControl), root =>
		{
			var detail = (MemberDetailControl)root;
			detail.episodeList.dataBase.AddComponent<MemberDetailEpisodeListData>();
			detail.roomControl.gameObject.SetActive(false);
			ClearModelParts(root);
			CloseDialogs(root);
		});
		SceneHost.Hold("Talk3D", typeof(Talk3DControl), root =>
		{
			// The overall fade is an image fading over the talk as it starts and ends.
			var talk = (Talk3DControl)root;
			// Its characters stand in four places.
			talk.chara = new Talk3DCharaControl[4];
			talk.overallFade.gameObject.AddComponent<RawImage>();
			talk.overallFadeTime = 0.2f;
			// A back log block shows a line's speaker and words.
			var log = Field<TalkLog>(talk, "talkLog");
			foreach (string part in new[] { "Name", "Serif" })
				new GameObject(part, typeof(RectTransform), typeof(Text)).transform.SetParent(log.talkBackLog.logTempBase.transform, false);
			CloseDialogs(root);
		});
		// The photography screen's shutter button.
		SceneHost.Hold("Photography", typeof(PhotographyControl), root =>
		{
			typeof(PhotographyControl).GetField("photographButton", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(root, new ButtonAdapter[1]);
			ClearModelParts(root);
			CloseDialogs(root);
		});
		// The member's first touch at Home: its talk is skipped, and the present box receives the
		// new rank's reward from its row.
		HomeControl home = ScreenTests.GoHome();
		var touched = ScreenTests.TouchFigure(1).sdCharaControl.talk3DControl;
		Assert.True(Run(() => touched.talkText.text == "Welcome back!"));
		touched.skipButton.onClick.Invoke();
		Assert.True(Run(() => !touched.IsPlaying()));
		home.presentButton.onClick.Invoke();
		PresentBoxControl box = null;
		PresentItemControl reward = null;
		Assert.True(Run(() => (box = UnityEngine.Object.FindObjectOfType<PresentBoxControl>()) != null && !string.IsNullOrEmpty(Field<Text>(box.presentTable, "_tableCount").text)));
		Assert.True(Run(() => (reward = box.presentTable.iconList.FirstOrDefault(r => r.present?.Content.Group == DBaccessor.ITEMGROUP.Scenario)) != null));
		Assert.Equal("First day at school x1", reward.nameText.text);
		Click(reward.openButton);
		Assert.True(Run(() => Data.Instance.network_data.talk_info_list?.Any(t => t.talk_id == 5001) == true));
		box.historyButton.onClick.Invoke();
		HistoryItemControl received = null;
		Assert.True(Run(() => (received = box.historyTable.iconList.FirstOrDefault(r => r.gameObject.activeInHierarchy)) != null));
		Assert.Equal("First day at school x1", received.nameText.text);
		// The box shows one table at a time, the present's again by its button.
		Assert.True(box.historyTable.gameObject.activeSelf && !box.presentTable.gameObject.activeSelf);
		box.presentButton.onClick.Invoke();
		Assert.True(Run(() => box.presentTable.gameObject.activeSelf && !box.historyTable.gameObject.activeSelf));
		home = Home();

		Press(home.roomButton);
		MemberSelectChara member = null;
		Assert.True(Run(() => (member = UnityEngine.Object.FindObjectsOfType<MemberSelectChara>().FirstOrDefault(m => Field<uint>(m, "uid") == 1)) != null));
		// Taps while the page slides in are ignored: the member is tapped once it stands still.
		Assert.True(Run(() => !Field<MemberSelectGroup>(member, "group").IsSlide()));
		member.charaButton.onClick.Invoke();
		MemberDetailControl detail = null;
		Assert.True(Run(() => (detail = UnityEngine.Object.FindObjectOfType<MemberDetailControl>()) != null && Field<bool>(detail.episodeList, "setup")));
		Press(detail.charaEpisodeButtuon);
		MemberDetailEpisodeListData episode = null;
		Assert.True(Run(() => detail.episodeList.IsOpen() && (episode = detail.episodeList.dataStage.GetComponentInChildren<MemberDetailEpisodeListData>()) != null));
		Assert.Equal("Episode 1 First day at school", episode.displayText.text);

		episode.episodeButton.onClick.Invoke();
		Talk3DControl talk = null;
		Assert.True(Run(() => (talk = UnityEngine.Object.FindObjectOfType<Talk3DControl>()) != null));
		// Its places start empty: the episode's lines name no character, so each place's character leaves.
		ClearModelParts(talk);
		Assert.True(Run(() => Field<TalkLog>(talk, "talkLog").mainText.text == "Good morning, commander!"));
		// A line without voice waits for the user's touches: one shows it whole, the next goes on.
		EngineLoop.RunFrames(60);
		Assert.Equal("Good morning, commander!", Field<TalkLog>(talk, "talkLog").mainText.text);
		foreach (int touch in new[] { 1, 2 })
		{
			Input.Touch(Vector2.zero);
			EngineLoop.RunFrames(5);
		}
		Assert.True(Run(() => Field<TalkLog>(talk, "talkLog").mainText.text == "Let's do our best today."));
		// The rest is skipped, as the skip button's dialog confirms.
		talk.skipButton.onClick.Invoke();
		Confirm((DialogControl)typeof(TalkControlBase).GetField("confirmDialog", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(talk));
		Assert.True(Run(() => (detail = UnityEngine.Object.FindObjectOfType<MemberDetailControl>()) != null && Field<bool>(detail, "setup")));
		Assert.False(server.Users.Find(user.uuid).talk_info.Single(t => t.talk_id == 5001).is_new);
		Assert.False(Data.Instance.network_data.talk_info_list.Single(t => t.talk_id == 5001).is_new);

		Press(detail.cameraButtuon);
		PhotographyControl photography = null;
		Assert.True(Run(() => (photography = UnityEngine.Object.FindObjectOfType<PhotographyControl>()) != null && Field<bool>(photography, "setup")));
		// The device's camera shows its picture behind the character; the shutter writes the screen
		// as a PNG into the external storage's camera folder.
		Assert.NotNull(Field<brivovio.TBCameraImage>(photography, "cameraImage").Texture);
		string folder = Path.Combine(Application.persistentDataPath, "sdcard", "DCIM", "Camera");
		Press(Field<ButtonAdapter[]>(photography, "photographButton")[0]);
		Assert.True(Run(() => Directory.Exists(folder) && Directory.GetFiles(folder, "*.png").Length == 1 && !Field<CaptureScreenShot>(photography, "captureScreenShot").playing));
		byte[] png = File.ReadAllBytes(Directory.GetFiles(folder)[0]);
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
	}

	// The profile's name and comment, each typed into its dialog and kept by the server.
	[Fact]
	public void ProfileNameAndCommentAreKeptByTheServer()
	{
		GameServer.User user = Login();
		var profile = Place<ProfileControl>();
		profile.nameEditButton.onClick.Invoke();
		profile.inputUserName.text = " Renamed ";
		Confirm(profile.nameEditDialog);
		profile.introEditButton.onClick.Invoke();
		profile.inputIntroText.text = "Hello";
		Confirm(profile.introEditDialog);

		Assert.True(Run(() => PlayerStatus.current.playerIntro.Value == "Hello"));
		Assert.Equal("Renamed", profile.userName.text);
		Assert.Equal("Renamed", server.Users.Find(user.uuid).user_name);
		Assert.Equal("Hello", server.Users.Find(user.uuid).comment);
	}
}
