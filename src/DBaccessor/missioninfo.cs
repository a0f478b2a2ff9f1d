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
/// One progress entry: four 32-bit fields, 16 bytes, read from a reader that the enclosing
/// MISSIONINFO record has already positioned.
/// </summary>
[Serializable]
		public struct MISSIONINFO_PROGRESS_LIST {
			[SerializeField, Tooltip("0")]
			public Int32 arg;
			
			[SerializeField, ]
			public UInt32 group;
			
			[SerializeField, ]
			public UInt32 id;
			
			[SerializeField, ]
			public Int32 num;
			

			/// <summary>
			/// Takes the parent's BinaryReader rather than a Stream, so each entry continues
			/// exactly where the previous one stopped, with no seeking between entries.
			/// </summary>
			public void AttachData(BinaryReader bin, AccessorBase<MISSIONINFO> accessor) {
				arg = bin.ReadInt32(); 
				group = bin.ReadUInt32(); 
				id = bin.ReadUInt32(); 
				num = bin.ReadInt32(); 
			}
		}; // end of MISSIONINFO_PROGRESS_LIST

/// <summary>
/// Each record reads 32 bytes of scalar fields, then 34 progress entries of 16 bytes, for 576 bytes
/// in all.
/// </summary>
[Serializable]
		public struct MISSIONINFO
		{
			[SerializeField, Tooltip("ユニークID"), ]
			private UInt32 _uid;
			public UInt32 uid { get { return _uid; } private set { _uid = value; } }


			[SerializeField, Tooltip("ミッション名"), ]
			private String _title;
			public String title { get { return _title; } private set { _title = value; } }


			[SerializeField, Tooltip("ミッション内容"), ]
			private UInt32 _detail;
			public UInt32 detail { get { return _detail; } private set { _detail = value; } }


			[SerializeField, Tooltip("どのタブに表示するか"), ]
			private UInt32 _tab_type;
			public UInt32 tab_type { get { return _tab_type; } private set { _tab_type = value; } }


			[SerializeField, Tooltip("優先表示設定"), ]
			private Int32 _priority;
			public Int32 priority { get { return _priority; } private set { _priority = value; } }


			[SerializeField, Tooltip("前提ミッション"), ]
			private UInt32 _premise_mission;
			public UInt32 premise_mission { get { return _premise_mission; } private set { _premise_mission = value; } }


			[SerializeField, Tooltip("前提ミッション段階"), ]
			private UInt32 _premise_progress;
			public UInt32 premise_progress { get { return _premise_progress; } private set { _premise_progress = value; } }


			[SerializeField, Tooltip("ミッションクリア条件"), ]
			private UInt32 _clear_type;
			public UInt32 clear_type { get { return _clear_type; } private set { _clear_type = value; } }


			/// <summary>
			/// SizeConst must stay equal to PROGRESS_LIST_NUMBER, which sets how many entries
			/// AttachData creates and reads.
			/// </summary>
			[SerializeField, Tooltip("段階数"), ]
			[MarshalAs(UnmanagedType.ByValArray, SizeConst=34)]
			private MISSIONINFO_PROGRESS_LIST[] _progress_list;
			public MISSIONINFO_PROGRESS_LIST[] progress_list { get { return _progress_list; } private set { _progress_list = value; } }


			public const int PROGRESS_LIST_NUMBER = 34;

			public const int RECORD_SIZE = 0;

			public void AttachData(Stream stream, AccessorBase<MISSIONINFO> accessor) {
				BinaryReader bin = new BinaryReader(stream);
				_uid = bin.ReadUInt32();
				// The title is not stored inline. The Int32 read here goes to GetStringUTF8, and
				// only the returned string is kept.
				_title = accessor.GetStringUTF8(bin.ReadInt32());
				_detail = bin.ReadUInt32();
				_tab_type = bin.ReadUInt32();
				_priority = bin.ReadInt32();
				_premise_mission = bin.ReadUInt32();
				_premise_progress = bin.ReadUInt32();
				_clear_type = bin.ReadUInt32();
				// Creating an array of structs with new gives 34 zeroed entries, which the loop
				// then fills in place.
				_progress_list = new MISSIONINFO_PROGRESS_LIST[PROGRESS_LIST_NUMBER];
				for (int i=0; i<PROGRESS_LIST_NUMBER; i++) {
					// Calling AttachData on the array element itself updates the stored entry.
					// Copying the element into a local first would fill only the copy and leave
					// zeros in the array.
					_progress_list[i].AttachData(bin, accessor);
				}
			}

		} /* end of struct definition */

		[Serializable]
		public class MissionInfo_accessor : AccessorBase<MISSIONINFO>
		{
			private Dictionary<uint, int> _uidtable;

			/// Constructor
			public MissionInfo_accessor()
			{
			}
			public MissionInfo_accessor(Byte[] tableheader)
			{
				attach(tableheader);
			}

			/// for upper class: テーブルデータをベースクラスが保持できる形式に変換して格納する。
			override public int attach(Byte[] tableheader)
			{
				// The string passed here names this accessor to _attach_header. A negative result
				// stops loading before any record is read.
				int ret = _attach_header(tableheader, "MissionInfo_accessor", 0);
				if (ret < 0) return ret;

				using (MemoryStream ms = new MemoryStream(tableheader)) {
					int table_size_bytes = GetTableDataOffset();
					int record_size_bytes = GetTableSize();
					_table = new List<MISSIONINFO>();
					_uidtable = new Dictionary<uint, int>();
					// Every record is read from a seek to its own offset, so a stride from
					// GetTableSize() larger than 576 bytes leaves the extra bytes unread.
					for (int r=0; r<GetSize(); r++) {
						MISSIONINFO data = new MISSIONINFO();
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
			/// On a miss the default record has title and progress_list null, so indexing
			/// progress_list on it throws.
			/// </summary>
			public MISSIONINFO this[uint uid]
			{
				get {
					try {
						int __index = _uidtable[uid];
						return	_table[__index];
					} catch (System.Exception e) {
						Console.WriteLine(e);
						return default(MISSIONINFO);
					}
				}
			}

			public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }
			public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
			public String get_title(uint uid) { return _table[_uidtable[uid]].title; }
			public uint get_detail(uint uid) { return _table[_uidtable[uid]].detail; }
			public uint get_tab_type(uint uid) { return _table[_uidtable[uid]].tab_type; }
			public Int32 get_priority(uint uid) { return _table[_uidtable[uid]].priority; }
			public uint get_premise_mission(uint uid) { return _table[_uidtable[uid]].premise_mission; }
			public uint get_premise_progress(uint uid) { return _table[_uidtable[uid]].premise_progress; }
			public uint get_clear_type(uint uid) { return _table[_uidtable[uid]].clear_type; }
			/// <summary>
			/// idx selects one of the 34 entries, from 0 to 33. A wrong idx throws
			/// IndexOutOfRangeException, and an unknown uid throws KeyNotFoundException.
			/// </summary>
			public Int32 get_progress_list_arg(uint uid, int idx) { return _table[_uidtable[uid]].progress_list[idx].arg; }
			public uint get_progress_list_group(uint uid, int idx) { return _table[_uidtable[uid]].progress_list[idx].group; }
			public uint get_progress_list_id(uint uid, int idx) { return _table[_uidtable[uid]].progress_list[idx].id; }
			public Int32 get_progress_list_num(uint uid, int idx) { return _table[_uidtable[uid]].progress_list[idx].num; }
		} /* end of accessor class */

	} // end of namespace DBaccessor
