using System;
using System.IO;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;

// Plays the Unity player's part: sets the data folders and the server address, boots the game
// assembly (its RuntimeInitializeOnLoadMethod methods around the first scene) and runs frames.
public static class Program
{
	static int Main(string[] args)
	{
		string data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		string assets = Environment.GetEnvironmentVariable("GAME_ASSETS_PATH");
		string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		int frames = 600;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--data": data = args[i + 1]; break;
				case "--assets": assets = args[i + 1]; break;
				case "--server": server = args[i + 1]; break;
				case "--frames": frames = int.Parse(args[i + 1]); break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		data ??= Path.Combine(Path.GetTempPath(), "game-data");
		assets ??= FindAssets();
		Directory.CreateDirectory(data);

		if (server != null)
		{
			// NetworkData.base_url is where every address of the game starts.
			NetworkData.base_url = server;
		}
		EngineLoop.Configure(data, assets);
		HoldScenes();
		EngineLoop.Boot(typeof(NetworkData).Assembly, "Title");
		EngineLoop.RunUntil(() => EngineLoop.QuitRequested, frames);
		Console.WriteLine("frames run: " + Time.frameCount);
		return 0;
	}

	// What the scenes the start reaches hold: each screen's root script (its references blank
	// placeholders), closed dialogs with their own fades, the login bonus's two panels of day icons.
	// Without the title, the Title scene stays empty, for a run that does the title's steps itself.
	public static void HoldScenes(bool title = true)
	{
		// Page dots carry the one dot they copy for each page.
		SceneHost.Prefab(typeof(PageControl), dots => Child<UnityEngine.UI.Toggle>(dots.transform));
		SceneHost.Hold("Header", typeof(HeaderControl), root =>
		{
			// The back and home buttons each sit in a group of their own, which SetEnable toggles.
			var header = (HeaderControl)root;
			header.backButton.transform.SetParent(Child<RectTransform>(root.transform), false);
			header.homeButton.transform.SetParent(Child<RectTransform>(root.transform), false);
			// The sound manager lives in the header, which the game keeps across loads.
			Child<Sound.SoundManager>(root.transform);
			Dialogs(root);
			// The mission popup opens and closes by its own groups; the scene change's fade
			// (GameControl.mainAnimator) is the "0"/"1" one: a scene is left once it has faded out.
			header.missionPopup.animator.fadeInGroup = "in";
			header.missionPopup.animator.fadeOutGroup = "out";
			Fades(Child<CompositeAnimatorGroup>(root.transform));
		});
		if (title) SceneHost.Hold("Title", typeof(TitleControl), root =>
		{
			((TitleControl)root).logoAnimator = new CompositeAnimator[0];
			// The scene's canvas and its main camera, which the web views measure their margins by.
			root.gameObject.AddComponent<Canvas>();
			Child<Camera>(root.transform);
			Dialogs(root);
		});
		SceneHost.Hold("LoginBonus", typeof(LoginBonusSkipControl), root =>
		{
			((LoginBonusSkipControl)root).loginBonusPanel = new[] { Panel(root), Panel(root) };
			Dialogs(root);
		});
		SceneHost.Hold("Home", typeof(HomeControl), root =>
		{
			// The mission note sits in its dialog; each of its tables is shown by its tab in the
			// note's tab group and scrolls its rows, laid out in its content inside its scroll view.
			var home = (HomeControl)root;
			home.bokoNote.transform.SetParent(home.bokoDialog.transform, false);
			foreach (var table in home.bokoNote.GetComponentsInChildren<MissionTableControl>())
			{
				table.isScroll = true;
				table.content.gameObject.AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
				table.content.SetParent(table.scrollView.transform, false);
				var tab = Child<UnityEngine.UI.Toggle>(home.bokoNote.tabToggle.transform);
				tab.group = home.bokoNote.tabToggle;
				tab.onValueChanged.AddListener(table.gameObject.SetActive);
				table.gameObject.SetActive(false);
			}
			// The notice's bookmark sits in its dialog, closed.
			home.infoBookmark.dialog.transform.SetParent(root.transform, false);
			home.infoBookmark.transform.SetParent(home.infoBookmark.dialog.transform, false);
			// The scene holds no unlock effect: one is made from its prefab (the effect on a canvas,
			// out of the running scene) when a menu unlocks, and copies the menu button's image.
			var prefabs = Child<RectTransform>(root.transform);
			prefabs.gameObject.SetActive(false);
			home.menuUnlockPrefab = home.menuUnlockEffect.gameObject;
			home.menuUnlockPrefab.AddComponent<Canvas>();
			home.menuUnlockPrefab.transform.SetParent(prefabs, false);
			home.menuUnlockEffect = null;
			foreach (var menu in new[] { home.multiButton, home.walkButton, home.matchButton, home.guildButton }) menu.gameObject.AddComponent<UnityEngine.UI.Image>();
			// The scene's canvas and its main camera, which the web views measure their margins by.
			root.gameObject.AddComponent<Canvas>();
			Child<Camera>(root.transform);
			Dialogs(root);
		});
		// Home's background holding the SD characters: each a button over its figure, its marks
		// hidden until shown, its reactions animated; the scene's main camera, which the mask's
		// entry fade captures.
		SceneHost.Prefab(typeof(HomeSDChara), c =>
		{
			var sd = (HomeSDChara)c;
			Child<RectTransform>(sd.transform).name = "Character";
			sd.gameObject.AddComponent<UnityEngine.UI.Button>();
			sd.tachOK.SetActive(false);
			sd.talk3DOK.AddComponent<CompositeAnimator>();
			sd.talk3DNO.AddComponent<CompositeAnimator>();
		});
		SceneHost.Hold("Home", typeof(HomeBGControl), root =>
		{
			root.gameObject.AddComponent<HomeSDCharaControl>();
			Child<Camera>(root.transform);
		});
	}

	// A scene's dialogs carry their own fade in and out and start closed.
	public static void Dialogs(MonoBehaviour root)
	{
		foreach (var dialog in root.GetComponentsInChildren<DialogControl>(true))
		{
			var fades = dialog.gameObject.AddComponent<CompositeAnimatorGroup>();
			fades.fadeInGroup = "in";
			fades.fadeOutGroup = "out";
			Fades(fades);
			dialog.gameObject.SetActive(false);
		}
	}

	// A fade group carries a fade of its own for its fade in and its fade out, which take time.
	public static void Fades(CompositeAnimatorGroup fades)
	{
		foreach (string group in new[] { fades.fadeInGroup, fades.fadeOutGroup })
		{
			var fade = Child<CompositeAnimator>(fades.transform);
			fade.group = group;
			fade.duration = 0.1f;
		}
	}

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

	// The Assets folder of the checkout: looked up from the working folder upwards.
	static string FindAssets()
	{
		for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
		{
			string path = Path.Combine(dir.FullName, "Assets");
			if (Directory.Exists(path)) return path;
		}
		return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
	}
}
