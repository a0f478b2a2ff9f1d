/*
 * Loads master data tables into accessor objects held by a MonoBehaviour singleton, and can unpack
 * a downloaded archive of table files. Load picks the tables whose ReadMode mask matches the
 * requested mode and starts one coroutine per table. It waits for all of them, then sets the
 * static IsReady flag and fires the registered load-end callbacks. Resource tables come from
 * TextAssets. Download tables are read from persistentDataPath under an encrypted file name, then
 * decrypted, inflated and passed to the table's attach delegate. DownloadAll fetches one packed
 * file and splits it into named files in the same persistentDataPath folder.
 */
using Message;
using Tiger.OutGame;

using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using System.IO;
using brivovio;
using Ionic.Zlib;

namespace DBaccessor {
/// <summary>
/// DB Singleton.
/// </summary>
public partial class DB : MonoBehaviour {
	

	/// <summary>
	/// Receives the raw, already decoded bytes of one table; Attach treats a return value of 0 as
	/// success and anything else as failure.
	/// </summary>
	public delegate int AttacthMethod(byte[] buffer);

	/// <summary>
	/// Pairs a table name with the delegate that parses its bytes, plus a bit mask of the ReadMode
	/// values under which the table is loaded.
	/// </summary>
	[Serializable]
	private struct ACCESSOR_DATA
	{
		private AttacthMethod	attachMethod;
		public string dbName;
		public int readModeMask;

		/// <summary>
		/// The resources flag decides the mask: true gives RESOURCES | DOWNLOAD = 3, so the table
		/// loads in both modes, while false gives DOWNLOAD = 2, so it loads only from the download
		/// folder.
		/// </summary>
		public ACCESSOR_DATA(AttacthMethod attachMethod, string dbName, bool resources)
		{
			this.attachMethod = attachMethod;
			this.dbName = dbName;
			if (resources) {
				readModeMask = ReadMode.RESOURCES | ReadMode.DOWNLOAD;			
			} else {
				readModeMask = ReadMode.DOWNLOAD;			
			}
		}

		public int Attacth(byte[] buffer)
		{
			// Runs the stored delegate on the caller's thread and returns its code; on a
			// default-constructed struct the delegate is null and the call throws.
			return attachMethod(buffer);
		}
	}

	/// <summary>
	/// Groups timing results for one read mode, keyed by the mode number rendered as text (mode 2
	/// becomes "2") so GetList can match entries by string.
	/// </summary>
	[Serializable]
	private struct RESULT_LIST
	{
		public string					readModeText;
		public List<RESULT_DATA>		list;

		public RESULT_LIST(int readMode)
		{
			readModeText = readMode.ToString();
			list = new List<RESULT_DATA>();
		}

		/// <summary>
		/// Copies of this struct share the same List instance, so a result added through a copy
		/// returned by GetList lands in the list stored in _successList or _failedList.
		/// </summary>
		public void Register(RESULT_DATA result)
		{
			list.Add(result);
		}
	}

	[Serializable]
	private struct RESULT_DATA
	{
		public string		dbName;
		public int			readMode;
		public float		time;
		public bool			success;
	}


	/// <summary>
	/// Gets the Instance.
	/// </summary>
	public static DB Instance{ get; private set; }

	/// <summary>
	/// ロードの種別
	/// </summary>
	public struct ReadMode {
		/// <summary>
		/// The values are bit flags. ACCESSOR_DATA ORs them into readModeMask, and LoadAccessor
		/// tests them with &amp;, so each constant must stay a distinct power of two.
		/// </summary>
		public const int RESOURCES = 1;
		public const int DOWNLOAD = 2;
	}
	/// <summary>
	/// Gets a value indicating whether this <see cref="DBaccessor.DB"/> is ready.
	/// </summary>
	/// <value><c>true</c> if is ready; otherwise, <c>false</c>.</value>
	public static bool IsReady { get; private set; }


	/// <summary>
	/// アセットバンドル名
	/// </summary>
	private const string AssetBundleName = "secret_table";

	/// <summary>
	/// ロード完了時に呼ばれるイベント
	/// </summary>
	Action _loadEndEvent;

	/// <summary>
	/// Shown in the inspector; it measures seconds of unscaled time from startup until IsReady
	/// first turns true, and keeps adding while a later Load runs, because Load does not reset it.
	/// </summary>
	[SerializeField]
	private float _totalTimeCount; //合計時間

	/// <summary>
	/// Holds the return code of the most recent attach call; it is shared by all load coroutines,
	/// so Attach writes and reads it within one step with no yield in between.
	/// </summary>
	private int _result;

	/// <summary>
	/// Used as the file name both for the download URL and for the local copy in
	/// persistentDataPath, which is why IsDownloaded and DownloadAll build their paths from the
	/// same value.
	/// </summary>
	private string _encrypt = "94e7db005b06623191730de76392aa46";//暗号化された中身のマスタファイル名

	/// <summary>
	/// Filled by GetList with one RESULT_LIST per read mode, one list for successful loads and one
	/// for failed loads, and serialized so the entries are visible in the inspector.
	/// </summary>
	[SerializeField]
	List<RESULT_LIST>	_successList = new List<RESULT_LIST>();
	[SerializeField]
	List<RESULT_LIST>	_failedList  = new List<RESULT_LIST>();

	/// <summary>
	/// Awakes this instance.
	/// </summary>
	void Awake ()
	{
		// Keeps the first instance as the singleton; a later duplicate removes only this
		// component, and its GameObject stays alive.
		if( Instance != null )
		{
			Destroy(this);
			return;
		}

		// The RESOURCES pass loads only entries whose mask includes bit 1, and in
		// AccessorDataArray those are MessageGroup and ResourceFiles.
		int readMode = ReadMode.RESOURCES;
		Load(readMode);

		// Instance is assigned after Load has started the coroutine, so any code reached before
		// the coroutine's first yield still sees Instance as null.
		Instance = this;
	}

	public static bool ValidationCheck(bool redmine)
    {
		bool ret = false;
		return ret;
    }

