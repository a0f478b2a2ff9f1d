/*
 * Exercises the data managers from start to finish. Each test starts a game server on a free port
 * that serves files from a folder under the test's data folder, and builds a "GlobalObject"
 * carrying AssetBundleManager, DB and MessageManager. Table bytes built by the Tables helpers are
 * either attached directly or packed into an archive or bundle that the managers download. Run
 * advances engine frames until a condition holds, and Start turns a coroutine into such a
 * condition. Most assertions therefore come after a Run that must succeed within five seconds.
 */
using GameServer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using AssetBundles;
using DBaccessor;
using Message;
using UnityEngine;
using Xunit;
using Code = DBaccessor.CSVTable.MESSAGETEXTCODE.Defs;

// The data managers as ManagerStarter adds them, over the game-server stand-in.
public class DataTests : GameTest
{
	/// <summary>
	/// Tests serve the table archive under this file name, and DownloadAll only completes when a
	/// file of this name is served.
	/// </summary>
	const string ArchiveName = "94e7db005b06623191730de76392aa46";

	/// <summary>
	/// This is the server's root folder; files are served from its "1" subfolder, which matches the
	/// "1" passed to SetSourceAssetBundleURL.
	/// </summary>
	readonly string _serverData;
	readonly GameServer.Server _server;
	readonly GameObject _global;

	public DataTests()
	{
		_serverData = Path.Combine(DataPath, "server");
		// The "1" folder exists before the server starts, so Serve can write into it at any point
		// in a test.
		Directory.CreateDirectory(Path.Combine(_serverData, "1"));
		_server = new GameServer.Server(GameServer.Server.FreePort(), _serverData);
		_server.Start();
		// DB.Instance and MessageManager.Instance resolve to these components;
		// BootTablesAttachFromResources checks this for DB.
		_global = new GameObject("GlobalObject");
		_global.AddComponent<AssetBundleManager>();
		_global.AddComponent<DB>();
		_global.AddComponent<MessageManager>();
	}

	public override void Dispose()
	{
		// The server is stopped before base.Dispose deletes DataPath, which holds the server's
		// folder.
		_server.Dispose();
		base.Dispose();
	}

	void Serve(string name, byte[] bytes)
	{
		File.WriteAllBytes(Path.Combine(_serverData, "1", name), bytes);
	}

