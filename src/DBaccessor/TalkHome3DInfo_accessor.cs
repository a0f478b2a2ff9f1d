using System;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{

	/// <summary>
	/// Accessor for the TalkHome3DInfo table. Records are indexed by uid into _table.
	/// </summary>
	[System.Serializable]
	public class TalkHome3DInfo_accessor : AccessorBase<TALKHOME3DINFO>
	{
		//!< キーに対応する配列インデックスを入れておくテーブル
		private Dictionary<uint, int> _uidtable;



		public TalkHome3DInfo_accessor()
		{}
		public TalkHome3DInfo_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}

		public override int attach(byte[] tableheader)
		{
			// Any negative header result aborts attach before the tables are replaced.
			int tmp = _attach_header(tableheader, "TalkHome3DInfo_accessor", 0);
			if (tmp < 0)
			{
				return tmp;
			}

			using (MemoryStream mem = new MemoryStream(tableheader))
			{
				int offset = GetTableDataOffset();
				int size = GetTableSize();
				_table = new List<TALKHOME3DINFO>();
				_uidtable = new Dictionary<uint, int>();

				for (int index = 0; index < GetSize(); ++index)
				{
					TALKHOME3DINFO record = new TALKHOME3DINFO();
					// Seeking to offset on each pass keeps records aligned to the header stride,
					// whatever number of bytes AttachData consumed.
					mem.Seek(offset, SeekOrigin.Begin);
					record.AttachData(mem, this);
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
		public IEnumerator<uint> GetEnumerator()
		{
			foreach (KeyValuePair<uint, int> pair in _uidtable)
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
		public TALKHOME3DINFO this[uint uid]
		{
			get
			{
				try
				{
					// On failure the indexer returns a default TALKHOME3DINFO whose CharaModel and
					// TimeData are null. Callers that index into these arrays will then throw.
					return _table[_uidtable[uid]];
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					return new TALKHOME3DINFO();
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
			// This throws if called before attach, because _uidtable is still null.
			return _uidtable.ContainsKey(uid);
		}
		/// <summary>
		/// 管理番号
		/// </summary>
		public uint get_uid(uint uid)
		{
			// The get_ methods propagate KeyNotFoundException for an unknown uid.
			return _table[_uidtable[uid]].uid;
		}
		/// <summary>
		/// 次の管理番号（無い場合は終了）
		/// </summary>
		public uint get_next(uint uid)
		{
			return _table[_uidtable[uid]].next;
		}
		/// <summary>
		/// キャラクターID
		/// </summary>
		public uint get_chara(uint uid)
		{
			return _table[_uidtable[uid]].chara;
		}
		/// <summary>
		/// 話者のキャラクター名
		/// </summary>
		public uint get_name(uint uid)
		{
			return _table[_uidtable[uid]].name;
		}
		/// <summary>
		/// 表示文
		/// </summary>
		public uint get_text(uint uid)
		{
			return _table[_uidtable[uid]].text;
		}
		/// <summary>
		/// ボイスのbuidParamID
		/// </summary>
		public int get_voice(uint uid)
		{
			return _table[_uidtable[uid]].voice;
		}
		/// <summary>
		/// リップシンクのbuidParamID
		/// </summary>
		public uint get_lipSync(uint uid)
		{
			return _table[_uidtable[uid]].lipSync;
		}
		/// <summary>
		/// どの日付　不要になったので非表示
		/// </summary>
		public short get_TimeData_year(uint uid, int idx)
		{
			// idx must be 0 or 1, because TimeData is allocated with TIMEDATA_NUMBER entries.
			return _table[_uidtable[uid]].TimeData[idx].year;
		}
		/// <summary>
		/// どの日付　不要になったので非表示
		/// </summary>
		public sbyte get_TimeData_month(uint uid, int idx)
		{
			return _table[_uidtable[uid]].TimeData[idx].month;
		}
		/// <summary>
		/// どの日付　不要になったので非表示
		/// </summary>
		public sbyte get_TimeData_day(uint uid, int idx)
		{
			return _table[_uidtable[uid]].TimeData[idx].day;
		}
		/// <summary>
		/// どの日付　不要になったので非表示
		/// </summary>
		public sbyte get_TimeData_hour(uint uid, int idx)
		{
			return _table[_uidtable[uid]].TimeData[idx].hour;
		}
		/// <summary>
		/// どの日付　不要になったので非表示
		/// </summary>
		public sbyte get_TimeData_minute(uint uid, int idx)
		{
			return _table[_uidtable[uid]].TimeData[idx].minute;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \n1体目
		/// </summary>
		public uint get_CharaModel_charaId(uint uid, int idx)
		{
			// idx must be 0 or 1, because CharaModel holds CHARAMODEL_NUMBER entries.
			return _table[_uidtable[uid]].CharaModel[idx].charaId;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \n開始（秒）
		/// </summary>
		public float get_CharaModel_firstLineStartTtime(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineStartTtime;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(からだ)
		/// </summary>
		public string get_CharaModel_firstLineStartTrigger_Boby(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineStartTrigger_Boby;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(あたま)
		/// </summary>
		public string get_CharaModel_firstLineStartTrigger_Head(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineStartTrigger_Head;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(かみ)
		/// </summary>
		public string get_CharaModel_firstLineStartTrigger_Hair(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineStartTrigger_Hair;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \n開始（秒）
		/// </summary>
		public float get_CharaModel_firstLineMiddleTtime(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineMiddleTtime;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(からだ)
		/// </summary>
		public string get_CharaModel_firstLineMiddleTrigger_Boby(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineMiddleTrigger_Boby;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(あたま)
		/// </summary>
		public string get_CharaModel_firstLineMiddleTrigger_Head(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineMiddleTrigger_Head;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(かみ)
		/// </summary>
		public string get_CharaModel_firstLineMiddleTrigger_Hair(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].firstLineMiddleTrigger_Hair;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \n開始（秒）
		/// </summary>
		public float get_CharaModel_secondLineStartTtime(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineStartTtime;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(からだ)
		/// </summary>
		public string get_CharaModel_secondLineStartTrigger_Boby(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineStartTrigger_Boby;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(あたま)
		/// </summary>
		public string get_CharaModel_secondLineStartTrigger_Head(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineStartTrigger_Head;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(かみ)
		/// </summary>
		public string get_CharaModel_secondLineStartTrigger_Hair(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineStartTrigger_Hair;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \n開始（秒）
		/// </summary>
		public float get_CharaModel_secondLineMiddleTtime(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineMiddleTtime;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(からだ)
		/// </summary>
		public string get_CharaModel_secondLineMiddleTrigger_Boby(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineMiddleTrigger_Boby;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(あたま)
		/// </summary>
		public string get_CharaModel_secondLineMiddleTrigger_Head(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineMiddleTrigger_Head;
		}
		/// <summary>
		/// 参照キャラモデル
		/// \nアクショントリガー(かみ)
		/// </summary>
		public string get_CharaModel_secondLineMiddleTrigger_Hair(uint uid, int idx)
		{
			return _table[_uidtable[uid]].CharaModel[idx].secondLineMiddleTrigger_Hair;
		}
	}
} // namespace DBaccessor
