/*
 * Loads reset schedule records and works out when a schedule's next reset falls. Each record holds
 * a uid, a weekday string, a base date-time and a period, each split into year, month, day, hour
 * and minute fields. attach reads the records at a fixed stride and indexes them by uid.
 * GetNextResetDateTime combines GetBaseDate and GetPeriod with the period's year and month fields.
 * It steps forward from the base until the result is no longer before the current server time.
 * base_week is loaded and exposed, but the reset calculation does not read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

namespace DBaccessor {
/// リセットスケジュールのあるべき日時
[Serializable]
public struct RESETSCHEDULE_BASE_DATETIME {
	/// year
    [SerializeField] public ushort year;
	
	/// mon
    [SerializeField] public byte   month;
	
	/// day
    [SerializeField] public byte   day;
	
	/// hou
    [SerializeField] public byte   hour;
	
	/// min 
    [SerializeField] public byte   min;
	


	/// <summary>
	/// Reads six bytes: a UInt16 year, then one byte each for month, day, hour and minute.
	/// </summary>
	public void AttachData(BinaryReader bin, AccessorBase<RESETSCHEDULE> accessor) {
		year = bin.ReadUInt16();
		month = bin.ReadByte();
		day = bin.ReadByte();
		hour = bin.ReadByte();
		min = bin.ReadByte();
	}


}

/// 各パラメータの間隔
[Serializable]
public struct RESETSCHEDULE_PERIOD {
	/// year
    [SerializeField] public ushort year;

	/// mon
    [SerializeField] public byte   month;

	/// day
    [SerializeField] public byte   day;

	/// hour
    [SerializeField] public byte   hour;

	/// min 
    [SerializeField] public byte   min;




	/// <summary>
	/// Reads the same six-byte layout as the base date-time, but the fields here are amounts of
	/// time to add rather than a calendar position.
	/// </summary>
	public void AttachData(BinaryReader bin, AccessorBase<RESETSCHEDULE> accessor) {
		year = bin.ReadUInt16();
		month = bin.ReadByte();
		day = bin.ReadByte();
		hour = bin.ReadByte();
		min = bin.ReadByte();
	}


}


//=============================================================================
// ■ResetSchedule_accessorクラス用データ構造体 .
//=============================================================================
[Serializable]
public struct RESETSCHEDULE {
	/// UID
	[SerializeField][Tooltip("UID")] 
	private uint _uid;
	
	/// リセット曜日
	[SerializeField][Tooltip("リセット曜日")] 
	private string _base_week;

    // RESETSCHEDULE_BASE_DATETIME
	/// 最初のリセット日時
	[SerializeField][Tooltip("最初のリセット日時(リセットの基準となる日時)")] 
    private RESETSCHEDULE_BASE_DATETIME _base_datetime;
	
    // RESETSCHEDULE_PERIOD
	/// リセット周期
	[SerializeField][Tooltip("周期")] 
    private RESETSCHEDULE_PERIOD _period;
	
    public uint uid { get { return _uid; } private set { _uid = value; } }

    public string base_week { get { return _base_week; } private set { _base_week = value; } }

    public RESETSCHEDULE_BASE_DATETIME base_datetime { get { return _base_datetime; } private set { _base_datetime = value; } }

    public RESETSCHEDULE_PERIOD period { get { return _period; } private set { _period = value; } }

    /// <summary>
    /// These are uid values. Only NONE gets special handling in the shown methods:
    /// GetNextResetDateTime returns early for it.
    /// </summary>
    public const uint NONE = 0;
    public const uint SERVER_RESET = 1;
    public const uint EVERY_MONDAY = 11;
    public const uint EVERY_TUESDAY = 12;
    public const uint EVERY_WEDNESDAY = 13;
    public const uint EVERY_THURSDAY = 14;
    public const uint EVERY_FRIDAY = 15;
    public const uint EVERY_SATURDAY = 16;
    public const uint EVERY_SUNDAY = 17;
    public const uint EVERY_MONTH = 101;

    public const int RECORD_SIZE = 0;
        
	/// <summary>
	/// The byte layout is a UInt32 uid, an Int32 passed to GetStringUTF8, then the two six-byte
	/// blocks.
	/// </summary>
	public void AttachData(Stream stream, AccessorBase<RESETSCHEDULE> accessor) {

		BinaryReader bin = new BinaryReader(stream);
        _uid = bin.ReadUInt32();
        // The Int32 is handed to the base class, which resolves the string, so no string bytes are
        // read inline here.
        _base_week = accessor.GetStringUTF8(bin.ReadInt32());
        _base_datetime.AttachData(bin, accessor);
        _period.AttachData(bin, accessor);
	}
}

//=============================================================================
// ■ResetSchedule_accessorクラス
//=============================================================================
[Serializable]
public class ResetSchedule_accessor : AccessorBase<RESETSCHEDULE> {
    Dictionary<UInt32, Int32> _uidtable;

	public ResetSchedule_accessor() : base() {
	}
	                        
	public ResetSchedule_accessor(Byte[] tableheader) {
        attach(tableheader);
    }

	public override Int32 attach(Byte[] tableheader) {

		Int32 result = _attach_header(tableheader, "ResetSchedule_accessor", 0);
		if(result < 0) { return result; }

        // The stream covers the whole buffer, so GetTableDataOffset is an absolute position within
        // it.
        using(MemoryStream stream = new MemoryStream(tableheader)) {
			Int32 current = GetTableDataOffset();
			Int32 size = GetTableSize();

            this._table = new List<RESETSCHEDULE>();
            this._uidtable = new Dictionary<UInt32, Int32>();

            for(uint i = 0; i < GetSize(); i++) {
                RESETSCHEDULE record = new RESETSCHEDULE();
                // Seeking per record keeps the stride authoritative over how many bytes AttachData
                // consumed.
                stream.Seek(current, SeekOrigin.Begin);
                record.AttachData(stream, this);
                this._table.Add(record);
                
                // A repeated uid throws from Dictionary.Add and leaves loading incomplete.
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

    public RESETSCHEDULE this[UInt32 uid] {
		get {
			try {
				// Failures are logged and become a default record, with a null base_week and
				// zeroed date fields.
				return this._table[this._uidtable[uid]];
			}
			catch(Exception ex) {
				Console.WriteLine(ex);
				return default(RESETSCHEDULE);
			}
        }
    }

    public Boolean HasUIDRecord(UInt32 uid) {
        return _uidtable.ContainsKey(uid);
    }

	public UInt32 get_uid(UInt32 uid) {
		return this._table[_uidtable[uid]].uid;
	}
	
	public String get_base_week(UInt32 uid) {
		return this._table[_uidtable[uid]].base_week;
	}
	
    public ushort get_base_datetime_year(UInt32 uid) {
		return this._table[_uidtable[uid]].base_datetime.year;
	}
	
    public byte get_base_datetime_month(UInt32 uid) {
		return this._table[_uidtable[uid]].base_datetime.month;
	}
	
    public byte get_base_datetime_day(UInt32 uid) {
		return this._table[_uidtable[uid]].base_datetime.day;
	}
	
    public byte get_base_datetime_hour(UInt32 uid) {
		return this._table[_uidtable[uid]].base_datetime.hour;
	}
	
    public byte get_base_datetime_min(UInt32 uid) {
		return this._table[_uidtable[uid]].base_datetime.min;
	}
	
    public ushort get_period_year(UInt32 uid) {
		return this._table[_uidtable[uid]].period.year;
	}
	
    public byte get_period_month(UInt32 uid) {
		return this._table[_uidtable[uid]].period.month;
	}
	
    public byte get_period_day(UInt32 uid) {
		return this._table[_uidtable[uid]].period.day;
	}
	
    public byte get_period_hour(UInt32 uid) {
		return this._table[_uidtable[uid]].period.hour;
	}
	
    public byte get_period_min(UInt32 uid) {
		return this._table[_uidtable[uid]].period.min;
	}
	

    public DateTime GetNextResetDateTime(uint uid) {
        // NONE returns DateTime's default value, midnight on 1 January of year 1, which sorts
        // before any real time.
        if (uid == RESETSCHEDULE.NONE) {
            return new DateTime();
        }

        DateTime now = Caltenex.WebNetwork.Utility.NowServerDateTime();

        // A uid that is not in the table throws KeyNotFoundException here; invalid stored date
        // fields throw ArgumentOutOfRangeException.
        DateTime baseDate = GetBaseDate(uid);
        DateTime resetDate = baseDate;

        TimeSpan period = GetPeriod(uid);
        RESETSCHEDULE_PERIOD periodFields = _table[_uidtable[uid]].period;
        // Years and months are counted together as months because they have no fixed length. For
        // example, a period of 1 year, 2 months and 3 days gives 14 months, and step 2 adds 28
        // months plus 6 days to the base.
        int periodMonths = periodFields.year * 12 + periodFields.month;
        // A zero period (no years, months, days, hours or minutes) returns the base date even if it
        // is already past. Otherwise the period is added until the result is not earlier than now.
        // Example: a base of Monday 04:00, a 7-day period and a now of the following Wednesday give
        // the Monday after that at 04:00. The loop count grows with the time elapsed since the base
        // divided by the period.
        if (periodMonths > 0 || period > TimeSpan.Zero) {
            int steps = 0;
            while( resetDate < now ) {
                steps++;
                // Each step is computed from the base, not from the previous result, so month-end
                // clamping does not build up. For example, a base on the 31st with a one-month
                // period lands on the last day of a shorter month and then on the 31st again.
                resetDate = baseDate.AddMonths(periodMonths * steps) + TimeSpan.FromTicks(period.Ticks * steps);
            }
        }

        return resetDate;
    }

    /// <summary>
    /// The result has zero seconds and an Unspecified kind. DateTime throws
    /// ArgumentOutOfRangeException for a zero month or day or any other out-of-range field.
    /// </summary>
    public DateTime GetBaseDate(uint uid) {
        RESETSCHEDULE_BASE_DATETIME schedule = _table[_uidtable[uid]].base_datetime;
        return new DateTime(schedule.year, schedule.month, schedule.day, schedule.hour, schedule.min, 0);
    }

    /// <summary>
    /// Only the day, hour and minute fields are used; the year and month fields are applied
    /// separately through AddMonths in GetNextResetDateTime.
    /// </summary>
    public TimeSpan GetPeriod(uint uid) {
        RESETSCHEDULE_PERIOD schedule = _table[_uidtable[uid]].period;
        return new TimeSpan(schedule.day, schedule.hour, schedule.min, 0);
    }
}

}  // namespace DBaccessor