	// Frames until the condition holds; downloads finish on other threads, so this waits in real time too.
	static bool Run(Func<bool> condition)
	{
		var clock = Stopwatch.StartNew();
		while (!condition()) {
			// A timeout returns false so the caller's Assert.True fails instead of hanging; the
			// wait is measured in wall-clock time, not frames.
			if (clock.ElapsedMilliseconds > 5000) return false;
			EngineLoop.RunFrame();
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	Func<bool> Start(IEnumerator routine)
	{
		// The flag is set only when Wrap resumes after the routine; a routine that never ends
		// leaves it false, which DownloadErrorSavesNoArchive depends on.
		bool done = false;
		_global.GetComponent<DB>().StartCoroutine(Wrap(routine, () => done = true));
		return () => done;
	}

	/// <summary>
	/// Yielding the routine nests it, so end runs after the routine's last step and not before.
	/// </summary>
	static IEnumerator Wrap(IEnumerator routine, Action end)
	{
		yield return routine;
		end();
	}

	static byte[] Files()
	{
		// There are three rows in this order: uid 132660, uid 7, and uid 8 with a null bundle
		// name. GetData(1) therefore reads the uid 7 row by position, not by uid.
		return Tables.ResourceFilesTable((132660, "title", "bg.bytes"), (7, "messages", "SystemMessage"), (8, null, "日本語"));
	}

	[Fact]
	public void BootTablesAttachFromResources()
	{
		Assert.True(Run(() => DB.IsReady));
		Assert.Same(_global.GetComponent<DB>(), DB.Instance);
	}

	[Fact]
	public void TableAttachedFromBytesReadsBackByUid()
	{
		var files = DB.Instance.ResourceFiles;
		// An attach result of 0 means success.
		Assert.Equal(0, files.attach(Files()));

		Assert.Equal("title", files.get_assetBundleName(132660));
		Assert.Equal("bg.bytes", files[132660].fileName);
		Assert.Equal("SystemMessage", files.GetData(1).fileName);
		// The null bundle name given to the builder reads back as an empty string.
		Assert.Equal("", files.get_assetBundleName(8));
		Assert.Equal("日本語", files.get_fileName(8));

		Assert.False(files.HasUIDRecord(9));
		// The indexer does not throw for an unknown uid; it returns a row whose fileName is null,
		// while get_fileName throws.
		Assert.Null(files[9].fileName);
		Assert.Throws<KeyNotFoundException>(() => files.get_fileName(9));
	}

	[Fact]
	public void HeaderPastTheEndOfTheBytesIsRefused()
	{
		byte[] bytes = Files();
		// Truncating to 60 bytes cuts the rows off, so the header describes data past the end and
		// attach refuses it with -2.
		Array.Resize(ref bytes, 60);

		Assert.Equal(-2, new ResourceFiles_accessor().attach(bytes));
	}

	[Fact]
	public void DownloadAllSplitsTheArchiveAndLoadAttachesEveryTable()
	{
		// The archive is built with the manager's own Decrypt delegate, so DownloadAll can unpack
		// it into both tables.
		Serve(ArchiveName, Tables.Archive(AssetBundleManager.Decrypt, ("ResourceFiles", Files()), ("MessageGroup", Tables.MessageGroupTable((10, 7)))));
		AssetBundleManager.SetSourceAssetBundleURL(_server.Url, "1");
		Assert.True(Run(() => DB.IsReady));
		// DB is ready from built-in resources before anything has been downloaded.
		Assert.False(DB.Instance.IsDownloaded());

		Assert.True(Run(Start(DB.Instance.DownloadAll())));
		Assert.True(DB.Instance.IsDownloaded());
		// Load starts the attach again, so readiness is waited for a second time before reading
		// the tables.
		DB.Instance.Load(DB.ReadMode.DOWNLOAD);
		Assert.True(Run(() => DB.IsReady));

		Assert.Equal("SystemMessage", DB.Instance.ResourceFiles.get_fileName(7));
		// Row (10, 7) of the served MessageGroup table gives res_id 7 at index 0.
		Assert.Equal(7u, DB.Instance.MessageGroup.get_res_id(10, 0));
		// CharacterInfo is not in the archive, so after a download load it has no rows.
		Assert.Equal(0u, DB.Instance.CharacterInfo.GetSize());
	}

	[Fact]
	public void ArchiveEntriesNamedOutsideTheDataFolderAreSkipped()
	{
		var archive = Tables.Archive(AssetBundleManager.Decrypt, ("ResourceFiles", Files()));
		Serve(ArchiveName, Rename(archive, "../escaped"));
		AssetBundleManager.SetSourceAssetBundleURL(_server.Url, "1");

		// The download still completes even though its one entry is skipped.
		Assert.True(Run(Start(DB.Instance.DownloadAll())));
		Assert.False(File.Exists(Path.Combine(DataPath, "..", "escaped")));
	}

	// The archive with its single entry's name replaced.
	static byte[] Rename(byte[] archive, string name)
	{
		// The entry's data length is the int32 at offset 4. The first 8 + size bytes are kept, and
		// a 4-byte length with UTF-8 name bytes is appended in place of the old name. For
		// "../escaped" that adds the length 10 and then 10 bytes.
		int size = BitConverter.ToInt32(archive, 4);
		var w = new BinaryWriter(new MemoryStream());
		w.Write(archive, 0, 8 + size);
		byte[] n = System.Text.Encoding.UTF8.GetBytes(name);
		w.Write(n.Length);
		w.Write(n);
		return ((MemoryStream)w.BaseStream).ToArray();
	}

	[Fact]
	public void DownloadErrorSavesNoArchive()
	{
		AssetBundleManager.SetSourceAssetBundleURL(_server.Url, "1");

		Func<bool> done = Start(DB.Instance.DownloadAll());
		var clock = Stopwatch.StartNew();
		// Nothing is served, so this waits a fixed second and ignores Run's result; the download
		// has not finished and nothing has been saved.
		Run(() => clock.ElapsedMilliseconds > 1000);
		Assert.False(done());
		Assert.False(DB.Instance.IsDownloaded());
	}

	void MessageData()
	{
		// DB must be ready before these tables are attached over it.
		Assert.True(Run(() => DB.IsReady));
		// SystemMessage maps to resource 7 and Tips to resource 8. Both resources live in the
		// "messages" bundle, and Tips is sealed with Decrypt.
		DB.Instance.MessageGroup.attach(Tables.MessageGroupTable(((uint)MESSAGEGROUP.Defs.SystemMessage, 7), ((uint)MESSAGEGROUP.Defs.Tips, 8)));
		DB.Instance.ResourceFiles.attach(Tables.ResourceFilesTable((7, "messages", "SystemMessage"), (8, "messages", "Tips.enc")));
		// Message 1 covers every formatting tag, message 2 covers parameter edge cases, and
		// message 3 covers the player nickname.
		byte[] system = Tables.MessageFile(10,
			(1, Tables.Text("A", Tables.Tag((byte)Code.SIZE, (ushort)30), "B", Tables.Tag((byte)Code.SIZE_RETURN),
				Tables.Tag((byte)Code.COLOR, 0xFF0000FFu), "C", Tables.Tag((byte)Code.COLOR_RETURN), "\r",
				Tables.Tag((byte)Code.PARAM, (ushort)1), " ", Tables.Tag((byte)Code.PARAM_THOUSAND_SEP, (ushort)0))),
			(2, Tables.Text("[", Tables.Tag((byte)Code.PARAM, (ushort)5), Tables.Tag((byte)Code.PARAM, (ushort)1), "]")),
			(3, Tables.Text("Hi ", Tables.Tag((byte)Code.PLAYER_NICKNAME))));
		byte[] tips = Tables.MessageFile(190, (100, Tables.Text("tip")));
		Serve("messages", Tables.Bundle(("SystemMessage", system), ("Tips.enc", Tables.Seal(tips, AssetBundleManager.Decrypt))));
		AssetBundleManager.SetSourceAssetBundleURL(_server.Url, "1");
	}

	[Fact]
	public void MessageGroupsLoadThroughBundlesAndExpandTheirTags()
	{
		MessageData();
		var messages = MessageManager.Instance;
		messages.LoadGroup(MESSAGEGROUP.Defs.SystemMessage);
		messages.LoadGroup(MESSAGEGROUP.Defs.Tips);
		Assert.True(Run(() => messages.IsReadyGroup(MESSAGEGROUP.Defs.SystemMessage) && messages.IsReadyGroup(MESSAGEGROUP.Defs.Tips)));

		// Each tag expands in order: SIZE 30 gives "<size=30>", COLOR gives "<color=#FF0000FF>",
		// and "\r" becomes "\n". PARAM 1 takes the second argument "x", and PARAM_THOUSAND_SEP 0
		// takes the first argument 1234567 as "1,234,567", so parameter indexes count from 0.
		Assert.Equal("A<size=30>B</size><color=#FF0000FF>C</color>\nx 1,234,567", messages.GetMessage(1, 1234567, "x"));
		Assert.Equal("tip", messages.GetMessage(100));
		// Unknown ids, including 0, give an empty string.
		Assert.Equal("", messages.GetMessage(99));
		Assert.Equal("", messages.GetMessage(0));
	}

	[Fact]
	public void ParamTagsTakeTheirArguments()
	{
		MessageData();
		var messages = MessageManager.Instance;
		messages.LoadGroup(MESSAGEGROUP.Defs.SystemMessage);
		Assert.True(Run(() => messages.IsReadyGroup(MESSAGEGROUP.Defs.SystemMessage)));

		// PARAM 5 is beyond the two arguments and gives nothing, and the null argument at index 1
		// prints as "null".
		Assert.Equal("[null]", messages.GetMessage(2, 1, null));
		Assert.Equal("[]", messages.GetMessage(2));
		// The nickname tag reads PlayerStatus.current, which is only usable once this Data
		// component exists.
		_global.AddComponent<Tiger.Common.Data>();
		Tiger.OutGame.PlayerStatus.current.playerName.Value = "Nick";
		Assert.Equal("Hi Nick", messages.GetMessage(3));
	}

	[Fact]
	public void GroupStaysUntilEveryLoadIsUnloaded()
	{
		MessageData();
		var messages = MessageManager.Instance;
		messages.LoadGroup(MESSAGEGROUP.Defs.Tips);
		Assert.True(Run(() => messages.IsReadyGroup(MESSAGEGROUP.Defs.Tips)));
		// Loading a group that is already loaded returns null but still counts, so two unloads are
		// needed before its messages go.
		Assert.Null(messages.LoadGroup(MESSAGEGROUP.Defs.Tips));

		messages.UnloadGroup(MESSAGEGROUP.Defs.Tips);
		Assert.Equal("tip", messages.GetMessage(100));
		messages.UnloadGroup(MESSAGEGROUP.Defs.Tips);
		Assert.Equal("", messages.GetMessage(100));
	}

	[Fact]
	public void MissingBundleGivesNoAsset()
	{
		MessageData();
		DB.Instance.ResourceFiles.attach(Tables.ResourceFilesTable((5, "nothing", "x")));

		// Uid 5 is in the table, but its bundle is not served, so the load finishes with no asset.
		var op = AssetBundleManager.LoadAssetAsync(5, typeof(TextAsset));
		Assert.True(Run(op.IsDone));
		Assert.Null(op.GetAsset<TextAsset>());
		// Uid 6 is not in the table, so no operation is returned at all.
		Assert.Null(AssetBundleManager.LoadAssetAsync(6, typeof(TextAsset)));
	}

	[Fact]
	public void BundleStaysLoadedWhileAnyLoadStillUsesIt()
	{
		MessageData();
		// Resources 7 and 8 both come from the "messages" bundle, which is loaded once for both.
		var first = AssetBundleManager.LoadAssetAsync(7, typeof(TextAsset));
		var second = AssetBundleManager.LoadAssetAsync(8, typeof(TextAsset));
		Assert.True(Run(() => first.IsDone() && second.IsDone()));
		string error;

		// Unloading through one uid leaves the bundle in place while the other load still holds
		// it.
		AssetBundleManager.UnloadAssetBundle(7);
		Assert.NotNull(AssetBundleManager.GetLoadedAssetBundle("messages", out error));
		AssetBundleManager.UnloadAssetBundle(8);
		Assert.Null(AssetBundleManager.GetLoadedAssetBundle("messages", out error));
	}
}
