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
using Tiger.InGame;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

public partial class BattleJobTests : GameTest
{
	readonly GameServer.Server server;
	readonly GameObject global;

	public BattleJobTests()
	{
		string data = Path.Combine(DataPath, "server");
		Directory.CreateDirectory(data);
		server = new GameServer.Server(GameServer.Server.FreePort(), data);
		server.Start();
		NetworkData.base_url = server.Url.TrimEnd('/');
		// The game's own start: the global services, the Photon manager and the header scene.
		EngineLoop.Boot(typeof(GameControl).Assembly);
		EngineLoop.RunFrames(5);
		global = GameObject.Find("GlobalObject");
		var photon = new GameObject("PhotonManager");
		UnityEngine.Object.DontDestroyOnLoad(photon);
		photon.AddComponent<Tiger.Photon.PhotonManager>();
	}

	public override void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}

	bool Run(IEnumerator routine, int frames = 3000)
	{
		bool done = false;
		global.GetComponent<GameControl>().StartCoroutine(Wrap(routine, () => done = true));
		return Until(() => done, frames);
	}

	static bool Until(Func<bool> condition, int frames)
	{
		for (int i = 0; i < frames && !condition(); i++)
		{
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		return condition();
	}

	static IEnumerator Wrap(IEnumerator routine, Action end)
	{
		yield return routine;
		end();
	}

	// A new user registered and logged in as the title's steps do it, master data included.
	void LoggedIn()
	{
		Assert.True(Run(LogIn()));
	}

	static IEnumerator LogIn()
	{
		yield return ApiControl.ApiInit(NetworkData.base_url);
		yield return ApiControl.UserCreate("tester");
		yield return ApiControl.Prelogin();
		AssetBundleManager.SetSourceAssetBundleURL(Data.Instance.network_data.res_url, Data.Instance.network_data.res_version);
		yield return DB.Instance.DownloadAll();
		yield return DB.Instance.Load(DB.ReadMode.DOWNLOAD);
		yield return ApiControl.Login();
		yield return ApiControl.UserInfo();
	}

	// What the Battle scene holds: the manager with its views, the fader, the generator, the talk
	// managers, the direction tool, the reactions and a main camera.
	static void HoldBattle()
	{
		SceneHost.Hold("Battle", typeof(BattleManager), m =>
		{
			var views = m.GetComponentInChildren<BattleView>(true);
			typeof(BattleView).GetField("teamCameras", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(views, new Camera[2]);
		});
		SceneHost.Hold("Battle", typeof(RandomValueGenerator));
		SceneHost.Hold("Battle", typeof(BattleCharaTalkManager));
		SceneHost.Hold("Battle", typeof(BattleRivalTalkManager));
		SceneHost.Hold("Battle", typeof(Tiger.InGame.Directions.DirectionTool));
		SceneHost.Hold("Battle", typeof(Tiger.InGame.UI.ReactionResources));
		SceneHost.Hold("Battle", typeof(ScreenFader), s => s.gameObject.name = "ScreenFader");
	}

	// The Result scene after a won stage settles it with the server: the first clear's reward and
	// the clear's experience are in the stock the next user/information brings.
	[Fact]
	public void ResultSendsTheWonBattlesFinishAndTakesItsRewards()
	{
		LoggedIn();
		LocalSaveData.Instance.SetTutorialProgress(10000);
		Assert.True(Run(ApiControl.BattleStart(101, 1)));
		Assert.Equal(new[] { 1 }, Data.Instance.BattleData.Waves.Select(w => w.wave_id));
		// What the battle's end leaves in ResultData (SingleExit, DropInfo): no rival's drop taken.
		ResultData.current.SetResultType();
		ResultData.current.SetKpiData_Single(2);

		new GameObject("Result").AddComponent<ResultControl>();
		Assert.True(Until(() => ResultData.current.AfterData != null, 2000));

		Assert.True(ResultData.current.IsFirstClear);
		var user = server.Users.All().Single();
		Assert.True(user.stages[101].is_cleared);
		Assert.Equal(30, user.exp);
		PlayerStatus.current.itemList = null;
		Assert.True(Run(ApiControl.UserInfo()));
		Assert.Equal(1 + 3, PlayerStatus.current.itemList.Single(i => i.item_id == 30000).count);
	}

	// Job 14's relay: a turn's end sent before the relay reaches that turn waits for it.
	[Fact]
	public void RelayEndsEachTurnOnceInOrderAndKeepsLaterSignals()
	{
		var photon = Tiger.Photon.PhotonManager.Instance;
		Assert.True(Until(() => photon.Initialized, 10));
		PhotonNetwork.offlineMode = true;
		photon.BattleStart();
		photon.Send_RpcCommand(Tiger.Photon.RPCCommandCode.CLIENT_LOAD_END, true, 1L);
		photon.Send_RpcCommand(Tiger.Photon.RPCCommandCode.CLIENT_TURN_END, true, 2L);
		photon.Send_RpcCommand(Tiger.Photon.RPCCommandCode.CLIENT_TURN_END, true, 1L);
		Assert.True(Until(() => photon.RPCLastSerialNo() >= 3, 3000));
		System.Threading.Thread.Sleep(200);

		Assert.Equal(3, photon.RPCLastSerialNo());
		var rpc = (Tiger.Photon.InGame.RPCCommandManager)typeof(Tiger.Photon.PhotonManager).GetField("_rpc", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(photon);
		var frames = Enumerable.Range(1, 3).Select(serial =>
		{
			var queue = new System.Collections.Generic.Queue<Tiger.Photon.InGame.RPCCommandData>();
			rpc.GetRPCCommandQueue(serial, ref queue);
			var command = queue.Single();
			return command.CommandCode + ":" + command.Parameters[0];
		}).ToArray();
		photon.EndRPCBattle();
		Assert.Equal(new[] { Tiger.Photon.RPCCommandCode.LOAD_END + ":1", Tiger.Photon.RPCCommandCode.TURN_END + ":1", Tiger.Photon.RPCCommandCode.TURN_END + ":2" }, frames);
	}
}
