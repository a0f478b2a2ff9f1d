/*
 * Decodes a binary table of event chapter records and serves them by uid.
 * EventChapterInfo_accessor.attach checks the header, then handles each record in turn: it seeks
 * to the record's start, lets EVENTCHAPTERINFO.AttachData read it, appends it to _table and maps
 * its uid to the list index in _uidtable. Each record holds two fixed-length uint arrays and one
 * string. The string is stored as an int32 that AttachData hands to the accessor's GetStringUTF8,
 * which is why AttachData takes the accessor as a parameter. The indexer, HasUIDRecord, the
 * getters and enumeration all use _uidtable, so they need a successful attach first.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

namespace DBaccessor {

	[Serializable]
	public struct EVENTCHAPTERINFO {
		
		[SerializeField] [Tooltip("ユニークID")] private uint _uid;
		[SerializeField] [Tooltip("表示優先度(降順)")] private int _priority;
		[SerializeField] [Tooltip("フレーム画像")] private uint _frame;
		[SerializeField] [Tooltip("バナー画像")] private uint _banner;
		[SerializeField] [Tooltip("ルールURL")] private string _ruleURL;
		/// <summary>
		/// Once AttachData has run, this array holds SCHEDULE_LIST_NUMBER entries, matching the
		/// MarshalAs SizeConst of 6.
		/// </summary>
		[SerializeField] [Tooltip("開催期間"), MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] private uint[] _schedule_list;
		[SerializeField] [Tooltip("バトルリザルトのバナー")] private uint _resultBanner;
		[SerializeField] [Tooltip("イベントアイテムID")] private uint _event_item_id;
		[SerializeField] [Tooltip("ミッションクリアタイプ")] private uint _mission_clear_type;
		[SerializeField] [Tooltip("イベントステージ"), MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)] private uint[] _stage_list;
		[SerializeField] private byte _enable_unlock;

		public uint uid { get => _uid; private set => _uid = value; }
		public int priority { get => _priority; private set => _priority = value; }
		public uint frame { get => _frame; private set => _frame = value; }
		public uint banner { get => _banner; private set => _banner = value; }
		public string ruleURL { get => _ruleURL; private set => _ruleURL = value; }
		public uint[] schedule_list { get => _schedule_list; private set => _schedule_list = value; }
		public uint resultBanner { get => _resultBanner; private set => _resultBanner = value; }
		public uint event_item_id { get => _event_item_id; private set => _event_item_id = value; }
		public uint mission_clear_type { get => _mission_clear_type; private set => _mission_clear_type = value; }
		public uint[] stage_list { get => _stage_list; private set => _stage_list = value; }
		public byte enable_unlock { get => _enable_unlock; private set => _enable_unlock = value; }
		public const int SCHEDULE_LIST_NUMBER = 6;
		public const int STAGE_LIST_NUMBER = 40;
		
		public const int RECORD_SIZE = 0;

		public void AttachData(Stream stream, AccessorBase<EVENTCHAPTERINFO> accessor)
		{
			// Left undisposed so that the shared MemoryStream stays open for the next record's
			// seek.
			BinaryReader _reader = new BinaryReader(stream);

	        // Fields are read little-endian in declaration order. The layout is four 4-byte
	        // values, a 4-byte string reference, 6 × 4 schedule bytes, three 4-byte values, 40 × 4
	        // stage bytes, one flag byte and three dropped bytes, 220 bytes in all.
	        _uid = _reader.ReadUInt32();
	        _priority = _reader.ReadInt32();
	        _frame = _reader.ReadUInt32();
	        _banner = _reader.ReadUInt32();
	        // The int32 itself is not kept; only the string that GetStringUTF8 makes from it is
	        // stored.
	        _ruleURL = accessor.GetStringUTF8(_reader.ReadInt32());
	        // A new array is made on each call, so no two records share schedule or stage storage.
	        _schedule_list = new uint[SCHEDULE_LIST_NUMBER];
	        for (int listCnt=0; listCnt < SCHEDULE_LIST_NUMBER;listCnt++)
		        _schedule_list[listCnt] = _reader.ReadUInt32();
	        _resultBanner = _reader.ReadUInt32();
	        _event_item_id = _reader.ReadUInt32();
	        _mission_clear_type = _reader.ReadUInt32();
	        _stage_list = new uint[STAGE_LIST_NUMBER];
	        for (int listCnt=0; listCnt < STAGE_LIST_NUMBER;listCnt++)
		        _stage_list[listCnt] = _reader.ReadUInt32();
	        _enable_unlock = _reader.ReadByte();
	        // These three bytes take the record from 217 to 220 bytes; they are read and dropped.
	        byte __dummy_1 = _reader.ReadByte();
	        byte __dummy_2 = _reader.ReadByte();
	        byte __dummy_3 = _reader.ReadByte();
		}
	}

[Serializable]
public class EventChapterInfo_accessor : AccessorBase<EVENTCHAPTERINFO> {

	public EventChapterInfo_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}

	public EventChapterInfo_accessor()
	{
		
	}

	public override int attach(byte[] tableheader)
	{
		// A negative header result is handed back unchanged, and no records are read.
		int offset = _attach_header(tableheader, "EventChapterInfo_accessor", 0);
		if(offset < 0) return offset;
			
		MemoryStream stream = new MemoryStream(tableheader);
		int pos = GetTableDataOffset();
		int size = GetTableSize();
		
		_table = new List<EVENTCHAPTERINFO>();
		_uidtable = new Dictionary<uint, int>();
        for (int i = 0; i < (int)GetSize(); ++i) {
            EVENTCHAPTERINFO instance = new EVENTCHAPTERINFO();
			// Each record starts at the data offset plus its index times the stride, whatever
			// AttachData consumed for the record before it.
			stream.Seek((long)pos, SeekOrigin.Begin);
            instance.AttachData(stream, this);
			_table.Add(instance);
			// A repeated uid makes Dictionary.Add throw, so uids must be distinct within the
			// table.
			_uidtable.Add(instance.uid, i);
			pos += size;
        }
		stream.Dispose();

		return 0;
	}
	
	private Dictionary<uint, int> _uidtable;
	
	public IEnumerator<uint> GetEnumerator()
	{
		foreach (var item in _uidtable)
		{
			yield return item.Key;
		}
	}

	public EVENTCHAPTERINFO this[uint uid]
	{
		get  {
			// For an unknown uid the exception is logged and a default record is returned. Its
			// ruleURL and both arrays are null, so code reading the arrays from it must check
			// first.
			try {
			return _table[_uidtable[uid]];
			} catch (Exception e) {
				Console.WriteLine(e);
			}
			return new EVENTCHAPTERINFO();
		}
	}

    public bool HasUIDRecord(uint uid)
    {
        return _uidtable.ContainsKey(uid);
    }

	public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
	public int get_priority(uint uid) { return _table[_uidtable[uid]].priority; }
	public uint get_frame(uint uid) { return _table[_uidtable[uid]].frame; }
	public uint get_banner(uint uid) { return _table[_uidtable[uid]].banner; }
	public string get_ruleURL(uint uid) { return _table[_uidtable[uid]].ruleURL; }
	/// <summary>
	/// idx must be 0 to 5; any other value throws IndexOutOfRangeException, and an unknown uid
	/// throws KeyNotFoundException.
	/// </summary>
	public uint get_schedule_list(uint uid, int idx) { return _table[_uidtable[uid]].schedule_list[idx]; }
	public uint get_resultBanner(uint uid) { return _table[_uidtable[uid]].resultBanner; }
	public uint get_event_item_id(uint uid) { return _table[_uidtable[uid]].event_item_id; }
	public uint get_mission_clear_type(uint uid) { return _table[_uidtable[uid]].mission_clear_type; }
	/// <summary>
	/// idx must be 0 to 39, one below STAGE_LIST_NUMBER.
	/// </summary>
	public uint get_stage_list(uint uid, int idx) { return _table[_uidtable[uid]].stage_list[idx]; }
	public byte get_enable_unlock(uint uid) { return _table[_uidtable[uid]].enable_unlock; }
}	
}
