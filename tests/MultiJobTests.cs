using System.Reflection;
using Caltenex.WebNetwork;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

// The raid job against the game-server stand-in.
public class MultiJobTests : GameTest
{
	readonly GameServer.Server server;
	readonly GameServer.User first;

	public MultiJobTests()
	{
		server = new GameServer.Server(GameServer.Server.FreePort(), DataPath);
		server.Start();
		first = server.Users.Create("uuid-first", "first");
		var global = new GameObject("GlobalObject");
		global.AddComponent<DBaccessor.DB>();
		global.AddComponent<Data>();
		global.AddComponent<GameControl>();
		global.AddComponent<ApiControl>();
		global.AddComponent<StoreManager>();
		EngineLoop.RunFrame();
		Data.Instance.network_data.url = server.Url.TrimEnd('/');
	}

	public override void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}

	void Run(System.Collections.IEnumerator request)
	{
		bool done = false;
		GameControl.current.StartCoroutine(Wrap(request, () => done = true));
		Assert.True(EngineLoop.RunUntil(() => done, 2000));
	}

	static System.Collections.IEnumerator Wrap(System.Collections.IEnumerator request, System.Action end)
	{
		yield return request;
		end();
	}

	// Signs in as the user, as prelogin does for the game.
	void As(GameServer.User user)
	{
		Data.Instance.local_save.uuid = user.uuid;
		Data.Instance.local_save.token_key = user.token_key;
		Run(ApiControl.Prelogin());
	}

	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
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
		Assert.True(EngineLoop.RunUntil(() => list.GetNowBp() == 5, 2000));
		var shown = Object.FindObjectsOfType<RaidListBanner>();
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
