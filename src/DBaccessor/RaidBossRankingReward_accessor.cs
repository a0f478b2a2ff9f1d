/*
 * Loads ranking reward records and lets callers look them up by uid. Each record has a uid, a
 * reward group id, an image id, three reward entries and a start and end rank. attach checks the
 * header and then reads records at a fixed stride from the data offset. Each reward entry decodes
 * itself from the same BinaryReader, so the rank fields come after whatever those entries consume.
 * _uidtable maps uid to list position for the per-field getters. GetData instead takes a raw list
 * position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.IO;

namespace DBaccessor {
//=============================================================================
// ■RaidBossRankingReward_accessorクラス用データ構造体 .
//=============================================================================
[Serializable]
public struct RAIDBOSSRANKINGREWARD {
	[SerializeField][Tooltip("ユニークID")] 
	private uint _uid;
	
	[SerializeField][Tooltip("報酬グループID")] 
	private uint _rewardGroup;
	
	[SerializeField][Tooltip("ランキング表示用画像")] 
	private uint _detailImage;
	
	public const int REWARDS_NUMBER = 3;
    /// <summary>
    /// The marshalling size matches REWARDS_NUMBER. AttachData sizes the array from REWARDS_NUMBER,
    /// not from this attribute.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    [SerializeField] private RAIDBOSSRANKINGREWARD_REWARDS[] _rewards;
	
	[SerializeField][Tooltip("開始順位")] 
	private ushort _rankStart;
	
	[SerializeField][Tooltip("終了順位")] 
	private ushort _rankEnd;
	
    public uint uid { get { return _uid; } private set { _uid = value; } }

    public uint rewardGroup { get { return _rewardGroup; } private set { _rewardGroup = value; } }

    public uint detailImage { get { return _detailImage; } private set { _detailImage = value; } }

    /// <summary>
    /// Returns the array reference itself, so every copy of this struct shares it, and writing an
    /// element changes the record held in _table.
    /// </summary>
    public RAIDBOSSRANKINGREWARD_REWARDS[] rewards { get { return _rewards; } private set { _rewards = value; } }

    public ushort rankStart { get { return _rankStart; } private set { _rankStart = value; } }

    public ushort rankEnd { get { return _rankEnd; } private set { _rankEnd = value; } }

    public const uint Nil = 0;

    public const int RECORD_SIZE = 0;
        
	/// <summary>
	/// The read order is the layout: three UInt32 values (12 bytes), then three reward entries,
	/// then two UInt16 values.
	/// </summary>
	public void AttachData(Stream stream, AccessorBase<RAIDBOSSRANKINGREWARD> accessor) {

		BinaryReader bin = new BinaryReader(stream);
        _uid = bin.ReadUInt32();
        _rewardGroup = bin.ReadUInt32();
        _detailImage = bin.ReadUInt32();
        // A fresh array is allocated on every call, so re-reading into a struct never writes into
        // an array from an earlier read.
        _rewards = new RAIDBOSSRANKINGREWARD_REWARDS[REWARDS_NUMBER];
		for(int i = 0; i < REWARDS_NUMBER; i++ ) {
        	_rewards[i].AttachData(bin, accessor);
		}
        _rankStart = bin.ReadUInt16();
        _rankEnd = bin.ReadUInt16();
	}
}

//=============================================================================
// ■RaidBossRankingReward_accessorクラス
//=============================================================================
[Serializable]
public class RaidBossRankingReward_accessor : AccessorBase<RAIDBOSSRANKINGREWARD> {
    Dictionary<UInt32, Int32> _uidtable;

	public RaidBossRankingReward_accessor() : base() {
	}
	                        
	public RaidBossRankingReward_accessor(Byte[] tableheader) {
        attach(tableheader);
    }

	public override Int32 attach(Byte[] tableheader) {

		Int32 result = _attach_header(tableheader, "RaidBossRankingReward_accessor", 0);
		if(result < 0) { return result; }

        // The stream covers the whole buffer, header included, so the data offset is an absolute
        // position within it.
        using(MemoryStream stream = new MemoryStream(tableheader)) {
			Int32 current = GetTableDataOffset();
			Int32 size = GetTableSize();

            this._table = new List<RAIDBOSSRANKINGREWARD>();
            this._uidtable = new Dictionary<UInt32, Int32>();

            for(uint i = 0; i < GetSize(); i++) {
                RAIDBOSSRANKINGREWARD record = new RAIDBOSSRANKINGREWARD();
                stream.Seek(current, SeekOrigin.Begin);
                record.AttachData(stream, this);
                this._table.Add(record);
                
                // A repeated uid makes Dictionary.Add throw and ends loading partway through.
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

    public RAIDBOSSRANKINGREWARD this[UInt32 uid] {
		get {
			try {
				// On a missing uid the exception is logged and a default record is returned, whose
				// rewards array is null.
				return this._table[this._uidtable[uid]];
			}
			catch(Exception ex) {
				Console.WriteLine(ex);
				return default(RAIDBOSSRANKINGREWARD);
			}
        }
    }

    public Boolean HasUIDRecord(UInt32 uid) {
        return _uidtable.ContainsKey(uid);
    }

	/// <summary>
	/// index is the position in load order, the same number _uidtable stores, not a uid; out of
	/// range throws ArgumentOutOfRangeException.
	/// </summary>
	public RAIDBOSSRANKINGREWARD GetData(Int32 index) {
		return this._table[index];
	}
	
	public UInt32 get_uid(UInt32 uid) {
		return this._table[_uidtable[uid]].uid;
	}
	
	public UInt32 get_rewardGroup(UInt32 uid) {
		return this._table[_uidtable[uid]].rewardGroup;
	}
	
	public UInt32 get_detailImage(UInt32 uid) {
		return this._table[_uidtable[uid]].detailImage;
	}
	
    /// <summary>
    /// idx must be 0 to 2 (REWARDS_NUMBER minus one) or IndexOutOfRangeException is thrown; an
    /// unknown uid throws KeyNotFoundException first.
    /// </summary>
    public int get_rewards_group(UInt32 uid, Int32 idx) {
		return this._table[_uidtable[uid]].rewards[idx].group;
	}
	
    public UInt32 get_rewards_value(UInt32 uid, Int32 idx) {
		return this._table[_uidtable[uid]].rewards[idx].value;
	}
	
    public int get_rewards_num(UInt32 uid, Int32 idx) {
		return this._table[_uidtable[uid]].rewards[idx].num;
	}
	
	/// <summary>
	/// rankStart and rankEnd are returned as stored; nothing here checks that the start is not
	/// greater than the end.
	/// </summary>
	public ushort get_rankStart(UInt32 uid) {
		return this._table[_uidtable[uid]].rankStart;
	}
	
	public ushort get_rankEnd(UInt32 uid) {
		return this._table[_uidtable[uid]].rankEnd;
	}
	

}

}  // namespace DBaccessor
