/*
 * Loads a table of 3D talk script records from one byte array and serves them by uid. attach
 * passes the array to the base class's _attach_header and stops on a negative result. Otherwise it
 * walks the records at a fixed stride, decoding each with TALK3DSCRIPTINFO.AttachData, appending
 * it to _table and mapping its uid to its list position in _uidtable. Every lookup then goes uid
 * to index to record: the indexer falls back to a default record on any failure, while each get_
 * method lets a missing uid or bad idx throw.
 */
namespace DBaccessor
{

	/// <summary>
	/// _table and the header helpers used in attach come from AccessorBase; this class adds the
	/// uid-to-index map and the lookups over it.
	/// </summary>
	[System.Serializable]
	public class Talk3DScriptInfo_accessor : AccessorBase<TALK3DSCRIPTINFO>
	{
		//!< キーに対応する配列インデックスを入れておくテーブル
		private System.Collections.Generic.Dictionary<uint, int> _uidtable;



		/// <summary>
		/// Leaves _uidtable null. attach must succeed before lookups, or HasUIDRecord and the get_
		/// methods throw NullReferenceException.
		/// </summary>
		public Talk3DScriptInfo_accessor()
		{}
		/// <summary>
		/// Runs attach immediately and drops its status code, so a failed header leaves this
		/// instance without a uid table.
		/// </summary>
		public Talk3DScriptInfo_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}

		/// <summary>
		/// Returns the negative code from _attach_header unchanged before touching either table, so
		/// a failed re-attach keeps previously loaded records; 0 is returned after the loop
		/// completes.
		/// </summary>
		public override int attach(byte[] tableheader)
		{
			int tmp = _attach_header(tableheader, "Talk3DScriptInfo_accessor", 0);
			if (tmp < 0)
			{
				return tmp;
			}

			// The stream spans the whole array, so the absolute offsets from GetTableDataOffset
			// address the record area directly.
			using (System.IO.MemoryStream mem = new System.IO.MemoryStream(tableheader))
			{
				int offset = GetTableDataOffset();
				int size = GetTableSize();
				_table = new System.Collections.Generic.List<TALK3DSCRIPTINFO>();
				_uidtable = new System.Collections.Generic.Dictionary<uint, int>();

				for (int index = 0; index < GetSize(); ++index)
				{
					TALK3DSCRIPTINFO record = new TALK3DSCRIPTINFO();
					// Seeking before every record makes GetTableSize the stride, regardless of how
					// many bytes AttachData reads. With a data offset of 64 and size 24, records
					// start at 64, 88 and 112.
					mem.Seek(offset, System.IO.SeekOrigin.Begin);
					record.AttachData(mem, this);
					// The list position and the map entry use the same index, so _uidtable[uid]
					// points at this record. A duplicate uid makes Dictionary.Add throw
					// ArgumentException out of attach, leaving the tables partly filled.
					_table.Add(record);
					// uidに対応する配列番号を入れておく
					_uidtable.Add(record.uid, index);
					offset += size;
				}
			}

			return 0;
		}


		/// <summary>
		/// 全ユーザIDを取得するIEnumerator
		/// <example>
		/// <code>
		/// foreach(uint key in dictionary)
		/// {
		///      Console.WriteLine(key);
		/// }
		/// </code>
		/// </example>
		/// </summary>
		public System.Collections.Generic.IEnumerator<uint> GetEnumerator()
		{
			// Yields uids in the dictionary's enumeration order, not sorted. As a public
			// GetEnumerator, it lets foreach run directly on the accessor, and as an iterator, it
			// touches _uidtable only when enumeration starts.
			foreach (System.Collections.Generic.KeyValuePair<uint, int> pair in _uidtable)
			{
				yield return pair.Key;
			}
		}


		/// <summary>
		/// ユーザIDに対応するレコードを取得する
		/// </summary>
		/// <param name="uid">
		/// 指定したユーザID
		/// </param>
		/// <returns>
		/// 対応するレコードが見つかった場合はそのレコード。見つからない場合は既定値
		/// </returns>
		public TALK3DSCRIPTINFO this[uint uid]
		{
			get
			{
				// Any exception, such as KeyNotFoundException for an unknown uid or
				// NullReferenceException before attach, is written to the console and replaced by
				// a default record. Use HasUIDRecord to tell a missing uid from a stored record.
				try
				{
					return _table[_uidtable[uid]];
				}
				catch (System.Exception ex)
				{
					System.Console.WriteLine(ex);
					return new TALK3DSCRIPTINFO();
				}
			}
		}

