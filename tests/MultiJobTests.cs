using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using AssetBundles;
using Caltenex.WebNetwork;
using DBaccessor;
using Tiger.Common;
using Tiger.EvdevanJackpot;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The multiplayer, PvP, raid and club jobs against the game-server, Photon and chat stand-ins.
public class MultiJobTests : ServerGameTest
{
	readonly GameServer.User first, second;

	public MultiJobTests()
	{
		first = server.Users.Create("uuid-first", "first");
		second = server.Users.Create("uuid-second", "second");
		Device();
	}

	// A device's start: the game's global services and the Header held as the player holds them,
	// and the Photon manager the title makes.
	void Device()
	{
		Boot();
		EngineLoop.RunFrames(5);
		var photon = new GameObject("PhotonManager");
		UnityEngine.Object.DontDestroyOnLoad(photon);
		photon.AddComponent<Tiger.Photon.PhotonManager>();
		EngineLoop.RunFrame();
		Data.Instance.network_data.url = NetworkData.base_url;
	}

	public override void Dispose()
	{
		// The room plug-in asks the server that made the last room; this one goes.
		CoopRoomPlugin.PlayerLookup = null;
		Jackpot.Messaging.MessagingServer.Reset();
		base.Dispose();
	}

	static bool Until(Func<bool> condition, int frames = 3000)
	{
		for (int i = 0; i < frames && !condition(); i++)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		return condition();
	}

	// Signs in as the user whose account the device keeps, as prelogin does for the game; with the
	// master data, also logs in.
	void As(GameServer.User user, bool login = false)
	{
		Data.Instance.local_save.uuid = user.uuid;
		Data.Instance.local_save.token_key = user.token_key;
		Data.Instance.local_save.user_profile_id = user.user_profile_id;
		Assert.True(Run(ApiControl.Prelogin()));
		if (!login) return;
		Assert.True(Until(() => DB.IsReady, 100));
		AssetBundleManager.SetSourceAssetBundleURL(server.Url, server.ResVersion);
		Assert.True(Run(DB.Instance.DownloadAll()));
		DB.Instance.Load(DB.ReadMode.DOWNLOAD);
		Assert.True(Until(() => DB.IsReady));
		Assert.True(Run(ApiControl.Login()));
		Assert.True(Run(ApiControl.UserInfo()));
		// What the home screen's data load leaves (its sound and bundle steps have no assets here),
		// for a player past the tutorial, its chapters read from the master data; the load then only
		// loads its message groups.
		PlayerStatus.current.isLoadData = true;
		StageSelectRecord.current.Initialize();
		LocalSaveData.Instance.SetTutorialProgress(10000);
		Assert.True(Run(PlayerStatus.current.LoadData()));
	}

	// The screen's root as its scene holds it: dialogs hidden, carrying their prefab's animator group.
	static T Place<T>(Action<T> setup = null, bool active = true) where T : MonoBehaviour
	{
		return (T)SceneHost.Place(typeof(T), s =>
		{
			CloseDialogs(s);
			setup?.Invoke((T)s);
			s.gameObject.SetActive(active);
		});
	}

	static void Press(ButtonAdapter button)
	{
		button.targetButton.onClick.Invoke();
		EngineLoop.RunFrames(2);
	}

	static object Get(object target, string field)
	{
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	// The guild screen behind its dialogs, started and loaded; the club search, the player's club and
	// the club making each sit on their dialog.
	static GuildControl Guild()
	{
		return Loaded(Place<GuildControl>(GuildScene));
	}

	// The guild screen once its load is done.
	static GuildControl Loaded(GuildControl guild)
	{
		bool loaded = false;
		guild.onLoaded.AddListener(() => loaded = true);
		Assert.True(Until(() => loaded));
		return guild;
	}

	// What the guild scene holds besides blank references.
	static void GuildScene(GuildControl g)
	{
		g.searchClubDialog = g.searchClubControl.gameObject.AddComponent<DialogControl>();
		g.myClubDialog = g.myClubControl.gameObject.AddComponent<DialogControl>();
		g.makeClubDialog = g.makeClubControl.gameObject.AddComponent<DialogControl>();
		foreach (var dialog in new[] { g.searchClubDialog, g.myClubDialog, g.makeClubDialog })
		{
			dialog.gameObject.AddComponent<CompositeAnimatorGroup>();
			dialog.gameObject.SetActive(false);
		}
		g.makeClubControl.toggleListPolicy = new System.Collections.Generic.List<UnityEngine.UI.Toggle> { null };
		// Joining is open or asks the master: one of the two at a time.
		var approval = g.makeClubControl.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>();
		g.makeClubControl.toggleListApproval = new System.Collections.Generic.List<UnityEngine.UI.Toggle>();
		for (int i = 0; i < 2; i++)
		{
			var toggle = new GameObject("Approval" + i, typeof(RectTransform)).AddComponent<UnityEngine.UI.Toggle>();
			toggle.transform.SetParent(g.makeClubControl.transform, false);
			toggle.group = approval;
			g.makeClubControl.toggleListApproval.Add(toggle);
		}
		// The pending request shows the club asked.
		new GameObject("Club", typeof(RectTransform), typeof(ClubIconControl)).transform.SetParent(g.applyingDialogControl.transform, false);
		// The club's members and requests, each list's content in its scroll view; a request's row
		// has its approve and reject buttons.
		g.myClubControl.clubMemberControl.content.SetParent(g.myClubControl.clubMemberControl.scrollView.transform, false);
		g.myClubControl.applicationListControl.content.SetParent(g.myClubControl.applicationListControl.scrollView.transform, false);
		var request = g.myClubControl.applicationListControl.template;
		request.approveButton.targetButton.name = "ApproveButton";
		request.rejectButton.targetButton.name = "RejectButton";
		// The club list's content sits in its scroll view; a club's icon is its button.
		g.searchClubControl.content.SetParent(g.searchClubControl.scrollView.transform, false);
		g.searchClubControl.template.gameObject.AddComponent<UnityEngine.UI.Button>();
		var footer = g.footerMenuControl;
		foreach (var item in new[] { footer.MyClub, footer.MakeClub, footer.SearchClub, footer.InvitationInfoDialog, footer.GuildChat })
			item.AddComponent<UnityEngine.UI.Button>();
		g.clubSdCharaList = new ClubSDChara[0];
		g.clubMemberList = new System.Collections.Generic.List<ClubMember>();
		// The chat's talk row carries the control that fills it.
		g.guildChatControl.templateSpeak.gameObject.AddComponent<GuildChatMessageControl>();
		Invitations(g);
	}

	// The other player of a room: its own requests to the game server and its own Photon client.
	sealed class Other
	{
		readonly GameServer.Server server;
		readonly GameServer.User user;
		public readonly PhotonClient Client;
		public readonly System.Collections.Generic.List<string> Callbacks = new System.Collections.Generic.List<string>();
		public readonly System.Collections.Generic.List<System.Collections.Generic.Dictionary<byte, object>> Lobby = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<byte, object>>();