    /// <summary>
    /// TsにバインドするためGetterを用意
    /// </summary>
    public static string[] TableNamesArray
    {
        // Returns the shared static array itself rather than a copy, so a caller that writes to an
        // element changes it for every later reader; it holds the same names, in the same order,
        // as the dbName values in AccessorDataArray.
        get{ return TableNames; }
    }

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		// Once the load has finished, the timer stops growing; IsReady is static, so a new Load
		// that clears it restarts the counting.
		if( IsReady ) return;


		// Uses unscaled delta time so that pausing via Time.timeScale does not hide load time.
		_totalTimeCount += Time.unscaledDeltaTime;
	}

	/// <summary>
	/// Loads this instance.
	/// </summary>
	IEnumerator LoadAccessor (int mode)
	{
		// Keeps entries whose mask shares a bit with mode. With mode 2, every entry passes (masks
		// 2 and 3). With mode 1, only mask-3 entries pass.
		var dataArray = Array.FindAll(AccessorDataArray, match => ((match.readModeMask & mode) != 0));

		//読み込みとダウンロードを実施
		List<Coroutine> operations = new List<Coroutine>();
		for (int i = 0; i < dataArray.Length; ++i) {
			var data = dataArray[i];
			// Only the two single-bit modes start any work; a combined value such as 3 matches no
			// case, so nothing is started and IsReady turns true at once.
			switch (mode) {
				case ReadMode.RESOURCES:
					operations.Add (StartCoroutine (LoadResources (data)));
					break;
				case ReadMode.DOWNLOAD:
					operations.Add (StartCoroutine (LoadDownload (data)));
					break;
			}
		}

		// All coroutines were already started above, so they run side by side and this only waits
		// until every one of them has ended.
		yield return Wait(operations);

		// IsReady is set and the callbacks are invoked even if individual tables failed or were
		// skipped; the outcome per table is passed only to Register.
		IsReady = true;
		if (_loadEndEvent != null) {
			_loadEndEvent ();
		}
	}

	IEnumerator Wait(List<Coroutine> operations)
	{
		// Yielding each started Coroutine in list order finishes after the slowest one ends; the
		// order of the waits does not change the order in which tables attach.
		foreach (var op in operations) {
			yield return op;
		}
	}

	IEnumerator Attach(ACCESSOR_DATA data, byte[] buffer, float  start )
	{

		try {
			// The attach delegate runs synchronously inside the first step of this enumerator,
			// which is why Attach runs when the caller's coroutine reaches yield return
			// Attach(...).
			_result = data.Attacth(buffer);
		} catch (Exception e) {
			// A throwing parser is recorded as a failure with its elapsed time and then rethrown,
			// so the exception still stops the enclosing load coroutine for this table.
			Register(data, false, Time.realtimeSinceStartup - start );
			throw e;
		}

		// Success means the delegate returned exactly 0. The time passed covers the whole span
		// since the caller captured start, including reading and decoding.
		Register(data, (_result == 0), Time.realtimeSinceStartup - start );
		// Yields one frame after the attach so that the nested enumerator ends on a yield.
		yield return null;
	}

	/// ＤＢファイルをReadし、AttachMethodを実行します。
	IEnumerator LoadResources(ACCESSOR_DATA data )
	{
		// Captured before loading so that the time registered in Attach includes the Resources
		// read as well as the parse.
		float start = Time.realtimeSinceStartup;

		// The table must exist under Resources as a TextAsset named exactly dbName; otherwise the
		// as-cast gives null and reading bytes throws before Attach is reached.
		var binData = Resources.Load(data.dbName) as TextAsset;
		var buffer = binData.bytes;

		yield return Attach(data, buffer, start  );
	}

	IEnumerator LoadDownload(ACCESSOR_DATA data  )
	{
		// Captured before any file access so that the registered time covers the encryption of the
		// name, reading, decryption, inflation and the parse.
		float start = Time.realtimeSinceStartup;

		//ファイル名を暗号化
		string encrypt = AssetBundleManager.Decrypt.Transform(data.dbName, TBCryptoAES.Mode.Encrypt);

		//ダウンロードフォルダからReadして、Unzipして、Attachする。
		string path = Path.Combine(Application.persistentDataPath, encrypt);
		// A table whose file is not in persistentDataPath is skipped quietly: the coroutine ends
		// without calling the attach delegate or Register, so the load still counts it as
		// finished.
		var fi = new FileInfo(path);
		if (fi.Exists == false) {
			yield break;
		}

		//対象ファイルを読み込んでからパース。
		byte[] src = File.ReadAllBytes(path);
		// The whole file is decrypted in memory first; only then is the result treated as raw
		// deflate data, so the compression step sits inside the encryption.
		byte[] decrypt = AssetBundleManager.Decrypt.Transform(src, TBCryptoAES.Mode.Decrypt);
		MemoryStream ims = new MemoryStream(decrypt);

		MemoryStream oms = new MemoryStream();
		// Inflates in 1024-byte chunks into a growing MemoryStream, because the decompressed size
		// is not stored up front.
		using (DeflateStream s = new DeflateStream(ims, CompressionMode.Decompress)) {
			byte[] working = new byte[1024];
			while (true) {
				// Read returns 0 only at the end of the compressed data, which ends the loop; a
				// shorter read before that is simply written and followed by another read.
				int n = s.Read(working, 0, working.Length);
				if (n == 0) break;
				oms.Write(working, 0, n);
			}
			s.Close ();
		}

		//大体yieldするタイミングが必要なので区切る
		byte[] decomp = oms.ToArray ();
		oms.Close ();
		ims.Close ();
		// The original start time is passed through so that the registered time covers the whole
		// download-folder path, not just the parse.
		yield return Attach(data, decomp, start);
	}

	/// <summary>
	/// ダウンロードフォルダにDBのファイルがあるか
	/// </summary>
	public bool IsDownloaded()
	{
		// Checks only that the packed archive from DownloadAll exists; it does not check the
		// individual table files that LoadDownload reads.
		string path = Path.Combine (Application.persistentDataPath, _encrypt);
		return File.Exists (path);
	}

