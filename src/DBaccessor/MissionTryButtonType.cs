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
/// Each record carries only its uid, a single 4-byte field.
/// </summary>
[Serializable]
		public struct MISSIONTRYBUTTONTYPE
		{
			[SerializeField, Tooltip("UID"), ]
			private UInt32 _uid;
			public UInt32 uid { get { return _uid; } private set { _uid = value; } }

			/// <summary>
			/// NONE is 0, the same uid the indexer returns in its default record for an unknown
			/// uid. A failed lookup therefore looks like a NONE record by uid alone, and only
			/// HasUIDRecord tells them apart.
			/// </summary>
			public const UInt32 NONE = 0;
			public const UInt32 SCENARIO = 1;
			public const UInt32 EVENT = 2;
			public const UInt32 STAGEDETAIL = 3;
			public const UInt32 MULTITOP = 4;

			public const int RECORD_SIZE = 0;

			/// <summary>
			/// Reads exactly 4 bytes. Because attach seeks to each record's start, a table stride
			/// larger than 4 does not misalign the next read.
			/// </summary>
			public void AttachData(Stream stream, AccessorBase<MISSIONTRYBUTTONTYPE> accessor) {
				BinaryReader bin = new BinaryReader(stream);
				_uid = bin.ReadUInt32();
			}

		} /* end of struct definition */

		[Serializable]
		public class MissionTryButtonType_accessor : AccessorBase<MISSIONTRYBUTTONTYPE>
		{
			private Dictionary<uint, int> _uidtable;

			/// Constructor
			public MissionTryButtonType_accessor()
			{
			}
			/// <summary>
			/// Loads at once, but the status from attach is not kept. A caller that needs to see a
			/// failure should use the parameterless constructor and call attach itself.
			/// </summary>
			public MissionTryButtonType_accessor(Byte[] tableheader)
			{
				attach(tableheader);
			}

			/// for upper class: テーブルデータをベースクラスが保持できる形式に変換して格納する。
			override public int attach(Byte[] tableheader)
			{
				int ret = _attach_header(tableheader, "MissionTryButtonType_accessor", 0);
				if (ret < 0) return ret;

				using (MemoryStream ms = new MemoryStream(tableheader)) {
					int table_size_bytes = GetTableDataOffset();
					int record_size_bytes = GetTableSize();
					_table = new List<MISSIONTRYBUTTONTYPE>();
					_uidtable = new Dictionary<uint, int>();
					for (int r=0; r<GetSize(); r++) {
						MISSIONTRYBUTTONTYPE data = new MISSIONTRYBUTTONTYPE();
						ms.Seek(table_size_bytes, SeekOrigin.Begin);
						data.AttachData(ms, this);
						_table.Add(data);
						// The uid is both this record's only field and its lookup key, so the
						// index just maps each uid to its row. For example, a third record with
						// uid 3 maps 3 to 2.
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
			public MISSIONTRYBUTTONTYPE this[uint uid]
			{
				get {
					try {
						int __index = _uidtable[uid];
						return	_table[__index];
					} catch (System.Exception e) {
						Console.WriteLine(e);
						return default(MISSIONTRYBUTTONTYPE);
					}
				}
			}

			public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }
			/// <summary>
			/// Returns the uid passed in when it exists and throws KeyNotFoundException otherwise.
			/// </summary>
			public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
		} /* end of accessor class */

	} // end of namespace DBaccessor