		public Other(GameServer.Server server, GameServer.User user)
		{
			this.server = server;
			this.user = user;
			user.session_key = "other-session";
			server.Users.Save(user);
			Client = new PhotonClient((name, value) => Callbacks.Add(name), (code, content, sender) =>
			{
				if (code == 123) Lobby.Add((System.Collections.Generic.Dictionary<byte, object>)content);
				if (code == 125) Frames.Add((object[])content);
			});
		}

		readonly System.Collections.Generic.List<object[]> Frames = new System.Collections.Generic.List<object[]>();
		int played;

		// Its part of the battle relay: its load ends at once, and after each frame it is ready for
		// the wave start, turn end and battle end of the turn the relay is on.
		public void Play()
		{
			if (played == 0)
			{
				Client.RaiseEvent(124, new System.Collections.Generic.Dictionary<byte, object> { { 0, 1016 } });
				played = 1;
			}
			for (; played <= Frames.Count; played++)
			{
				var frame = Frames[played - 1];
				long turn = (long)frame[1] + ((object[])frame[2]).Count(c => (int)((object[])c)[0] == 3);
				foreach (int signal in new[] { 1002, 1001, 1003 })
					Client.RaiseEvent(124, new System.Collections.Generic.Dictionary<byte, object> { { 0, signal }, { 2, new object[] { turn } } });
			}
		}

		string Auth { get { return Utility.GetAuthKey(user.session_key, user.token_key); } }

		public System.Text.Json.Nodes.JsonNode Post(string action, string body)
		{
			using var http = new System.Net.Http.HttpClient();
			var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, server.Url + action) { Content = new System.Net.Http.StringContent(body) };
			request.Headers.Add("X-Uuid", user.uuid);
			request.Headers.Add("X-Auth-Key", Auth);
			return System.Text.Json.Nodes.JsonNode.Parse(http.Send(request).Content.ReadAsStringAsync().Result);
		}

		public bool Wait(Func<bool> condition)
		{
			return Until(() => { Client.Service(); return condition(); });
		}

		public System.Collections.Generic.Dictionary<byte, object> Last(int command)
		{
			return Lobby.FindLast(e => (int)e[0] == command);
		}

		public void Command(params object[] values)
		{
			var data = new System.Collections.Generic.Dictionary<byte, object>();
			for (int i = 0; i < values.Length; i++) data.Add((byte)i, values[i]);
			Client.RaiseEvent(122, data);
		}

		// Joins a room on the game server and on the Photon server, taking a seat.
		public void Join(string room)
		{
			var address = (string)Post("rpc/multiinfo", "{\"room_name\":\"" + room + "\",\"deck_id\":1,\"team_id\":1}")["response"]["respace"]["address"];
			Connect(address);
			Client.JoinRoom(room);
			Assert.True(Wait(() => Callbacks.Contains("OnJoinedRoom")));
			Command(300, Auth, room);
			Assert.True(Wait(() => Last(1040) != null));
			Command(200, Auth, room, 1, 1, (long)Last(1040)[2]);
			Assert.True(Wait(() => Last(1010) != null));
		}

		// A new connection starts its records anew.
		void Connect(string address)
		{
			Callbacks.Clear();
			Lobby.Clear();
			Frames.Clear();
			played = 0;
			var auth = new AuthenticationValues { AuthType = CustomAuthenticationType.Custom };
			auth.AddAuthParameter("auth_key", Auth);
			Client.Connect(address, auth);
			Assert.True(Wait(() => Callbacks.Contains("OnConnectedToMaster")));
		}

		// Makes a room on the game server and opens it on the Photon server, taking its first seat: the
		// making sends the places of its first deck and team, the seat their ids, as the game does.
		public string Host(uint eventId, uint stageId)
		{
			var respace = Post("rpc/multiinfo", "{\"event_id\":" + eventId + ",\"stage_id\":" + stageId + ",\"deck_id\":0,\"team_id\":0}")["response"]["respace"];
			string address = (string)respace["address"], room = (string)respace["roomname"];
			Connect(address);
			Client.CreateRoom(room, new RoomOptions { MaxPlayers = 10, Plugins = new[] { "CoopRoomPlugin" } });
			Assert.True(Wait(() => Callbacks.Contains("OnCreatedRoom")));
			Command(100, Auth, room, (long)eventId, (long)stageId, address);
			Assert.True(Wait(() => Last(1030) != null));
			Command(200, Auth, room, 1, 1, (long)eventId);
			Assert.True(Wait(() => Last(1010) != null));
			return room;
		}
	}

	// What the multiplayer screen holds: ten number buttons, a team of six cards and its leader's
	// model, whose parts are loaded at run time.
	static void MultiMain(MultiMainControl main)
	{
		Set(main, "numberButton", new ButtonAdapter[10]);
		Set(Get(main, "team"), "card", new CardIconControl[6]);
		ClearModelParts(main);
	}

	// The matching screen shows the room's five teams.
	static void HoldMatching()
	{
		SceneHost.Hold("MultiMatching", typeof(MultiMatchingWindowControl), w =>
		{
			CloseDialogs(w);
			Set(w, "_teamData", new TeamDataControl[5]);
		});
	}

	// The first room of an event is made from the multiplayer screen, reached by Home's button, and
	// the room list shows it to another player, who joins it.
	[Fact]
	public void AFirstRoomMadeFromTheEventListIsListedToAnother()
	{
		var guest = new Other(server, second);
		As(first, true);
		SceneHost.Hold("MultiMain", typeof(MultiMainControl), m => { CloseDialogs(m); MultiMain((MultiMainControl)m); });
		HoldMatching();
		var home = Home();
		home.multiButton.onClick.Invoke();

		CreateRoom();
		Assert.True(Until(() => SceneManager.GetActiveScene().name == "MultiMatching" && Tiger.Photon.LobbyData.Instance.PlayerDataList().Count == 1));

		var found = guest.Post("rpc/search", "{}")["response"]["respace"];
		string room = (string)found["event_room_list"]["1"]["room_list"][0]["room_name"];
		Assert.Equal(102u, (uint)found["event_room_list"]["1"]["room_list"][0]["stage_id"]);
		Assert.Equal("first", (string)found["room_list"].AsArray().Single()["host_name"]);
		guest.Join(room);
		Assert.True(guest.Wait(() => Tiger.Photon.LobbyData.Instance.PlayerDataList().Values.Any(p => p.PlayerName == "second")));
		// Its slot shows the other's leader until the other leaves, when it shows none of its team.
		TeamDataControl slot = null;
		Assert.True(guest.Wait(() => (slot = ((TeamDataControl[])Get(Find<MultiMatchingWindowControl>(), "_teamData")).SingleOrDefault(t => t.LobbyPlayer?.PlayerName == "second")) != null && slot.IsFinishApplyData()));
		var (leader, name) = (Field<UnityEngine.UI.Image>(slot, "_baseImage"), Field<UnityEngine.UI.Text>(slot, "_leaderNameText"));
		Assert.True(leader.gameObject.activeSelf && name.text == "second");
		guest.Client.LeaveRoom();
		Assert.True(guest.Wait(() => Tiger.Photon.LobbyData.Instance.PlayerDataList().Count == 1));
		Assert.True(Until(() => !leader.gameObject.activeSelf && name.text == "" && slot.IsFinishApplyData()));
	}