	/// <summary>
	/// ダウンロード・解凍・書き込みを行うPublicメソッド
	/// </summary>
	public IEnumerator DownloadAll()
	{

		// The remote name and the local name are the same _encrypt value, so the archive is stored
		// under the name IsDownloaded looks for.
		string url = Path.Combine(AssetBundleManager.BaseDownloadingURL, _encrypt);
		string path = Path.Combine(Application.persistentDataPath, _encrypt);
		var op = new DownloadFromUnityWebOperationSave (_encrypt, url, path, false);

		// Update is polled once per frame and returns true while the transfer is still in
		// progress; the loop ends when it reports completion or an error.
		while(op.Update())
		{
			yield return null;
		}

		// On a download error the coroutine never reaches the unpack step and does not return.
		if(op.exception != null)
		{
			// Each time the alert is closed it is shown again, so the user stays on this dialog
			// for as long as the coroutine runs.
			while(true)
			{
				// Clears the blocking object before each alert, presumably so that the dialog can
				// receive input.
				GameControl.SetBlockObject(null);
				var dlg = HeaderControl.ShowAlertDialog( 
					MessageManager.Instance.GetMessage(16711u), 
					MessageManager.Instance.GetMessage(15035u), 
					"OK" );

				// Waits for the dialog to close, then one more frame, before the loop shows it
				// again.
				yield return dlg.WaitOnClose();
				yield return null;
			}
		}
		//完了したら、AssetBundleから固めたものを読み込んで、解凍して、個別ファイルにする
		FileStream	fs = new FileStream (path, FileMode.Open, FileAccess.Read);
		// BinaryReader reads little-endian Int32 values. The archive layout is: a count N, then N
		// file sizes, then N file bodies, then N name lengths, then N UTF-8 names.
		BinaryReader	br = new BinaryReader (fs);
		// For example, N = 2 with sizes 10 and 20 means the next 20 header bytes hold four Int32
		// values, then 10 and 20 body bytes follow, then the two name lengths and the two names.
		int size = br.ReadInt32 ();
		List<int>	file_size = new List<int> ();
		for (int i = 0; i < size; ++i) {
			file_size.Add (br.ReadInt32 ());
		}
		List<byte[]>	file = new List<byte[]> ();
		for (int i = 0; i < size; ++i) {
			// ReadBytes returns fewer bytes than requested only when the stream ends early, so a
			// truncated archive gives short arrays here rather than an exception.
			file.Add (br.ReadBytes (file_size [i]));
		}
		List<int>	name_size = new List<int> ();
		for (int i = 0; i < size; ++i) {
			name_size.Add (br.ReadInt32 ());
		}
		List<byte[]>	name = new List<byte[]> ();
		for (int i = 0; i < size; ++i) {
			name.Add (br.ReadBytes (name_size [i]));
		}
		// Every entry is held in memory before anything is written, so the archive file is closed
		// before the split files are created.
		br.Close ();
		fs.Close ();
		// Resolves the folder to an absolute path that ends in exactly one separator. Then a
		// folder such as /data/app does not falsely match a sibling such as /data/app2 in the
		// prefix check below.
		string	baseDir = Path.GetFullPath (Application.persistentDataPath).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
		for (int i = 0; i < size; ++i) {
			string	n = Encoding.UTF8.GetString (name [i]);
			// GetFullPath collapses segments such as "..", so a name like "../x" resolves outside
			// baseDir and fails the StartsWith test.
			string	newPath = Path.GetFullPath (Path.Combine (baseDir, n));
			if (!newPath.StartsWith (baseDir, StringComparison.Ordinal)) {
				// Entries whose resolved path leaves the persistent data folder are skipped
				// without being written and without an error.
				continue;
			}
			// FileMode.Create overwrites any existing file of that name, so a second DownloadAll
			// replaces the earlier split files.
			fs = new FileStream (newPath, FileMode.Create, FileAccess.Write);
			// Writes file_size[i] bytes from the body read above; both values come from the same
			// header entry.
			fs.Write (file [i], 0, file_size [i]);
			fs.Close ();
		}
	}

	void Register(ACCESSOR_DATA data, bool success, float time)
	{
	}

	/// <summary>
	/// Finds the RESULT_LIST for a read mode in the success list or the failure list by comparing
	/// the mode's text. If none exists, it appends a new one and returns it, so each mode has at
	/// most one entry per list.
	/// </summary>
	private RESULT_LIST  GetList(int readMode, bool success)
	{
		string search = readMode.ToString();
		List<RESULT_LIST>	list = (success) ? _successList : _failedList;

		foreach (var result in list) {
			if (result.readModeText == search) {
				return result;
			}
		}
		// The new struct is added and then returned by value. Both copies share one List, so
		// results registered through the returned copy appear in the stored entry.
		RESULT_LIST res = new RESULT_LIST(readMode);
		list.Add (res);
		return res;
	}



	/// <summary>
	/// Load the specified mode.
	/// </summary>
	/// <param name="mode">Mode.</param>
	public Coroutine  Load( int mode)
	{
		// Clears the static flag before starting, so callers polling IsReady wait for this load
		// even if an earlier one had finished.
		IsReady = false;
		// The returned Coroutine lets a caller yield on it and resume once LoadAccessor has set
		// IsReady and run the callbacks.
		return StartCoroutine( LoadAccessor(mode) );
	}

	/// <summary>
	/// ロード完了後に、コールバックで呼んでもらうメソッドを登録する
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void AddLoadEndCallback(Action callback)
	{
		// Callbacks are combined into one multicast delegate and run in the order added. They fire
		// at the end of every Load, including later ones, until they are removed.
		_loadEndEvent += callback;
	}

	/// <summary>
	/// AddLoadEndCallbackで登録したメソッドを登録から削除する。
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void RemoveLoadEndCallback(Action callback)
	{
		// Removing a callback that was never added, or was already removed, leaves the delegate
		// unchanged.
		_loadEndEvent -= callback;
	}


