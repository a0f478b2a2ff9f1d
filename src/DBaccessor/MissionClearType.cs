	/*
	 *	This is an auto-generated code.
	 */

	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using UnityEngine;

	namespace DBaccessor
	{

/// <summary>
/// Fixed-layout record that AttachData fills field by field from a little-endian binary stream.
/// </summary>
[Serializable]
		public struct MISSIONCLEARTYPE
		{
			[SerializeField, Tooltip("UID"), ]
			private UInt32 _uid;
			public UInt32 uid { get { return _uid; } private set { _uid = value; } }


			[SerializeField, ]
			private String _search_key;
			public String search_key { get { return _search_key; } private set { _search_key = value; } }


			[SerializeField, Tooltip("[挑戦する]ボタンの状態"), ]
			private UInt32 _tryButtonType;
			public UInt32 tryButtonType { get { return _tryButtonType; } private set { _tryButtonType = value; } }


			/// <summary>
			/// AttachData allocates this array with PARAMETER_NUMBER entries, so this SizeConst and
			/// that constant must change together.
			/// </summary>
			[SerializeField, Tooltip("特定のアイテム、ステージでプレイしたか?等の条件指定"), ]
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=76)]
			private UInt32[] _parameter;
			public UInt32[] parameter { get { return _parameter; } private set { _parameter = value; } }


			[SerializeField, Tooltip("クリアの判定を通常と逆にするか"), ]
			private Byte _reverse;
			public Byte reverse { get { return _reverse; } private set { _reverse = value; } }


			[SerializeField, Tooltip("DBに上書きするか"), ]
			private Byte _overwrite;
			public Byte overwrite { get { return _overwrite; } private set { _overwrite = value; } }


			/// <summary>
			/// Sets both the array length AttachData allocates and the number of UInt32 values it
			/// reads: 76 values, or 304 bytes of each record.
			/// </summary>
			public const int PARAMETER_NUMBER = 76;


			public const UInt32 PVP_WIN_COUNT = 5006;
			public const UInt32 DAILY_ALL_CLEAR = 100001;
			public const UInt32 WEEKLY_ALL_CLEAR = 100002;
			public const UInt32 FREE_NUM_CLEAR = 100003;
			public const UInt32 SPECIAL_DEGREE_COUNT = 100004;

			public const int RECORD_SIZE = 0;

			/// <summary>
			/// Reads the fields in declared order with no seeking, so the stream must already sit
			/// at the record's start. The reads consume 4+4+4+304+1+1+2 = 320 bytes.
			/// </summary>
			public void AttachData(Stream stream, AccessorBase<MISSIONCLEARTYPE> accessor) {
				BinaryReader bin = new BinaryReader(stream);
				_uid = bin.ReadUInt32();
				// The Int32 read here is not the key itself. It is handed to the accessor's
				// GetStringUTF8, and only the returned string is kept in _search_key.
				_search_key = accessor.GetStringUTF8(bin.ReadInt32());
				_tryButtonType = bin.ReadUInt32();
				_parameter = new UInt32[PARAMETER_NUMBER];
				for (int i=0; i<PARAMETER_NUMBER; i++) {
					_parameter[i] = bin.ReadUInt32();
				}
				_reverse = bin.ReadByte();
				_overwrite = bin.ReadByte();
				// These two bytes are read and discarded, moving the reader past the two flag
				// bytes to a total of 320 bytes.
				bin.ReadByte();
				bin.ReadByte();
			}

		} /* end of struct definition */

		/// <summary>
		/// Accessor for MISSIONCLEARTYPE tables. It keeps the records in _table and a
		/// uid-to-position index in _uidtable.
		/// </summary>
		[Serializable]
		public class MissionClearType_accessor : AccessorBase<MISSIONCLEARTYPE>
		{
			private Dictionary<uint, int> _uidtable;

			/// Constructor
			public MissionClearType_accessor()
			{
			}
			public MissionClearType_accessor(Byte[] tableheader)
			{
				attach(tableheader);
			}

			/// for upper class: テーブルデータをベースクラスが保持できる形式に変換して格納する。
			override public int attach(Byte[] tableheader)
			{
				int ret = _attach_header(tableheader, "MissionClearType_accessor", 0);
				if (ret < 0) return ret;

				using (MemoryStream ms = new MemoryStream(tableheader)) {
					int table_size_bytes = GetTableDataOffset();
					int record_size_bytes = GetTableSize();
					_table = new List<MISSIONCLEARTYPE>();
					_uidtable = new Dictionary<uint, int>();
					for (int r=0; r<GetSize(); r++) {
						// The record is a struct, so AttachData must fill this local before
						// _table.Add, which stores a copy. Changes made after the Add would not
						// reach the list.
						MISSIONCLEARTYPE data = new MISSIONCLEARTYPE();
						ms.Seek(table_size_bytes, SeekOrigin.Begin);
						data.AttachData(ms, this);
						_table.Add(data);
						_uidtable.Add(data.uid, r);
						table_size_bytes += record_size_bytes;
					}
				}
				return 0;
			}

			/// Some things useful...
			public IEnumerator<uint> GetEnumerator()
			{
				// Yields uids in the dictionary's enumeration order, which is not guaranteed to
				// match file order. Because GetEnumerator is public, callers can write foreach
				// over the accessor itself.
				foreach (System.Collections.Generic.KeyValuePair<uint, int> ent in _uidtable) {
					yield return ent.Key;
				}
			}
			public MISSIONCLEARTYPE this[uint uid]
			{
				get {
					// An absent uid raises KeyNotFoundException. It is caught, printed and turned
					// into a default record whose uid is 0 and whose search_key and parameter are
					// null.
					try {
						int __index = _uidtable[uid];
						return	_table[__index];
					} catch (System.Exception e) {
						Console.WriteLine(e);
						return default(MISSIONCLEARTYPE);
					}
				}
			}

			public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }
			public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
			public String get_search_key(uint uid) { return _table[_uidtable[uid]].search_key; }
			public Byte get_reverse(uint uid) { return _table[_uidtable[uid]].reverse; }
			public Byte get_overwrite(uint uid) { return _table[_uidtable[uid]].overwrite; }
			public uint get_tryButtonType(uint uid) { return _table[_uidtable[uid]].tryButtonType; }
			/// <summary>
			/// Unlike the indexer, this throws on an unknown uid. idx must lie between 0 and 75.
			/// </summary>
			public uint get_parameter(uint uid, int idx) { return _table[_uidtable[uid]].parameter[idx]; }
		} /* end of accessor class */

	} // end of namespace DBaccessor
