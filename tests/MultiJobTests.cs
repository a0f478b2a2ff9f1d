using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using AssetBundles;
using Caltenex.WebNetwork;
using DBaccessor;
using Message;
using Tiger.Common;
using Tiger.EvdevanJackpot;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

// The multiplayer, PvP, raid and club jobs against the game-server, Photon and chat stand-ins.
public class MultiJobTests : GameTest
{
	readonly GameServer.Server server;
	readonly GameServer.User first, second;

	public MultiJobTests()
	{
		server = new GameServer.Server(GameServer.Server.FreePort(), Path.Combine(DataPath, "server"));
		server.Start();
		first = server.Users.Create("uuid-first", "first");
		second = server.Users.Create("uuid-second", "second");
		Device();
	}

	// The global objects of a device, as the title leaves them.
	void Device()
	{
		var global = new GameObject("GlobalObject");
		UnityEngine.Object.DontDestroyOnLoad(global);
		global.AddComponent<AssetBundleManager>();
		global.AddComponent<DB>();
		global.AddComponent<MessageManager>();
		global.AddComponent<Data>();
		global.AddComponent<GameControl>();
		global.AddComponent<ApiControl>();
		global.AddComponent<StoreManager>();
		global.AddComponent<ChatManager>();
		EngineLoop.RunFrame();
		NetworkData.base_url = Data.Instance.network_data.url = server.Url.TrimEnd('/');
	}