	/// <summary>
	/// アクセサ群の配列
	/// </summary>
	private ACCESSOR_DATA[] AccessorDataArray {
		// Builds a new array and new lambdas on every read. LoadAccessor reads it once per Load,
		// and FindAll copies the matching entries.
		get {
			// Inside DB, each name such as AttributeType resolves to the public accessor field of
			// that name declared below, so each lambda parses its bytes into that field's object.
			// The string is the Resources asset name and the source of the encrypted download file
			// name.
			return new ACCESSOR_DATA[] {
new ACCESSOR_DATA((buffer) => AttributeType.attach(buffer), "AttributeType", false),
new ACCESSOR_DATA((buffer) => BGImage.attach(buffer), "BGImage", false),
new ACCESSOR_DATA((buffer) => BadStatusEffectDef.attach(buffer), "BadStatusEffectDef", false),
new ACCESSOR_DATA((buffer) => BattleAI.attach(buffer), "BattleAI", false),
new ACCESSOR_DATA((buffer) => BattleAIRoutine.attach(buffer), "BattleAIRoutine", false),
new ACCESSOR_DATA((buffer) => BattleActionDef.attach(buffer), "BattleActionDef", false),
new ACCESSOR_DATA((buffer) => BattleActionParam.attach(buffer), "BattleActionParam", false),
new ACCESSOR_DATA((buffer) => BattleBackGroundCommon.attach(buffer), "BattleBackGroundCommon", false),
new ACCESSOR_DATA((buffer) => BattleBackGroundParam.attach(buffer), "BattleBackGroundParam", false),
new ACCESSOR_DATA((buffer) => BattleChallengeId.attach(buffer), "BattleChallengeId", false),
new ACCESSOR_DATA((buffer) => BattleCharTalk.attach(buffer), "BattleCharTalk", false),
new ACCESSOR_DATA((buffer) => BattleCharTalkCategory.attach(buffer), "BattleCharTalkCategory", false),
new ACCESSOR_DATA((buffer) => BattleCharTalkCategoryType.attach(buffer), "BattleCharTalkCategoryType", false),
new ACCESSOR_DATA((buffer) => BattleCharTalkData.attach(buffer), "BattleCharTalkData", false),
new ACCESSOR_DATA((buffer) => BattleDropRivalParam.attach(buffer), "BattleDropRivalParam", false),
new ACCESSOR_DATA((buffer) => BattleDropStageParam.attach(buffer), "BattleDropStageParam", false),
new ACCESSOR_DATA((buffer) => BattleDropType.attach(buffer), "BattleDropType", false),
new ACCESSOR_DATA((buffer) => BattleExtraAttackResource.attach(buffer), "BattleExtraAttackResource", false),
new ACCESSOR_DATA((buffer) => BattlePassengerBonus.attach(buffer), "BattlePassengerBonus", false),
new ACCESSOR_DATA((buffer) => BattlePassiveSkill.attach(buffer), "BattlePassiveSkill", false),
new ACCESSOR_DATA((buffer) => BattleReactionColor.attach(buffer), "BattleReactionColor", false),
new ACCESSOR_DATA((buffer) => BattleReactionUISettings.attach(buffer), "BattleReactionUISettings", false),
new ACCESSOR_DATA((buffer) => BattleRivalParam.attach(buffer), "BattleRivalParam", false),
new ACCESSOR_DATA((buffer) => BattleRivalTalk.attach(buffer), "BattleRivalTalk", false),
new ACCESSOR_DATA((buffer) => BattleRivalTalkData.attach(buffer), "BattleRivalTalkData", false),
new ACCESSOR_DATA((buffer) => BattleSkillDef.attach(buffer), "BattleSkillDef", false),
new ACCESSOR_DATA((buffer) => BattleStageParam.attach(buffer), "BattleStageParam", false),
new ACCESSOR_DATA((buffer) => BattleTargetDef.attach(buffer), "BattleTargetDef", false),
new ACCESSOR_DATA((buffer) => BattleWaveParam.attach(buffer), "BattleWaveParam", false),
new ACCESSOR_DATA((buffer) => BattleWaveParamOption.attach(buffer), "BattleWaveParamOption", false),
new ACCESSOR_DATA((buffer) => BocoAccessory.attach(buffer), "BocoAccessory", false),
new ACCESSOR_DATA((buffer) => BocoInfo.attach(buffer), "BocoInfo", false),
new ACCESSOR_DATA((buffer) => CardEvolution.attach(buffer), "CardEvolution", false),
new ACCESSOR_DATA((buffer) => CardExpTable.attach(buffer), "CardExpTable", false),
new ACCESSOR_DATA((buffer) => CardInfo.attach(buffer), "CardInfo", false),
new ACCESSOR_DATA((buffer) => CardRarityDef.attach(buffer), "CardRarityDef", false),
new ACCESSOR_DATA((buffer) => CardRoleDef.attach(buffer), "CardRoleDef", false),
new ACCESSOR_DATA((buffer) => CardSkillDef.attach(buffer), "CardSkillDef", false),
new ACCESSOR_DATA((buffer) => CardSkillTitleDef.attach(buffer), "CardSkillTitleDef", false),
new ACCESSOR_DATA((buffer) => ChallengeInfo.attach(buffer), "ChallengeInfo", false),
new ACCESSOR_DATA((buffer) => ChapterInfo.attach(buffer), "ChapterInfo", false),
new ACCESSOR_DATA((buffer) => CharacterAnimatorTrigger.attach(buffer), "CharacterAnimatorTrigger", false),
new ACCESSOR_DATA((buffer) => CharacterCompatibility.attach(buffer), "CharacterCompatibility", false),
new ACCESSOR_DATA((buffer) => CharacterExpTable.attach(buffer), "CharacterExpTable", false),
new ACCESSOR_DATA((buffer) => CharacterInfo.attach(buffer), "CharacterInfo", false),
new ACCESSOR_DATA((buffer) => CharacterIntroductionInfo.attach(buffer), "CharacterIntroductionInfo", false),
new ACCESSOR_DATA((buffer) => CharacterReaction.attach(buffer), "CharacterReaction", false),
new ACCESSOR_DATA((buffer) => CharacterRow.attach(buffer), "CharacterRow", false),
new ACCESSOR_DATA((buffer) => ClubApprovalType.attach(buffer), "ClubApprovalType", false),
new ACCESSOR_DATA((buffer) => ClubMarkInfo.attach(buffer), "ClubMarkInfo", false),
new ACCESSOR_DATA((buffer) => ClubPolicyInfo.attach(buffer), "ClubPolicyInfo", false),
new ACCESSOR_DATA((buffer) => ClubRankReward.attach(buffer), "ClubRankReward", false),
new ACCESSOR_DATA((buffer) => CommonKeyValue.attach(buffer), "CommonKeyValue", false),
new ACCESSOR_DATA((buffer) => CostumeBody.attach(buffer), "CostumeBody", false),
new ACCESSOR_DATA((buffer) => CostumeHair.attach(buffer), "CostumeHair", false),
new ACCESSOR_DATA((buffer) => DegreeInfo.attach(buffer), "DegreeInfo", false),
new ACCESSOR_DATA((buffer) => EffectList.attach(buffer), "EffectList", false),
new ACCESSOR_DATA((buffer) => EventChapterInfo.attach(buffer), "EventChapterInfo", false),
new ACCESSOR_DATA((buffer) => EventMultiInfo.attach(buffer), "EventMultiInfo", false),
new ACCESSOR_DATA((buffer) => FeaturesReleaseTutorialInfo.attach(buffer), "FeaturesReleaseTutorialInfo", false),
new ACCESSOR_DATA((buffer) => FormationInfo.attach(buffer), "FormationInfo", false),
new ACCESSOR_DATA((buffer) => FriendType.attach(buffer), "FriendType", false),
new ACCESSOR_DATA((buffer) => GashaLimitType.attach(buffer), "GashaLimitType", false),
new ACCESSOR_DATA((buffer) => ItemGroup.attach(buffer), "ItemGroup", false),
new ACCESSOR_DATA((buffer) => ItemInfo.attach(buffer), "ItemInfo", false),
new ACCESSOR_DATA((buffer) => ItemListUI.attach(buffer), "ItemListUI", false),
new ACCESSOR_DATA((buffer) => ItemNavi.attach(buffer), "ItemNavi", false),
new ACCESSOR_DATA((buffer) => ItemTypeDef.attach(buffer), "ItemTypeDef", false),
new ACCESSOR_DATA((buffer) => MessageGroup.attach(buffer), "MessageGroup", true),
new ACCESSOR_DATA((buffer) => MissionClearType.attach(buffer), "MissionClearType", false),
new ACCESSOR_DATA((buffer) => MissionInfo.attach(buffer), "MissionInfo", false),
new ACCESSOR_DATA((buffer) => MissionTabType.attach(buffer), "MissionTabType", false),
new ACCESSOR_DATA((buffer) => MissionTryButtonType.attach(buffer), "MissionTryButtonType", false),
new ACCESSOR_DATA((buffer) => MultiRoomPolicyType.attach(buffer), "MultiRoomPolicyType", false),
new ACCESSOR_DATA((buffer) => PlayerExpTable.attach(buffer), "PlayerExpTable", false),
new ACCESSOR_DATA((buffer) => PresentCategory.attach(buffer), "PresentCategory", false),
new ACCESSOR_DATA((buffer) => PvPBattleStageLottery.attach(buffer), "PvPBattleStageLottery", false),
new ACCESSOR_DATA((buffer) => PvPInfo.attach(buffer), "PvPInfo", false),
new ACCESSOR_DATA((buffer) => PvPLeague.attach(buffer), "PvPLeague", false),
new ACCESSOR_DATA((buffer) => PvPLeagueResultType.attach(buffer), "PvPLeagueResultType", false),
new ACCESSOR_DATA((buffer) => RaidBossBase.attach(buffer), "RaidBossBase", false),
new ACCESSOR_DATA((buffer) => RaidBossRankingReward.attach(buffer), "RaidBossRankingReward", false),
new ACCESSOR_DATA((buffer) => RaidBossRankingRewardGroup.attach(buffer), "RaidBossRankingRewardGroup", false),
new ACCESSOR_DATA((buffer) => ResetSchedule.attach(buffer), "ResetSchedule", false),
new ACCESSOR_DATA((buffer) => ResourceDownload.attach(buffer), "ResourceDownload", false),
new ACCESSOR_DATA((buffer) => ResourceDownloadTutorial.attach(buffer), "ResourceDownloadTutorial", false),
new ACCESSOR_DATA((buffer) => ResourceFiles.attach(buffer), "ResourceFiles", true),
new ACCESSOR_DATA((buffer) => RewardInfo.attach(buffer), "RewardInfo", false),
new ACCESSOR_DATA((buffer) => SDCharacterPickUpInfo.attach(buffer), "SDCharacterPickUpInfo", false),
new ACCESSOR_DATA((buffer) => SDCharacterTouchPlaceInfo.attach(buffer), "SDCharacterTouchPlaceInfo", false),
new ACCESSOR_DATA((buffer) => SchoolDef.attach(buffer), "SchoolDef", false),
new ACCESSOR_DATA((buffer) => SkillItemParam.attach(buffer), "SkillItemParam", false),
new ACCESSOR_DATA((buffer) => SkillItemType.attach(buffer), "SkillItemType", false),
new ACCESSOR_DATA((buffer) => SoundBGM.attach(buffer), "SoundBGM", false),
new ACCESSOR_DATA((buffer) => SoundGroup.attach(buffer), "SoundGroup", false),
new ACCESSOR_DATA((buffer) => SoundSE.attach(buffer), "SoundSE", false),
new ACCESSOR_DATA((buffer) => SoundVoice.attach(buffer), "SoundVoice", false),
new ACCESSOR_DATA((buffer) => StageBackGroundParam.attach(buffer), "StageBackGroundParam", false),
new ACCESSOR_DATA((buffer) => StageDifficultyType.attach(buffer), "StageDifficultyType", false),
new ACCESSOR_DATA((buffer) => StageInfo.attach(buffer), "StageInfo", false),
new ACCESSOR_DATA((buffer) => StampInfo.attach(buffer), "StampInfo", false),
new ACCESSOR_DATA((buffer) => Talk3DScriptInfo.attach(buffer), "Talk3DScriptInfo", false),
new ACCESSOR_DATA((buffer) => TalkDef.attach(buffer), "TalkDef", false),
new ACCESSOR_DATA((buffer) => TalkHome3DInfo.attach(buffer), "TalkHome3DInfo", false),
new ACCESSOR_DATA((buffer) => TalkHomeInfo.attach(buffer), "TalkHomeInfo", false),
new ACCESSOR_DATA((buffer) => TalkInfo.attach(buffer), "TalkInfo", false),
new ACCESSOR_DATA((buffer) => TalkScriptInfo.attach(buffer), "TalkScriptInfo", false),
new ACCESSOR_DATA((buffer) => TankAnimationDrivenEffect.attach(buffer), "TankAnimationDrivenEffect", false),
new ACCESSOR_DATA((buffer) => TankCommonEffect.attach(buffer), "TankCommonEffect", false),
new ACCESSOR_DATA((buffer) => TankEvent.attach(buffer), "TankEvent", false),
new ACCESSOR_DATA((buffer) => TankInfo.attach(buffer), "TankInfo", false),
new ACCESSOR_DATA((buffer) => TankLocator.attach(buffer), "TankLocator", false),
new ACCESSOR_DATA((buffer) => TankPart.attach(buffer), "TankPart", false),
new ACCESSOR_DATA((buffer) => TankUpgrade.attach(buffer), "TankUpgrade", false),
new ACCESSOR_DATA((buffer) => TankWeightType.attach(buffer), "TankWeightType", false),
new ACCESSOR_DATA((buffer) => TeamDef.attach(buffer), "TeamDef", false),
new ACCESSOR_DATA((buffer) => TipsFullScreen.attach(buffer), "TipsFullScreen", false),
new ACCESSOR_DATA((buffer) => TipsInfo.attach(buffer), "TipsInfo", false),
new ACCESSOR_DATA((buffer) => TravelInfo.attach(buffer), "TravelInfo", false),
new ACCESSOR_DATA((buffer) => TutorialFriendTeam.attach(buffer), "TutorialFriendTeam", false),
new ACCESSOR_DATA((buffer) => TutorialProgress.attach(buffer), "TutorialProgress", false),
new ACCESSOR_DATA((buffer) => ValueVariantDef.attach(buffer), "ValueVariantDef", false),
			};
		}
	}	

