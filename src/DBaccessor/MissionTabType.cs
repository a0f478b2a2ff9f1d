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
/// Two 32-bit fields per record, which AttachData reads as 8 consecutive bytes.
/// </summary>
[Serializable]
		public struct MISSIONTABTYPE
		{
			[SerializeField, Tooltip("UID"), ]
			private UInt32 _uid;
			public UInt32 uid { get { return _uid; } private set { _uid = value; } }


			/// <summary>
			/// Although the tooltip calls this a display name, it is read as a plain UInt32 and
			/// never passed through GetStringUTF8, so it holds a number rather than text.
			/// </summary>
			[SerializeField, Tooltip("表示名(サーバ利用あり)"), ]
			private UInt32 _name;
			public UInt32 name { get { return _name; } private set { _name = value; } }


			public const UInt32 DAILY = 1;
			public const UInt32 WEEKLY = 2;
			public const UInt32 FREE = 3;
			public const UInt32 EVENT = 4;

			public const int RECORD_SIZE = 0;

			/// <summary>
			/// Reads uid and then name with no seek, so the caller must first place the stream at
			/// the record's start.
			/// </summary>
			public void AttachData(Stream stream, AccessorBase<MISSIONTABTYPE> accessor) {
				BinaryReader bin = new BinaryReader(stream);
				_uid = bin.ReadUInt32();
				_name = bin.ReadUInt32();
			}

		} /* end of struct definition */

		[Serializable]
		public class MissionTabType_accessor : AccessorBase<MISSIONTABTYPE>
		{
			private Dictionary<uint, int> _uidtable;

			/// Constructor
			public MissionTabType_accessor()
			{
			}
			public MissionTabType_accessor(Byte[] tableheader)
			{
				attach(tableheader);
			}

			/// for upper class: テーブルデータをベースクラスが保持できる形式に変換して格納する。
			override public int attach(Byte[] tableheader)
			{
				// A negative header result is returned unchanged and the loop is skipped, so
				// _uidtable keeps whatever it held before the call.
				int ret = _attach_header(tableheader, "MissionTabType_accessor", 0);
				if (ret < 0) return ret;

				using (MemoryStream ms = new MemoryStream(tableheader)) {
					int table_size_bytes = GetTableDataOffset();
					int record_size_bytes = GetTableSize();
					_table = new List<MISSIONTABTYPE>();
					_uidtable = new Dictionary<uint, int>();
					// GetSize() is evaluated before every pass. With a size of 0 the loop never
					// runs, leaving both collections empty but non-null.
					for (int r=0; r<GetSize(); r++) {
						MISSIONTABTYPE data = new MISSIONTABTYPE();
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
				foreach (System.Collections.Generic.KeyValuePair<uint, int> ent in _uidtable) {
					yield return ent.Key;
				}
			}
			/// <summary>
			/// Catches every exception, not only a missing key. It writes the exception to the
			/// console and returns default(MISSIONTABTYPE), with uid 0 and name 0.
			/// </summary>
			public MISSIONTABTYPE this[uint uid]
			{
				get {
					try {
						int __index = _uidtable[uid];
						return	_table[__index];
					} catch (System.Exception e) {
						Console.WriteLine(e);
						return default(MISSIONTABTYPE);
					}
				}
			}

			public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }
			public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
			/// <summary>
			/// Throws KeyNotFoundException for an unknown uid. Check HasUIDRecord first when the
			/// uid may be absent.
			/// </summary>
			public uint get_name(uint uid) { return _table[_uidtable[uid]].name; }
		} /* end of accessor class */

	} // end of namespace DBaccessor
