/*
 * Decodes a binary table of tutorial records and serves them by uid. Each
 * FEATURESRELEASETUTORIALINFO holds a uid, a serialId and five
 * FEATURESRELEASETUTORIALINFO_CONTENTS entries of three uints each. The parent's AttachData passes
 * its single BinaryReader down to every entry, so the five entries are read back to back.
 * FeaturesReleaseTutorialInfo_accessor.attach seeks to each record, has it decode itself, and
 * indexes it by uid in _uidtable, which every lookup depends on.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

namespace DBaccessor {

	[Serializable]
	public struct FEATURESRELEASETUTORIALINFO_CONTENTS {
		
		[SerializeField] [Tooltip("タイトル")] public uint title;
		[SerializeField] [Tooltip("絵素材")] public uint image;
		[SerializeField] [Tooltip("説明文")] public uint caption;
		/// <summary>
		/// Reads 12 bytes, three little-endian uints, from the reader it is given. Taking the
		/// reader rather than the stream lets all five entries continue from the parent's position.
		/// </summary>
		public void AttachData(BinaryReader bin, AccessorBase<FEATURESRELEASETUTORIALINFO> accessor)
		{
	        title = bin.ReadUInt32();
	        image = bin.ReadUInt32();
	        caption = bin.ReadUInt32();
		}
	}
	
	[Serializable]
	public struct FEATURESRELEASETUTORIALINFO {
		
		[SerializeField] [Tooltip("ユニークID")] private uint _uid;
		[SerializeField] [Tooltip("サーバーが管理する番号")] private uint _serialId;
		/// <summary>
		/// After AttachData this array always has CONTENTS_NUMBER (5) entries.
		/// </summary>
		[SerializeField] [Tooltip("表示内容"), MarshalAs(UnmanagedType.ByValArray, SizeConst = CONTENTS_NUMBER)] private FEATURESRELEASETUTORIALINFO_CONTENTS[] _contents;

		public uint uid { get => _uid; private set => _uid = value; }
		public uint serialId { get => _serialId; private set => _serialId = value; }
		public FEATURESRELEASETUTORIALINFO_CONTENTS[] contents { get => _contents; private set => _contents = value; }
		public const int CONTENTS_NUMBER = 5;

		public const uint None = 0;
		public const uint Goout = 100;
		public const uint Goout_Return = 101;
		public const uint Multi = 200;
		public const uint PvP = 300;
		public const uint Club = 400;
		public const uint MemberDetail = 500;
		public const uint CardDetail = 600;
		public const uint CardLevelUp = 601;
		public const uint CardLimitUp = 602;
		public const uint CardRarityUp = 603;
		public const uint CardLuckUp = 604;
		public const uint CardSkillUp = 605;
		public const uint Event = 700;
		public const uint TeamEdit = 800;
		public const uint TankDetail = 900;
		public const uint TankLevelUp = 901;
		public const uint Raid = 1000;
		public const int RECORD_SIZE = 0;

		public void AttachData(Stream stream, AccessorBase<FEATURESRELEASETUTORIALINFO> accessor)
		{
			// Kept open so the MemoryStream survives for the next record's seek.
			BinaryReader _reader = new BinaryReader(stream);
			// Two 4-byte ids, then 5 × 12 content bytes, 68 bytes per record in total.
			_uid = _reader.ReadUInt32();
			_serialId = _reader.ReadUInt32();
			// An array of default entries is allocated first. _contents[listCnt] names the array
			// element itself rather than a copy, so AttachData fills each entry in place.
			_contents = new FEATURESRELEASETUTORIALINFO_CONTENTS[CONTENTS_NUMBER];
			for (int listCnt=0; listCnt < CONTENTS_NUMBER;listCnt++)
				_contents[listCnt].AttachData( _reader, accessor );
		}
	}

[Serializable]
public class FeaturesReleaseTutorialInfo_accessor : AccessorBase<FEATURESRELEASETUTORIALINFO> {

	public FeaturesReleaseTutorialInfo_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}

	public FeaturesReleaseTutorialInfo_accessor()
	{
		
	}

	public override int attach(byte[] tableheader)
	{
		// A negative result from the header check is returned and no records are built.
		int offset = _attach_header(tableheader, "FeaturesReleaseTutorialInfo_accessor", 0);
		if(offset < 0) return offset;
			
		MemoryStream stream = new MemoryStream(tableheader);
		int pos = GetTableDataOffset();
		int size = GetTableSize();
		
		_table = new List<FEATURESRELEASETUTORIALINFO>();
		_uidtable = new Dictionary<uint, int>();
        for (int i = 0; i < (int)GetSize(); ++i) {
            FEATURESRELEASETUTORIALINFO instance = new FEATURESRELEASETUTORIALINFO();
			// Every record starts at the data offset plus its index times the stride, so the next
			// seek does not depend on the 68 bytes just read.
			stream.Seek((long)pos, SeekOrigin.Begin);
            instance.AttachData(stream, this);
			_table.Add(instance);
			// Uids must be distinct; Dictionary.Add throws on a repeat.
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

	public FEATURESRELEASETUTORIALINFO this[uint uid]
	{
		get  {
			try {
			// An unknown uid is logged and a default record is returned, whose contents array is
			// null.
			return _table[_uidtable[uid]];
			} catch (Exception e) {
				Console.WriteLine(e);
			}
			return new FEATURESRELEASETUTORIALINFO();
		}
	}

    public bool HasUIDRecord(uint uid)
    {
        return _uidtable.ContainsKey(uid);
    }

	public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
	public uint get_serialId(uint uid) { return _table[_uidtable[uid]].serialId; }
	/// <summary>
	/// idx must be 0 to 4; an unknown uid or out-of-range idx throws.
	/// </summary>
	public uint get_contents_title(uint uid, int idx) { return _table[_uidtable[uid]].contents[idx].title; }
	public uint get_contents_image(uint uid, int idx) { return _table[_uidtable[uid]].contents[idx].image; }
	public uint get_contents_caption(uint uid, int idx) { return _table[_uidtable[uid]].contents[idx].caption; }
}	
}