	/// <summary>
	/// テーブル名の配列
	/// と、Tbファイルの配列
	/// </summary>
	static readonly string[] TableNames = new string[] { "AttributeType", "BGImage", "BadStatusEffectDef", "BattleAI", "BattleAIRoutine", "BattleActionDef", "BattleActionParam", "BattleBackGroundCommon", "BattleBackGroundParam", "BattleChallengeId", "BattleCharTalk", "BattleCharTalkCategory", "BattleCharTalkCategoryType", "BattleCharTalkData", "BattleDropRivalParam", "BattleDropStageParam", "BattleDropType", "BattleExtraAttackResource", "BattlePassengerBonus", "BattlePassiveSkill", "BattleReactionColor", "BattleReactionUISettings", "BattleRivalParam", "BattleRivalTalk", "BattleRivalTalkData", "BattleSkillDef", "BattleStageParam", "BattleTargetDef", "BattleWaveParam", "BattleWaveParamOption", "BocoAccessory", "BocoInfo", "CardEvolution", "CardExpTable", "CardInfo", "CardRarityDef", "CardRoleDef", "CardSkillDef", "CardSkillTitleDef", "ChallengeInfo", "ChapterInfo", "CharacterAnimatorTrigger", "CharacterCompatibility", "CharacterExpTable", "CharacterInfo", "CharacterIntroductionInfo", "CharacterReaction", "CharacterRow", "ClubApprovalType", "ClubMarkInfo", "ClubPolicyInfo", "ClubRankReward", "CommonKeyValue", "CostumeBody", "CostumeHair", "DegreeInfo", "EffectList", "EventChapterInfo", "EventMultiInfo", "FeaturesReleaseTutorialInfo", "FormationInfo", "FriendType", "GashaLimitType", "ItemGroup", "ItemInfo", "ItemListUI", "ItemNavi", "ItemTypeDef", "MessageGroup", "MissionClearType", "MissionInfo", "MissionTabType", "MissionTryButtonType", "MultiRoomPolicyType", "PlayerExpTable", "PresentCategory", "PvPBattleStageLottery", "PvPInfo", "PvPLeague", "PvPLeagueResultType", "RaidBossBase", "RaidBossRankingReward", "RaidBossRankingRewardGroup", "ResetSchedule", "ResourceDownload", "ResourceDownloadTutorial", "ResourceFiles", "RewardInfo", "SDCharacterPickUpInfo", "SDCharacterTouchPlaceInfo", "SchoolDef", "SkillItemParam", "SkillItemType", "SoundBGM", "SoundGroup", "SoundSE", "SoundVoice", "StageBackGroundParam", "StageDifficultyType", "StageInfo", "StampInfo", "Talk3DScriptInfo", "TalkDef", "TalkHome3DInfo", "TalkHomeInfo", "TalkInfo", "TalkScriptInfo", "TankAnimationDrivenEffect", "TankCommonEffect", "TankEvent", "TankInfo", "TankLocator", "TankPart", "TankUpgrade", "TankWeightType", "TeamDef", "TipsFullScreen", "TipsInfo", "TravelInfo", "TutorialFriendTeam", "TutorialProgress", "ValueVariantDef" };
	

