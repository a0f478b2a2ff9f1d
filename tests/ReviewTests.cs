using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Caltenex.WebNetwork;
using GameServer;
using Tiger.Common;
using Tiger.OutGame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Screens whose jobs rest on the values and mends of the review: the global object as ManagerStarter
// builds it, each screen's script placed as its scene holds it.
public class ReviewTests : GameTest
{
	public ReviewTests()
	{
		// The save folder is looked up once per process; each test has its own data folder.
		typeof(LocalSaveData).GetField("_persistentDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		var global = new GameObject("GlobalObject");
		global.AddComponent<AssetBundles.AssetBundleManager>();
		global.AddComponent<DBaccessor.DB>();
		global.AddComponent<Message.MessageManager>();
		global.AddComponent<Data>();
		global.AddComponent<GameControl>();
		global.AddComponent<ApiControl>();
		global.AddComponent<ImageCache>();
		Assert.True(EngineLoop.RunUntil(() => DBaccessor.DB.IsReady, 60));
	}

	// CommonKeyValue rows (uid, value_int, value_float).
	static void Keys(params (uint uid, int value, float f)[] rows)
	{
		var fill = Array.ConvertAll(rows, k => (Action<Tables.Row>)(r => r.U32(k.uid).U32(0).U32(0).U32(0).I32(k.value).U32(BitConverter.SingleToUInt32Bits(k.f))));
		Assert.Equal(0, DBaccessor.DB.Instance.CommonKeyValue.attach(Tables.Table("CommonKeyValue", 24, fill)));
	}

	// What a scene holds: the script, each serialized reference it leaves empty filled with a blank
	// object of its type (a dialog with the animator group its prefab carries, and shown later).
	static T Place<T>(Action<T> hold = null, bool active = true) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		var script = go.AddComponent<T>();
		hold?.Invoke(script);
		Fill(script, 3);
		go.SetActive(active);
		return script;
	}

