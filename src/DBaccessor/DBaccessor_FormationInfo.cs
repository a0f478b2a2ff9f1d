/*
 * Decodes a binary table of formation records and serves them by uid.
 * FormationInfo_accessor.attach checks the header, then seeks to each record in turn.
 * FORMATIONINFO.AttachData reads four unsigned ids and five signed stats, and the record is stored
 * in _table with its list index kept in _uidtable. The indexer, getters and enumeration all
 * resolve uids through that map.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;

namespace DBaccessor {

	[Serializable]
	public struct FORMATIONINFO {
		
		[SerializeField] private uint _uid;
		[SerializeField] [Tooltip("陣形名")] private uint _name_id;
		[SerializeField] [Tooltip("陣形アイコン")] private uint _icon_id;
		[SerializeField] [Tooltip("陣形画像")] private uint _image_id;
		[SerializeField] [Tooltip("HP")] private int _hp;
		[SerializeField] [Tooltip("攻撃力")] private int _attack;
		[SerializeField] [Tooltip("防御力")] private int _defense;
		[SerializeField] [Tooltip("装填速度")] private int _reload;
		[SerializeField] [Tooltip("ランク")] private int _rank;

		public uint uid { get => _uid; private set => _uid = value; }
		public uint name_id { get => _name_id; private set => _name_id = value; }
		public uint icon_id { get => _icon_id; private set => _icon_id = value; }
		public uint image_id { get => _image_id; private set => _image_id = value; }
		public int hp { get => _hp; private set => _hp = value; }
		public int attack { get => _attack; private set => _attack = value; }
		public int defense { get => _defense; private set => _defense = value; }
		public int reload { get => _reload; private set => _reload = value; }
		public int rank { get => _rank; private set => _rank = value; }

		public const int RECORD_SIZE = 0;

		public void AttachData(Stream stream, AccessorBase<FORMATIONINFO> accessor)
		{
			// The reader stays open because disposing it would close the stream attach keeps
			// seeking in.
			BinaryReader _reader = new BinaryReader(stream);

	        // Nine little-endian 4-byte fields, 36 bytes. The first four are unsigned, and the
	        // five stats are signed, so they may hold negative values.
	        _uid = _reader.ReadUInt32();
	        _name_id = _reader.ReadUInt32();
	        _icon_id = _reader.ReadUInt32();
	        _image_id = _reader.ReadUInt32();
	        _hp = _reader.ReadInt32();
	        _attack = _reader.ReadInt32();
	        _defense = _reader.ReadInt32();
	        _reload = _reader.ReadInt32();
	        _rank = _reader.ReadInt32();
		}
	}

[Serializable]
public class FormationInfo_accessor : AccessorBase<FORMATIONINFO> {

	/// <summary>
	/// The return code of attach is ignored here; if the header check fails, _uidtable stays null
	/// and later lookups fail.
	/// </summary>
	public FormationInfo_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}

	public FormationInfo_accessor()
	{
		
	}

	public override int attach(byte[] tableheader)
	{
		// A negative header result ends the method with that value before any record is read.
		int offset = _attach_header(tableheader, "FormationInfo_accessor", 0);
		if(offset < 0) return offset;
			
		MemoryStream stream = new MemoryStream(tableheader);
		int pos = GetTableDataOffset();
		int size = GetTableSize();
		
		_table = new List<FORMATIONINFO>();
		_uidtable = new Dictionary<uint, int>();
        for (int i = 0; i < (int)GetSize(); ++i) {
            FORMATIONINFO instance = new FORMATIONINFO();
			// Positioning each record at offset plus index times stride keeps them aligned even if
			// the stride exceeds the 36 bytes read.
			stream.Seek((long)pos, SeekOrigin.Begin);
            instance.AttachData(stream, this);
			_table.Add(instance);
			// A uid seen twice makes Dictionary.Add throw, so uids must be unique.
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

	public FORMATIONINFO this[uint uid]
	{
		get  {
			// For an unknown uid the exception is written to the console and an all-zero
			// FORMATIONINFO is returned.
			try {
			return _table[_uidtable[uid]];
			} catch (Exception e) {
				Console.WriteLine(e);
			}
			return new FORMATIONINFO();
		}
	}

    public bool HasUIDRecord(uint uid)
    {
        return _uidtable.ContainsKey(uid);
    }

	/// <summary>
	/// These getters throw KeyNotFoundException for an unknown uid instead of returning a default.
	/// </summary>
	public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
	public uint get_name_id(uint uid) { return _table[_uidtable[uid]].name_id; }
	public uint get_icon_id(uint uid) { return _table[_uidtable[uid]].icon_id; }
	public uint get_image_id(uint uid) { return _table[_uidtable[uid]].image_id; }
	public int get_hp(uint uid) { return _table[_uidtable[uid]].hp; }
	public int get_attack(uint uid) { return _table[_uidtable[uid]].attack; }
	public int get_defense(uint uid) { return _table[_uidtable[uid]].defense; }
	public int get_reload(uint uid) { return _table[_uidtable[uid]].reload; }
	public int get_rank(uint uid) { return _table[_uidtable[uid]].rank; }
}	
}