	// A player sees the room another made in the multiplayer screen's room list, with the host's
	// leader card, and joins it by its number; both get ready and meet in the room's battle with the
	// same seed, which takes the stage's stamina from each and gives the cards of each one's team
	// the stage's card exp. The room ends after its battle, and the player, back on the multiplayer
	// screen from the result, joins the other's next room and plays its battle too; then, short of
	// the stage's stamina, the player is refused a room of its own.
	[Fact]
	public void TwoPlayersMeetInARoomAndItsBattle()
	{
		var host = new Other(server, second);
		// The player holds the stamina of two of the stage's battles (5 each), not three.
		first.SetStamina(12);
		As(first, true);
		HoldMatching();
		BattleJobTests.HoldBattle();
		BattleJobTests.HoldResult();
		SceneHost.Hold("MultiMain", typeof(MultiMainControl), m => { CloseDialogs(m); MultiMain((MultiMainControl)m); });
		var main = Place<MultiMainControl>(MultiMain);
		// The room number button answers once the screen has loaded.
		var dialog = (DialogControl)Get(main, "roomIdDialog");
		Assert.True(Until(() => { Press((ButtonAdapter)Get(main, "roomIdButton")); return dialog.gameObject.activeSelf; }, 300));
		var digits = (ButtonAdapter[])Get(main, "numberButton");
		// A number no room has: the search-failed dialog says so.
		Press(digits[9]);
		Press(dialog.confirmButton);
		var failed = (DialogControl)Get(main, "searchFailedDialog");
		Assert.True(Until(() => failed.gameObject.activeSelf));
		Assert.Equal("No room was found with the number 9", ((UnityEngine.UI.Text)Get(main, "searchFailedText")).text);
		// Its buttons answer from its first frame.
		EngineLoop.RunFrame();
		Press(failed.cancelButton);
		Assert.True(Until(() => !failed.gameObject.activeSelf));

		// The cards of the deck the player joins with (the first) and the stage's card exp.
		var cards = first.decks[0].team_list[0].members.Where(id => id != 0).ToArray();
		var exp = cards.Select(id => PlayerStatus.current.FindCard(id).exp).ToArray();
		int cardExp = (int)GameServer.MasterData.Number("BattleStageParam", (uint)GameServer.MasterData.Number("StageInfo", 102, "battleStage"), "clearCardExp");
		// The other player saves its first deck with its last card moved to the second team, which
		// plays none of its room battles.
		long[] members = second.decks[0].team_list[0].members;
		long moved = members.Last(id => id != 0);
		var teams = new[] { new NwoTeam { team_id = 1, tank_id = second.tanks[0].id, members = members.Select(id => id == moved ? 0 : id).ToArray() },
			new NwoTeam { team_id = 2, tank_id = second.tanks[1].id, members = new[] { moved, 0, 0, 0, 0, 0 } } };
		Assert.Equal(0, (int)host.Post("team/set", System.Text.Json.JsonSerializer.Serialize(new { deck_id = 1, team_list = teams }, GameServer.Call.Json))["result"]);
		var hostExp = second.cards.ToDictionary(c => c.id, c => new Card(c).exp);
		foreach (int round in new[] { 1, 2 })
		{
			string room = host.Host(1, 102);
			// The room list's row shows the room with its host's leader card (the first card, which
			// leads the team it made the room with), looking up no card 0.
			var log = new System.IO.StringWriter();
			var console = Console.Out;
			Console.SetOut(log);
			var rooms = (DialogControl)Get(main, "roomWindow");
			// Once the screen shows its event banners, its room list button opens the list.
			Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<MultiMainBanner>().Any(b => b.eventId == 1)));
			Press((ButtonAdapter)Get(main, "roomWindowButton"));
			bool listed = Until(() => rooms.gameObject.activeSelf && !rooms.IsTween);
			Console.SetOut(console);
			Assert.True(listed);
			Card shown = Field<CardIconControl>(Assert.Single(((Transform)Get(main, "roomBannerStage")).GetComponentsInChildren<MultiMainStageBanner>()), "cardIcon").card;
			Assert.Equal((second.cards[0].card_id, second.cards[0].level, second.cards[0].luck_level), (shown.card_id, shown.level, shown.luck));
			Assert.DoesNotContain("KeyNotFoundException", log.ToString());
			// Its close button closes it.
			EngineLoop.RunFrames(2);
			Press(rooms.closeButton);
			Assert.True(Until(() => !rooms.gameObject.activeSelf));
			dialog = (DialogControl)Get(main, "roomIdDialog");
			digits = (ButtonAdapter[])Get(main, "numberButton");
			Assert.True(Until(() => { Press((ButtonAdapter)Get(main, "roomIdButton")); return dialog.gameObject.activeSelf; }, 300));
			Press((ButtonAdapter)Get(main, "clearButton"));
			foreach (char digit in room) Press(digits[digit - '0']);
			Press(dialog.confirmButton);

			Assert.True(host.Wait(() => SceneManager.GetActiveScene().name == "MultiMatching" && !GameControl.IsLoading() && host.Last(1020) != null));
			var window = UnityEngine.Object.FindObjectOfType<MultiMatchingWindowControl>();
			host.Command(400, true, false);
			Press((ButtonAdapter)Get(window, "_readyButton"));
			Assert.True(host.Wait(() => host.Last(2100) != null && SceneManager.GetActiveScene().name == "Battle"));
			Assert.Equal((long)host.Last(2100)[1], Tiger.Photon.LobbyData.Instance.BattleSeed);
			// Each player's stage start takes the stage's stamina and answers with what is left.
			Assert.Equal(12 - 5 * round, PlayerStatus.current.stamina.staminaNow);
			Assert.Equal(50 - 5 * round, (int)host.Post("rpc/stagestart", "{\"stage_id\":102,\"is_host\":true,\"room_name\":\"" + room + "\"}")["response"]["replace"]["stamina"]);
			// The other player's team as the game server holds it.
			var other = Tiger.Photon.LobbyData.Instance.PlayerDataList().Values.Single(p => p.IsHost);
			Assert.Equal("second", other.PlayerName);
			Assert.Equal(second.tanks[0].tank_id, other.Tank.tank_id);
			// The room's stage start laid out the stage's battle for the player.
			Assert.Equal(102u, server.Users.Find(first.uuid).playing_stage);
			// The battle holds both players' teams.
			Assert.True(host.Wait(() => Tiger.InGame.BattleManager.Instance != null && Tiger.InGame.BattleManager.Instance.Info.Team.GetMembers(Tiger.InGame.TeamID.Own).Count(m => m != null) == 2));

