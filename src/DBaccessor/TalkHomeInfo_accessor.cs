using System;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{

	/// <summary>
	/// Accessor for the TalkHomeInfo table. It maps each uid to its index in _table.
	/// </summary>
	[System.Serializable]
	public class TalkHomeInfo_accessor : AccessorBase<TALKHOMEINFO>
	{
		//!< キーに対応する配列インデックスを入れておくテーブル
		private Dictionary<uint, int> _uidtable;



		public TalkHomeInfo_accessor()
		{}
		public TalkHomeInfo_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}

		public override int attach(byte[] tableheader)
		{
			// A failed header check returns its negative code and loads nothing.
			int tmp = _attach_header(tableheader, "TalkHomeInfo_accessor", 0);
			if (tmp < 0)
			{
				return tmp;
			}

			using (MemoryStream mem = new MemoryStream(tableheader))
			{
				// Record i starts at GetTableDataOffset() + i × GetTableSize().
				int offset = GetTableDataOffset();
				int size = GetTableSize();
				_table = new List<TALKHOMEINFO>();
				_uidtable = new Dictionary<uint, int>();

				for (int index = 0; index < GetSize(); ++index)
				{
					TALKHOMEINFO record = new TALKHOMEINFO();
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
		public TALKHOMEINFO this[uint uid]
		{
			get
			{
				try
				{
					// A missing uid, or a call before attach, returns a default record with every
					// field set to zero.
					return _table[_uidtable[uid]];
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					return new TALKHOMEINFO();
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
			// This throws before attach, because _uidtable is null until then.
			return _uidtable.ContainsKey(uid);
		}
		/// <summary>
		/// 管理番号
		/// </summary>
		public uint get_uid(uint uid)
		{
			// The get_ methods throw for an unknown uid. Check HasUIDRecord first when the uid may
			// be absent.
			return _table[_uidtable[uid]].uid;
		}
		/// <summary>
		/// 時間設定(秒)
		/// </summary>
		public float get_time(uint uid)
		{
			return _table[_uidtable[uid]].time;
		}
		/// <summary>
		/// 次の移行先（無い場合終了）
		/// </summary>
		public uint get_next(uint uid)
		{
			return _table[_uidtable[uid]].next;
		}
		/// <summary>
		/// 喋るキャラ指定
		/// </summary>
		public uint get_chara(uint uid)
		{
			return _table[_uidtable[uid]].chara;
		}
		/// <summary>
		/// 表示文
		/// </summary>
		public uint get_text(uint uid)
		{
			return _table[_uidtable[uid]].text;
		}
		/// <summary>
		/// SDキャラのモーション
		/// </summary>
		public uint get_sdMotion(uint uid)
		{
			return _table[_uidtable[uid]].sdMotion;
		}
		/// <summary>
		/// SDキャラのリソース
		/// </summary>
		public uint get_sdImageResId(uint uid)
		{
			return _table[_uidtable[uid]].sdImageResId;
		}
	}
} // namespace DBaccessor