	public override void Dispose()
	{
		server.Dispose();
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

	void Run(IEnumerator request)
	{
		bool done = false;
		GameControl.current.StartCoroutine(Wrap(request, () => done = true));
		Assert.True(Until(() => done));
	}

	static IEnumerator Wrap(IEnumerator request, Action end)
	{
		yield return request;
		end();
	}

	// Signs in as the user, as prelogin does for the game; with the master data, also logs in.
	void As(GameServer.User user, bool login = false)
	{
		Data.Instance.local_save.uuid = user.uuid;
		Data.Instance.local_save.token_key = user.token_key;
		Run(ApiControl.Prelogin());
		if (!login) return;
		Assert.True(Until(() => DB.IsReady, 100));
		AssetBundleManager.SetSourceAssetBundleURL(server.Url, server.ResVersion);
		Run(DB.Instance.DownloadAll());
		DB.Instance.Load(DB.ReadMode.DOWNLOAD);
		Assert.True(Until(() => DB.IsReady));
		Run(ApiControl.Login());
		Run(ApiControl.UserInfo());
		// What the home screen's data load leaves (its sound and bundle steps have no assets here).
		PlayerStatus.current.isLoadData = true;
	}

	// The screen's root as its scene holds it: dialogs hidden, carrying their prefab's animator group.
	static T Place<T>(Action<T> setup = null, bool active = true) where T : MonoBehaviour
	{
		return (T)SceneHost.Place(typeof(T), s =>
		{
			foreach (var dialog in s.GetComponentsInChildren<DialogControl>(true))
			{
				dialog.gameObject.AddComponent<CompositeAnimatorGroup>();
				dialog.gameObject.SetActive(false);
			}
			setup?.Invoke((T)s);
			s.gameObject.SetActive(active);
		});
	}

	static void Press(ButtonAdapter button)
	{
		button.targetButton.onClick.Invoke();
		EngineLoop.RunFrames(2);
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	// The guild screen behind its dialogs, held unstarted (its own start loads every club list).
	static GuildControl Guild()
	{
		var guild = Place<GuildControl>(g =>
		{
			var footer = g.footerMenuControl;
			foreach (var item in new[] { footer.MyClub, footer.MakeClub, footer.SearchClub, footer.InvitationInfoDialog, footer.GuildChat })
				item.AddComponent<UnityEngine.UI.Button>();
			g.clubSdCharaList = new ClubSDChara[0];
			g.clubMemberList = new System.Collections.Generic.List<ClubMember>();
		}, false);
		// What the guild screen's load left: no club notifications.
		PlayerStatus.current.club.clubnotificationList = new System.Collections.Generic.List<Clubnotification>();
		return guild;
	}

	// A club made by one player on the guild screen is joined by another, who reads the first's
	// talk in the club's chat channel.
	[Fact]
	public void AClubMadeByOneIsJoinedByAnotherWhoReadsItsChat()
	{
		As(first, true);
		var guild = Guild();
		var make = Place<MakeClubControl>(m =>
		{
			m.guildControl = guild;
			m.toggleListPolicy = new System.Collections.Generic.List<UnityEngine.UI.Toggle> { null };
			m.toggleListApproval = new System.Collections.Generic.List<UnityEngine.UI.Toggle> { null };
		});
		EngineLoop.RunFrame();
		make.clubName.text = "Tigers";
		EngineLoop.RunFrame();
		Press(make.makeClubButton);
		Press(make.createConfirmationDialog.confirmButton);
		Assert.True(Until(() => make.createSuccessDialog.gameObject.activeSelf));
		long clubId = server.Users.Find(first.uuid).club_id;
		Assert.NotEqual(0, clubId);

		// Back on the guild screen the login names the club's channel; the talk goes there.
		Run(ApiControl.Login());
		// The chat service is tried once a second.
		EngineLoop.RunFrames(100);
		ChatManager.Instance.SendChatMessage(first.user_profile_id, "first", "welcome", 0);
		Assert.True(Until(() => ChatManager.Instance.messageQueue.Count > 0));

		// The other player's device.
		EngineLoop.Reset();
		Device();
		As(second, true);
		var joining = Guild();
		Run(ApiControl.ClubSearch(0, 0, 0, 0, null, 5));
		Run(joining.JoinClub(PlayerStatus.current.club.clubList.Single(), null));
		Assert.Equal(clubId, server.Users.Find(second.uuid).club_id);
		Run(ApiControl.Login());
		ChatManager.Instance.LoadLog();
		Assert.True(Until(() => ChatManager.Instance.messageQueue.Count > 0));
		Assert.Equal("welcome", ChatManager.Instance.Dequeue().message);
	}

	// A raid found on a go-out is listed on the raid screen, fought and its damage recorded.
	[Fact]
	public void ARaidFoundIsListedAndItsDamageRecorded()
	{
		long raidId = GameServer.RaidApi.Discover(first, 1, 2).raid_id;
		server.Users.Save(first);
		As(first);

		var list = new GameObject("Raid_002").AddComponent<RaidListControl>();
		var banner = new GameObject("Banner").AddComponent<RaidListBanner>();
		Set(banner, "_hpText", new GameObject("Hp").AddComponent<UnityEngine.UI.Text>());
		Set(list, "bannerBase", banner);
		Assert.True(Until(() => list.GetNowBp() == 5, 2000));
		var shown = UnityEngine.Object.FindObjectsOfType<RaidListBanner>();
		Assert.Single(shown);
		Assert.NotSame(banner, shown[0]);

		NwoRaidStart start = null;
		Run(ApiControl.RaidStart(raidId, 1, res => start = res.response.replace.raid_start));
		Assert.Equal(2000u, start.current_hp);
		ApiRaidFinish finish = null;
		Run(ApiControl.RaidFinish(raidId, 700, new[] { 1 }, false, res => finish = res));
		Assert.Equal(ApiRaidFinish.RESULT_CODE.SUCCESS, finish.ResultCode);

		NwoRaidInformation info = null;
		Run(ApiControl.RaidInformation(raidId, res => info = res.response.replace.raid_information));
		Assert.Equal(1300u, info.current_hp);
		Assert.Equal(700u, info.total_damage);
		Assert.Equal(4u, info.current_lp);
		// A second finish without a sortie is refused.
		Run(ApiControl.RaidFinish(raidId, 700, new[] { 1 }, false, res => finish = res, res => finish = res));
		Assert.Equal(ApiRaidFinish.RESULT_CODE.ERROR_UNKNOWN, finish.ResultCode);
	}
}
