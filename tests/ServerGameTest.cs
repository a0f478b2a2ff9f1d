using System;
using System.Collections;
using System.IO;
using AssetBundles;
using DBaccessor;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using Xunit;

// Base of the tests that run game code against the game-server stand-in, started in-process on a
// free port with NetworkData.base_url pointed at it.
public abstract class ServerGameTest : GameTest
{
	protected readonly GameServer.Server server;
	readonly string baseUrl = NetworkData.base_url;

	protected ServerGameTest()
	{
		server = new GameServer.Server(GameServer.Server.FreePort(), Path.Combine(DataPath, "server"));
		server.Start();
		NetworkData.base_url = server.Url.TrimEnd('/');
	}

	public override void Dispose()
	{
		server.Dispose();
		NetworkData.base_url = baseUrl;
		base.Dispose();
	}

	// The game's start with the scenes held as the player holds them (the Header always; the Title
	// unless the title's steps are run by hand).
	protected static void Boot(bool title = false)
	{
		Program.HoldScenes(title);
		EngineLoop.Boot(typeof(GameControl).Assembly);
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	// A script's field, public or not, its own or a base class's.
	protected static T Field<T>(object target, string name)
	{
		for (var type = target.GetType(); type != null; type = type.BaseType)
		{
			var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
			if (field != null) return (T)field.GetValue(target);
		}
		throw new MissingFieldException(name);
	}

	// Frames, in real time (requests take real time), until the condition holds or 60 s pass.
	protected static bool Run(Func<bool> condition)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition())
		{
			if (clock.ElapsedMilliseconds > 60000) return false;
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	// A screen's dialogs as its scene holds them: closed, each with the animator group its prefab carries.
	protected static void CloseDialogs(Component root)
	{
		foreach (var dialog in root.GetComponentsInChildren<DialogControl>(true))
		{
			dialog.gameObject.AddComponent<CompositeAnimatorGroup>();
			dialog.gameObject.SetActive(false);
		}
	}

	// Answers an open dialog with its OK and waits for it to close.
	protected static void Confirm(DialogControl dialog)
	{
		EngineLoop.RunFrames(2);
		Assert.True(Run(() => dialog.gameObject.activeSelf && !dialog.IsTween));
		dialog.confirmButton.onClick.Invoke();
		EngineLoop.RunFrames(2);
		Assert.True(Run(() => !dialog.gameObject.activeSelf));
	}

	// A character model's parts are loaded at run time, not held.
	protected static void ClearModelParts(Component root)
	{
		foreach (var model in root.GetComponentsInChildren<CharacterControl>(true))
			model.bodyObject = model.headObject = model.hairObject = model.hairAccessoriesObj = null;
	}

	// Home once its load is done and its buttons take presses, gone to by the Header's home button
	// unless the game goes there itself.
	protected static HomeControl Home(bool press = true)
	{
		if (press) HeaderControl.GetCurrent().homeButton.onClick.Invoke();
		HomeControl home = null;
		bool loaded = false;
		Assert.True(Run(() => (home = Find<HomeControl>()) != null));
		home.onLoaded.AddListener(() => loaded = true);
		Assert.True(Run(() => loaded && !GameControl.IsLoading()));
		return home;
	}

	// Runs a coroutine on ApiControl to its end.
	protected static bool Run(IEnumerator routine)
	{
		bool done = false;
		ApiControl.current.StartCoroutine(Then(routine, () => done = true));
		return Run(() => done);
	}

	protected static IEnumerator Then(IEnumerator routine, Action end)
	{
		yield return routine;
		end();
	}

	// The title's steps for a new user: init, the account, its session, the master data, login
	// and the stock.
	protected static IEnumerator LogIn(string name = "Tester")
	{
		yield return ApiControl.ApiInit(NetworkData.base_url);
		yield return ApiControl.UserCreate(name);
		yield return ApiControl.Prelogin();
		AssetBundleManager.SetSourceAssetBundleURL(Data.Instance.network_data.res_url, Data.Instance.network_data.res_version);
		yield return DB.Instance.DownloadAll();
		yield return DB.Instance.Load(DB.ReadMode.DOWNLOAD);
		yield return ApiControl.Login();
		yield return ApiControl.UserInfo();
	}
}
