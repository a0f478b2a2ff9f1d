using System;
using System.Collections;
using System.IO;
using System.Reflection;
using AssetBundles;
using DBaccessor;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The screens as their scenes hold them, from the start against the game-server stand-in.
public class ScreenTests : GameTest
{
	readonly GameServer.Server server;
	readonly string baseUrl = NetworkData.base_url;

	public ScreenTests()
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

	// A scene's dialogs carry their own fade in and out and start closed.
	static void Dialogs(MonoBehaviour root)
	{
		foreach (var dialog in root.GetComponentsInChildren<DialogControl>(true))
		{
			var fades = dialog.gameObject.AddComponent<CompositeAnimatorGroup>();
			fades.fadeInGroup = "in";
			fades.fadeOutGroup = "out";
			foreach (string group in new[] { "in", "out" })
			{
				var fade = Child<CompositeAnimator>(dialog.transform);
				fade.group = group;
				fade.duration = 0.1f;
			}
			dialog.gameObject.SetActive(false);
		}
	}

	// A login bonus panel: its two dialogs and a week of day icons.
	static LoginBonusControl Panel(MonoBehaviour root)
	{
		var panel = Child<LoginBonusControl>(root.transform);
		panel.bonusDialog = Child<DialogControl>(panel.transform);
		panel.openItemDialog = Child<DialogControl>(panel.transform);
		panel.bonusContent = Child<RectTransform>(panel.transform);
		for (int i = 0; i < 7; i++) Child<LoginBonusIconControl>(panel.bonusContent);
		return panel;
	}

	static T Child<T>(Transform parent) where T : Component
	{
		var go = new GameObject(typeof(T).Name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	// The start with the Header, Title, LoginBonus and Home roots placed as their scenes hold them.
	void Start()
	{
		typeof(LocalSaveData).GetField("_persistentDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		SceneHost.Hold("Header", typeof(HeaderControl), Dialogs);
		SceneHost.Hold("Title", typeof(TitleControl), root =>
		{
			Dialogs(root);
			((TitleControl)root).logoAnimator = new CompositeAnimator[0];
		});
		SceneHost.Hold("LoginBonus", typeof(LoginBonusSkipControl), root =>
		{
			((LoginBonusSkipControl)root).loginBonusPanel = new[] { Panel(root), Panel(root) };
			Dialogs(root);
		});
		SceneHost.Hold("Home", typeof(HomeControl), Dialogs);
		EngineLoop.Boot(typeof(GameControl).Assembly);
	}

	static bool Run(Func<bool> condition)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!condition()) {
			if (clock.ElapsedMilliseconds > 15000) return false;
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	// Initialize's steps behind the store key: the master data downloaded and loaded, then the start button.
	static IEnumerator BehindStoreKey(TitleControl title)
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
		bool done = false;
		ApiControl.current.StartCoroutine(Then(BehindStoreKey(title), () => done = true));
		Assert.True(Run(() => done));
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

	static IEnumerator Then(IEnumerator routine, Action end)
	{
		yield return routine;
		end();
	}

	// Passes the login bonuses the way a user does: each panel's reward dialog, then the bonus dialog.
	static int PassLoginBonuses()
	{
		int shown = 0;
		while (true)
		{
			LoginBonusControl panel = null;
			Assert.True(Run(() => SceneManager.GetActiveScene().name == "Home" || (panel = OpenPanel()) != null));
			if (panel == null) return shown;
			shown++;
			EngineLoop.RunFrames(10);
			panel.openItemDialog.closeButton.onClick.Invoke();
			Assert.True(Run(() => !panel.openItemDialog.gameObject.activeSelf));
			panel.bonusDialog.closeButton.onClick.Invoke();
			Assert.True(Run(() => !panel));
		}
	}

	// Job 5: a new user goes through the policy dialog and the register dialog (an empty name is
	// refused with its alert) to user/create and login, and on to Home through the login bonus;
	// the next run from the same data folder logs the same user straight in.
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
		Assert.True(PassLoginBonuses() > 0);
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
}