	static void Fill(Component script, int depth)
	{
		for (var type = script.GetType(); type.Assembly == typeof(GameControl).Assembly; type = type.BaseType)
		foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(script) != null) continue;
			var t = f.FieldType;
			if (t.IsArray) f.SetValue(script, Array.CreateInstance(t.GetElementType(), 0));
			else if (t.IsSerializable && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(script, Activator.CreateInstance(t));
			else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && depth > 0)
			{
				var go = new GameObject(f.Name);
				go.transform.SetParent(script.transform, false);
				if (t == typeof(GameObject)) { f.SetValue(script, go); continue; }
				if (t == typeof(DialogControl) || t.IsSubclassOf(typeof(DialogControl)))
				{
					go.SetActive(false);
					go.AddComponent<CompositeAnimatorGroup>();
				}
				var part = go.AddComponent(t) ?? go.transform;
				f.SetValue(script, part);
				Fill(part, depth - 1);
			}
		}
	}

	static void Press(Button button)
	{
		button.OnPointerClick(new PointerEventData(EventSystem.current));
	}

	// Item navi type 40 leads to the walk screen; its button follows the home walk button's lock.
	[Fact]
	public void NaviButtonToTheWalkScreenIsLockedBelowTheWalkRank()
	{
		Keys((DBaccessor.COMMONKEYVALUE.REQUIRED_USER_RANK_UNLOCK_MODE_GOOUT, 12, 0));
		DBaccessor.DB.Instance.ItemInfo.attach(Tables.Table("ItemInfo", 48, r => r.U32(501).U32(0).U32(0).U32(0).U32(0).U32(0).U32(0).U32(0).U32(0).U32(0).I32(0).U8(40)));
		DBaccessor.DB.Instance.ItemNavi.attach(Tables.Table("ItemNavi", 8, r => r.U32(40).U32(0)));
		PlayerStatus.current.playerLevel.Value = 11;
		var navi = Place<NaviDialogControl>();
		EngineLoop.RunFrame();

		navi.Show(501);
		EngineLoop.RunFrames(2);
		var dialog = navi.GetComponentInChildren<DialogControl>(true);
		Assert.True(dialog.alertButton.gameObject.activeSelf);
		Assert.False(dialog.alertButton.targetButton.interactable);
		Press(dialog.alertButton.targetButton);
		EngineLoop.RunFrames(30);
		Assert.NotEqual("Walk", SceneManager.GetActiveScene().name);
	}

	// The hard-stage banner keeps its event in the event slot and opens the stage select on it.
	[Fact]
	public void EventBannerOpensItsEventChapter()
	{
		Keys((26000, 0, 5f));
		PlayerStatus.current.homeBannerList.Add(new HomeBanner(new NwoHomeBanner { event_type = (uint)DBaccessor.HOMEBANNERTYPE.Event, action = 7001, bundle = "banner", image = "e" }));
		var holder = Place<HomeBannerHolder>();
		var loaded = new UnityEngine.Events.UnityEvent();
		holder.StartCoroutine(holder.LoadData(loaded));
		EngineLoop.RunFrames(2);
		loaded.Invoke();
		BattleMode.Instance.SetModeInfo(0u, 100u);

		Press(holder.GetComponentInChildren<HomeBannerControl>().Button);
		uint chapter = 0, eventId = 0;
		int index = 0;
		Assert.True(BattleMode.Instance.isEvent);
		Assert.True(BattleMode.Instance.GetModeInfo(1u, ref eventId, ref index));
		Assert.Equal(7001u, eventId);
		BattleMode.Instance.GetModeInfo(0u, ref chapter, ref index);
		Assert.Equal(100u, chapter);
		Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "StageSelect_002", 300));
	}

	// A slide tab slides in and out, and again: each animator is enabled only while it plays.
	[Fact]
	public void SlideTabSlidesInAndOutTwice()
	{
		var tab = Place<SlideTabControl>(t =>
		{
			t.switchButton = new[] { new GameObject("Switch").AddComponent<Button>() };
			// The tab enables an animator to play it, so the scene holds them disabled.
			t.inCompositeAnimator = new GameObject("In").AddComponent<CompositeAnimator>();
			t.outCompositeAnimator = new GameObject("Out").AddComponent<CompositeAnimator>();
			t.inCompositeAnimator.enabled = t.outCompositeAnimator.enabled = false;
		});
		EngineLoop.RunFrame();

		for (int i = 0; i < 2; i++)
		{
			foreach (var (animator, shown) in new[] { (tab.inCompositeAnimator, true), (tab.outCompositeAnimator, false) })
			{
				Press(tab.switchButton[0]);
				Assert.True(animator.IsPlaying());
				Assert.Equal(shown, tab.blockerRawImage.gameObject.activeSelf);
				Assert.True(EngineLoop.RunUntil(() => !animator.enabled, 120));
				Assert.Equal(1.0f, animator.Seek);
			}
		}
	}

	// Making a club: the name typed, the make button and the confirmation's OK pressed, the server's
	// success answer opens the success dialog.
	[Fact]
	public void SuccessfulClubRegisterReachesTheSuccessDialog()
	{
		var listener = new HttpListener();
		int port = Server.FreePort();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		string sent = null;
		new Thread(() =>
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); } catch (HttpListenerException) { return; }
			string request = new StreamReader(context.Request.InputStream).ReadToEnd();
			sent = context.Request.Url.AbsolutePath;
			// The club made from the request, its master the player.
			var club = new JsonObject { ["club_id"] = 5, ["name"] = JsonNode.Parse(request)["name"].GetValue<string>(), ["friend_info"] = new JsonObject { ["friend_id"] = 1001, ["player_name"] = "Me" } };
			var answer = new JsonObject { ["result"] = 0, ["response"] = new JsonObject { ["insert"] = new JsonObject { ["club"] = club }, ["replace"] = new JsonObject { ["club_master"] = true } } };
			byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}) { IsBackground = true }.Start();
		try
		{
			Data.Instance.network_data.url = "http://127.0.0.1:" + port;
			Data.Instance.local_save.uuid = "uuid-1";
			Keys((39004, 8, 0), (39006, 0, 0));
			DBaccessor.DB.Instance.ClubMarkInfo.attach(Tables.Table("ClubMarkInfo", 8, r => r.U32(0).U32(0)));
			// The guild screen behind the dialog, held unstarted: its own start logs in and loads the lists.
			var guild = Place<GuildControl>(active: false);
			var footer = guild.footerMenuControl;
			foreach (var item in new[] { footer.MyClub, footer.MakeClub, footer.SearchClub, footer.InvitationInfoDialog, footer.GuildChat })
				item.AddComponent<Button>();
			// What the guild screen's load left: no club notifications.
			PlayerStatus.current.club.clubnotificationList = new List<Clubnotification>();
			var make = Place<MakeClubControl>(m => m.guildControl = guild);
			EngineLoop.RunFrame();

			make.clubName.text = "Tigers";
			EngineLoop.RunFrame();
			Press(make.makeClubButton.targetButton);
			EngineLoop.RunFrames(2);
			Assert.True(make.createConfirmationDialog.gameObject.activeSelf);
			Press(make.createConfirmationDialog.confirmButton.targetButton);

			Assert.True(EngineLoop.RunUntil(() => make.createSuccessDialog.gameObject.activeSelf, 2000));
			Assert.Equal("/club/register", sent);
			Assert.Equal("Tigers", PlayerStatus.current.club.club.name);
		}
		finally
		{
			listener.Close();
		}
	}
}