	/// <summary>
	/// Each accessor is created with the component and starts with no table data. It receives its
	/// content only when the matching AccessorDataArray entry is attached during a Load.
	/// </summary>
	public AttributeType_accessor AttributeType = new AttributeType_accessor();
	public BGImage_accessor BGImage = new BGImage_accessor();
	public BadStatusEffectDef_accessor BadStatusEffectDef = new BadStatusEffectDef_accessor();
	public BattleAI_accessor BattleAI = new BattleAI_accessor();
	public BattleAIRoutine_accessor BattleAIRoutine = new BattleAIRoutine_accessor();
	public BattleActionDef_accessor BattleActionDef = new BattleActionDef_accessor();
	public BattleActionParam_accessor BattleActionParam = new BattleActionParam_accessor();
	public BattleBackGroundCommon_accessor BattleBackGroundCommon = new BattleBackGroundCommon_accessor();
	public BattleBackGroundParam_accessor BattleBackGroundParam = new BattleBackGroundParam_accessor();
	public BattleChallengeId_accessor BattleChallengeId = new BattleChallengeId_accessor();
	public BattleCharTalk_accessor BattleCharTalk = new BattleCharTalk_accessor();
	public BattleCharTalkCategory_accessor BattleCharTalkCategory = new BattleCharTalkCategory_accessor();
	public BattleCharTalkCategoryType_accessor BattleCharTalkCategoryType = new BattleCharTalkCategoryType_accessor();
	public BattleCharTalkData_accessor BattleCharTalkData = new BattleCharTalkData_accessor();
	public BattleDropRivalParam_accessor BattleDropRivalParam = new BattleDropRivalParam_accessor();
	public BattleDropStageParam_accessor BattleDropStageParam = new BattleDropStageParam_accessor();
	public BattleDropType_accessor BattleDropType = new BattleDropType_accessor();
	public BattleExtraAttackResource_accessor BattleExtraAttackResource = new BattleExtraAttackResource_accessor();
	public BattlePassengerBonus_accessor BattlePassengerBonus = new BattlePassengerBonus_accessor();
	public BattlePassiveSkill_accessor BattlePassiveSkill = new BattlePassiveSkill_accessor();
	public BattleReactionColor_accessor BattleReactionColor = new BattleReactionColor_accessor();
	public BattleReactionUISettings_accessor BattleReactionUISettings = new BattleReactionUISettings_accessor();
	public BattleRivalParam_accessor BattleRivalParam = new BattleRivalParam_accessor();
	public BattleRivalTalk_accessor BattleRivalTalk = new BattleRivalTalk_accessor();
	public BattleRivalTalkData_accessor BattleRivalTalkData = new BattleRivalTalkData_accessor();
	public BattleSkillDef_accessor BattleSkillDef = new BattleSkillDef_accessor();
	public BattleStageParam_accessor BattleStageParam = new BattleStageParam_accessor();
	public BattleTargetDef_accessor BattleTargetDef = new BattleTargetDef_accessor();
	public BattleWaveParam_accessor BattleWaveParam = new BattleWaveParam_accessor();
	public BattleWaveParamOption_accessor BattleWaveParamOption = new BattleWaveParamOption_accessor();
	public BocoAccessory_accessor BocoAccessory = new BocoAccessory_accessor();
	public BocoInfo_accessor BocoInfo = new BocoInfo_accessor();
	public CardEvolution_accessor CardEvolution = new CardEvolution_accessor();
	public CardExpTable_accessor CardExpTable = new CardExpTable_accessor();
	public CardInfo_accessor CardInfo = new CardInfo_accessor();
	public CardRarityDef_accessor CardRarityDef = new CardRarityDef_accessor();
	public CardRoleDef_accessor CardRoleDef = new CardRoleDef_accessor();
	public CardSkillDef_accessor CardSkillDef = new CardSkillDef_accessor();
	public CardSkillTitleDef_accessor CardSkillTitleDef = new CardSkillTitleDef_accessor();
	public ChallengeInfo_accessor ChallengeInfo = new ChallengeInfo_accessor();
	public ChapterInfo_accessor ChapterInfo = new ChapterInfo_accessor();
	public CharacterAnimatorTrigger_accessor CharacterAnimatorTrigger = new CharacterAnimatorTrigger_accessor();
	public CharacterCompatibility_accessor CharacterCompatibility = new CharacterCompatibility_accessor();
	public CharacterExpTable_accessor CharacterExpTable = new CharacterExpTable_accessor();
	public CharacterInfo_accessor CharacterInfo = new CharacterInfo_accessor();
	public CharacterIntroductionInfo_accessor CharacterIntroductionInfo = new CharacterIntroductionInfo_accessor();
	public CharacterReaction_accessor CharacterReaction = new CharacterReaction_accessor();
	public CharacterRow_accessor CharacterRow = new CharacterRow_accessor();
	public ClubApprovalType_accessor ClubApprovalType = new ClubApprovalType_accessor();
	public ClubMarkInfo_accessor ClubMarkInfo = new ClubMarkInfo_accessor();
	public ClubPolicyInfo_accessor ClubPolicyInfo = new ClubPolicyInfo_accessor();
	public ClubRankReward_accessor ClubRankReward = new ClubRankReward_accessor();
	public CommonKeyValue_accessor CommonKeyValue = new CommonKeyValue_accessor();
	public CostumeBody_accessor CostumeBody = new CostumeBody_accessor();
	public CostumeHair_accessor CostumeHair = new CostumeHair_accessor();
	public DegreeInfo_accessor DegreeInfo = new DegreeInfo_accessor();
	public EffectList_accessor EffectList = new EffectList_accessor();
	public EventChapterInfo_accessor EventChapterInfo = new EventChapterInfo_accessor();
	public EventMultiInfo_accessor EventMultiInfo = new EventMultiInfo_accessor();
	public FeaturesReleaseTutorialInfo_accessor FeaturesReleaseTutorialInfo = new FeaturesReleaseTutorialInfo_accessor();
	public FormationInfo_accessor FormationInfo = new FormationInfo_accessor();
	public FriendType_accessor FriendType = new FriendType_accessor();
	public GashaLimitType_accessor GashaLimitType = new GashaLimitType_accessor();
	public ItemGroup_accessor ItemGroup = new ItemGroup_accessor();
	public ItemInfo_accessor ItemInfo = new ItemInfo_accessor();
	public ItemListUI_accessor ItemListUI = new ItemListUI_accessor();
	public ItemNavi_accessor ItemNavi = new ItemNavi_accessor();
	public ItemTypeDef_accessor ItemTypeDef = new ItemTypeDef_accessor();
	/// <summary>
	/// Its entry in AccessorDataArray is one of the two built with resources set to true, so it is
	/// filled already by the RESOURCES load that Awake starts.
	/// </summary>
	public MessageGroup_accessor MessageGroup = new MessageGroup_accessor();
	public MissionClearType_accessor MissionClearType = new MissionClearType_accessor();
	public MissionInfo_accessor MissionInfo = new MissionInfo_accessor();
	public MissionTabType_accessor MissionTabType = new MissionTabType_accessor();
	public MissionTryButtonType_accessor MissionTryButtonType = new MissionTryButtonType_accessor();
	public MultiRoomPolicyType_accessor MultiRoomPolicyType = new MultiRoomPolicyType_accessor();
	public PlayerExpTable_accessor PlayerExpTable = new PlayerExpTable_accessor();
	public PresentCategory_accessor PresentCategory = new PresentCategory_accessor();
	public PvPBattleStageLottery_accessor PvPBattleStageLottery = new PvPBattleStageLottery_accessor();
	public PvPInfo_accessor PvPInfo = new PvPInfo_accessor();
	public PvPLeague_accessor PvPLeague = new PvPLeague_accessor();
	public PvPLeagueResultType_accessor PvPLeagueResultType = new PvPLeagueResultType_accessor();
	public RaidBossBase_accessor RaidBossBase = new RaidBossBase_accessor();
	public RaidBossRankingReward_accessor RaidBossRankingReward = new RaidBossRankingReward_accessor();
	public RaidBossRankingRewardGroup_accessor RaidBossRankingRewardGroup = new RaidBossRankingRewardGroup_accessor();
	public ResetSchedule_accessor ResetSchedule = new ResetSchedule_accessor();
	public ResourceDownload_accessor ResourceDownload = new ResourceDownload_accessor();
	public ResourceDownloadTutorial_accessor ResourceDownloadTutorial = new ResourceDownloadTutorial_accessor();
	/// <summary>
	/// Like MessageGroup, its entry has resources set to true, so it is filled during Awake's
	/// RESOURCES pass and again during a DOWNLOAD pass if its file exists.
	/// </summary>
	public ResourceFiles_accessor ResourceFiles = new ResourceFiles_accessor();
	public RewardInfo_accessor RewardInfo = new RewardInfo_accessor();
	public SDCharacterPickUpInfo_accessor SDCharacterPickUpInfo = new SDCharacterPickUpInfo_accessor();
	public SDCharacterTouchPlaceInfo_accessor SDCharacterTouchPlaceInfo = new SDCharacterTouchPlaceInfo_accessor();
	public SchoolDef_accessor SchoolDef = new SchoolDef_accessor();
	public SkillItemParam_accessor SkillItemParam = new SkillItemParam_accessor();
	public SkillItemType_accessor SkillItemType = new SkillItemType_accessor();
	public SoundBGM_accessor SoundBGM = new SoundBGM_accessor();
	public SoundGroup_accessor SoundGroup = new SoundGroup_accessor();
	public SoundSE_accessor SoundSE = new SoundSE_accessor();
	public SoundVoice_accessor SoundVoice = new SoundVoice_accessor();
	public StageBackGroundParam_accessor StageBackGroundParam = new StageBackGroundParam_accessor();
	public StageDifficultyType_accessor StageDifficultyType = new StageDifficultyType_accessor();
	public StageInfo_accessor StageInfo = new StageInfo_accessor();
	public StampInfo_accessor StampInfo = new StampInfo_accessor();
	public Talk3DScriptInfo_accessor Talk3DScriptInfo = new Talk3DScriptInfo_accessor();
	public TalkDef_accessor TalkDef = new TalkDef_accessor();
	public TalkHome3DInfo_accessor TalkHome3DInfo = new TalkHome3DInfo_accessor();
	public TalkHomeInfo_accessor TalkHomeInfo = new TalkHomeInfo_accessor();
	public TalkInfo_accessor TalkInfo = new TalkInfo_accessor();
	public TalkScriptInfo_accessor TalkScriptInfo = new TalkScriptInfo_accessor();
	public TankAnimationDrivenEffect_accessor TankAnimationDrivenEffect = new TankAnimationDrivenEffect_accessor();
	public TankCommonEffect_accessor TankCommonEffect = new TankCommonEffect_accessor();
	public TankEvent_accessor TankEvent = new TankEvent_accessor();
	public TankInfo_accessor TankInfo = new TankInfo_accessor();
	public TankLocator_accessor TankLocator = new TankLocator_accessor();
	public TankPart_accessor TankPart = new TankPart_accessor();
	public TankUpgrade_accessor TankUpgrade = new TankUpgrade_accessor();
	public TankWeightType_accessor TankWeightType = new TankWeightType_accessor();
	public TeamDef_accessor TeamDef = new TeamDef_accessor();
	public TipsFullScreen_accessor TipsFullScreen = new TipsFullScreen_accessor();
	public TipsInfo_accessor TipsInfo = new TipsInfo_accessor();
	public TravelInfo_accessor TravelInfo = new TravelInfo_accessor();
	public TutorialFriendTeam_accessor TutorialFriendTeam = new TutorialFriendTeam_accessor();
	public TutorialProgress_accessor TutorialProgress = new TutorialProgress_accessor();
	/// <summary>
	/// The last accessor field; a new table needs a field here, an entry in AccessorDataArray and a
	/// name in TableNames for it to be loaded and listed.
	/// </summary>
	public ValueVariantDef_accessor ValueVariantDef = new ValueVariantDef_accessor();
}
}
