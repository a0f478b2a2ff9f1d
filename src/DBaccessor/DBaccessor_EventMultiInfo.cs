/*
 * Decodes a binary table of multi-event records and serves them by uid.
 * EventMultiInfo_accessor.attach validates the header. It then seeks to each record's start, lets
 * EVENTMULTIINFO.AttachData read the fixed fields and a ten-entry stage array, and stores the
 * record in _table with its list index in _uidtable. Lookups by uid all depend on that map, so
 * attach has to succeed first.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

namespace DBaccessor {

	[Serializable]
	public struct EVENTMULTIINFO {
		
		[SerializeField] private uint _uid;
		[SerializeField] [Tooltip("開催期間")] private uint _schedule_id;
		[SerializeField] private uint _titleImage;
		[SerializeField] private uint _smallImage;
		[SerializeField] private uint _frameImage;
		[SerializeField] private uint _bgImage;
		[SerializeField] [Tooltip("リザルト画面で表示するバナー画像")] private uint _resultImage;
		/// <summary>
		/// SizeConst uses STAGE_NUMBER, so the marshalled length and the read loop in AttachData
		/// stay at 10 together.
		/// </summary>
		[SerializeField] [Tooltip("イベントに紐づいたステージ"), MarshalAs(UnmanagedType.ByValArray, SizeConst = STAGE_NUMBER)] private uint[] _stage;
		[SerializeField] [Tooltip("イベント識別用")] private uint _clear_type;
		[SerializeField] [Tooltip("イベントアイテムID")] private uint _event_item_id;
		[SerializeField] [Tooltip("開催回数")] private ushort _events_num;

		public uint uid { get => _uid; private set => _uid = value; }
		public uint schedule_id { get => _schedule_id; private set => _schedule_id = value; }
		public uint titleImage { get => _titleImage; private set => _titleImage = value; }
		public uint smallImage { get => _smallImage; private set => _smallImage = value; }
		public uint frameImage { get => _frameImage; private set => _frameImage = value; }
		public uint bgImage { get => _bgImage; private set => _bgImage = value; }
		public uint resultImage { get => _resultImage; private set => _resultImage = value; }
		public uint[] stage { get => _stage; private set => _stage = value; }
		public uint clear_type { get => _clear_type; private set => _clear_type = value; }
		public uint event_item_id { get => _event_item_id; private set => _event_item_id = value; }
		public ushort events_num { get => _events_num; private set => _events_num = value; }

		public const int STAGE_NUMBER = 10;
		
		public const int RECORD_SIZE = 0;

		public void AttachData(Stream stream, AccessorBase<EVENTMULTIINFO> accessor)
		{
			// Not disposed, since that would close the stream attach still needs.
			BinaryReader _reader = new BinaryReader(stream);

	        // Reads 80 bytes little-endian: seven 4-byte fields (28), ten stage entries (40), two
	        // more 4-byte fields (8), one 16-bit count and two dropped bytes.
	        _uid = _reader.ReadUInt32();
	        _schedule_id = _reader.ReadUInt32();
	        _titleImage = _reader.ReadUInt32();
	        _smallImage = _reader.ReadUInt32();
	        _frameImage = _reader.ReadUInt32();
	        _bgImage = _reader.ReadUInt32();
	        _resultImage = _reader.ReadUInt32();
	        // A fresh array per record, filled with exactly STAGE_NUMBER values.
	        _stage = new uint[STAGE_NUMBER];
	        for (int listCnt=0; listCnt < STAGE_NUMBER;listCnt++)
		        _stage[listCnt] = _reader.ReadUInt32();
	        _clear_type = _reader.ReadUInt32();
	        _event_item_id = _reader.ReadUInt32();
	        // events_num is the only 16-bit field. The two bytes after it are read and discarded,
	        // taking the record from 78 to 80 bytes.
	        _events_num = _reader.ReadUInt16();
	        byte __dummy_1 = _reader.ReadByte();
	        byte __dummy_2 = _reader.ReadByte();
		}
	}

[Serializable]
public class EventMultiInfo_accessor : AccessorBase<EVENTMULTIINFO> {

	public EventMultiInfo_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}

	public EventMultiInfo_accessor()
	{
		
	}

	public override int attach(byte[] tableheader)
	{
		// On a negative header result the method stops here and returns that value.
		int offset = _attach_header(tableheader, "EventMultiInfo_accessor", 0);
		if(offset < 0) return offset;
			
		MemoryStream stream = new MemoryStream(tableheader);
		int pos = GetTableDataOffset();
		int size = GetTableSize();
		
		_table = new List<EVENTMULTIINFO>();
		_uidtable = new Dictionary<uint, int>();
        for (int i = 0; i < (int)GetSize(); ++i) {
            EVENTMULTIINFO instance = new EVENTMULTIINFO();
			// Seeking before each read keeps records on the stride from GetTableSize, independent
			// of how many bytes AttachData read.
			stream.Seek((long)pos, SeekOrigin.Begin);
            instance.AttachData(stream, this);
			_table.Add(instance);
			// A repeated uid throws from Dictionary.Add, so uids must be unique.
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

	public EVENTMULTIINFO this[uint uid]
	{
		get  {
			// An unknown uid is logged and yields a default record whose stage array is null.
			try {
			return _table[_uidtable[uid]];
			} catch (Exception e) {
				Console.WriteLine(e);
			}
			return new EVENTMULTIINFO();
		}
	}

    public bool HasUIDRecord(uint uid)
    {
        return _uidtable.ContainsKey(uid);
    }

	public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
	public uint get_schedule_id(uint uid) { return _table[_uidtable[uid]].schedule_id; }
	public ushort get_events_num(uint uid) { return _table[_uidtable[uid]].events_num; }
	public uint get_titleImage(uint uid) { return _table[_uidtable[uid]].titleImage; }
	public uint get_smallImage(uint uid) { return _table[_uidtable[uid]].smallImage; }
	public uint get_frameImage(uint uid) { return _table[_uidtable[uid]].frameImage; }
	public uint get_bgImage(uint uid) { return _table[_uidtable[uid]].bgImage; }
	public uint get_resultImage(uint uid) { return _table[_uidtable[uid]].resultImage; }
	/// <summary>
	/// idx must be 0 to 9; outside that range, or for an unknown uid, the call throws.
	/// </summary>
	public uint get_stage(uint uid, int idx) { return _table[_uidtable[uid]].stage[idx]; }
	public uint get_clear_type(uint uid) { return _table[_uidtable[uid]].clear_type; }
	public uint get_event_item_id(uint uid) { return _table[_uidtable[uid]].event_item_id; }
}	
}