			// The battle runs on the room's relay to the result screen, which settles the won room
			// battle with the server as the room's stage cleared.
			Assert.True(host.Wait(() => { host.Play(); return ResultData.current.AfterData != null; }));
			Assert.Equal(GameStatus.BattleResult.Win, GameStatus.CurrentResult);
			Assert.True(server.Users.Find(first.uuid).stages[102].is_cleared);
			Assert.Equal(exp.Select(e => e + round * cardExp), cards.Select(id => PlayerStatus.current.FindCard(id).exp));
			// The other player's won finish gives the stage's card exp to the cards of the team it made
			// the room with, and none to its second team's card.
			Assert.Equal(0, (int)host.Post("rpc/stagefinish", "{\"room_name\":\"" + room + "\",\"battle_result\":" + GameServer.MasterData.Key(21000) + "}")["result"]);
			Assert.Equal(second.cards.Select(c => hostExp[c.id] + (c.id == moved ? 0 : round * cardExp)), server.Users.Find(second.uuid).cards.Select(c => new Card(c).exp));
			// The room ends after its battle and lets both players go, with no error shown.
			Assert.True(host.Wait(() => host.Callbacks.Contains("OnDisconnectedFromPhoton") && !PhotonNetwork.connected));
			Assert.False(HeaderControl.GetCurrent().confirmDialog.gameObject.activeSelf);
			// The result's finish goes back to the multiplayer screen.
			BattleJobTests.PressResult(Find<ResultControl>().RetryFinishGroup);
			Assert.True(Until(() => SceneManager.GetActiveScene().name == "MultiMain" && (main = Find<MultiMainControl>()) != null && !GameControl.IsLoading()));
		}
		// With 2 left, the stage's room dialog makes no room: the Header offers the stamina's recovery.
		CreateRoom();
		Assert.True(Until(() => HeaderControl.GetCurrent().staminaRecoveryDialog.gameObject.activeSelf));
		Assert.Equal("MultiMain", SceneManager.GetActiveScene().name);
	}

	// A club request's approve or reject button pressed, the choice confirmed: the done dialog opens.
	static void AnswerRequest(ApplicationListControl requests, ButtonAdapter button)
	{
		EngineLoop.RunFrames(5);
		Click(button.targetButton);
		Confirm(requests.approvalDialog);
		Assert.True(Until(() => requests.doneDialog.gameObject.activeSelf && !requests.doneDialog.IsTween));
	}

	// The event's banner, opened, shows its stage; the stage's room dialog makes the room.
	static void CreateRoom()
	{
		MultiMainBanner banner = null;
		Assert.True(Until(() => (banner = UnityEngine.Object.FindObjectsOfType<MultiMainBanner>().FirstOrDefault(b => b.eventId == 1)) != null));
		EngineLoop.RunFrame();
		Press((ButtonAdapter)Get(Get(banner, "titleBanner"), "titleButton"));
		MultiMainStageBanner stage = null;
		Assert.True(Until(() => (stage = banner.GetComponentsInChildren<MultiMainStageBanner>().FirstOrDefault(s => s.stageId == 102)) != null, 300));
		Press((ButtonAdapter)Get(stage, "stageButton"));
		Press((ButtonAdapter)Get(UnityEngine.Object.FindObjectOfType<MultiMainControl>(), "roomCreateButton"));
	}

	// A table as its scene holds it when it scrolls: a vertical scroll view, its icons laid out in a
	// column, no page dots.
	static void Scrolling(Component table)
	{
		Set(table, "isScroll", true);
		Set(table, "pageControl", null);
		var content = (RectTransform)Get(table, "content");
		content.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
		var view = (UnityEngine.UI.ScrollRect)Get(table, "scrollView");
		view.viewport = (RectTransform)view.transform;
		view.content = content;
		content.SetParent(view.viewport, false);
	}

	// PvP: Home's match button leads to the PvP screen, which shows the player's league and, by its
	// ranking button, the league's ranking; its battle button leads to the deck screen, whose rival
	// list scrolls. The rival chosen there by a press is fought in a battle that, on the user's
	// auto, runs by itself to the result screen, which settles the match with the server and shows
	// the points it gave. The match takes the player's one ticket: with none left, the header's
	// ticket button fills them for the player's recovery item; after the next match, with no item,
	// for cash points; after a third, with too few of either, it offers only the shop.
	[Fact]
	public void APvPMatchIsFoughtAgainstAnotherPlayersDeckAndScored()
	{
		server.Users.Create("uuid-third", "third");
		// The player holds one recovery item and the cash points of one recovery.
		first.items.Add(new NwoItem { item_id = ITEMINFO.PvpTicketRecovery, value = 1 });
		first.cash_point.free_cash_point = 50;
		As(first, true);
		SceneHost.Hold("PvPmain_002", typeof(PvPMainControl), root =>
		{
			// The ranking shows five rows at a time.
			var table = (PvPRankingTableControl)Get(Get(root, "_rankingDialog"), "_rankingTable");
			Scrolling(table);
			table.pageSize = 5;
			Program.Dialogs(root);
		});
		SceneHost.Hold("DeckSelect_002", typeof(DeckSelectControl), root =>
		{
			var d = (DeckSelectControl)root;
			d.teamCardIcon = new CardIconControl[5];
			d.teamTankIcon = new TankIconControl[5];
			d.teamUnknownIcon = new UnityEngine.UI.Image[5];
			Scrolling(d.pvpRivalListControl);
			Program.Dialogs(root);
		});
		SceneHost.Hold("PvPmatching", typeof(PvPMatchingControl));
		BattleJobTests.HoldBattle();
		BattleJobTests.HoldResult();

		var home = Home();
		Assert.True(HeaderControl.IsAlive());
		Press(home.matchButton);
		PvPMainControl main = null;
		Assert.True(Until(() => !GameControl.IsLoading() && (main = UnityEngine.Object.FindObjectOfType<PvPMainControl>()) != null));
		// The league's title shows once pvp/info has named the league.
		var title = (PvPLeagueTitle)Get(main, "_leagueTitle");
		Assert.True(Until(() => ((UnityEngine.UI.Image)Get(title, "iconImage")).gameObject.activeSelf));
		Assert.Equal(1u, PvPData.CurrentLeague);
		// The ranking: the three players of the league, none with points yet, in the order they joined.
		Press((ButtonAdapter)Get(main, "_rankingButton"));
		var ranking = (PvPRankingTableControl)Get(Get(main, "_rankingDialog"), "_rankingTable");
		Assert.True(Until(() => ranking.iconList.Count(i => i.gameObject.activeSelf) == 3));
		Assert.Equal(new[] { "first", "second", "third" }, ranking.iconList.Select(i => ((UnityEngine.UI.Text)Get(i, "_nameText")).text));
		var rankingDialog = (DialogControl)Get(Get(main, "_rankingDialog"), "_dialog");
		Assert.True(rankingDialog.gameObject.activeSelf);
		Press(rankingDialog.closeButton);
		Assert.True(Until(() => !rankingDialog.gameObject.activeSelf));

		// A match from the PvP screen's battle button against the second rival listed, to its result.
		(long, Tiger.InGame.Actor) Match()
		{
			// The player holds one ticket of the five at most.
			first.league.pvp_ticket_num = 1;
			Press((ButtonAdapter)Get(UnityEngine.Object.FindObjectOfType<PvPMainControl>(), "_battleButton"));
			DeckSelectControl deck = null;
			Assert.True(Until(() => (deck = UnityEngine.Object.FindObjectOfType<DeckSelectControl>()) != null));
			// The other two players' decks; the second icon is made a frame after the first.
			var rivals = deck.pvpRivalListControl;
			Assert.True(Until(() => rivals.iconList.Count == 2 && rivals.iconList.All(i => i.gameObject.activeInHierarchy)));
			EngineLoop.RunFrames(10);
			var rival = rivals.iconList[1];
			Click((UnityEngine.UI.Toggle)Get(rival, "_selectToggle"));
			long rivalId = rival.Data.Player.friendId;
			Assert.Equal(rivalId, rivals.CurrentRivalData.Player.friendId);
			Assert.True(Until(() => deck.pvpSortieButton.interactable, 10));
			Press(deck.pvpSortieButton);
			Press(((DialogControl)Get(deck, "_editConfirmDialog")).confirmButton);

			Assert.True(Until(() => SceneManager.GetActiveScene().name == "Battle"));
			// Once the rival's tank is in the field, the user turns the battle's auto on: the own team
			// then fires its skills as the rival's AI fires the rival's.
			Tiger.InGame.Actor rivalTank = null;
			Assert.True(Until(() => (rivalTank = Tiger.InGame.BattleManager.Instance.Info.Team.GetMember(Tiger.InGame.TeamID.Rival, 0)) != null));
			Click((UnityEngine.UI.Toggle)Get(UnityEngine.Object.FindObjectOfType<Tiger.InGame.UI.SystemUIControl>(), "_autoButton"));
			Assert.True(Run(() => ResultData.current.PvpResult != null));
			return (rivalId, rivalTank);
		}
		// The result's finish button goes back to the PvP screen.
		void Back()
		{
			UnityEngine.Object.FindObjectOfType<ResultControl>().RetryFinishGroup.GetComponentInChildren<UnityEngine.UI.Button>(true).onClick.Invoke();
			Assert.True(Until(() => SceneManager.GetActiveScene().name == "PvPmain_002" && !GameControl.IsLoading()));
		}

		var (rivalId, rivalTank) = Match();
		Assert.Equal(rivalId, PvPMatchingControl.rivalDeck.friend_info.friend_id);
		Assert.Equal(0, server.Users.Find(first.uuid).league.pvp_ticket_num);
		// The match is fought on the PvP stage drawn from its table.
		Assert.Equal(8001u, StageSelectRecord.current.Stage.StageId);
		// The result screen shows the points the server gave: a first win 10, a loss with no points
		// none. The own team's shots took the rival's HP down, and the match is won where they downed
		// the rival's tank.
		Assert.True(rivalTank.CurrentSpec.Core.HP < rivalTank.CurrentSpec.Core.MaxHP);
		Assert.Equal(GameStatus.IsWin, rivalTank.IsKnockOut);
		Assert.Equal(GameStatus.IsWin ? ResultData.ResultType.PvP_Win : ResultData.ResultType.PvP_Lose, ResultData.current.Type);
		int points = ResultData.current.IsWin ? 10 : 0;
		Assert.Equal(points, ResultData.current.PvpResult.GetPoint);
		Assert.Equal(points, server.Users.Find(first.uuid).league.league_point_sum);
		Assert.Equal(points, PvPData.CurrentPoint);
		var panel = UnityEngine.Object.FindObjectOfType<PvpResultPanel>();
		Assert.Equal((points, points), (((CountUpText)Get(panel, "_getPoint")).ResultValue, ((CountUpText)Get(panel, "_totalPoint")).ResultValue));
		// It shows the league's icon and name image from the first match on.
		Assert.All(new[] { "_pvpLeagueIcon", "_pvpLeagueNameImage" }, f => Assert.NotNull(((UnityEngine.UI.Image)Get(panel, f)).sprite));
		Back();

		// The header's ticket button, pressed with no ticket left, offers the recovery its use button
		// takes; the tickets fill, and the dialog's close button closes it.
		var header = HeaderControl.GetCurrent();
		Assert.True(header.pvpTicketObject.gameObject.activeSelf);
		var league = server.Users.Find(first.uuid).league;
		void Recover(ButtonAdapter use)
		{
			Click(header.pvpTicketButton);
			Assert.True(Until(() => header.staminaRecoveryDialog.gameObject.activeSelf));
			Assert.True(use.gameObject.activeSelf);
			Press(use);
			Assert.True(Until(() => PlayerStatus.current.pvpTicketCount.Value == 5));
			Press(header.staminaRecoveryDialog.closeButton);
			Assert.True(Until(() => !header.staminaRecoveryDialog.gameObject.activeSelf));
		}
		Recover(header.ticketRecoveryButton);
		Assert.Equal((5, 0, 50), (league.pvp_ticket_num, first.Count(GameServer.User.Item, ITEMINFO.PvpTicketRecovery), first.Count(GameServer.User.CashPoint, 0)));
		Match();
		Back();
		Recover(header.moneyRecoveryButton);
		Assert.Equal((5, 0), (league.pvp_ticket_num, PlayerStatus.current.token.Value));
		Match();
		Back();
		Click(header.pvpTicketButton);
		Assert.True(Until(() => header.staminaRecoveryDialog.gameObject.activeSelf));
		Assert.True(header.staminaShopButton.gameObject.activeSelf);
		Assert.False(header.ticketRecoveryButton.gameObject.activeSelf || header.moneyRecoveryButton.gameObject.activeSelf);
		Assert.Equal(0, league.pvp_ticket_num);
	}

	// A club made by one player on the guild screen, its joining left to the master, is asked to
	// join by another and by a third. The master approves the first request from its club's request
	// tab and finds the new member in its member list, then declines the other, which leaves the
	// request tab; the member reads the master's talk in the club's chat channel and answers, which
	// the master reads.
	[Fact]
	public void AClubMadeByOneIsJoinedByAnotherWhoReadsItsChat()
	{
		As(first, true);
		var guild = Guild();
		Press(guild.makeClubButton);
		var make = guild.makeClubControl;
		Assert.True(Until(() => guild.makeClubDialog.gameObject.activeSelf && !guild.makeClubDialog.IsTween));
		make.clubName.text = "Tigers";
		Click(make.toggleListApproval[1]);
		EngineLoop.RunFrame();
		Press(make.makeClubButton);
		Press(make.createConfirmationDialog.confirmButton);
		Assert.True(Until(() => make.createSuccessDialog.gameObject.activeSelf && !make.createSuccessDialog.IsTween));
		long clubId = server.Users.Find(first.uuid).club_id;
		Assert.NotEqual(0, clubId);
		// Closed, the success dialog leaves the guild screen, which reloads the club it made.
		EngineLoop.RunFrames(2);
		Press(make.createSuccessDialog.confirmButton);
		Assert.True(Until(() => !guild.makeClubDialog.gameObject.activeSelf && guild.myClubButton.gameObject.activeSelf));
		// As the club's master it reads the players the club has invited: none yet.
		Assert.True(Until(() => PlayerStatus.current.club.invitedList != null));
		Assert.Empty(PlayerStatus.current.club.invitedList);

		// The login names the club's channel; the guild screen's chat talks there.
		Assert.True(Run(ApiControl.Login()));
		// The chat service is tried once a second.
		EngineLoop.RunFrames(100);
		var chat = Chat(guild);
		// A talk with a word the server refuses is not sent, and the screen says why.
		Say(chat, "an ngword here");
		Assert.True(Until(() => chat.placeHolder.text.Contains("発言できない"), 300));
		Say(chat, "welcome");
		Assert.True(Until(() => Talks(chat).SequenceEqual(new[] { "welcome" })));

		// The other player's device: the guild screen's club search lists the club, which is chosen
		// from the list and asked to join.
		EngineLoop.Reset();
		Device();
		As(second, true);
		var joining = Guild();
		Press(joining.searchClubButton);
		ClubIconControl found = null;
		Assert.True(Until(() => (found = joining.searchClubControl.iconList.Find(i => i.gameObject.activeInHierarchy && i.id == clubId)) != null));
		EngineLoop.RunFrames(5);
		Click(found);
		EngineLoop.RunFrames(2);
		Assert.True(Until(() => joining.confirmDialog.gameObject.activeSelf && !joining.confirmDialog.IsTween));
		Assert.Equal("Ask to join", joining.confirmDialog.titleText.text);
		Press(joining.confirmDialog.confirmButton);
		Assert.True(Until(() => joining.messageDialog.gameObject.activeSelf && !joining.messageDialog.IsTween));
		Assert.Equal(clubId, server.Users.Find(second.uuid).club_applying);
		Assert.Equal(0, server.Users.Find(second.uuid).club_id);
		EngineLoop.RunFrames(2);
		Press(joining.messageDialog.confirmButton);
		// A third player asks too.
		As(server.Users.Create("uuid-third", "third"));
		Assert.True(Run(ApiControl.ClubApproverequest((int)clubId)));

		// The master's device: its club's request tab lists the requests; the first one's approve
		// button, with the approval confirmed, takes the player in.
		EngineLoop.Reset();
		Device();
		As(first, true);
		guild = Guild();
		var club = guild.myClubControl;
		Press(guild.myClubButton);
		Assert.True(Until(() => guild.myClubDialog.gameObject.activeSelf && !guild.myClubDialog.IsTween));
		Assert.True(Until(() => club.requestToggle.interactable));
		Click(club.requestToggle);
		var requests = club.applicationListControl;
		ClubMemberIconControl asking = null;
		Assert.True(Until(() => (asking = requests.iconList.Find(i => i.gameObject.activeInHierarchy && i.nameText.text == "second")) != null));
		AnswerRequest(requests, asking.approveButton);
		Assert.Equal(clubId, server.Users.Find(second.uuid).club_id);
		EngineLoop.RunFrames(2);
		Press(requests.doneDialog.confirmButton);
		Assert.True(Until(() => club.clubMemberControl.iconList.Any(i => i.gameObject.activeInHierarchy && i.nameText.text == "second")));
		// The other request's reject button, with the refusal confirmed, turns the third player away:
		// the request tab is left empty and the member list keeps the new member, as the server holds them.
		Assert.True(Until(() => (asking = requests.iconList.SingleOrDefault(i => i.gameObject.activeInHierarchy)) != null && asking.nameText.text == "third"));
		AnswerRequest(requests, asking.rejectButton);
		Assert.Equal(0, server.Users.Find("uuid-third").club_applying);
		EngineLoop.RunFrames(2);
		Press(requests.doneDialog.confirmButton);
		Assert.DoesNotContain(requests.iconList, i => i.gameObject.activeInHierarchy);
		Assert.Equal(new[] { "first", "second" }, club.clubMemberControl.iconList.Where(i => i.gameObject.activeInHierarchy).Select(i => i.nameText.text).OrderBy(n => n));

		// The member's device: the guild screen loads the club as a plain member's; the login names
		// its channel, where the master's talk is read and answered.
		EngineLoop.Reset();
		Device();
		As(second, true);
		joining = Guild();
		Assert.True(Until(() => joining.myClubButton.gameObject.activeSelf));
		Assert.False(PlayerStatus.current.club.isClubMaster);
		Assert.True(Run(ApiControl.Login()));
		chat = Chat(joining);
		Assert.True(Until(() => Talks(chat).SequenceEqual(new[] { "welcome" })));
		Say(chat, "thanks");
		Assert.True(Until(() => Talks(chat).SequenceEqual(new[] { "welcome", "thanks" })));
		// Nothing the member's screens asked was refused (the Header's error dialog stayed closed).
		Assert.False(HeaderControl.GetCurrent().confirmDialog.gameObject.activeSelf);

		// The chat service goes into maintenance: the next talk fails and the chat screen says so.
		Jackpot.Messaging.MessagingServer.Maintenance = true;
		Say(chat, "hello");
		Assert.True(Until(() => chat.placeHolder.text.Contains("メンテナンス中"), 300));
		Jackpot.Messaging.MessagingServer.Maintenance = false;

		// The master's device reads the answer.
		EngineLoop.Reset();
		Device();
		As(first, true);
		chat = Chat(Guild());
		Assert.True(Until(() => Talks(chat).SequenceEqual(new[] { "welcome", "thanks" })));

		InvitationsAndHandOver(clubId);
	}

	// The club's invitations and its hand-over, each device from Home's guild button. The master
	// follows two more players; each of the three brings itself by its first stage's clear and
	// skips (for speed tickets it is given) to the level that opens the club (which a player must
	// have to be invited). On the master's device
	// the invite tab invites both, takes the second's invitation back and invites it again. The
	// first accepts on its device and is a member; the second turns it down. The master then hands
	// the club to the new member, who is told so on its next visit and has the master's tabs.
	void InvitationsAndHandOver(long clubId)
	{
		var third = server.Users.Create("uuid-third", "third");
		var fourth = server.Users.Create("uuid-fourth", "fourth");
		var master = server.Users.Find(first.uuid);
		master.follows.AddRange(new[] { third.user_profile_id, fourth.user_profile_id });
		server.Users.Save(master);
		foreach (var player in new[] { third, fourth, first })
		{
			var record = server.Users.Find(player.uuid);
			record.items.Add(new NwoItem { item_id = ITEMINFO.SpeedTicket, value = 3 });
			server.Users.Save(record);
			NewDevice(player);
			BattleJobTests.ClearFirstStages(Home());
			Assert.Equal(2, server.Users.Find(player.uuid).level);
		}

		// The master's device, on from its last clear: the invite tab lists both follows.
		var guild = GuildFromHome();
		var club = guild.myClubControl;
		Press(guild.myClubButton);
		Assert.True(Until(() => guild.myClubDialog.gameObject.activeSelf && !guild.myClubDialog.IsTween && club.friendToggle.interactable));
		Click(club.friendToggle);
		var invite = club.friendInviteControl;
		FriendTeamIconClubControl Row(string name) => invite.iconList.Find(i => i.gameObject.activeInHierarchy && i.nameText.text == name);
		Assert.True(Until(() => Row("third") != null && Row("fourth") != null));
		foreach (string name in new[] { "third", "fourth", "fourth", "fourth" })
		{
			var row = Row(name);
			bool taking = row.rejectButton.gameObject.activeSelf;
			EngineLoop.RunFrames(2);
			Click((taking ? row.rejectButton : row.followButton).targetButton);
			Confirm(invite.inviteDialog);
			Confirm(invite.inviteDoneDialog);
			Assert.True(Until(() => !invite.inviteDoneDialog.gameObject.activeSelf));
			Assert.Equal(!taking, row.rejectButton.gameObject.activeSelf);
			Assert.Equal(taking, row.followButton.gameObject.activeSelf);
			Assert.Equal(!taking, server.Users.Find(name == "third" ? third.uuid : fourth.uuid).club_invitations.Contains(clubId));
		}
		Assert.Equal("You invited fourth to the club.", invite.inviteDoneDialog.messageText.text);
		Assert.Equal(new[] { third.user_profile_id, fourth.user_profile_id }, PlayerStatus.current.club.invitedList.Distinct().OrderBy(id => id));

		// Each invited player's device: the invitation button shows the one invitation, which the
		// first accepts and the second declines.
		foreach (var (player, join) in new[] { (third, true), (fourth, false) })
		{
			NewDevice(player);
			guild = GuildFromHome();
			Assert.Equal("1", guild.inviteClubNotificationText.text);
			Press(guild.inviteClubButton);
			var invitations = guild.invitationInfoControl;
			ClubIconControl offer = null;
			Assert.True(Until(() => (offer = invitations.iconList.Find(i => i.gameObject.activeInHierarchy && i.id == clubId)) != null));
			EngineLoop.RunFrames(5);
			Click((join ? offer.joinButton : offer.denyButton).targetButton);
			Confirm(guild.confirmDialog);
			Assert.True(Until(() => guild.messageDialog.gameObject.activeSelf && !guild.messageDialog.IsTween));
			if (!join) Assert.Equal("You declined the invitation from Tigers.", guild.messageDialog.messageText.text);
			Confirm(guild.messageDialog);
			Assert.True(Until(() => !guild.invitationInfoDialog.gameObject.activeSelf && guild.myClubButton.gameObject.activeSelf == join));
			var record = server.Users.Find(player.uuid);
			Assert.Equal(join ? clubId : 0, record.club_id);
			Assert.Empty(record.club_invitations);
			Assert.DoesNotContain(record.club_notifications, n => n.notification_type == 2);
		}

		// The master's device: the management tab's hand-over button lists the members but itself;
		// the new member chosen and confirmed is the club's master.
		NewDevice(first);
		guild = GuildFromHome();
		club = guild.myClubControl;
		Press(guild.myClubButton);
		Assert.True(Until(() => guild.myClubDialog.gameObject.activeSelf && !guild.myClubDialog.IsTween));
		EngineLoop.RunFrames(2);
		Press(club.transferMasterButton);
		var transfer = club.transferMasterControl;
		ClubMemberIconControl heir = null;
		Assert.True(Until(() => (heir = transfer.iconList.Find(i => i.gameObject.activeInHierarchy && i.nameText.text == "third")) != null));
		Assert.True(Until(() => transfer.iconList.Any(i => i.nameText.text == "first" && !i.selectButton.gameObject.activeSelf)));
		EngineLoop.RunFrames(5);
		Click(heir.selectButton.targetButton);
		Confirm(transfer.transferMasterConfirmDialog);
		var alert = HeaderControl.GetCurrent().confirmDialog;
		Assert.True(Until(() => alert.gameObject.activeSelf && !alert.IsTween));
		EngineLoop.RunFrames(2);
		alert.alertButton.onClick.Invoke();
		Assert.True(Until(() => !guild.myClubDialog.gameObject.activeSelf && !PlayerStatus.current.club.isClubMaster && guild.myClubButton.gameObject.activeSelf));
		Assert.Null(server.Users.Find(first.uuid).own_club);
		Assert.Equal(clubId, server.Users.Find(third.uuid).own_club.club_id);
		Assert.Equal(clubId, server.Users.Find(first.uuid).club_id);

		// The new master's device: the guild screen says so once, and its club has the request and
		// invite tabs.
		NewDevice(third);
		guild = GuildFromHome();
		Assert.True(Until(() => guild.messageDialog.gameObject.activeSelf && !guild.messageDialog.IsTween));
		Assert.Equal("You are now the club master.", guild.messageDialog.messageText.text);
		Confirm(guild.messageDialog);
		club = guild.myClubControl;
		Press(guild.myClubButton);
		Assert.True(Until(() => guild.myClubDialog.gameObject.activeSelf && !guild.myClubDialog.IsTween));
		Assert.True(PlayerStatus.current.club.isClubMaster);
		Assert.True(club.requestToggle.interactable && club.friendToggle.interactable);
		Assert.DoesNotContain(server.Users.Find(third.uuid).club_notifications, n => n.notification_type == 7);
		Assert.False(HeaderControl.GetCurrent().confirmDialog.gameObject.activeSelf);
	}

	// A device of the player's, signed in and past the tutorial, the story's screens held.
	void NewDevice(GameServer.User player)
	{
		EngineLoop.Reset();
		Device();
		As(player, true);
		BattleJobTests.HoldStoryScreens();
		BattleJobTests.HoldBattle();
		BattleJobTests.HoldResult();
	}

	// Home's guild button to the guild screen, loaded.
	static GuildControl GuildFromHome()
	{
		SceneHost.Hold("Guild", typeof(GuildControl), root => { CloseDialogs(root); GuildScene((GuildControl)root); });
		Click(Home().guildButton.targetButton);
		GuildControl guild = null;
		Assert.True(Until(() => (guild = UnityEngine.Object.FindObjectOfType<GuildControl>()) != null));
		return Loaded(guild);
	}

	// The guild scene's invitations, invite tab and hand-over: each list's content in its scroll
	// view. The invitations and the members to hand the club to each sit on their dialog; a follow's
	// row has its invite and take-back buttons, the invite dialog its follow's team; an invitation's
	// row its join and decline buttons.
	static void Invitations(GuildControl g)
	{
		var transfer = g.myClubControl.transferMasterControl;
		g.invitationInfoDialog = g.invitationInfoControl.gameObject.AddComponent<DialogControl>();
		g.myClubControl.transferMasterDialog = transfer.gameObject.AddComponent<DialogControl>();
		foreach (var dialog in new[] { g.invitationInfoDialog, g.myClubControl.transferMasterDialog })
		{
			dialog.gameObject.AddComponent<CompositeAnimatorGroup>();
			dialog.gameObject.SetActive(false);
		}
		var invite = g.myClubControl.friendInviteControl;
		var invitations = g.invitationInfoControl;
		invite.content.SetParent(invite.scrollView.transform, false);
		invitations.content.SetParent(invitations.scrollView.transform, false);
		transfer.content.SetParent(transfer.scrollView.transform, false);
		invite.template.followButton.targetButton.name = "InvitationButton";
		new GameObject("Team", typeof(RectTransform), typeof(FriendTeamClubControl)).transform.SetParent(invite.inviteDialog.transform, false);
		invitations.template.joinButton.targetButton.name = "Join";
		invitations.template.denyButton.targetButton.name = "Deny";
	}

	// The guild screen's chat, opened by its chat button; its terms are agreed to when first asked.
	static GuildChatControl Chat(GuildControl guild)
	{
		bool agreed = LocalSaveData.Instance.is_chat_agreement;
		Press(guild.chatButton);
		if (!agreed) Confirm(guild.chatAgreementDialog);
		Assert.True(Until(() => guild.guildChatControl.isActiveAndEnabled));
		EngineLoop.RunFrame();
		return guild.guildChatControl;
	}

	// The talks the chat screen shows, in order.
	static System.Collections.Generic.IEnumerable<string> Talks(GuildChatControl chat)
	{
		return chat.clubContent.GetComponentsInChildren<GuildChatMessageControl>().Select(m => m.messageText.text);
	}

	static void Say(GuildChatControl chat, string text)
	{
		Assert.True(Until(() => chat.sendButton.targetButton.interactable, 300));
		chat.inputButton.text = text;
		Press(chat.sendButton);
	}

	// A raid found on a go-out is listed on the raid screen; its details ask anyone to help, and their
	// sortie, with the BP it costs confirmed, starts it (raid/start), and its battle runs by itself.
	// The raid's result dialog, closed, sends the damage dealt (raid/finish), and the game goes back
	// to the raid list. Another player, asked to help, finds Home's raid button with the boss mark.
	[Fact]
	public void ARaidFoundIsSortiedFoughtAndItsDamageRecorded()
	{
		// Boss 1, whose HP (its rival row 1001's) outlasts the sortie.
		long raidId = GameServer.RaidApi.Discover(first, 1, 2).raid_id;
		server.Users.Save(first);
		As(first, true);
		SceneHost.Hold("Raid_002", typeof(RaidListControl), Program.Dialogs);
		BattleJobTests.HoldBattle();
		// Home's raid button leads to the raid list.
		var home = Home();
		home.raid.onClick.Invoke();

		// The list shows the raid, and the raid BP.
		RaidListControl list = null;
		Assert.True(Until(() => (list = UnityEngine.Object.FindObjectOfType<RaidListControl>()) != null && list.GetNowBp() == 5));
		var banner = Assert.Single(((RectTransform)Get(list, "bannerStage")).GetComponentsInChildren<RaidListBanner>());
		Press((ButtonAdapter)Get(banner, "_button"));
		var detail = UnityEngine.Object.FindObjectOfType<RaidDetailControl>();
		Assert.True(Until(detail.IsOpen));
		EngineLoop.RunFrames(30);
		var anyone = (ButtonAdapter)Get(detail, "requestAnyoneButton");
		Press(anyone);
		var relief = (DialogControl)Get(detail, "reliefDialog");
		Confirm(relief);
		Assert.True(Until(() => !anyone.interactable));
		Assert.True(server.Users.Find(first.uuid).raids.Single().support_request_general);
		EngineLoop.RunFrames(30);
		Press((ButtonAdapter)Get(detail, "sortieButton"));
		var cost = (DialogControl)Get(detail, "bpCostDialog");
		Assert.True(Until(() => cost.gameObject.activeSelf));
		EngineLoop.RunFrames(30);
		Press(cost.confirmButton);

		Assert.True(Until(() => SceneManager.GetActiveScene().name == "Battle"));
		Assert.Equal(4u, server.Users.Find(first.uuid).raid_lp);
		// The battle's end shows the raid's result; its OK sends the damage.
		var result = (DialogControl)Get(Tiger.InGame.UI.BattleFixUI.Instance.SystemUI, "_raidResultDialog");
		Assert.True(Run(() => result.gameObject.activeInHierarchy));
		EngineLoop.RunFrames(30);
		int damage = Tiger.InGame.BattleManager.Instance.Info.Raid.TotalDamage;
		Assert.True(damage > 0);
		Press((ButtonAdapter)Get(result, "_buttonRed"));
		// The raid list again, its raid's HP less the damage.
		string hp = (10000 - damage).ToString();
		Assert.True(Run(() => SceneManager.GetActiveScene().name == "Raid_002" && (list = UnityEngine.Object.FindObjectOfType<RaidListControl>()) != null
			&& ((RectTransform)Get(list, "bannerStage")).GetComponentsInChildren<RaidListBanner>().Any(b => ((UnityEngine.UI.Text)Get(b, "_hpText")).text == hp)));
		Assert.Equal(10000u - (uint)damage, server.Users.Find(first.uuid).raids.Single().current_hp);
		Assert.Equal((uint)damage, Assert.Single(server.Users.Find(first.uuid).raid_join_users[raidId]).total_damage);
		// The raid's details list the fighter with the leader card of the deck the sortie played.
		Press((ButtonAdapter)Get(((RectTransform)Get(list, "bannerStage")).GetComponentsInChildren<RaidListBanner>().Single(), "_button"));
		Assert.True(Until((detail = UnityEngine.Object.FindObjectOfType<RaidDetailControl>()).IsOpen));
		var fighter = Assert.Single(((RectTransform)Get(detail, "raidJoinuserStage")).GetComponentsInChildren<RaidJoinuser>());
		Card leader = PlayerStatus.current.currentDeck.DeckLeader.Leader, shown = Field<CardIconControl>(fighter, "cardIcon").card;
		Assert.Equal((leader.card_id, leader.level, leader.luck), (shown.card_id, shown.level, shown.luck));

		ApiRaidFinish finish = null;
		// A second finish without a sortie is refused.
		Assert.True(Run(ApiControl.RaidFinish(raidId, 700, new[] { 1 }, false, res => finish = res, res => finish = res)));
		Assert.Equal(ApiRaidFinish.RESULT_CODE.ERROR_UNKNOWN, finish.ResultCode);

		// The other player's device: the boss it was asked to help with is one it can fight.
		EngineLoop.Reset();
		Device();
		As(second, true);
		home = Home();
		Assert.True(home.raid.gameObject.activeSelf && home.raidBoss.activeSelf && !home.raidAccept.activeSelf);
	}
}
