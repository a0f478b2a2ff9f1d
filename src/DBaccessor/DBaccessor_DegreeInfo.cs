/*
 * Decodes a binary table of DEGREEINFO records into memory and serves them by uid.
 * DegreeInfo_accessor.attach checks the header with _attach_header. It then seeks to each record's
 * start and lets DEGREEINFO.AttachData read six little-endian 32-bit fields. Each record is
 * appended to _table while _uidtable maps its uid to the list index. Every lookup goes through
 * that map, so attach must succeed before the indexer, getters, enumeration or GetAllUid are used.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

namespace DBaccessor {

	[Serializable]
	public struct DEGREEINFO {

		[SerializeField] private uint _uid;
		[SerializeField] [Tooltip("称号名")] private uint _name;
		[SerializeField] [Tooltip("称号画像")] private uint _image;
		[SerializeField] [Tooltip("称号獲得条件")] private uint _condition;
		[SerializeField] [Tooltip("称号獲得必要回数")] private int _condition_num;
		[SerializeField] [Tooltip("獲得条件仮テキスト")] private uint _text;

		public uint uid { get => _uid; private set => _uid = value; }
		public uint name { get => _name; private set => _name = value; }
		public uint image { get => _image; private set => _image = value; }
		public uint condition { get => _condition; private set => _condition = value; }
		public int condition_num { get => _condition_num; private set => _condition_num = value; }
		public uint text { get => _text; private set => _text = value; }

		public const uint InitialTitle = 27;
		
		public const int RECORD_SIZE = 0;

		public void AttachData(Stream stream, AccessorBase<DEGREEINFO> accessor)
		{
			// The reader is left open, because disposing a BinaryReader also closes the
			// MemoryStream that attach keeps seeking in for later records.
			BinaryReader _reader = new BinaryReader(stream);

	        // Reads 24 bytes in declaration order; the distance between records comes from the
	        // stride in attach, not from this count.
	        _uid = _reader.ReadUInt32();
	        _name = _reader.ReadUInt32();
	        _image = _reader.ReadUInt32();
	        _condition = _reader.ReadUInt32();
	        _condition_num = _reader.ReadInt32();
	        _text = _reader.ReadUInt32();
		}
	}

[Serializable]
public class DegreeInfo_accessor : AccessorBase<DEGREEINFO> {

	public DegreeInfo_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}

	public DegreeInfo_accessor()
	{
		
	}

	public override int attach(byte[] tableheader)
	{
		// A negative result from the header check is returned at once, and nothing below runs, so
		// _table and _uidtable keep whatever they held before.
		int offset = _attach_header(tableheader, "DegreeInfo_accessor", 0);
		if(offset < 0) return offset;
			
		MemoryStream stream = new MemoryStream(tableheader);
		int pos = GetTableDataOffset();
		int size = GetTableSize();
		
		_table = new List<DEGREEINFO>();
		_uidtable = new Dictionary<uint, int>();
        for (int i = 0; i < (int)GetSize(); ++i) {
            DEGREEINFO instance = new DEGREEINFO();
			// Seeking to pos for every record keeps each record on its stride even if AttachData
			// reads fewer bytes than the stride. For example, a data offset of 16 and a stride of
			// 24 put record 2 at 16 + 2 × 24 = 64.
			stream.Seek((long)pos, SeekOrigin.Begin);
            instance.AttachData(stream, this);
			_table.Add(instance);
			// Dictionary.Add throws on a uid that is already present, so every uid in the table
			// must be distinct for attach to reach its return.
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

	public DEGREEINFO this[uint uid]
	{
		get  {
			// An unknown uid makes the dictionary throw. The exception is written to the console
			// and a default DEGREEINFO with every field zero is returned instead.
			try {
			return _table[_uidtable[uid]];
			} catch (Exception e) {
				Console.WriteLine(e);
			}
			return new DEGREEINFO();
		}
	}

    public bool HasUIDRecord(uint uid)
    {
        return _uidtable.ContainsKey(uid);
    }

	/// <summary>
	/// Unlike the indexer, these getters let a KeyNotFoundException for an unknown uid reach the
	/// caller.
	/// </summary>
	public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
	public uint get_name(uint uid) { return _table[_uidtable[uid]].name; }
	public uint get_image(uint uid) { return _table[_uidtable[uid]].image; }
	public uint get_condition(uint uid) { return _table[_uidtable[uid]].condition; }
	public int get_condition_num(uint uid) { return _table[_uidtable[uid]].condition_num; }
	public uint get_text(uint uid) { return _table[_uidtable[uid]].text; }

	public int Count {
		get {
			return _table.Count;
		}
	}

	public uint[] GetAllUid()
	{
		// The keys are copied, so changing the returned array leaves the lookup untouched.
		List<uint> uids = new List<uint>(_uidtable.Keys);
		return uids.ToArray();
	}
}	
}
