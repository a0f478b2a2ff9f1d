using System;
using System.Collections;
using System.IO;
using System.Reflection;
using AssetBundles;
using Caltenex.WebNetwork;
using DBaccessor;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

// The out-game jobs against the game-server stand-in, started in-process on a free port.
public class OutGameJobTests : GameTest
{
	readonly GameServer.Server server;
	readonly ApiControl api;

	public OutGameJobTests()
	{
		typeof(LocalSaveData).GetField("_persistentDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		server = new GameServer.Server(GameServer.Server.FreePort(), Path.Combine(DataPath, "server"));
		server.Start();
		NetworkData.base_url = server.Url.TrimEnd('/');
		// The game's own start: the global services and the header scene.
		EngineLoop.Boot(typeof(GameControl).Assembly);
		EngineLoop.RunFrames(5);
		api = GameObject.Find("GlobalObject").GetComponent<ApiControl>();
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
	}

	// A draw the user cannot pay for is refused: nothing is spent or given, and the error reaches
	// the shared error handler (HeaderControl's dialog) and not the draw's completion.
	[Fact]
	public void ADrawWithTooLittleToPayIsRefused()
	{
		GameServer.User user = Login();
		int cards = user.cards.Count;
		user.cash_point.free_cash_point = 49;
		server.Users.Save(user);
		ApiCore failed = null;
		bool drawn = false;
		api.onError.AddListener(res => failed = res);
		var button = new NwoGashabutton { button_id = 1, cost_group = 2, cost_num = 50, button_num = 1 };

		Run(ApiControl.GashaPurchase(new Gasha.Button(null, button), res => drawn = true));

		Assert.False(drawn);
		Assert.Equal(GameServer.User.Short, failed.Result);
		Assert.Equal(49, server.Users.Find(user.uuid).cash_point.free_cash_point);
		Assert.Equal(cards, server.Users.Find(user.uuid).cards.Count);
	}
}
