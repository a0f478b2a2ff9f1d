/*
 * Loads chapter records from a byte array and looks them up by uid. Each CHAPTERINFO holds eight
 * uint32 header values followed by two fixed arrays of 40 stage values, one normal and one hard.
 * attach checks the header, seeks to each record's offset, lets AttachData read the record and
 * notes each uid's position in _uidtable. The indexer, HasUIDRecord, the per-field getters and the
 * enumerator go through that map, while GetData reads by position in load order.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

namespace DBaccessor
{
	[Serializable()]
	public struct CHAPTERINFO
	{
		/// <summary>
		/// Compile-time uint values on the struct; AttachData reads nothing from them.
		/// </summary>
		public const uint START = 100;
		public const uint CommingSoon = 0;
		/// <summary>
		/// Sets both the stage_normal length and how many uint32 values are read for it; a value
		/// that disagrees with the binary layout makes stage_hard read from the wrong bytes.
		/// </summary>
		public const int STAGE_NORMAL_NUMBER = 40;
		public const int STAGE_HARD_NUMBER = 40;
		[SerializeField][Tooltip("ユニークID")]
		private uint _uid;
		public uint uid{ get{ return _uid; } private set{ _uid = value;} }
		[SerializeField][Tooltip("章番号")]
		private uint _indexMsg;
		public uint indexMsg{ get{ return _indexMsg; } private set{_indexMsg = value;} }
		[SerializeField][Tooltip("章タイトル")]
		private uint _title;
		public uint title{ get{ return _title; } private set{_title = value;} }
		[SerializeField][Tooltip("アイコン画像")]
		private uint _icon;
		public uint icon{ get{ return _icon; } private set{_icon = value;} }
		[SerializeField][Tooltip("アンロックメッセージ")]
		private uint _unlockMsg_normal;
		public uint unlockMsg_normal{ get{ return _unlockMsg_normal; } private set{_unlockMsg_normal = value;} }
		[SerializeField]
		private uint _unlockMsg_hard;
		public uint unlockMsg_hard{ get{ return _unlockMsg_hard; } private set{_unlockMsg_hard = value;} }
		[SerializeField][Tooltip("話選択画面画像")]
		private uint _frame;
		public uint frame{ get{ return _frame; } private set{_frame = value;} }
		[SerializeField][Tooltip("あらすじ")]
		private uint _synopsis;
		public uint synopsis{ get{ return _synopsis; } private set{_synopsis = value;} }
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = STAGE_NORMAL_NUMBER)]
		[SerializeField][Tooltip("ノーマル")]
		private uint[] _stage_normal;
		public uint[] stage_normal{ get{ return _stage_normal; } private set{_stage_normal = value;} }
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = STAGE_HARD_NUMBER)]
		[SerializeField][Tooltip("ハード")]
		private uint[] _stage_hard;
		public uint[] stage_hard{ get{ return _stage_hard; } private set{_stage_hard = value;} }

		public const int RECORD_SIZE = 0;

		// read binary and attach
		public void AttachData(System.IO.Stream stream, AccessorBase<CHAPTERINFO> accessor)
		{
			// Reads 352 bytes per record, in exactly this order: eight uint32 fields (32), 40
			// normal stage values (160) and 40 hard stage values (160).
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);

			// uid
			_uid = bin.ReadUInt32();
			_indexMsg = bin.ReadUInt32();
			_title = bin.ReadUInt32();
			_icon = bin.ReadUInt32();
			_unlockMsg_normal = bin.ReadUInt32();
			_unlockMsg_hard = bin.ReadUInt32();
			_frame = bin.ReadUInt32();
			_synopsis = bin.ReadUInt32();
			_stage_normal = new uint[STAGE_NORMAL_NUMBER];
			for(int i = 0; i<STAGE_NORMAL_NUMBER; i++){
				_stage_normal[i] = bin.ReadUInt32();
			}
			_stage_hard = new uint[STAGE_HARD_NUMBER];
			for(int i = 0; i<STAGE_HARD_NUMBER; i++){
				_stage_hard[i] = bin.ReadUInt32();
			}
		}
	}

	[Serializable()]
	public class ChapterInfo_accessor : AccessorBase<CHAPTERINFO>
	{
		public ChapterInfo_accessor() {}
		public ChapterInfo_accessor(byte[] tableheader) { attach(tableheader); }

		private Dictionary<uint, int> _uidtable;

		// Attach binary to accessor
		public override int attach(byte[] tableheader)
		{
			int ret = _attach_header(tableheader, "ChapterInfo_accessor", CHAPTERINFO.RECORD_SIZE);
			if (ret < 0)
				return ret;

			// The records stay usable after this stream is disposed because AttachData copies
			// every value into the struct's own fields and new arrays.
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(tableheader))
			{
				int data_ofs = GetTableDataOffset();
				int t_size = GetTableSize();
				_table = new List<CHAPTERINFO>();
				_uidtable = new Dictionary<uint, int>();
				for (int i = 0; i < GetSize(); i++)
				{
					CHAPTERINFO argh = new CHAPTERINFO();

					// テーブルのどこのオフセットに対応エレメントが記されているか計算済みなのでデータをアタッチ
					stream.Seek(data_ofs, System.IO.SeekOrigin.Begin);
					// Seeking first means each record begins at data_ofs. For example, with a data
					// offset of 64 and GetTableSize returning 352, records begin at 64, 416 and
					// 768.
					argh.AttachData(stream,this);
					_table.Add( argh );
					_uidtable.Add( argh.uid, i );
					//文字列データ読み込みのために次のレコードまでオフセットを計算
					data_ofs += t_size;
				}
			}
			return 0;
		}

		/// <summary>
		/// iteratorを返す
		/// </summary>
		/// <returns>iterator</returns>
		public IEnumerator<uint> GetEnumerator()
		{
			foreach (KeyValuePair<uint, int> pair in _uidtable)
			{
				yield return pair.Key;
			}
		}

		/// <summary>
		/// The returned struct is a copy, but stage_normal and stage_hard are arrays shared with
		/// the stored record, so writing into them changes the loaded table.
		/// </summary>
		public CHAPTERINFO this[uint uid]
		{ get { try
				{ return _table[_uidtable[uid]]; }
				catch(Exception e)
					{ Console.WriteLine(e);
					  return new CHAPTERINFO();	} } }

		/// <summary>
		/// UIDからレコード存在確認
		/// <param name="uid">uid</param>
		/// <returns>存在するならtrue</returns>
		public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }

		public CHAPTERINFO GetData(int index) { return _table[index]; }
		public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
		public uint get_indexMsg(uint uid) { return _table[_uidtable[uid]].indexMsg; }
		public uint get_title(uint uid) { return _table[_uidtable[uid]].title; }
		public uint get_icon(uint uid) { return _table[_uidtable[uid]].icon; }
		public uint get_unlockMsg_normal(uint uid) { return _table[_uidtable[uid]].unlockMsg_normal; }
		public uint get_unlockMsg_hard(uint uid) { return _table[_uidtable[uid]].unlockMsg_hard; }
		public uint get_frame(uint uid) { return _table[_uidtable[uid]].frame; }
		public uint get_synopsis(uint uid) { return _table[_uidtable[uid]].synopsis; }
		/// <summary>
		/// idx is 0 to 39; the uid lookup comes first, so an unknown uid throws
		/// KeyNotFoundException before idx is checked.
		/// </summary>
		public uint get_stage_normal(uint uid, int idx) { return _table[_uidtable[uid]].stage_normal[idx]; }
		public uint get_stage_hard(uint uid, int idx) { return _table[_uidtable[uid]].stage_hard[idx]; }
	}
} //end namespace;
