	/*
	 *	This is an auto-generated code.
	 */

	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	namespace DBaccessor
	{

/// <summary>
/// Three UInt32 fields (uid, name and icon) read back to back, 12 bytes per record.
/// </summary>
[Serializable]
		public struct MULTIROOMPOLICYTYPE
		{
			[SerializeField, Tooltip("変更不可"), ]
			private UInt32 _uid;
			public UInt32 uid { get { return _uid; } private set { _uid = value; } }


			/// <summary>
			/// name and icon are kept as numbers. Neither is resolved through GetStringUTF8 during
			/// loading.
			/// </summary>
			[SerializeField, ]
			private UInt32 _name;
			public UInt32 name { get { return _name; } private set { _name = value; } }


			[SerializeField, ]
			private UInt32 _icon;
			public UInt32 icon { get { return _icon; } private set { _icon = value; } }


			public const int RECORD_SIZE = 0;

			/// <summary>
			/// The reads must stay in the order uid, name, icon. Reordering them would put each
			/// value into the wrong field.
			/// </summary>
			public void AttachData(Stream stream, AccessorBase<MULTIROOMPOLICYTYPE> accessor) {
				BinaryReader bin = new BinaryReader(stream);
				_uid = bin.ReadUInt32();
				_name = bin.ReadUInt32();
				_icon = bin.ReadUInt32();
			}

		} /* end of struct definition */

		/// <summary>
		/// Accessor for MULTIROOMPOLICYTYPE tables, pairing the record list with a uid index.
		/// </summary>
		[Serializable]
		public class MultiRoomPolicyType_accessor : AccessorBase<MULTIROOMPOLICYTYPE>
		{
			private Dictionary<uint, int> _uidtable;

			/// Constructor
			public MultiRoomPolicyType_accessor()
			{
			}
			public MultiRoomPolicyType_accessor(Byte[] tableheader)
			{
				attach(tableheader);
			}

			/// for upper class: テーブルデータをベースクラスが保持できる形式に変換して格納する。
			override public int attach(Byte[] tableheader)
			{
				int ret = _attach_header(tableheader, "MultiRoomPolicyType_accessor", 0);
				if (ret < 0) return ret;

				using (MemoryStream ms = new MemoryStream(tableheader)) {
					int table_size_bytes = GetTableDataOffset();
					// The byte stride between records comes from GetTableSize(), not from the
					// struct's RECORD_SIZE constant.
					int record_size_bytes = GetTableSize();
					_table = new List<MULTIROOMPOLICYTYPE>();
					_uidtable = new Dictionary<uint, int>();
					for (int r=0; r<GetSize(); r++) {
						MULTIROOMPOLICYTYPE data = new MULTIROOMPOLICYTYPE();
						ms.Seek(table_size_bytes, SeekOrigin.Begin);
						data.AttachData(ms, this);
						_table.Add(data);
						// Storing position r means a uid lookup costs a dictionary probe plus a
						// list index. A repeated uid throws here and stops the load.
						_uidtable.Add(data.uid, r);
						table_size_bytes += record_size_bytes;
					}
				}
				return 0;
			}

			/// Some things useful...
			public IEnumerator<uint> GetEnumerator()
			{
				foreach (System.Collections.Generic.KeyValuePair<uint, int> ent in _uidtable) {
					yield return ent.Key;
				}
			}
			/// <summary>
			/// On a miss this returns a record with every field 0 instead of throwing, so check
			/// HasUIDRecord when 0 could be a real value.
			/// </summary>
			public MULTIROOMPOLICYTYPE this[uint uid]
			{
				get {
					try {
						int __index = _uidtable[uid];
						return	_table[__index];
					} catch (System.Exception e) {
						Console.WriteLine(e);
						return default(MULTIROOMPOLICYTYPE);
					}
				}
			}

			public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }
			public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
			public uint get_name(uint uid) { return _table[_uidtable[uid]].name; }
			/// <summary>
			/// Throws KeyNotFoundException for an unknown uid, whereas the indexer above returns a
			/// record with icon 0 in that case.
			/// </summary>
			public uint get_icon(uint uid) { return _table[_uidtable[uid]].icon; }
		} /* end of accessor class */

	} // end of namespace DBaccessor
