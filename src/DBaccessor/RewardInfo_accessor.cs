/*
 * Loads reward records and indexes them by uid. Each record holds a group, a value and a signed
 * count. attach checks the header, decodes each fixed-stride record from the shared buffer, and
 * maps its uid to its list position. The getters read one field through that map, while the
 * indexer returns a default record when the lookup fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace DBaccessor {
//=============================================================================
// ■RewardInfo_accessorクラス用データ構造体 .
//=============================================================================
[Serializable]
public struct REWARDINFO {
	[SerializeField][Tooltip("ID")] 
	private uint _uid;
	
	[SerializeField][Tooltip("グループ")] 
	private uint _Group;
	
	[SerializeField][Tooltip("ユニークID または 有償/無償フラグ")] 
	private uint _Value;
	
	[SerializeField][Tooltip("個数")] 
	private int _Num;
	
    public uint uid { get { return _uid; } private set { _uid = value; } }

    public uint Group { get { return _Group; } private set { _Group = value; } }

    public uint Value { get { return _Value; } private set { _Value = value; } }

    /// <summary>
    /// Num is the only signed field, read with ReadInt32, so a negative count in the data comes
    /// through as negative.
    /// </summary>
    public int Num { get { return _Num; } private set { _Num = value; } }

    /// <summary>
    /// A default record, such as the one the indexer returns on failure, has uid 0, equal to NONE.
    /// </summary>
    public const uint NONE = 0;

    public const int RECORD_SIZE = 0;
        
	/// <summary>
	/// Reads 16 bytes in order: three UInt32 values and one Int32, all little-endian.
	/// </summary>
	public void AttachData(Stream stream, AccessorBase<REWARDINFO> accessor) {

		BinaryReader bin = new BinaryReader(stream);
        _uid = bin.ReadUInt32();
        _Group = bin.ReadUInt32();
        _Value = bin.ReadUInt32();
        _Num = bin.ReadInt32();
	}
}

//=============================================================================
// ■RewardInfo_accessorクラス
//=============================================================================
[Serializable]
public class RewardInfo_accessor : AccessorBase<REWARDINFO> {
    Dictionary<UInt32, Int32> _uidtable;

	public RewardInfo_accessor() : base() {
	}
	                        
	public RewardInfo_accessor(Byte[] tableheader) {
        attach(tableheader);
    }

	public override Int32 attach(Byte[] tableheader) {

		Int32 result = _attach_header(tableheader, "RewardInfo_accessor", 0);
		if(result < 0) { return result; }

        using(MemoryStream stream = new MemoryStream(tableheader)) {
			Int32 current = GetTableDataOffset();
			Int32 size = GetTableSize();

            this._table = new List<REWARDINFO>();
            this._uidtable = new Dictionary<UInt32, Int32>();

            for(uint i = 0; i < GetSize(); i++) {
                REWARDINFO record = new REWARDINFO();
                stream.Seek(current, SeekOrigin.Begin);
                record.AttachData(stream, this);
                this._table.Add(record);
                
                // A repeated uid makes Dictionary.Add throw, ending attach with only earlier
                // records kept.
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

    public REWARDINFO this[UInt32 uid] {
		get {
			try {
				// A missing uid is logged and yields a default record, with all four fields zero.
				return this._table[this._uidtable[uid]];
			}
			catch(Exception ex) {
				Console.WriteLine(ex);
				return default(REWARDINFO);
			}
        }
    }

    public Boolean HasUIDRecord(UInt32 uid) {
        return _uidtable.ContainsKey(uid);
    }

	public UInt32 get_uid(UInt32 uid) {
		return this._table[_uidtable[uid]].uid;
	}
	
	public UInt32 get_Group(UInt32 uid) {
		return this._table[_uidtable[uid]].Group;
	}
	
	public UInt32 get_Value(UInt32 uid) {
		return this._table[_uidtable[uid]].Value;
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for a uid that attach never loaded.
	/// </summary>
	public Int32 get_Num(UInt32 uid) {
		return this._table[_uidtable[uid]].Num;
	}
	

}

}  // namespace DBaccessor