		/// <summary>
		/// 該当する uid をもったレコードが存在するか
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		public bool HasUIDRecord(uint uid)
		{
			return _uidtable.ContainsKey(uid);
		}
		/// <summary>
		/// 管理番号
		/// </summary>
		public uint get_uid(uint uid)
		{
			// Each key in _uidtable is the uid of the record it points to, so this returns its
			// argument when present (get_uid(5) gives 5) and throws KeyNotFoundException
			// otherwise. Like every get_ method here, it has no fallback.
			return _table[_uidtable[uid]].uid;
		}
		/// <summary>
		/// 次の管理番号（無い場合は終了）
		/// </summary>
		public uint get_NextId(uint uid)
		{
			return _table[_uidtable[uid]].NextId;
		}
		/// <summary>
		/// （NPC）選択画面に表示する選択肢ID
		/// </summary>
		public uint get_SelectCharaId(uint uid)
		{
			return _table[_uidtable[uid]].SelectCharaId;
		}
		/// <summary>
		/// 表示名
		/// </summary>
		public uint get_Name(uint uid)
		{
			return _table[_uidtable[uid]].Name;
		}
		/// <summary>
		/// 表示文
		/// </summary>
		public uint get_Text(uint uid)
		{
			return _table[_uidtable[uid]].Text;
		}
		/// <summary>
		/// バッチ表示（演出設定で表示）
		/// </summary>
		public byte get_batchDisplay(uint uid)
		{
			return _table[_uidtable[uid]].batchDisplay;
		}
		/// <summary>
		/// 音声ファイル
		/// </summary>
		public uint get_voice(uint uid)
		{
			return _table[_uidtable[uid]].voice;
		}
		/// <summary>
		/// ボイスの遅延（秒）
		/// </summary>
		public float get_voiceWait(uint uid)
		{
			return _table[_uidtable[uid]].voiceWait;
		}
		/// <summary>
		/// テキストウィンドウ
		/// </summary>
		public uint get_TextWindow(uint uid)
		{
			return _table[_uidtable[uid]].TextWindow;
		}
		/// <summary>
		/// 改ページ
		/// </summary>
		public uint get_PageFeed(uint uid)
		{
			return _table[_uidtable[uid]].PageFeed;
		}
		/// <summary>
		/// 背景リソース
		/// </summary>
		public uint get_BGResId(uint uid)
		{
			return _table[_uidtable[uid]].BGResId;
		}
		/// <summary>
		/// BGM
		/// </summary>
		public uint get_bgmId(uint uid)
		{
			return _table[_uidtable[uid]].bgmId;
		}
		/// <summary>
		/// BGMの遅延（秒）
		/// </summary>
		public float get_bgmWait(uint uid)
		{
			return _table[_uidtable[uid]].bgmWait;
		}
		/// <summary>
		/// SE
		/// 
		/// [0]:SE
		/// [1]:SEの遅延（秒）
		/// [2]:SE継続
		/// 
		/// </summary>
		public uint get_se_id(uint uid, int idx)
		{
			// The idx-taking getters index into the record's member directly with no bounds check
			// here, so an idx outside it throws.
			return _table[_uidtable[uid]].se[idx].id;
		}
		public float get_se_wait(uint uid, int idx)
		{
			return _table[_uidtable[uid]].se[idx].wait;
		}
		public byte get_se_Continue(uint uid, int idx)
		{
			return _table[_uidtable[uid]].se[idx].Continue;
		}
		/// <summary>
		/// SEを止める
		/// \n１つ前のSEIDに対して設定される。
		/// </summary>
		public uint get_StopSE(uint uid, int idx)
		{
			// Returns element idx of StopSE itself, whereas the se getters read a member of
			// element idx.
			return _table[_uidtable[uid]].StopSE[idx];
		}
		/// <summary>
		/// フェードアウト色／シェイク／演出
		/// \n赤
		/// </summary>
		public float get_FadeColor_R(uint uid)
		{
			// Each colour component has its own getter; a caller builds the colour from the R, G,
			// B and A getters with the same uid.
			return _table[_uidtable[uid]].FadeColor_R;
		}
		/// <summary>
		/// フェードアウト色／シェイク／演出
		/// \n緑
		/// </summary>
		public float get_FadeColor_G(uint uid)
		{
			return _table[_uidtable[uid]].FadeColor_G;
		}
		/// <summary>
		/// フェードアウト色／シェイク／演出
		/// \n青
		/// </summary>
		public float get_FadeColor_B(uint uid)
		{
			return _table[_uidtable[uid]].FadeColor_B;
		}
		/// <summary>
		/// フェードアウト色／シェイク／演出
		/// \nα
		/// </summary>
		public float get_FadeColor_A(uint uid)
		{
			return _table[_uidtable[uid]].FadeColor_A;
		}
		/// <summary>
		/// フェードアウト色／シェイク／演出
		/// \n継続　（秒）
		/// </summary>
		public float get_FadeTime(uint uid)
		{
			return _table[_uidtable[uid]].FadeTime;
		}
		/// <summary>
		/// フェードアウト色／シェイク／演出
		/// \nシェイク
		/// </summary>
		public int get_shakeId(uint uid)
		{
			return _table[_uidtable[uid]].shakeId;
		}
		/// <summary>
		/// フェードアウト色／シェイク／演出
		/// \n継続　（秒）
		/// </summary>
		public float get_shakeWait(uint uid)
		{
			return _table[_uidtable[uid]].shakeWait;
		}
		/// <summary>
		/// キャラ移動演出の遅延　（秒）
		/// </summary>
		public float get_charaMoveWait(uint uid)
		{
			return _table[_uidtable[uid]].charaMoveWait;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \n1
		/// </summary>
		public uint get_CharaModel_charaId(uint uid, int idx)
		{
			// CharaModel getters take the element's position in the record's CharaModel as idx and
			// read one member of that element.
			return _table[_uidtable[uid]].CharaModel[idx].charaId;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \n1
		/// </summary>
		public uint get_CharaModel_body(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].body;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \n1
		/// </summary>
		public uint get_CharaModel_hair(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].hair;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \n2
		/// </summary>
		public string get_CharaModel_startTrigger(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].startTrigger;
		}
		/// <summary>
		/// アニメーション終了「05第一会話シーンテキスト」第一フキダシテキスト表示開始後（秒、下限値設定）
		/// </summary>
		public float get_CharaModel_firstLineStartTtime(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineStartTtime;
		}
		/// <summary>
		/// 「05第一会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(からだ)
		/// </summary>
		public string get_CharaModel_firstLineStartTrigger_Boby(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineStartTrigger_Boby;
		}
		/// <summary>
		/// 「05第一会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(あたま)
		/// </summary>
		public string get_CharaModel_firstLineStartTrigger_Head(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineStartTrigger_Head;
		}
		/// <summary>
		/// 「05第一会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(かみ)
		/// </summary>
		public string get_CharaModel_firstLineStartTrigger_Hair(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineStartTrigger_Hair;
		}
		/// <summary>
		/// 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後（秒、下限値設定）
		/// </summary>
		public float get_CharaModel_firstLineMiddleTtime(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineMiddleTtime;
		}
		/// <summary>
		/// 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(からだ)
		/// </summary>
		public string get_CharaModel_firstLineMiddleTrigger_Boby(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineMiddleTrigger_Boby;
		}
		/// <summary>
		/// 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(あたま)
		/// </summary>
		public string get_CharaModel_firstLineMiddleTrigger_Head(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineMiddleTrigger_Head;
		}
		/// <summary>
		/// 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(かみ)
		/// </summary>
		public string get_CharaModel_firstLineMiddleTrigger_Hair(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineMiddleTrigger_Hair;
		}
		/// <summary>
		/// アニメーション終了「60第二会話シーンテキスト」第一フキダシテキスト表示開始後（秒、下限値設定）
		/// </summary>
		public float get_CharaModel_secondLineStartTtime(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineStartTtime;
		}
		/// <summary>
		/// 「60第二会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(からだ)
		/// </summary>
		public string get_CharaModel_secondLineStartTrigger_Boby(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineStartTrigger_Boby;
		}
		/// <summary>
		/// 「60第二会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(あたま)
		/// </summary>
		public string get_CharaModel_secondLineStartTrigger_Head(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineStartTrigger_Head;
		}
		/// <summary>
		/// 「60第二会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(かみ)
		/// </summary>
		public string get_CharaModel_secondLineStartTrigger_Hair(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineStartTrigger_Hair;
		}
		/// <summary>
		/// 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後（秒、下限値設定）
		/// </summary>
		public float get_CharaModel_secondLineMiddleTtime(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineMiddleTtime;
		}
		/// <summary>
		/// 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(からだ)
		/// </summary>
		public string get_CharaModel_secondLineMiddleTrigger_Boby(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineMiddleTrigger_Boby;
		}
		/// <summary>
		/// 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(あたま)
		/// </summary>
		public string get_CharaModel_secondLineMiddleTrigger_Head(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineMiddleTrigger_Head;
		}
		/// <summary>
		/// 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(かみ)
		/// </summary>
		public string get_CharaModel_secondLineMiddleTrigger_Hair(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineMiddleTrigger_Hair;
		}
	}
} // namespace DBaccessor
