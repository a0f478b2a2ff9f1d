/*
 * Loads a table of records that each hold only a 32-bit uid, and indexes them by that uid. attach
 * validates the table header, reads records at fixed-stride offsets in the same byte buffer, and
 * fills _table in file order while _uidtable maps each uid to its list position. All lookups go
 * through _uidtable, so they only work after a successful attach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace DBaccessor {
//=============================================================================
// ■RaidBossRankingRewardGroup_accessorクラス用データ構造体 .
//=============================================================================
[Serializable]
public struct RAIDBOSSRANKINGREWARDGROUP {
	[SerializeField][Tooltip("ユニークID")] 
	private uint _uid;
	
    public uint uid { get { return _uid; } private set { _uid = value; } }

    public const uint Nil = 0;

    public const int RECORD_SIZE = 0;
        
	/// <summary>
	/// Consumes exactly four bytes from the stream's current position, read little-endian by
	/// BinaryReader; the caller must seek to the record start first.
	/// </summary>
	public void AttachData(Stream stream, AccessorBase<RAIDBOSSRANKINGREWARDGROUP> accessor) {

		BinaryReader bin = new BinaryReader(stream);
        _uid = bin.ReadUInt32();
	}
}

//=============================================================================
// ■RaidBossRankingRewardGroup_accessorクラス
//=============================================================================
[Serializable]
public class RaidBossRankingRewardGroup_accessor : AccessorBase<RAIDBOSSRANKINGREWARDGROUP> {
    /// <summary>
    /// Maps uid to the record's position in _table; it is null until attach runs past the header
    /// check.
    /// </summary>
    Dictionary<UInt32, Int32> _uidtable;

	public RaidBossRankingRewardGroup_accessor() : base() {
	}
	                        
	public RaidBossRankingRewardGroup_accessor(Byte[] tableheader) {
        attach(tableheader);
    }

	public override Int32 attach(Byte[] tableheader) {

		// A negative header result is returned at once, before _uidtable is created, so later
		// lookups on this accessor would fail.
		Int32 result = _attach_header(tableheader, "RaidBossRankingRewardGroup_accessor", 0);
		if(result < 0) { return result; }

        using(MemoryStream stream = new MemoryStream(tableheader)) {
			Int32 current = GetTableDataOffset();
			Int32 size = GetTableSize();

            this._table = new List<RAIDBOSSRANKINGREWARDGROUP>();
            this._uidtable = new Dictionary<UInt32, Int32>();

            for(uint i = 0; i < GetSize(); i++) {
                RAIDBOSSRANKINGREWARDGROUP record = new RAIDBOSSRANKINGREWARDGROUP();
                // Seeking to each record's start keeps records aligned even if AttachData reads
                // fewer bytes than the stride.
                stream.Seek(current, SeekOrigin.Begin);
                record.AttachData(stream, this);
                this._table.Add(record);
                
                // Dictionary.Add throws ArgumentException on a repeated uid, which stops attach
                // with only the earlier records loaded.
                this._uidtable.Add(record.uid, (Int32)i);

				current += size;
            }
        }
		return 0;
	}

    public IEnumerator<UInt32> GetEnumerator() {
        foreach (KeyValuePair<UInt32, Int32> pair in this._uidtable) {
            yield return pair.Key;
        }
    }

    public RAIDBOSSRANKINGREWARDGROUP this[UInt32 uid] {
		get {
			// Any failure, including an unknown uid, is written to the console and turns into a
			// default record whose uid is 0, equal to Nil.
			try {
				return this._table[this._uidtable[uid]];
			}
			catch(Exception ex) {
				Console.WriteLine(ex);
				return default(RAIDBOSSRANKINGREWARDGROUP);
			}
        }
    }

    public Boolean HasUIDRecord(UInt32 uid) {
        return _uidtable.ContainsKey(uid);
    }

	/// <summary>
	/// Unlike the indexer, this throws KeyNotFoundException for an absent uid.
	/// </summary>
	public UInt32 get_uid(UInt32 uid) {
		return this._table[_uidtable[uid]].uid;
	}
	

}

}  // namespace DBaccessor
