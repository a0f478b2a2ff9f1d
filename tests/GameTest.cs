using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The engine is one process-wide state, as Unity's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of the tests that run game code: a fresh engine, a fresh data folder and the checkout's Assets.
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath;
	protected readonly string AssetsPath;

	protected GameTest()
	{
		DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(DataPath);
		AssetsPath = FindAssets();
		EngineLoop.Reset();
		EngineLoop.Configure(DataPath, AssetsPath);
		// The local save's folder is looked up once per process; each test has its own data folder.
		typeof(Tiger.Common.LocalSaveData).GetField("_persistentDataPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	public virtual void Dispose()
	{
		EngineLoop.Reset();
		// The open dialogs' list is static: a dialog destroyed without its Hide stays listed and
		// reads as open (DialogControl.exist) in the next test.
		((System.Collections.IList)typeof(Tiger.OutGame.DialogControl).GetField("dialogList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		// So are the header's back and home handlers: a screen destroyed without leaving keeps its own.
		foreach (string stack in new[] { "backAction", "homeAction" })
			((System.Collections.Generic.Stack<Action>)typeof(Tiger.OutGame.HeaderControl).GetField(stack, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
		// And whether its back is taken: a screen left mid-way (a result dialog still open) keeps it off.
		Tiger.OutGame.HeaderControl.SetEnableOnBack(true);
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}

	// What the event system's input module does on a press, a release and a click.
	protected static void PointerDown(GameObject target, PointerEventData data)
	{
		ExecuteEvents.Execute<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown((PointerEventData)d));
	}

	protected static void PointerUp(GameObject target, PointerEventData data)
	{
		ExecuteEvents.Execute<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp((PointerEventData)d));
	}

	protected static void Click(Component target)
	{
		ExecuteEvents.Execute<IPointerClickHandler>(target.gameObject, new PointerEventData(EventSystem.current), (h, d) => h.OnPointerClick((PointerEventData)d));
	}

	static string FindAssets()
	{
		for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
		{
			string path = Path.Combine(dir.FullName, "Assets");
			if (Directory.Exists(path)) return path;
		}
		throw new DirectoryNotFoundException("Assets");
	}
}
