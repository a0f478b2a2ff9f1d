/*
 * Loads talk definition records from one byte array and looks them up by uid. attach seeks to each
 * record at a fixed stride, decodes it with TALKDEF.AttachData, stores it in _table and maps its
 * uid to that list index. Lookups then go uid to index to record.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{

	[System.Serializable]
	public class TalkDef_accessor : AccessorBase<TALKDEF>
	{
		//!< キーに対応する配列インデックスを入れておくテーブル
		private Dictionary<uint, int> _uidtable;



		public TalkDef_accessor()
		{}
		public TalkDef_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}

		/// <summary>
		/// A negative result from _attach_header is returned before either table is replaced, and 0
		/// means the loop finished. A duplicate uid throws ArgumentException from Dictionary.Add.
		/// </summary>
		public override int attach(byte[] tableheader)
		{
			int tmp = _attach_header(tableheader, "TalkDef_accessor", 0);
			if (tmp < 0)
			{
				return tmp;
			}

			using (MemoryStream mem = new MemoryStream(tableheader))
			{
				int offset = GetTableDataOffset();
				int size = GetTableSize();
				_table = new List<TALKDEF>();
				_uidtable = new Dictionary<uint, int>();

				for (int index = 0; index < GetSize(); ++index)
				{
					TALKDEF record = new TALKDEF();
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
		public TALKDEF this[uint uid]
		{
			get
			{
				// Any lookup failure is printed and turned into new TALKDEF(): uid 0, null text
				// and all ids zero.
				try
				{
					return _table[_uidtable[uid]];
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					return new TALKDEF();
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
		/// Each get_ method here indexes without a fallback, so an unknown uid throws
		/// KeyNotFoundException; check HasUIDRecord first or use the indexer. TALKDEF is a struct,
		/// so each call copies the stored record before reading the field.
		/// </summary>
		public uint get_uid(uint uid)
		{
			return _table[_uidtable[uid]].uid;
		}
		/// <summary>
		/// テキスト
		/// </summary>
		public string get_text(uint uid)
		{
			return _table[_uidtable[uid]].text;
		}
		/// <summary>
		/// キャラリソース
		/// </summary>
		public uint get_resId(uint uid)
		{
			return _table[_uidtable[uid]].resId;
		}
		/// <summary>
		/// 背景リソース
		/// </summary>
		public uint get_backResId(uint uid)
		{
			return _table[_uidtable[uid]].backResId;
		}
		/// <summary>
		/// キャラ名
		/// </summary>
		public uint get_name(uint uid)
		{
			return _table[_uidtable[uid]].name;
		}
		/// <summary>
		/// se
		/// </summary>
		public uint get_se(uint uid)
		{
			return _table[_uidtable[uid]].se;
		}
	}
} // namespace DBaccessor
