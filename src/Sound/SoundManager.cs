/*
 * Plays BGM, voice and sound effects through CriAtomSource components on a child object, and
 * registers cue sheets per sound group from the SoundGroup table. One instance set in Awake backs
 * the static entry points, and most of them return early while it or the DB is not ready. Playback
 * goes through PlayInternal, which first waits on LoadInternal to register the group's cue sheet
 * and then plays a cue on the given source. Each entry in m_cueSheet keeps a reference count that
 * Load raises and Unload lowers; at zero the cue sheet is removed. Download and DownloadFile copy
 * acb and awb bytes from asset bundles into persistentDataPath under transformed names, and
 * LoadInternal reads them back under those names.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Sound
{
	public class SoundManager : MonoBehaviour
	{
        /// <summary>
        /// A second SoundManager destroys only its own component, leaving its GameObject alive.
        /// </summary>
        public static SoundManager instance;

		private GameObject m_child;
		private CriAtomSource m_bgm;
		private CriAtomSource m_voice;
		/// <summary>
		/// Live SE sources keyed by ids from m_se_index. Update and PlaySE prune entries that have
		/// ended.
		/// </summary>
		private Dictionary<int, CriAtomSource> m_se = new Dictionary<int, CriAtomSource>();
		private int m_se_index;
        /// <summary>
        /// Holds the uid of the current BGM row, or 0 for none. PlayBGM(uint) uses it to skip
        /// restarting the same track.
        /// </summary>
        private uint m_bgm_id;

		/// <summary>
		/// Hold the last values given to the SetVolume methods. m_volume_se blocks PlaySE at or
		/// below 0, and m_volume_voice blocks only the int-cue PlayVoice overload.
		/// </summary>
		private float m_volume_bgm = 1f;
		private float m_volume_voice = 1f;
		private float m_volume_se = 1f;


		/// <summary>
		/// reference starts at 1 for whoever creates the entry. data is set only for option 2
		/// groups, to the bytes copied from the asset.
		/// </summary>
		private class SoundGroup
		{
			public string cueSheet;
			public int reference;
			public byte[] data;
			public SoundGroup(string cueSheet)
			{
				this.cueSheet = cueSheet;
				this.reference = 1;
				this.data = null;
			}
		}
		private Dictionary<int, SoundGroup> m_cueSheet = new Dictionary<int, SoundGroup>();

		//--------------------------------------------------------------------
		private void Awake()
		{
            // Initialize runs before instance is set, so the sources exist before any static call
            // can reach them.
            if (instance != null)
			{
				Destroy(this);
				return;
			}
            Initialize();
            instance = this;
		}

		//--------------------------------------------------------------------
		private void Update()
		{
			// 再生終わったらこわす
			var removeIds = new List<int>();
			foreach (var data in m_se)
			{
				var source = data.Value;
                if (source.status == CriAtomSource.Status.PlayEnd || source.status == CriAtomSource.Status.Error)
				{
					removeIds.Add(data.Key);
					Destroy(source, 1f);
				}
			}
			// Keys are removed after the loop because removing from m_se while enumerating it
			// throws InvalidOperationException.
			foreach (var id in removeIds)
			{
				m_se.Remove(id);
			}
		}
	
		//--------------------------------------------------------------------
		private void Initialize()
		{
			// 下地のオブジェクト
			m_child = new GameObject("SoundSource");
			m_child.transform.parent = this.transform;

			// BGM用オブジェクト
			m_bgm = m_child.AddComponent<CriAtomSource>();
			m_bgm.use3dPositioning = false;
			// Only BGM loops here; each SE source takes its loop flag in PlaySE.
			m_bgm.loop = true;

			// ボイス用オブジェクト
			m_voice = m_child.AddComponent<CriAtomSource>();
			m_voice.use3dPositioning = false;
			m_voice.loop = false;
			m_se_index = 0;
		}
       
		//--------------------------------------------------------------------
		public static IEnumerator ChangeDownloadAssets()
		{
			// Loads every option 0 group through Load, one after another, so each gains a
			// reference, and then turns CriWare.downloadAssets on. After that it writes the
			// sound_system ACF asset into persistentDataPath. It skips the write when the file
			// exists and the bundle, checked under its transformed name, is reported latest.
			int size = (int)DBaccessor.DB.Instance.SoundGroup.GetSize();
			for (int idx = 0; idx < size; ++idx)
			{
				var data = DBaccessor.DB.Instance.SoundGroup.GetData(idx);
				// ローカルAssetオプションでのみ実行
				if (data.option != 0) continue;
				yield return instance.StartCoroutine(Load((int)data.uid));
			}

			// From here on LoadInternal serves option 1 and 2 groups; before this they add no cue
			// sheet and leave no entry.
			CriWare.downloadAssets = true;

			// ACFファイルをダウンロードして保存する
			string asset_bundle = "sound_system";
			string file_name = "Tiger_sound";
			string path = System.IO.Path.Combine(Application.persistentDataPath, string.Format("{0}.acf", file_name));
			System.IO.FileInfo fi = new System.IO.FileInfo(path);

			// すでに最新のASSETがダウンロードされていたら何もしない
			if (fi.Exists)
			{
				string encrypted_name = AssetBundles.AssetBundleManager.Decrypt.Transform(asset_bundle, brivovio.TBCryptoAES.Mode.Encrypt);
				if (AssetBundles.AssetBundleManager.IsDownloadedLatest(encrypted_name))
				{
					yield break;
				}
			}
			
			// DLされてなかったらAssetだけ読み込んで保存する
			// Assetデータの読み込み
			AssetBundles.LoadAssetOperation op = AssetBundles.AssetBundleManager.LoadAssetAsync(asset_bundle, file_name, typeof(TextAsset), false, false);
			if (op == null)
			{
				yield break;
			}
			yield return op;
			var asset = op.GetAsset<TextAsset>();
			// WriteAllBytes overwrites an existing file, so a stale .acf is replaced in place.
			System.IO.File.WriteAllBytes(path, asset.bytes);
		}

		//--------------------------------------------------------------------
		public static void PlayBGM(int groupId, int cueId)
		{
            // Plays on the looping BGM source without touching m_bgm_id. A later PlayBGM(uint)
            // with the previous id is therefore still skipped as already playing.
            if (instance == null || !DBaccessor.DB.IsReady)
				return;
            instance.StartCoroutine(instance.PlayInternal(groupId, cueId, instance.m_bgm));
		}

        /// <summary>
        /// BGM再生
        /// </summary>
        /// <param name="bgm_id">再生するBGMのID、GENERAL.SOUNDBGM.Defsを使ってください</param>
		public static void PlayBGM(uint bgm_id)
		{
			if (instance == null || !DBaccessor.DB.IsReady)
				return;

			// このサウンドを使ってないなら再生しない
			if (!DBaccessor.DB.Instance.SoundBGM.IsAttach())
				return;

			// すでに同じBGMが流れてたらそのままにする
			if (bgm_id == instance.m_bgm_id)
				return;

			// BGM停止
			if (bgm_id == 0)
			{
				SoundManager.StopBGM();
				return;
			}

			// m_bgm_id is set before playback starts, so a repeat call with the same id is ignored
			// while the cue sheet is still loading.
			instance.m_bgm_id = bgm_id;

			int group = DBaccessor.DB.Instance.SoundBGM.get_group(bgm_id);
			int cue = DBaccessor.DB.Instance.SoundBGM.get_cueId(bgm_id);
			SoundManager.PlayBGM(group, cue);
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// BGMを停止する
		/// </summary>
		public static void StopBGM()
		{
            if (instance == null || !DBaccessor.DB.IsReady)
				return;

			// Clearing m_bgm_id lets the next PlayBGM(uint) of the same track start again.
			instance.m_bgm.Stop();
            instance.m_bgm_id = 0;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// BGM音量を設定する
		/// </summary>
		public static void SetVolumeBGM(float value)
		{
            if (instance == null || !DBaccessor.DB.IsReady)
				return;

			instance.m_volume_bgm = value;

			// BGM と ジングルのカテゴリ音量を設定
			CriAtom.SetCategoryVolume("Category_BGM", value);
			CriAtom.SetCategoryVolume("Category_JINGLE", value);
		}

		/// <summary>
		/// BGM音量を取得する
		/// </summary>
		public static float GetVolumeBGM()
		{
            // Returns the stored value even before the DB is ready; only a missing instance gives
            // 0.
            if (instance == null)
				return 0;

			return instance.m_volume_bgm;
		}

		//--------------------------------------------------------------------
		[System.Obsolete("キューネームからの呼び出しに変更になりました。")]
		public static void PlayVoice(int groupId, int cueId)
		{
            if (instance == null || !DBaccessor.DB.IsReady)
				return;

			// ボイス音量が0の時には再生しない
			if (instance.m_volume_voice <= 0)
				return;

            instance.StartCoroutine(instance.PlayInternal(groupId, cueId, instance.m_voice));
		}

		public static void PlayVoice(int groupId, string cueName)
		{
			if (instance == null || !DBaccessor.DB.IsReady)
				return;

			// Unlike the int overload, this plays even at voice volume 0. Both restart the single
			// voice source, so a new line cuts off the current one.
			instance.StartCoroutine(instance.PlayInternal(groupId, cueName, instance.m_voice));
		}

		//--------------------------------------------------------------------
		public static void StopVoice()
		{
            if (instance == null || !DBaccessor.DB.IsReady)
				return;

			instance.m_voice.Stop();
		}

		//--------------------------------------------------------------------
		public static bool IsPlayVoice()
		{
            if (instance == null || !DBaccessor.DB.IsReady)
				return false;

			// Only the Playing status counts; any other status gives false.
			return instance.m_voice.status == CriAtomSource.Status.Playing;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// ボイス音量を設定する
		/// </summary>
		public static void SetVolumeVoice(float value)
		{
            if (instance == null || !DBaccessor.DB.IsReady)
				return;

			instance.m_volume_voice = value;

			// ボイスのカテゴリ音量を設定
			CriAtom.SetCategoryVolume("Category_VOICE", value);
		}

		/// <summary>
		/// ボイス音量を取得する
		/// </summary>
		public static float GetVolumeVoice()
		{
            if (instance == null)
				return 0;

			return instance.m_volume_voice;
		}

		//--------------------------------------------------------------------
		public static CriAtomSource PlaySE(int groupId, int cueId, bool loop)
		{
            if (instance == null || !DBaccessor.DB.IsReady)
				return null;

			// SE音量が0の時には再生しない
			if (instance.m_volume_se <= 0)
				return null;

			// 駄目なSEが多い時
			if (instance.m_se.Count > 20)
			{
				var removeIds = new List<int>();
				foreach (var data in instance.m_se)
				{
					var source = data.Value;
                    if (source.status == CriAtomSource.Status.Stop)
					{
						removeIds.Add(data.Key);
						Destroy(source, 1f);
					}
				}
				foreach (var id in removeIds)
				{
					instance.m_se.Remove(id);
				}
				return null;
			}

            // Pre-increment makes the first id 1, and each call takes a fresh key for m_se.Add.
            int seId = ++instance.m_se_index;

			CriAtomSource newSource = instance.m_child.AddComponent<CriAtomSource>();
			newSource.use3dPositioning = false;
			newSource.loop = loop;
            instance.m_se.Add(seId, newSource);

            instance.StartCoroutine(instance.PlayInternal(groupId, cueId, newSource));

			// The source is returned before its cue starts, since PlayInternal may first wait on
			// loading. Callers can still stop it or change its volume at once.
			return newSource;
		}

		/// <summary>
		/// SE定義IDを指定して、SEを再生する
		/// </summary>
		public static CriAtomSource PlaySE(DBaccessor.SOUNDSE.Defs se_id)
		{
			return PlaySE((uint)se_id);
		}

		/// <summary>
		/// SE_IDでPlaySEする
		/// </summary>
		public static CriAtomSource PlaySE(uint se_id)
		{
            if (instance == null || !DBaccessor.DB.IsReady)
				return null;

			// このサウンドを使ってないなら再生しない
			if (!DBaccessor.DB.Instance.SoundSE.IsAttach())
				return null;

			// 0はNone相当
			if (se_id == 0)
				return null;

			// 存在しないSE IDだった
			if (!DBaccessor.DB.Instance.SoundSE.HasUIDRecord(se_id))
				return null;

			int group = DBaccessor.DB.Instance.SoundSE.get_group(se_id);
			int cue = DBaccessor.DB.Instance.SoundSE.get_cueId(se_id);
			// get_loop of 0 plays once; any other value loops.
			bool loop = (DBaccessor.DB.Instance.SoundSE.get_loop(se_id) == 0) ? false : true;
			return SoundManager.PlaySE(group, cue, loop);
		}

		/// <summary>
		/// 全てのSEを停止する
		/// </summary>
		public static void StopSEAll()
		{
			// Stops and drops every tracked SE, loops included; each component is destroyed one
			// second later.
			foreach (var data in instance.m_se)
			{
				var source = data.Value;
				source.Stop();
				Destroy(source, 1f);
			}
			instance.m_se.Clear();
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// SE音量を設定する
		/// </summary>
		public static void SetVolumeSE(float value)
		{
            if (instance == null || !DBaccessor.DB.IsReady)
				return;

			instance.m_volume_se = value;

			// SEのカテゴリ音量を設定
			CriAtom.SetCategoryVolume("Category_SE", value);
		}

		/// <summary>
		/// SE音量を取得する
		/// </summary>
		public static float GetVolumeSE()
		{
            if (instance == null)
				return 0;

			return instance.m_volume_se;
		}

        //--------------------------------------------------------------------
		public static IEnumerator Load(int groupId)
		{
            if (instance == null || !DBaccessor.DB.IsReady)
                yield break;

			// With ref_count true, loading an already cached group raises its count, so every Load
			// needs a matching Unload.
			yield return instance.LoadInternal(groupId, true);
		}

		/// <summary>
		/// サウンド情報アンロード
		/// </summary>
		public static void Unload(int groupId)
		{
            if (instance == null || !DBaccessor.DB.IsReady)
                return;

            // ロードされてないので何もせず終わる
			SoundGroup sound;
            if (!instance.m_cueSheet.TryGetValue(groupId, out sound))
                return;

            // 数を減らす
            sound.reference--;
            // 減らしても他から参照されてるのでなにもしない
            if (sound.reference > 0)
            {
                return;
            }

			// Example: two Loads give count 2. The first Unload leaves 1 and returns; the second
			// reaches 0 and removes the cue sheet and the entry. Entries created by playback alone
			// start at 1, so one Unload removes them.
			string cueSheet = DBaccessor.DB.Instance.SoundGroup.get_cueSheet((uint)groupId);
			CriAtom.RemoveCueSheet(cueSheet);
            instance.m_cueSheet.Remove(groupId);
		}

		/// <summary>
		/// 全てのサウンド情報を非同期でダウンロードする
		/// BGM TALK VOICEを想定、ダウンロードしているかどうかはしない
		/// </summary>
		public static void DownloadAll()
		{
            if (instance == null || !DBaccessor.DB.IsReady)
                return;

			// Starts one Download per option 1 group without waiting, so they run concurrently and
			// this returns before any finishes.
			int size = (int)DBaccessor.DB.Instance.SoundGroup.GetSize();
			for (int idx = 0; idx < size; ++idx)
			{
				var data = DBaccessor.DB.Instance.SoundGroup.GetData(idx);

				// ASSETバンドルオプション以外はダウンロードしない
				if (data.option != 1)
					continue;

				instance.StartCoroutine(instance.Download((int)data.uid));
			}
		}
		public static void DownloadTutorial()
		{
            if (instance == null || !DBaccessor.DB.IsReady)
                return;
			
			// The three group downloads start together and nothing waits for them.
			instance.StartCoroutine(instance.Download(2010));
			instance.StartCoroutine(instance.Download(2020));
			instance.StartCoroutine(instance.Download(2030));
		}

		public static IEnumerator DownloadSingle(int groupId)
		{
            if (instance == null || !DBaccessor.DB.IsReady)
                yield break;

			// Unlike DownloadAll, callers can yield on this to wait until the group's files are
			// written.
			yield return instance.StartCoroutine(instance.Download(groupId));
		} 

		//--------------------------------------------------------------------
		private IEnumerator LoadInternal(int groupId, bool ref_count)
		{
			// ロード済みかどうか
			SoundGroup cachedsound;
			// A cached group counts as loaded; option 1 or 2 loads that add no cue sheet leave no
			// entry.
			if (instance.m_cueSheet.TryGetValue(groupId, out cachedsound))
			{
				// すでにロード済み ロード状態にするだけ
				if (ref_count)
				{
					cachedsound.reference++;
				}
				yield break;
			}
			
			// キューシートを情報にResrouceないならここでロードする 
			string cueSheet = DBaccessor.DB.Instance.SoundGroup.get_cueSheet((uint)groupId);
			SoundGroup sound = new SoundGroup(cueSheet);
			// The entry is added before any yield. A second load of the same group that starts
			// while this one waits finds it and returns at once, before the cue sheet may be
			// added.
			m_cueSheet.Add(groupId, sound);
			
			var option = DBaccessor.DB.Instance.SoundGroup.get_option((uint)groupId);
			switch (option)
			{
			case 0:		// ローカルACBバンドルオプション
				#region ローカルLoad

				{
					// 対象データの取得
					string acb_name = DBaccessor.DB.Instance.SoundGroup.get_acb((uint)groupId);
					string awb_name = DBaccessor.DB.Instance.SoundGroup.get_awb((uint)groupId);
					// Option 0 registers the acb and awb names exactly as the table gives them.
					CriAtom.AddCueSheet(cueSheet, acb_name, awb_name);
				}

				#endregion
				break;
			case 1:		// ダウンロードACBバンドルオプション
			#region Downloadしたものを読み込む
				// DLデータのダウンロード状況を確認
				if (CriWare.downloadAssets)
				{
					// とりあえず常に落してるかどうかをやる
					yield return Download(groupId);
					// DL先のパスを生成
					string acb_name = GetFileName(DBaccessor.DB.Instance.SoundGroup.get_acb((uint)groupId));
					string awb_name = GetFileName(DBaccessor.DB.Instance.SoundGroup.get_awb((uint)groupId));
					CriAtom.AddCueSheet(cueSheet, acb_name, awb_name);
				}
				else
				{
					m_cueSheet.Remove(groupId);
				}
			#endregion
				break;
			case 2:		// アセットオプション
				// ダウンロードをしていないのでアセットを直接読み込む
				#region ローカル再生版ロード
				if (CriWare.downloadAssets)
				{
					// 対象データの取得
					string assetBundleName = DBaccessor.DB.Instance.SoundGroup.get_assetBundleName((uint)groupId);
					string acb_name = DBaccessor.DB.Instance.SoundGroup.get_acb((uint)groupId);
					// Assetデータの読み込み
					AssetBundles.LoadAssetOperation op = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, acb_name, typeof(TextAsset), false, true);
					yield return op;
					
					var asset = op.GetAsset<TextAsset>();
					// When the asset is missing the entry is dropped, so a later load can try again.
					if (asset == null)
					{
						m_cueSheet.Remove(groupId);
						yield break;
					}

					// sound.data keeps this copy for as long as the entry exists; Unload removes
					// it along with the cue sheet.
					sound.data = new byte[asset.bytes.Length];
					System.Array.Copy(asset.bytes, sound.data, asset.bytes.Length);

					asset = null;
					op = null;
					// unityをごまかすためにデータをAssetからコピーしてオンメモリで再生する
					AssetBundles.AssetBundleManager.UnloadAssetBundle(assetBundleName);
					CriAtom.AddCueSheet(cueSheet, sound.data, string.Empty, null);
				}
				else
				{
					m_cueSheet.Remove(groupId);
				}
				#endregion
				break;
			// An unknown option leaves the entry at count 1, so later loads treat the group as
			// loaded.
			default:
				// その他は想定外
				yield break;
			}
		}

		//--------------------------------------------------------------------
		private IEnumerator PlayInternal(int groupId, int cueId, CriAtomSource source)
		{
			// LoadInternal runs without ref counting, so playback never raises an existing group's
			// count. Stop before Play cuts off whatever the source was playing.
			yield return LoadInternal(groupId, false);
			string cueSheet = DBaccessor.DB.Instance.SoundGroup.get_cueSheet((uint)groupId);
			source.cueSheet = cueSheet;
            source.Stop();
			source.Play(cueId);
			yield return null;
		}
		private IEnumerator PlayInternal(int groupId, string cueName, CriAtomSource source)
		{
			yield return LoadInternal(groupId, false);
			string cueSheet = DBaccessor.DB.Instance.SoundGroup.get_cueSheet((uint)groupId);
			source.cueSheet = cueSheet;
			source.Stop();
			source.Play(cueName);
			yield return null;
		}

		//--------------------------------------------------------------------
		/// <summary>
		/// サウンドのデータをダウンロードする
		/// </summary>
		private IEnumerator Download(int groupId)
		{
			string assetBundleName = DBaccessor.DB.Instance.SoundGroup.get_assetBundleName((uint)groupId);
			
			// ダウンロード対象のファイル名の取得
			string acb_name = DBaccessor.DB.Instance.SoundGroup.get_acb((uint)groupId).Replace(".", "_");
			string awb_name = DBaccessor.DB.Instance.SoundGroup.get_awb((uint)groupId).Replace(".", "_");

			List<Coroutine> operations = new List<Coroutine>();
			
			// Freshness is checked once per bundle and shared by both file downloads.
			bool is_latest = AssetBundles.AssetBundleManager.IsDownloadedLatest(assetBundleName);
			
			// 2箇所同時処理
			if (!BasicExtentions.IsNullOrEmpty(acb_name))
			{
				operations.Add(StartCoroutine(DownloadFile(assetBundleName, acb_name, is_latest)));
			}
			if (!BasicExtentions.IsNullOrEmpty(awb_name))
			{
				operations.Add(StartCoroutine(DownloadFile(assetBundleName, awb_name, is_latest)));
			}

			foreach (var op in operations)
			{
				yield return op;
			}
		}

		//--------------------------------------------------------------------
		private IEnumerator DownloadFile(string assetBundleName, string fileName, bool is_latest)
		{
			// ダウンロード済み名称
			string save_name = GetFileName(fileName);
			
			// ファイルがあるかどうか
			string path = System.IO.Path.Combine(Application.persistentDataPath, save_name);
			
			// 最新データをすでに落している場合はやらない
			if (System.IO.File.Exists(path) && is_latest)
				yield break;
			
			// Assetデータの読み込み
			AssetBundles.LoadAssetOperation op = AssetBundles.AssetBundleManager.LoadAssetAsync(assetBundleName, fileName, typeof(TextAsset), false, true);
			// A null operation ends the coroutine and writes no file.
			if (op == null)
				yield break;
			yield return op;
			var asset = op.GetAsset<TextAsset>();
			
			// アプリからファイル出力できる箇所に保存
			System.IO.File.WriteAllBytes(path, asset.bytes);
			
			op = null;
			asset = null;
		}

		//--------------------------------------------------------------------
		private static string GetFileName(string original)
		{
			// プラットフォーム別のフォルダに暗号化されたファイル名
			return AssetBundles.AssetBundleManager.Decrypt.Transform(original.Replace(".", "_"), brivovio.TBCryptoAES.Mode.Encrypt);
		}

		//--------------------------------------------------------------------
		public static bool IsDownloaded(int groupId)
		{
			var assetBundleName = DBaccessor.DB.Instance.SoundGroup.get_assetBundleName((uint)groupId);
			// ダウンロード対象のファイル名の取得
			string acb_name = DBaccessor.DB.Instance.SoundGroup.get_acb((uint)groupId).Replace(".", "_");
			string awb_name = DBaccessor.DB.Instance.SoundGroup.get_awb((uint)groupId).Replace(".", "_");
			// Both files must pass. An empty awb name counts as present, so a group with only an
			// acb needs just that file.
			return IsDownloaded(assetBundleName, acb_name) && IsDownloaded(assetBundleName, awb_name);
		}

		//--------------------------------------------------------------------
		private static bool IsDownloaded(string assetBundleName, string fileName)
		{
			// ダウンロード対象のファイル名の取得
			if (BasicExtentions.IsNullOrEmpty(fileName))
				return true;

			string save_name = GetFileName(fileName);

			// ファイルがあるかどうかを取得
			string path = System.IO.Path.Combine(Application.persistentDataPath, save_name);
			System.IO.FileInfo fi = new System.IO.FileInfo(path);
			// AssetBundleの更新でこのファイルの新旧を判断する
			if (fi.Exists && AssetBundles.AssetBundleManager.IsDownloadedLatest(assetBundleName))
			{
				return true;
			}
			return false;
		}
	}
}
