/*
 * Turns packed binary tables into in-memory lists of row records. Each accessor's attach first
 * hands the whole byte array to the base class's _attach_header, then opens a MemoryStream over
 * the same bytes. For each of GetSize() records it seeks to the record's start and lets the row's
 * AttachData read the fields with a BinaryReader. Accessors whose rows carry a uid also fill
 * _uidtable, which maps each uid to its list position, and they look rows up by uid instead of by
 * position. Indexers swallow lookup errors and return a default row, while the get_ helpers let
 * the exception through.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Concurrent;
namespace DBaccessor
{
    #region SchoolDef_accessor
    /// <summary>
    /// Holds SCHOOLDEF rows by list position; there is no uid map, so callers address a record by
    /// its index in the table.
    /// </summary>
    [Serializable]
    public class SchoolDef_accessor : AccessorBase<SCHOOLDEF>
    {
        public SchoolDef_accessor()
        {
        }
        /// <summary>
        /// The result code of attach is dropped here, so a header that _attach_header rejects gives
        /// no sign of failure; call attach directly to see the code.
        /// </summary>
        public SchoolDef_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }
        public override int attach(byte[] tableheader)
        {
            // A negative result is returned before _table is replaced, so an accessor that was
            // attached earlier keeps its previous rows when a later attach fails at the header.
            int ret = _attach_header(tableheader, "SchoolDef_accessor", 0);
            if (ret<0) return ret;
            // The stream spans the whole array, so the offsets from the base class are absolute
            // positions in tableheader.
            using (var ms = new MemoryStream(tableheader)) {
                int offset = base.GetTableDataOffset();
                // recsize is the stride between records as reported by the table header; the
                // RECORD_SIZE constants on the row structs are not consulted by any attach here.
                int recsize = base.GetTableSize();
                _table = new List<SCHOOLDEF>();

                for (int i = 0; i < base.GetSize(); ++i)
                {
                    var row = new SCHOOLDEF();
                    
                    // Seeking before each row makes record i start at the data offset plus i ×
                    // recsize, however many bytes the previous AttachData consumed, so unread
                    // trailing bytes are skipped. For example, with a data offset of 64 and a
                    // stride of 16, the third record (i = 2) is read from byte 96.
                    ms.Seek(offset, SeekOrigin.Begin);
                    // AttachData fills row and the Add below stores it, so the fill has to come
                    // first.
                    row.AttachData(ms, this);
                    _table.Add(row);
                    offset += recsize;
                }
            }
            // Zero means success. Only the header step reports failure by code; a read that runs
            // past the end of the array throws out of attach instead.
            return 0;
        }

        /// <summary>
        /// An out-of-range number is caught: the exception goes to the console and a newly
        /// constructed SCHOOLDEF is returned, so callers cannot tell a missing record from an empty
        /// one.
        /// </summary>
        public SCHOOLDEF this[int recordno] {
            get {
                try {
                    return _table[recordno];
                }
                catch (Exception ex) {
                    Console.WriteLine(ex);
                    return new SCHOOLDEF();
                }
            }
        }

        /// <summary>
        /// Unlike the indexer, these getters do not catch, so an invalid recordno throws
        /// ArgumentOutOfRangeException to the caller.
        /// </summary>
        public uint get_name(int recordno) { return _table[recordno].name; }
        public uint get_iconResId(int recordno) { return _table[recordno].iconResId; }
        public uint get_selectIconResId(int recordno) { return _table[recordno].selectIconResId; }
        public uint get_backgroundResId(int recordno) { return _table[recordno].backgroundResId; }
    }
    #endregion

    #region SDCharacterPickUpInfo_accessor
    /// <summary>
    /// One date-time stamp inside a pickup record, packed as a 16-bit year followed by four signed
    /// bytes for month, day, hour and minute, 6 bytes in all with no padding.
    /// </summary>
    [Serializable]
    public struct SDCHARACTERPICKUPINFO_TIMEDATA {
        [SerializeField][Tooltip("年")]   public short year;
        [SerializeField][Tooltip("月")]   public sbyte month;
        [SerializeField][Tooltip("日")]   public sbyte day;
        [SerializeField][Tooltip("時")]   public sbyte hour;
        [SerializeField][Tooltip("分")]   public sbyte minute;
        /// <summary>
        /// Takes the parent's BinaryReader rather than a stream, so it continues from the parent
        /// record's current position; the accessor parameter is not read here.
        /// </summary>
        public void AttachData(BinaryReader bin, AccessorBase<SDCHARACTERPICKUPINFO> accessor)
        {
            this.year   = bin.ReadInt16();
            this.month  = bin.ReadSByte();
            this.day    = bin.ReadSByte();
            this.hour   = bin.ReadSByte();
            this.minute = bin.ReadSByte();
        }
    }
    /// <summary>
    /// One pickup record. Its layout is a uint character, a float rate, three blocks of three
    /// uints, then two TimeData stamps: 4 + 4 + 3×12 + 2×6 = 56 bytes.
    /// </summary>
    [Serializable]
    public struct SDCHARACTERPICKUPINFO
    {
        /// <summary>
        /// These counts set both the array lengths allocated in AttachData and the number of values
        /// read, so changing one shifts every later field of the record.
        /// </summary>
        public const int HOME_TALK_NUMBER = 3;
        public const int HOME_3D_TALK_NUMBER = 3;
        public const int HOME_SEASON_3D_TALK_NUMBER = 3;
        public const int TIMEDATA_NUMBER = 2;

        [SerializeField][Tooltip("キャラクターの指定")]
        private uint _character;
        /// <summary>
        /// Per the tooltip, 0 means the character does not appear, 1 is the standard rate, and
        /// higher values are allowed.
        /// </summary>
        [SerializeField][Tooltip("出現率(0[出現なし]～1[標準]～)")]
        private float _rate;
        /// <summary>
        /// The MarshalAs sizes mirror the constants above; AttachData reads through BinaryReader
        /// and does not go through marshalling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=HOME_TALK_NUMBER),SerializeField]
        private uint[] _home_talk;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=HOME_3D_TALK_NUMBER),SerializeField][Tooltip("3D会話の指定")]
        private uint[] _home_3d_talk;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=HOME_SEASON_3D_TALK_NUMBER),SerializeField][Tooltip("3D会話の時節挨拶")]
        private uint[] _home_season_3d_talk;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=TIMEDATA_NUMBER),SerializeField]
        private SDCHARACTERPICKUPINFO_TIMEDATA[] _TimeData;

        public const int RECORD_SIZE = 0;

        public uint character {
            get { return _character; }
            private set { _character = value; }
        }
        public float rate {
            get { return _rate; }
            private set { _rate = value; }
        }
        /// <summary>
        /// Returns the stored array itself, so a caller that writes into it changes the record held
        /// by the accessor despite the private setter.
        /// </summary>
        public uint[] home_talk {
            get { return _home_talk; }
            private set { _home_talk = value; }
        }
        public uint[] home_3d_talk {
            get { return _home_3d_talk; }
            private set { _home_3d_talk = value; }
        }
        public uint[] home_season_3d_talk {
            get { return _home_season_3d_talk; }
            private set { _home_season_3d_talk = value; }
        }
        public SDCHARACTERPICKUPINFO_TIMEDATA[] TimeData {
            get { return _TimeData; }
            private set { _TimeData = value; }
        }
        /// <summary>
        /// Reads fields strictly in declaration order. A default record, as returned by the
        /// accessor's indexer on error, has null arrays because this never ran for it.
        /// </summary>
        public void AttachData(Stream stream, AccessorBase<SDCHARACTERPICKUPINFO> accessor)
        {
            // The reader is not disposed, because disposing a BinaryReader also closes the stream
            // that later rows are still read from.
            BinaryReader bin = new BinaryReader(stream);
            _character = bin.ReadUInt32();
            _rate = bin.ReadSingle();
            _home_talk = new uint[HOME_TALK_NUMBER];
            for (int i=0; i<HOME_TALK_NUMBER; ++i) {
                _home_talk[i] = bin.ReadUInt32();
            }
            _home_3d_talk = new uint[HOME_3D_TALK_NUMBER];
            for (int i=0; i<HOME_3D_TALK_NUMBER; ++i) {
                _home_3d_talk[i] = bin.ReadUInt32();
            }
            _home_season_3d_talk = new uint[HOME_SEASON_3D_TALK_NUMBER];
            for (int i=0; i<HOME_SEASON_3D_TALK_NUMBER; ++i) {
                _home_season_3d_talk[i] = bin.ReadUInt32();
            }
            _TimeData = new SDCHARACTERPICKUPINFO_TIMEDATA[TIMEDATA_NUMBER];
            for (int i=0; i<TIMEDATA_NUMBER; ++i) {
                // Calling AttachData on the array element, not on a copy, fills the stored struct
                // in place; both stamps share this reader, so the second starts right after the
                // first.
                _TimeData[i].AttachData(bin, accessor);
            }
        }
    }

    /// <summary>
    /// Same positional loading as SchoolDef_accessor, plus GetData and getters that reach into the
    /// fixed-size arrays of each record.
    /// </summary>
    [Serializable]
    public class SDCharacterPickUpInfo_accessor : AccessorBase<SDCHARACTERPICKUPINFO>
    {
        public SDCharacterPickUpInfo_accessor()
        {
        }
        public SDCharacterPickUpInfo_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "SDCharacterPickUpInfo_accessor", 0);
            if (ret<0) return ret;
            using (var ms = new MemoryStream(tableheader)) {
                int offset = base.GetTableDataOffset();
                int recsize = base.GetTableSize();
                _table = new List<SDCHARACTERPICKUPINFO>();

                for (int i = 0; i < base.GetSize(); ++i)
                {
                    var row = new SDCHARACTERPICKUPINFO();
                    
                    ms.Seek(offset, SeekOrigin.Begin);
                    row.AttachData(ms, this);
                    _table.Add(row);
                    offset += recsize;
                }
            }
            return 0;
        }

        public SDCHARACTERPICKUPINFO this[int recordno] {
            get {
                try {
                    return _table[recordno];
                }
                catch (Exception ex) {
                    Console.WriteLine(ex);
                    return new SDCHARACTERPICKUPINFO();
                }
            }
        }

        /// <summary>
        /// GetData indexes the list directly and, unlike the indexer, throws on a bad index.
        /// </summary>
        public SDCHARACTERPICKUPINFO GetData(int index) { return _table[index]; }
        public uint get_character(int recordno) { return _table[recordno].character; }
        public float get_rate(int recordno) { return _table[recordno].rate; }
        /// <summary>
        /// idx selects one of the TIMEDATA_NUMBER stamps, so the valid values are 0 and 1; anything
        /// else throws IndexOutOfRangeException from the array.
        /// </summary>
        public short get_TimeData_year(int recordno, int idx) { return _table[recordno].TimeData[idx].year; }
        public sbyte get_TimeData_month(int recordno, int idx) { return _table[recordno].TimeData[idx].month; }
        public sbyte get_TimeData_day(int recordno, int idx) { return _table[recordno].TimeData[idx].day; }
        public sbyte get_TimeData_hour(int recordno, int idx) { return _table[recordno].TimeData[idx].hour; }
        public sbyte get_TimeData_minute(int recordno, int idx) { return _table[recordno].TimeData[idx].minute; }
        /// <summary>
        /// For each of the three talk arrays idx runs from 0 to 2, matching their counts of three.
        /// </summary>
        public uint get_home_talk(int recordno, int idx) { return _table[recordno].home_talk[idx]; }
        public uint get_home_3d_talk(int recordno, int idx) { return _table[recordno].home_3d_talk[idx]; }
        public uint get_home_season_3d_talk(int recordno, int idx) { return _table[recordno].home_season_3d_talk[idx]; }
    }
    #endregion

    #region SDCharacterTouchPlaceInfo_accessor
    /// <summary>
    /// A record holding only a uid, 4 bytes each; the constants name particular uid values, and
    /// whether a table holds them depends on its data.
    /// </summary>
    [Serializable]
    public struct SDCHARACTERTOUCHPLACEINFO
    {
        public const uint SCHOOL = 10001;
        public const uint SHOPPINGMALL = 20001;
        public const uint TOURISTOFFICE = 30001;

        [SerializeField]
        private uint _uid;

        public const int RECORD_SIZE = 0;

        public uint uid {
            get { return _uid; }
            private set { _uid = value; }
        }
        public void AttachData(Stream stream, AccessorBase<SDCHARACTERTOUCHPLACEINFO> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
        }
    }

    /// <summary>
    /// Keeps rows in table order in _table and adds a uid index, so records are addressed by uid
    /// rather than by position.
    /// </summary>
    [Serializable]
    public class SDCharacterTouchPlaceInfo_accessor : AccessorBase<SDCHARACTERTOUCHPLACEINFO>
    {
        /// <summary>
        /// Maps each uid to its position in _table; it is rebuilt on every attach that passes the
        /// header step and is null before the first.
        /// </summary>
        Dictionary<uint, int> _uidtable;
        public SDCharacterTouchPlaceInfo_accessor()
        {
        }
        public SDCharacterTouchPlaceInfo_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "SDCharacterTouchPlaceInfo_accessor", 0);
            if (ret<0) return ret;
            using (var ms = new MemoryStream(tableheader)) {
                int offset = base.GetTableDataOffset();
                int recsize = base.GetTableSize();
                _table = new List<SDCHARACTERTOUCHPLACEINFO>();
                // Recreated together with _table, so the value stored for a uid is the index of
                // that row in _table.
                _uidtable = new Dictionary<uint, int>();

                for (int i = 0; i < base.GetSize(); ++i)
                {
                    var row = new SDCHARACTERTOUCHPLACEINFO();
                    
                    ms.Seek(offset, SeekOrigin.Begin);
                    row.AttachData(ms, this);
                    _table.Add(row);
                    // Dictionary.Add throws ArgumentException on a uid already seen, which aborts
                    // attach midway with _table and _uidtable holding only the rows read so far.
                    _uidtable.Add(row.uid, i);
                    offset += recsize;
                }
            }
            return 0;
        }
        /// <summary>
        /// Lets foreach run over the accessor and yields uids in the dictionary's enumeration
        /// order, which the Dictionary contract does not promise to match table order. Iterating
        /// before attach throws, because _uidtable is still null.
        /// </summary>
        public IEnumerator<uint> GetEnumerator() {
            foreach (var pair in _uidtable) {
                yield return pair.Key;
            }
        }
        /// <summary>
        /// An unknown uid raises KeyNotFoundException inside the try; it is logged and turned into
        /// a default record whose uid is 0, so check HasUIDRecord first when 0 could be a real uid.
        /// </summary>
        public SDCHARACTERTOUCHPLACEINFO this[uint uid] {
            get {
                try {
                    return _table[_uidtable[uid]];
                }
                catch (Exception ex) {
                    Console.WriteLine(ex);
                    return new SDCHARACTERTOUCHPLACEINFO();
                }
            }
        }
        /// <summary>
        /// Once attach has run this lookup does not throw; use it to guard the get_ helpers, which
        /// fail with KeyNotFoundException on an unknown uid.
        /// </summary>
        public bool HasUIDRecord(uint uid) {
            return _uidtable.ContainsKey(uid);
        }

        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
    }
    #endregion

    #region ShopCategoryType_accessor
    /// <summary>
    /// A shop category record of five 32-bit fields read in order, 20 bytes in all with no padding.
    /// </summary>
    [Serializable]
    public struct SHOPCATEGORYTYPE
    {
        [SerializeField][Tooltip("UID")]   private uint _uid;
        [SerializeField][Tooltip("カテゴリ名")]   private uint _category_name;
        [SerializeField][Tooltip("表示優先度")]   private int _priority;
        [SerializeField][Tooltip("消費するアイテムのタイプを指定")]   private int _group;
        [SerializeField][Tooltip("消費するものの指定")]   private uint _id;
        
        public const int RECORD_SIZE = 0;
        
        /// <summary>
        /// Named uid values for this table. The numbers are not consecutive (TANK2 is 10, EVENT is
        /// 100), so convert by casting, not by member position.
        /// </summary>
        public enum Defs : uint
        {
            QUEST = 1, WALK = 2, EXPAND = 3, MEDAL = 4, TANK = 5, 
            CLUB = 6, BATTLE = 7, TANK2 = 10, EVENT = 100, 
        }

        public uint uid {
            get { return _uid; }
            private set { _uid = value; }
        }
        public uint category_name {
            get { return _category_name; }
            private set { _category_name = value; }
        }
        public int priority {
            get { return _priority; }
            private set { _priority = value; }
        }
        public int group {
            get { return _group; }
            private set { _group = value; }
        }
        public uint id {
            get { return _id; }
            private set { _id = value; }
        }
        public void AttachData(Stream stream, AccessorBase<SHOPCATEGORYTYPE> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
            _category_name = bin.ReadUInt32();
            _priority = bin.ReadInt32();
            _group = bin.ReadInt32();
            _id = bin.ReadUInt32();
        }
    }

    /// <summary>
    /// Uid-indexed like SDCharacterTouchPlaceInfo_accessor, with one getter per SHOPCATEGORYTYPE
    /// field.
    /// </summary>
    [Serializable]
    public class ShopCategoryType_accessor : AccessorBase<SHOPCATEGORYTYPE>
    {
        Dictionary<uint, int> _uidtable;
        public ShopCategoryType_accessor()
        {
        }
        public ShopCategoryType_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "ShopCategoryType_accessor", 0);
            if (ret<0) return ret;
            using (var ms = new MemoryStream(tableheader)) {
                int offset = base.GetTableDataOffset();
                int recsize = base.GetTableSize();
                _table = new List<SHOPCATEGORYTYPE>();
                _uidtable = new Dictionary<uint, int>();

                for (int i = 0; i < base.GetSize(); ++i)
                {
                    var row = new SHOPCATEGORYTYPE();
                    
                    ms.Seek(offset, SeekOrigin.Begin);
                    row.AttachData(ms, this);
                    _table.Add(row);
                    // A duplicate uid throws here and leaves the table partly filled.
                    _uidtable.Add(row.uid, i);
                    offset += recsize;
                }
            }
            return 0;
        }
        public IEnumerator<uint> GetEnumerator() {
            foreach (var pair in _uidtable) {
                yield return pair.Key;
            }
        }
        /// <summary>
        /// On an unknown uid the logged fallback has every field 0, including priority and group.
        /// </summary>
        public SHOPCATEGORYTYPE this[uint uid] {
            get {
                try {
                    return _table[_uidtable[uid]];
                }
                catch (Exception ex) {
                    Console.WriteLine(ex);
                    return new SHOPCATEGORYTYPE();
                }
            }
        }
        public bool HasUIDRecord(uint uid) {
            return _uidtable.ContainsKey(uid);
        }

        /// <summary>
        /// Each getter does two lookups and throws on an unknown uid; when several fields are
        /// needed, fetch the row once through the indexer after checking HasUIDRecord.
        /// </summary>
        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
        public uint get_category_name(uint uid) { return _table[_uidtable[uid]].category_name; }
        public int get_priority(uint uid) { return _table[_uidtable[uid]].priority; }
        public int get_group(uint uid) { return _table[_uidtable[uid]].group; }
        public uint get_id(uint uid) { return _table[_uidtable[uid]].id; }
    }
    #endregion

    #region SkillItemParam_accessor
    /// <summary>
    /// Two one-byte fields per record, so 2 bytes are read; if the table stride is larger, the seek
    /// in attach skips the rest. Per its tooltip Rate is a percentage, held as 0–255.
    /// </summary>
    [Serializable]
    public struct SKILLITEMPARAM
    {
        [SerializeField][Tooltip("スキルレベル")]   private byte _SkillLevel;
        [SerializeField][Tooltip("効果率(%)")]   private byte _Rate;
        
        public const int RECORD_SIZE = 0;
        
        public byte SkillLevel {
            get { return _SkillLevel; }
            private set { _SkillLevel = value; }
        }
        public byte Rate {
            get { return _Rate; }
            private set { _Rate = value; }
        }
        public void AttachData(Stream stream, AccessorBase<SKILLITEMPARAM> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _SkillLevel = bin.ReadByte();
            _Rate = bin.ReadByte();
        }
    }

    /// <summary>
    /// Positional like SchoolDef_accessor; these rows have no uid, so a record is found by its
    /// table index.
    /// </summary>
    [Serializable]
    public class SkillItemParam_accessor : AccessorBase<SKILLITEMPARAM>
    {
        public SkillItemParam_accessor()
        {
        }
        public SkillItemParam_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "SkillItemParam_accessor", 0);
            if (ret<0) return ret;
            using (var ms = new MemoryStream(tableheader)) {
                int offset = base.GetTableDataOffset();
                int recsize = base.GetTableSize();
                _table = new List<SKILLITEMPARAM>();

                for (int i = 0; i < base.GetSize(); ++i)
                {
                    var row = new SKILLITEMPARAM();
                    
                    ms.Seek(offset, SeekOrigin.Begin);
                    row.AttachData(ms, this);
                    _table.Add(row);
                    offset += recsize;
                }
            }
            return 0;
        }

        /// <summary>
        /// A bad recordno is logged and yields a row with SkillLevel 0 and Rate 0.
        /// </summary>
        public SKILLITEMPARAM this[int recordno] {
            get {
                try {
                    return _table[recordno];
                }
                catch (Exception ex) {
                    Console.WriteLine(ex);
                    return new SKILLITEMPARAM();
                }
            }
        }

        public byte get_SkillLevel(int recordno) { return _table[recordno].SkillLevel; }
        public byte get_Rate(int recordno) { return _table[recordno].Rate; }
    }
    #endregion

    #region SkillItemType_accessor
    /// <summary>
    /// Another uid-only record of 4 bytes; the Skill_ constants name uid values 0 to 5.
    /// </summary>
    [Serializable]
    public struct SKILLITEMTYPE
    {
        public const uint Skill_All = 0;
        public const uint Skill_Attack = 1;
        public const uint Skill_Heal = 2;
        public const uint Skill_Buff = 3;
        public const uint Skill_Debuff = 4;
        public const uint Skill_Bad = 5;

        [SerializeField][Tooltip("ユニークID")]
        private uint _uid;

        public const int RECORD_SIZE = 0;

        public uint uid {
            get { return _uid; }
            private set { _uid = value; }
        }
        public void AttachData(Stream stream, AccessorBase<SKILLITEMTYPE> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
        }
    }

    /// <summary>
    /// Uid-indexed accessor with the same attach, enumeration and lookup rules as the other uid
    /// tables here.
    /// </summary>
    [Serializable]
    public class SkillItemType_accessor : AccessorBase<SKILLITEMTYPE>
    {
        Dictionary<uint, int> _uidtable;
        public SkillItemType_accessor()
        {
        }
        public SkillItemType_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "SkillItemType_accessor", 0);
            if (ret<0) return ret;
            using (var ms = new MemoryStream(tableheader)) {
                int offset = base.GetTableDataOffset();
                int recsize = base.GetTableSize();
                _table = new List<SKILLITEMTYPE>();
                _uidtable = new Dictionary<uint, int>();

                for (int i = 0; i < base.GetSize(); ++i)
                {
                    var row = new SKILLITEMTYPE();
                    
                    ms.Seek(offset, SeekOrigin.Begin);
                    row.AttachData(ms, this);
                    _table.Add(row);
                    _uidtable.Add(row.uid, i);
                    offset += recsize;
                }
            }
            return 0;
        }
        public IEnumerator<uint> GetEnumerator() {
            foreach (var pair in _uidtable) {
                yield return pair.Key;
            }
        }
        /// <summary>
        /// Because Skill_All is 0, the default row returned for an unknown uid looks the same as
        /// the Skill_All record; only HasUIDRecord tells them apart.
        /// </summary>
        public SKILLITEMTYPE this[uint uid] {
            get {
                try {
                    return _table[_uidtable[uid]];
                }
                catch (Exception ex) {
                    Console.WriteLine(ex);
                    return new SKILLITEMTYPE();
                }
            }
        }
        public bool HasUIDRecord(uint uid) {
            return _uidtable.ContainsKey(uid);
        }

        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
    }
    #endregion

    #region SoundBGM_accessor
    /// <summary>
    /// A BGM record: uid, cueId and a 16-bit group, then two padding bytes, so each record spans 4
    /// + 4 + 2 + 2 = 12 bytes.
    /// </summary>
    [Serializable]
    public struct SOUNDBGM
    {
        [SerializeField]
        private uint   _uid;
        [SerializeField]
        private int    _cueId;
        [SerializeField]
        private UInt16 _group;
        /// <summary>
        /// Defs has no member for 18, so casting a uid from the table to Defs can give a value with
        /// no name.
        /// </summary>
        public enum Defs : uint
        {
            NONE = 0, BGM_0001 = 1, BGM_0002 = 2, BGM_0003 = 3, BGM_0004 = 4, 
            BGM_0005 = 5, BGM_0006 = 6, BGM_0007 = 7, BGM_0008 = 8, BGM_0009 = 9, 
            BGM_0010 = 10, BGM_0011 = 11, BGM_0012 = 12, BGM_0013 = 13, BGM_0014 = 14, 
            BGM_0015 = 15, BGM_0016 = 16, BGM_0017 = 17, BGM_0019 = 19, BGM_0020 = 20, 
            BGM_0021 = 21, 
        }

        public const int RECORD_SIZE = 0;

        public uint uid {
            get { return _uid; }
            private set { _uid = value; }
        }
        public int cueId {
            get { return _cueId; }
            private set { _cueId = value; }
        }
        public UInt16 group {
            get { return _group; }
            private set { _group = value; }
        }
        public void AttachData(Stream stream, AccessorBase<SOUNDBGM> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
            _cueId = bin.ReadInt32();
            _group = bin.ReadUInt16();
            bin.ReadByte(); // For 4byte padding
            bin.ReadByte(); // For 4byte padding
        }
    }


    /// <summary>
    /// Uid-indexed BGM table following the same attach and lookup rules as the other uid tables in
    /// this namespace.
    /// </summary>
    [Serializable]

    public class SoundBGM_accessor : AccessorBase<SOUNDBGM>
    {
        Dictionary<uint, int> _uidtable;
        public SoundBGM_accessor()
        {
        }
        public SoundBGM_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "SoundBGM_accessor", 0);
            if (ret<0) return ret;
            using (var ms = new MemoryStream(tableheader)) {
                int offset = base.GetTableDataOffset();
                int recsize = base.GetTableSize();
                _table = new List<SOUNDBGM>();
                _uidtable = new Dictionary<uint, int>();

                for (int i = 0; i < base.GetSize(); ++i)
                {
                    var row = new SOUNDBGM();
                    
                    ms.Seek(offset, SeekOrigin.Begin);
                    row.AttachData(ms, this);
                    _table.Add(row);
                    _uidtable.Add(row.uid, i);
                    offset += recsize;
                }
            }
            return 0;
        }
        public IEnumerator<uint> GetEnumerator() {
            foreach (var pair in _uidtable) {
                yield return pair.Key;
            }
        }
        public SOUNDBGM this[uint uid] {
            get {
                try {
                    return _table[_uidtable[uid]];
                }
                catch (Exception ex) {
                    Console.WriteLine(ex);
                    return new SOUNDBGM();
                }
            }
        }
        public bool HasUIDRecord(uint uid) {
            return _uidtable.ContainsKey(uid);
        }

        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
        /// <summary>
        /// These getters throw KeyNotFoundException on a uid that is not in the table, whereas the
        /// indexer returns a row with cueId 0 and group 0.
        /// </summary>
        public UInt16 get_group(uint uid) { return _table[_uidtable[uid]].group; }
        public int get_cueId(uint uid) { return _table[_uidtable[uid]].cueId; }
    }
    #endregion

    #region SoundGroup_accessor
    /// <summary>
    /// A sound group record. The constants name uid values: 1000 for BGM, 2010 to 2030 for
    /// sound-effect groups and 10001 upward for voice groups.
    /// </summary>
    [Serializable]
    public struct SOUNDGROUP
    {
        public const uint BGM = 1000;
        public const uint SE_InGame = 2010;
        public const uint SE_OutGame = 2020;
        public const uint SE_SYVALIX = 2030;
        public const uint VOICE_001 = 10001;
        public const uint VOICE_002 = 10002;
        public const uint VOICE_003 = 10003;
        public const uint VOICE_004 = 10004;
        public const uint VOICE_005 = 10005;
        public const uint VOICE_006 = 10006;
        public const uint VOICE_007 = 10007;
        public const uint VOICE_008 = 10008;
        public const uint VOICE_009 = 10009;
        public const uint VOICE_010 = 10010;
        public const uint VOICE_011 = 10011;
        public const uint VOICE_012 = 10012;
        public const uint VOICE_013 = 10013;
        public const uint VOICE_014 = 10014;
        public const uint VOICE_015 = 10015;
        public const uint VOICE_016 = 10016;
        public const uint VOICE_017 = 10017;
        public const uint VOICE_018 = 10018;
        public const uint VOICE_020 = 10020;
        public const uint VOICE_021 = 10021;
        public const uint VOICE_022 = 10022;
        public const uint VOICE_023 = 10023;
        public const uint VOICE_024 = 10024;
        public const uint VOICE_025 = 10025;
        public const uint VOICE_026 = 10026;
        public const uint VOICE_027 = 10027;
        public const uint VOICE_028 = 10028;
        public const uint VOICE_029 = 10029;
        public const uint VOICE_030 = 10030;
        public const uint VOICE_031 = 10031;
        public const uint VOICE_032 = 10032;
        public const uint VOICE_033 = 10033;
        public const uint VOICE_034 = 10034;
        public const uint VOICE_035 = 10035;
        public const uint VOICE_036 = 10036;
        public const uint VOICE_037 = 10037;
        public const uint VOICE_038 = 10038;
        public const uint VOICE_039 = 10039;
        public const uint VOICE_040 = 10040;
        public const uint VOICE_041 = 10041;
        public const uint VOICE_042 = 10042;
        public const uint VOICE_043 = 10043;
        public const uint VOICE_044 = 10044;
        public const uint VOICE_045 = 10045;
        public const uint VOICE_046 = 10046;
        public const uint VOICE_047 = 10047;
        public const uint VOICE_048 = 10048;
        public const uint VOICE_049 = 10049;
        public const uint VOICE_050 = 10050;
        public const uint VOICE_051 = 10051;
        public const uint VOICE_052 = 10052;
        public const uint VOICE_053 = 10053;
        public const uint VOICE_054 = 10054;
        public const uint VOICE_055 = 10055;
        public const uint VOICE_056 = 10056;
        public const uint VOICE_057 = 10057;
        public const uint VOICE_058 = 10058;
        public const uint VOICE_059 = 10059;
        public const uint VOICE_060 = 10060;
        public const uint VOICE_061 = 10061;
        public const uint VOICE_062 = 10062;

        [SerializeField]
        private uint    _uid;
        [SerializeField][Tooltip("キューシート名")]
        private string _cueSheet;
        [SerializeField][Tooltip("アセットバンドル名（暗号化済み）")]
        private string _assetBundleName;
        [SerializeField][Tooltip("オンメモリデータ名")]
        private string _acb;
        [SerializeField][Tooltip("ストリーミングデータ名")]
        private string _awb;
        [SerializeField][Tooltip("オプション")]
        private byte    _option;

        public const int RECORD_SIZE = 0;

        public uint uid {
            get { return _uid; }
            private set { _uid = value; }
        }
        public string cueSheet {
            get { return _cueSheet; }
            private set { _cueSheet = value; }
        }
        public string assetBundleName {
            get { return _assetBundleName; }
            private set { _assetBundleName = value; }
        }
        public string acb {
            get { return _acb; }
            private set { _acb = value; }
        }
        public string awb {
            get { return _awb; }
            private set { _awb = value; }
        }
        public byte option {
            get { return _option; }
            private set { _option = value; }
        }
        /// <summary>
        /// The layout is a uint uid, four 32-bit string references, one option byte and three
        /// padding bytes: 4 + 16 + 1 + 3 = 24 bytes.
        /// </summary>
        public void AttachData(Stream stream, AccessorBase<SOUNDGROUP> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
            // Each string field is stored as a 32-bit integer, and the accessor's GetStringUTF8
            // turns it into text, so the record bytes hold no characters themselves.
            _cueSheet = accessor.GetStringUTF8(bin.ReadInt32());
            _assetBundleName = accessor.GetStringUTF8(bin.ReadInt32());
            _acb = accessor.GetStringUTF8(bin.ReadInt32());
            _awb = accessor.GetStringUTF8(bin.ReadInt32());
            _option = bin.ReadByte();
            bin.ReadByte(); // For 4byte padding
            bin.ReadByte(); // For 4byte padding
            bin.ReadByte(); // For 4byte padding
        }
    }

    /// <summary>
    /// Uid-indexed accessor for sound groups, with getters for every SOUNDGROUP field and one
    /// positional GetData.
    /// </summary>
    [Serializable]

    public class SoundGroup_accessor : AccessorBase<SOUNDGROUP>
    {
        Dictionary<uint, int> _uidtable;
        public SoundGroup_accessor()
        {
        }
        public SoundGroup_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "SoundGroup_accessor", 0);
            if (ret<0) return ret;
            using (var ms = new MemoryStream(tableheader)) {
                int offset = base.GetTableDataOffset();
                int recsize = base.GetTableSize();
                _table = new List<SOUNDGROUP>();
                _uidtable = new Dictionary<uint, int>();

                for (int i = 0; i < base.GetSize(); ++i)
                {
                    var row = new SOUNDGROUP();
                    
                    ms.Seek(offset, SeekOrigin.Begin);
                    row.AttachData(ms, this);
                    _table.Add(row);
                    _uidtable.Add(row.uid, i);
                    offset += recsize;
                }
            }
            return 0;
        }
        public IEnumerator<uint> GetEnumerator() {
            foreach (var pair in _uidtable) {
                yield return pair.Key;
            }
        }
        /// <summary>
        /// On an unknown uid the default row has uid 0, option 0 and null strings, so code that
        /// uses cueSheet or acb straight from it must handle null.
        /// </summary>
        public SOUNDGROUP this[uint uid] {
            get {
                try {
                    return _table[_uidtable[uid]];
                }
                catch (Exception ex) {
                    Console.WriteLine(ex);
                    return new SOUNDGROUP();
                }
            }
        }
        public bool HasUIDRecord(uint uid) {
            return _uidtable.ContainsKey(uid);
        }
        /// <summary>
        /// GetData takes a list position, not a uid, unlike every other lookup in this accessor;
        /// positions follow table order from 0.
        /// </summary>
        public SOUNDGROUP GetData(int index) { return _table[index]; }
        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
        /// <summary>
        /// Like the other uid getters, these throw on an unknown uid rather than returning null
        /// strings.
        /// </summary>
        public string get_cueSheet(uint uid) { return _table[_uidtable[uid]].cueSheet; }
        public string get_assetBundleName(uint uid) { return _table[_uidtable[uid]].assetBundleName; }
        public string get_acb(uint uid) { return _table[_uidtable[uid]].acb; }
        public string get_awb(uint uid) { return _table[_uidtable[uid]].awb; }
        public byte get_option(uint uid) { return _table[_uidtable[uid]].option; }
    }
    #endregion
}
