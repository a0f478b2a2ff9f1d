/*
 * Defines record structs for sound effects, voice entries, stage backgrounds, stage difficulty and
 * stage info, and accessors that load four of these tables from a byte array. Each struct's
 * AttachData reads its fields in declaration order with a little-endian BinaryReader. Each
 * accessor's attach first hands the array to the base class's _attach_header and returns early on
 * a negative result. It then wraps the same array in a MemoryStream, seeks to each record in turn
 * from GetTableDataOffset, stepping by GetTableSize, and lets the struct read itself into _table.
 * The sound effect accessor also keys records by uid; the others look records up by position.
 * attach must run before any lookup, either through the array constructor or directly.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace DBaccessor {
    /// SoundSE
    [System.Serializable]
    public struct SOUNDSE {
        /// <summary>
        /// The four fields below are filled only by AttachData, in this order. Their property
        /// setters are private, so a loaded record cannot be changed from outside the struct.
        /// </summary>
        [SerializeField]
        private uint _uid;
        [SerializeField][Tooltip("値")]
        private int _cueId;
        [SerializeField]        [Tooltip("値")]
        private ushort _group;
        [SerializeField]        
        private byte _loop;
        /// <summary>
        /// Several names share a number: CANCEL and SE_5002_CH_TXT are both 5002, SE_1061_UI_SYS_06
        /// and SE_1061 are both 1061, and NAVI_CLOSE takes CANCEL's value. Turning such a value
        /// back into a name with ToString or Enum.GetName may give either name. Members are not
        /// listed in numeric order; only the assigned values matter. NONE is 0, which is also the
        /// uid of the zeroed SOUNDSE the accessor's indexer returns on a miss.
        /// </summary>
        public enum Defs : uint {
            NONE = 0,    //空
            SE_1001 = 1001,

            OK = 5001,
            CANCEL = 5002,
            SE_1061_UI_SYS_06 = 1061,
            SE_5002_CH_TXT = 5002,
            // Its number is not known; the cancel sound stands in.
            NAVI_CLOSE = CANCEL,

            TANK_M_SHOT_00 = 10001,    //M戦車砲撃
            TANK_M_ENGINE_00 = 10002,    //M戦車エンジン01
            TANK_M_ENGINE_01 = 10003,    //M戦車エンジン02
            TANK_M_ENGINE_03 = 10004,    //M戦車エンジン03
            TANK_M_TANKTREAD_00 = 10005,    //M戦車キャタピラ01
            TANK_M_TANKTREAD_01 = 10006,    //M戦車キャタピラ02
            TANK_M_BRAKE_00 = 10007,    //M戦車ブレーキ音（SE）
            TANK_M_STOP_00 = 10008,    //M戦車停止音（SE）
            TANK_M_SLIDE_00 = 10009,    //M戦車滑り音（SE）
            TANK_M_FRICTION_00 = 10010,    //M戦車摩擦音（SE）
            TANK_M_COLLIDE_00 = 10011,    //M戦車衝突音（SE）

            TANK_L_SHOT_00 = 10012,    //L戦車砲撃
            TANK_L_ENGINE_00 = 10013,    //L戦車エンジン01
            TANK_L_ENGINE_01 = 10014,    //L戦車エンジン02
            TANK_L_ENGINE_03 = 10015,    //L戦車エンジン03
            TANK_L_TANKTREAD_00 = 10016,    //L戦車キャタピラ01
            TANK_L_TANKTREAD_01 = 10017,    //L戦車キャタピラ02
            TANK_L_BRAKE_00 = 10018,    //L戦車ブレーキ音（SE）
            TANK_L_STOP_00 = 10019,    //L戦車停止音（SE）

            TANK_S_SHOT_00 = 10020,    //S戦車砲撃
            TANK_S_ENGINE_00 = 10021,    //S戦車エンジン01
            TANK_S_ENGINE_01 = 10022,    //S戦車エンジン02
            TANK_S_ENGINE_03 = 10023,    //S戦車エンジン03
            TANK_S_TANKTREAD_00 = 10024,    //S戦車キャタピラ01
            TANK_S_TANKTREAD_01 = 10025,    //S戦車キャタピラ02
            TANK_S_BRAKE_00 = 10026,    //S戦車ブレーキ音（SE）
            TANK_S_STOP_00 = 10027,    //S戦車停止音（SE）

            TN74A_SHOT_00 = 10028,
            TN74A_SHOT_02 = 10029,
            TN81A_WHEEL_00 = 10030,
            TN81A_WHEEL_01 = 10031,

            TN81A_GUSFIRE_00 = 10032,
            TANK_ETC_FLAG_00 = 10033,
            TANK_ETC_TURRET_00 = 10034,

            TANK_ETC_HATCH_00 = 10035,

            TANK_ETC_HATCH_01 = 10036,

            TANK_ETC_RELOAD_00 = 10037,    //砲弾装填
            TANK_ETC_IMPACT_03 = 10038,    //戦車砲の地面への着弾03
            TANK_ETC_IMPACT_04 = 10039,    //戦車砲の地面への着弾04

            TANK_ETC_IMPACT_06 = 10040,
            SE_0001 = 1,
            SE_0002 = 2,
            SE_0003 = 3,
            SE_0004 = 4,
            SE_0005 = 5,
            SE_0006 = 6,
            SE_0007 = 7,
            SE_0008 = 8,
            SE_0009 = 9,
            SE_0010 = 10,
            SE_0011 = 11,
            SE_0012 = 12,
            SE_0013 = 13,
            SE_0014 = 14,
            SE_1002 = 1002,
            SE_1003 = 1003,
            SE_1004 = 1004,
            SE_1005 = 1005,
            SE_1006 = 1006,
            SE_1007 = 1007,
            SE_1008 = 1008,
            SE_1009 = 1009,
            SE_1010 = 1010,
            SE_1011 = 1011,
            SE_1012 = 1012,
            SE_1013 = 1013,
            SE_1014 = 1014,
            SE_1015 = 1015,
            SE_1016 = 1016,
            SE_1017 = 1017,
            SE_1024 = 1024,
            SE_1025 = 1025,
            SE_1026 = 1026,
            SE_1027 = 1027,
            SE_1028 = 1028,
            SE_1029 = 1029,
            SE_1030 = 1030,
            SE_1031 = 1031,
            SE_1032 = 1032,
            SE_1033 = 1033,
            SE_1034 = 1034,
            SE_1035 = 1035,
            SE_1036 = 1036,
            SE_1037 = 1037,
            SE_1038 = 1038,
            SE_1039 = 1039,
            SE_1040 = 1040,
            SE_1041 = 1041,
            SE_1042 = 1042,
            SE_1043 = 1043,
            SE_1044 = 1044,
            SE_1045 = 1045,
            SE_1046 = 1046,
            SE_1047 = 1047,
            SE_1048 = 1048,
            SE_1049 = 1049,
            SE_1050 = 1050,
            SE_1051 = 1051,
            SE_1052 = 1052,
            SE_1053 = 1053,
            SE_1054 = 1054,
            SE_1055 = 1055,
            SE_1056 = 1056,
            SE_1057 = 1057,
            SE_1058 = 1058,
            SE_1059 = 1059,
            SE_1060 = 1060,
            SE_1061 = 1061,
            SE_1062 = 1062,
            SE_1063 = 1063,
            SE_1064 = 1064,
            SE_1065 = 1065,
            SE_1066 = 1066,
            SE_1067 = 1067,
            SE_1068 = 1068,
            SE_1069 = 1069,
            SE_1070 = 1070,
            SE_1071 = 1071,
            SE_1072 = 1072,
            SE_1073 = 1073,
            SE_1074 = 1074,
            SE_1075 = 1075,
            SE_1076 = 1076,
            SE_1077 = 1077,
            SE_1078 = 1078,
            SE_1079 = 1079,
            SE_1080 = 1080,
            SE_1081 = 1081,
            SE_1082 = 1082,
            SE_1083 = 1083,
            SE_1084 = 1084,
            SE_1085 = 1085,
            SE_1086 = 1086,
            SE_1087 = 1087,
            SE_1088 = 1088,
            SE_1089 = 1089,
            SE_1090 = 1090,
            SE_1091 = 1091,
            SE_1092 = 1092,
            SE_1093 = 1093,
            SE_1094 = 1094,
            SE_1095 = 1095,
            SE_1096 = 1096,
            SE_1097 = 1097,
            SE_1098 = 1098,
            SE_1099 = 1099,
            SE_1100 = 1100,
            SE_1101 = 1101,
            SE_1500 = 1500,
            SE_1501 = 1501,
            SE_1502 = 1502,
            SE_1503 = 1503,
            SE_1504 = 1504,
            SE_1505 = 1505,
            SE_1506 = 1506,
            SE_1507 = 1507,
            SE_1508 = 1508,
            SE_1509 = 1509,
            SE_1510 = 1510,
            SE_1511 = 1511,
            SE_1512 = 1512,
            SE_1513 = 1513,
	}

        /// <summary>
        /// RECORD_SIZE is only passed to _attach_header as its third argument. The stride attach
        /// steps by comes from GetTableSize.
        /// </summary>
        public const int RECORD_SIZE = 0;
        public uint uid {
            get { return _uid;}
            private set { _uid = value; }
        }

        public int cueId {
            get { return _cueId;}
            private set { _cueId = value; }
        }

        public ushort group {
            get { return _group;}
            private set { _group = value; }
        }

        public byte loop {
            get { return _loop;}
            private set { _loop = value; }
        }
       
        /// <summary>
        /// Reads one record from the position attach has just set with Seek. uid and cueId are read
        /// as 32-bit ints, group as 16 bits and loop as one byte. One more byte is then discarded,
        /// for 12 bytes in all.
        /// </summary>
        public void AttachData(Stream stream, AccessorBase<SOUNDSE> accessor)
        {
            // The reader is not disposed. Disposing a BinaryReader closes its stream, and attach
            // still needs that stream to seek to the next record.
            var bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32() ;
            _cueId = bin.ReadInt32() ;
            _group = bin.ReadUInt16() ;
            _loop = bin.ReadByte() ;
            // This byte is read and dropped so 12 bytes are consumed. attach seeks to each
            // record's start itself, so this count does not decide where the next record begins.
            bin.ReadByte();
        }

    } 

    /// <summary>
    /// Loads SOUNDSE records and also indexes them by uid, so lookups take a uid rather than a
    /// record position.
    /// </summary>
    [System.Serializable]
    public class SoundSE_accessor : AccessorBase<SOUNDSE> {
        public SoundSE_accessor() {}
        /// <summary>
        /// Builds and loads in one step, but attach's return code is discarded here. A caller that
        /// needs to see a header failure must use the parameterless constructor and call attach
        /// itself.
        /// </summary>
        public SoundSE_accessor(byte[] tableheader) {
            attach(tableheader);
        }


        /// SoundSE
        private Dictionary<uint, int> _uidtable;
        /// キーとなるUIDを登録
        public override int attach(byte[] tableheader) {
            var res = _attach_header(tableheader,"SoundSE_accessor", SOUNDSE.RECORD_SIZE);
            // A negative header result is returned before _table or _uidtable are replaced. Any
            // data from an earlier successful attach stays in place.
            if (res < 0) {return res;}
            // The stream covers the whole array, so the offsets below are positions within
            // tableheader itself.
            using (var stream = new MemoryStream(tableheader)) {
                var ofs = GetTableDataOffset();
                var size = GetTableSize();
                // Both collections are rebuilt on every successful attach. They are filled in the
                // same loop, so _uidtable maps each uid to exactly the position n where that
                // record sits in _table.
                _table = new List<SOUNDSE>();
                _uidtable = new Dictionary<uint, int>();
                // GetSize gives the loop count. When it is zero, both collections end up empty
                // rather than null, and every lookup misses.
                for(int n = 0; n < GetSize(); ++n) {
                    var elem = new SOUNDSE();
                    // Each record starts at the data offset plus n times the stride, whatever the
                    // previous AttachData consumed. For example, with offset 64 and stride 12,
                    // records 0, 1 and 2 are read at 64, 76 and 88. Origin 0 is SeekOrigin.Begin.
                    stream.Seek(ofs, 0);
                    elem.AttachData(stream, this);
                    _table.Add(elem);
                    // Dictionary.Add throws ArgumentException when a uid repeats, so every uid in
                    // the table must be distinct. Such a throw leaves attach partway, with _table
                    // holding the records read so far.
                    _uidtable.Add(elem.uid, n);
                    ofs += size;
                }
            }
            return 0;
        }

        /// SoundSE
        public IEnumerator<uint> GetEnumerator() {
            // Yields uids in the dictionary's enumeration order, which .NET does not promise to
            // match file order. The public GetEnumerator lets foreach run over the accessor's
            // uids.
            foreach( var pair in _uidtable) {
                yield return pair.Key ;
            }
        }

        /// SoundSE
        public SOUNDSE this[uint uid] { 
            get { 
                // Example: if uid 10001 was the third record read, _uidtable[10001] is 2 and
                // _table[2] is returned. An unknown uid raises KeyNotFoundException, and a call
                // before attach raises NullReferenceException. The catch below handles both.
                try{
                    return _table[_uidtable[uid]];
                }catch(Exception e) {
                    Console.WriteLine(e);
                   // The exception is written to the console and a zeroed SOUNDSE is returned. A
                   // caller cannot tell a missing uid from an all-zero record except by calling
                   // HasUIDRecord first.
                   return new SOUNDSE();
                }
            }
        }

        public bool HasUIDRecord(uint uid) {
            // Requires attach to have run, because _uidtable is only created there.
            return _uidtable.ContainsKey(uid);
        }


        /// SoundSE
        public uint get_uid(uint uid)  {
            // The get_ helpers do no catching, so an unknown uid throws KeyNotFoundException to
            // the caller, unlike the indexer. When it succeeds, get_uid returns the uid it was
            // given.
            return _table[_uidtable[uid]].uid ;
        }

        /// SoundSE
        public ushort get_group(uint uid)  {
            return _table[_uidtable[uid]].group ;
        }

        /// SoundSE
        public int get_cueId(uint uid)  {
            return _table[_uidtable[uid]].cueId ;
        }

        /// SoundSE
        public byte get_loop(uint uid)  {
            return _table[_uidtable[uid]].loop ;
        }

    }


    /// SoundVoice
    [System.Serializable]
    public struct SOUNDVOICE {
        [SerializeField]        
        private int _group;
        [SerializeField]        [Tooltip("※消去予定")]
        private int _cueId;
        [SerializeField]        
        private string _fileName;

        public const int NONE = 0;
        public const int RECORD_SIZE = 0;
        public int group {
            get { return _group;}
            private set { _group = value; }
        }

        public int cueId {
            get { return _cueId;}
            private set { _cueId = value; }
        }

        public string fileName {
            get { return _fileName;}
            private set { _fileName = value; }
        }

        public void AttachData(Stream stream, AccessorBase<SOUNDVOICE> accessor)
        {
            var bin = new BinaryReader(stream);
            _group = bin.ReadInt32() ;
            _cueId = bin.ReadInt32() ;
            // Only a 32-bit value is read for the name. The accessor's GetStringUTF8 turns it into
            // the string, which is why AttachData takes the accessor. The record consumes 12
            // bytes, and the text is not read from those bytes.
            _fileName = accessor.GetStringUTF8(bin.ReadInt32());
        }

    } 

    /// <summary>
    /// Loads SOUNDVOICE records without a uid index, so records are reached only by their position
    /// in load order.
    /// </summary>
    [System.Serializable]
    public class SoundVoice_accessor : AccessorBase<SOUNDVOICE> {

        /// SoundVoice
        public SoundVoice_accessor() {}

        /// SoundVoice
        public SoundVoice_accessor(byte[] tableheader) {
            attach(tableheader);
        }

        /// SoundVoice
        public override int attach(byte[] tableheader) {
            var res = _attach_header(tableheader,"SoundVoice_accessor", SOUNDVOICE.RECORD_SIZE);
            if (res < 0) {return res;}
            // Uses the same walk as the sound effect accessor, seeking to the data offset plus n
            // times the stride for each record. With no dictionary, repeated group or cueId values
            // stay as separate records and are never rejected.
            using (var stream = new MemoryStream(tableheader)) {
                var ofs = GetTableDataOffset();
                var size = GetTableSize();
                _table = new List<SOUNDVOICE>();
                for(int n = 0; n < GetSize(); ++n) {
                    var elem = new SOUNDVOICE();
                    stream.Seek(ofs, 0);
                    elem.AttachData(stream, this);
                    _table.Add(elem);
                    ofs += size;
                }
            }
            return 0;
        }

        /// SoundVoice
        public SOUNDVOICE this[int recordno] { 
            // recordno is a zero-based position in load order. A negative or too-large value
            // raises ArgumentOutOfRangeException from the list. That is caught, logged to the
            // console and answered with a zeroed SOUNDVOICE whose fileName is null.
            get { 
                try{
                    return _table[recordno];
                }catch(Exception e) {
                    Console.WriteLine(e);
                   return new SOUNDVOICE();
                }
            }
        }


        /// SoundVoice
        public int get_group(int recordno)  {
            // Unlike the indexer, the get_ helpers let an out-of-range recordno throw to the
            // caller.
            return _table[recordno].group ;
        }

        /// SoundVoice
        public int get_cueId(int recordno)  {
            return _table[recordno].cueId ;
        }

        /// SoundVoice
        public string get_fileName(int recordno)  {
            return _table[recordno].fileName ;
        }

    }

        /// StageBackGroundParam
        [System.Serializable]
        public struct STAGEBACKGROUNDPARAM {
            /// <summary>
            /// The record holds a single 32-bit value, and AttachData reads exactly 4 bytes for it.
            /// </summary>
            [SerializeField]
            private uint _icon;

        public const int RECORD_SIZE = 0;
        public uint icon {
            get { return _icon;}
            private set { _icon = value; }
        }

        public void AttachData(Stream stream, AccessorBase<STAGEBACKGROUNDPARAM> accessor)
        {
            var bin = new BinaryReader(stream);
            _icon = bin.ReadUInt32() ;
        }

        }

        /// <summary>
        /// A position-indexed accessor for STAGEBACKGROUNDPARAM, loaded the same way as the voice
        /// accessor.
        /// </summary>
        [System.Serializable]
        public class StageBackGroundParam_accessor : AccessorBase<STAGEBACKGROUNDPARAM> {

            /// StageBackGroundParam
            public StageBackGroundParam_accessor() {}

            /// StageBackGroundParam
            public StageBackGroundParam_accessor(byte[] tableheader) {
                attach(tableheader);
            }

            /// StageBackGroundParam
            public override int attach(byte[] tableheader) {
                var res = _attach_header(tableheader,"StageBackGroundParam_accessor", STAGEBACKGROUNDPARAM.RECORD_SIZE);
                            // On a negative header result the code is returned and the existing
                            // _table is kept.
                            if (res<0) {return res;}
                using (var stream = new MemoryStream(tableheader)) {
                    var ofs = GetTableDataOffset();
                    var size = GetTableSize();
                    _table = new List<STAGEBACKGROUNDPARAM>();
                    for(int n = 0; n < GetSize(); ++n) {
                        var elem = new STAGEBACKGROUNDPARAM();
                        stream.Seek(ofs, 0);
                        elem.AttachData(stream, this);
                        _table.Add(elem);
                        ofs += size;
                    }
                }
                return 0;
            }

            /// StageBackGroundParam
            public STAGEBACKGROUNDPARAM this[int recordno] { 
                get { 
                    try{
                        return _table[recordno];
                    }catch(Exception e) {
                        Console.WriteLine(e);
                        // A bad recordno yields a zeroed record, so icon reads 0 and looks like a
                        // valid value.
                        return new STAGEBACKGROUNDPARAM();
                    }
                }
            }


            /// StageBackGroundParam
            public uint get_icon(int recordno)  {
                // Throws on a bad recordno instead of returning zero.
                return _table[recordno].icon ;
            }

        }

        /// StageDifficultyType
        [System.Serializable]
        public struct STAGEDIFFICULTYTYPE {
            /// <summary>
            /// The five 32-bit fields are read by AttachData in this order, 20 bytes per record.
            /// </summary>
            [SerializeField]            [Tooltip("ステージ難易度名称ID")]
            private uint _StageDifficultyNameID;
            [SerializeField]            [Tooltip("アイコン")]
            private uint _Icon;
            [SerializeField]            [Tooltip("ステージ選択の背景")]
            private uint _StageSelectBG;
            [SerializeField]            [Tooltip("章選択のフレーム")]
            private uint _ChapterSelectFrame;
            [SerializeField]            [Tooltip("章選択の進捗率")]
            private uint _ChapterSelectProgress;

        public const int Normal = 0;
        public const int Hard = 1;
        /// <summary>
        /// Normal and Hard are plain int constants 0 and 1. RECORD_SIZE is passed only to
        /// _attach_header by the accessor's attach.
        /// </summary>
        public const int RECORD_SIZE = 2;
        public uint StageDifficultyNameID {
            get { return _StageDifficultyNameID;}
            private set { _StageDifficultyNameID = value; }
        }

        public uint Icon {
            get { return _Icon;}
            private set { _Icon = value; }
        }

        public uint StageSelectBG {
            get { return _StageSelectBG;}
            private set { _StageSelectBG = value; }
        }

        public uint ChapterSelectFrame {
            get { return _ChapterSelectFrame;}
            private set { _ChapterSelectFrame = value; }
        }

        public uint ChapterSelectProgress {
            get { return _ChapterSelectProgress;}
            private set { _ChapterSelectProgress = value; }
        }

        /// <summary>
        /// Reads the five uint fields in declaration order. Reordering these reads without the data
        /// changing too would shift each value into the wrong property.
        /// </summary>
        public void AttachData(Stream stream, AccessorBase<STAGEDIFFICULTYTYPE> accessor)
        {
            var bin = new BinaryReader(stream);
            _StageDifficultyNameID = bin.ReadUInt32() ;
            _Icon = bin.ReadUInt32() ;
            _StageSelectBG = bin.ReadUInt32() ;
            _ChapterSelectFrame = bin.ReadUInt32() ;
            _ChapterSelectProgress = bin.ReadUInt32() ;
        }

        }

        [System.Serializable]
        public class StageDifficultyType_accessor : AccessorBase<STAGEDIFFICULTYTYPE> {

            /// StageDifficultyType
            public StageDifficultyType_accessor() {}

            /// StageDifficultyType
            public StageDifficultyType_accessor(byte[] tableheader) {
                attach(tableheader);
            }

            /// StageDifficultyType
            public override int attach(byte[] tableheader) {
                var res = _attach_header(tableheader,"StageDifficultyType_accessor", STAGEDIFFICULTYTYPE.RECORD_SIZE);
                            // Same header check and early return as the other accessors; the
                            // previous _table survives a failure.
                            if (res<0) {return res;}
                using (var stream = new MemoryStream(tableheader)) {
                    var ofs = GetTableDataOffset();
                    var size = GetTableSize();
                    _table = new List<STAGEDIFFICULTYTYPE>();
                    for(int n = 0; n < GetSize(); ++n) {
                        var elem = new STAGEDIFFICULTYTYPE();
                        stream.Seek(ofs, 0);
                        elem.AttachData(stream, this);
                        _table.Add(elem);
                        ofs += size;
                    }
                }
                return 0;
            }

            /// StageDifficultyType
            public STAGEDIFFICULTYTYPE this[int recordno] { 
                get { 
                    try{
                        return _table[recordno];
                    }catch(Exception e) {
                        Console.WriteLine(e);
                        // An out-of-range recordno is logged, and a record with every field zero
                        // comes back.
                        return new STAGEDIFFICULTYTYPE();
                    }
                }
            }


            /// StageDifficultyType
            public uint get_StageDifficultyNameID(int recordno)  {
                // This helper and the four below throw on a bad recordno rather than returning
                // zero.
                return _table[recordno].StageDifficultyNameID ;
            }

            /// StageDifficultyType
            public uint get_Icon(int recordno)  {
                return _table[recordno].Icon ;
            }

            /// StageDifficultyType
            public uint get_StageSelectBG(int recordno)  {
                return _table[recordno].StageSelectBG ;
            }

            /// StageDifficultyType
            public uint get_ChapterSelectFrame(int recordno)  {
                return _table[recordno].ChapterSelectFrame ;
            }

            /// StageDifficultyType
            public uint get_ChapterSelectProgress(int recordno)  {
                return _table[recordno].ChapterSelectProgress ;
            }

        }

    /// StageInfo
    [System.Serializable]
    public struct STAGEINFO_CHALLENGE_LIST {
        /// <summary>
        /// These are public fields, unlike the other record structs. STAGEINFO fills each entry in
        /// place through its array element, 8 bytes per entry.
        /// </summary>
        [SerializeField]        [Tooltip("チャレンジ1")]
        public uint challenge;
        [SerializeField]        [Tooltip("報酬1")]
        public uint reward;

        /// <summary>
        /// Takes the parent's BinaryReader rather than a stream, so it continues from where
        /// STAGEINFO's reads stand and advances that same reader by 8 bytes.
        /// </summary>
        public void AttachData(BinaryReader bin,  AccessorBase<STAGEINFO> accessor) {
            challenge = bin.ReadUInt32() ;
            reward = bin.ReadUInt32() ;
        }

    }

    /// StageInfo
    [System.Serializable]
    public struct STAGEINFO {
        /// <summary>
        /// AttachData reads these fields strictly in declaration order. Because of the fixed-size
        /// arrays and trailing single bytes, adding a field means adding its read at the same
        /// point, or every later value shifts.
        /// </summary>
        [SerializeField]        [Tooltip("ユニークID")]
        private uint _uid;
        [SerializeField]        [Tooltip("話番号(マルチ：難易度)")]
        private uint _indexMsg;
        [SerializeField]        [Tooltip("話タイトル（マルチ：ステージタイトル）")]
        private uint _title;
        [SerializeField]        [Tooltip("バナー画像")]
        private uint _bossImage;
        [SerializeField]        [Tooltip("詳細画像")]
        private uint _detailImage;
        [SerializeField]        [Tooltip("あらすじ")]
        private uint _synopsis;
        [SerializeField]        [Tooltip("デフォルト出撃回数")]
        private int _count;
        [SerializeField]        [Tooltip("バトル前 または 会話のみ時の会話")]
        private uint _talkBeforeBattle;
        [SerializeField]        [Tooltip("バトルステージ")]
        private uint _battleStage;
        [SerializeField]        [Tooltip("バトル後会話")]
        private uint _talkAfterBattle;
        [SerializeField]        [Tooltip("その他出撃に消費する物？")]
        private uint _costItem;
        /// <summary>
        /// UNLOCK_STAGE_NUMBER and the new uint[15] in AttachData must agree: the loop writes
        /// UNLOCK_STAGE_NUMBER entries into an array sized by the literal. SizeConst states the
        /// same count for marshalling.
        /// </summary>
        [SerializeField]        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]        [Tooltip("解放されるステージ")]
        private uint[] _unlock_stage;
        [SerializeField]        [Tooltip("推奨レベル")]
        private int _recommendedLevel;
        [SerializeField]        [Tooltip("取得できるイベントポイントID")]
        private uint _eventPointId;
        [SerializeField]        [Tooltip("取得できるイベントポイントの量")]
        private int _eventPointNum;
        [SerializeField]        [Tooltip("出撃回数の回復スケジュール")]
        private uint _resetSchedule;
        [SerializeField]        [Tooltip("初回クリア報酬(アイテム)")]
        private uint _firstTimeClearBonus_item;
        [SerializeField]        [Tooltip("初回クリア報酬(コイン)")]
        private uint _firstTimeClearBonus_coin;
        /// <summary>
        /// Likewise, CHALLENGE_LIST_NUMBER, the new STAGEINFO_CHALLENGE_LIST[3] and this SizeConst
        /// all describe three entries, 24 bytes in the record.
        /// </summary>
        [SerializeField]        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        private STAGEINFO_CHALLENGE_LIST[] _challenge_list;
        [SerializeField]        
        private uint _rivalTalkUid;
        [SerializeField]        [Tooltip("属性")]
        private byte _attribute;
        [SerializeField]        [Tooltip("出撃に使用する物")]
        private byte _costType;
        [SerializeField]        [Tooltip("消費スタミナ")]
        private byte _costStamina;
        [SerializeField]        [Tooltip("ステージタイプ")]
        private byte _stage_type;
        [SerializeField]        [Tooltip("解放時ロック状態")]
        private byte _default_lock;
        [SerializeField]        [Tooltip("コンティニュー可能か")]
        private byte _enableContinue;
        [SerializeField]        [Tooltip("マルチ出撃可能か")]
        private byte _enableMulti;
        [SerializeField]        [Tooltip("マルチ回数リセットタイプ")]
        private byte _multiResetType;
        [SerializeField]        [Tooltip("スピードチケットが有効か")]
        private byte _enableSpeedTicket;

        /// unlock_stage配列サイズ
        public const int UNLOCK_STAGE_NUMBER = 15;
        /// challenge_list配列サイズ
        public const int CHALLENGE_LIST_NUMBER = 3;
        public const uint TutorialStage = 90000001;
        public const int RECORD_SIZE = 0;
        public uint uid {
            get { return _uid;}
            private set { _uid = value; }
        }

        public uint indexMsg {
            get { return _indexMsg;}
            private set { _indexMsg = value; }
        }

        public uint title {
            get { return _title;}
            private set { _title = value; }
        }

        public uint bossImage {
            get { return _bossImage;}
            private set { _bossImage = value; }
        }

        public uint detailImage {
            get { return _detailImage;}
            private set { _detailImage = value; }
        }

        public uint synopsis {
            get { return _synopsis;}
            private set { _synopsis = value; }
        }

        public int count {
            get { return _count;}
            private set { _count = value; }
        }

        public uint talkBeforeBattle {
            get { return _talkBeforeBattle;}
            private set { _talkBeforeBattle = value; }
        }

        public uint battleStage {
            get { return _battleStage;}
            private set { _battleStage = value; }
        }

        public uint talkAfterBattle {
            get { return _talkAfterBattle;}
            private set { _talkAfterBattle = value; }
        }

        public uint costItem {
            get { return _costItem;}
            private set { _costItem = value; }
        }

        /// <summary>
        /// Hands out the stored array, not a copy, so element changes a caller makes show up in
        /// this record. It is null on a zeroed STAGEINFO that AttachData never filled.
        /// </summary>
        public uint[] unlock_stage {
            get { return _unlock_stage;}
            private set { _unlock_stage = value; }
        }

        public int recommendedLevel {
            get { return _recommendedLevel;}
            private set { _recommendedLevel = value; }
        }

        public uint eventPointId {
            get { return _eventPointId;}
            private set { _eventPointId = value; }
        }

        public int eventPointNum {
            get { return _eventPointNum;}
            private set { _eventPointNum = value; }
        }

        public uint resetSchedule {
            get { return _resetSchedule;}
            private set { _resetSchedule = value; }
        }

        public uint firstTimeClearBonus_item {
            get { return _firstTimeClearBonus_item;}
            private set { _firstTimeClearBonus_item = value; }
        }

        public uint firstTimeClearBonus_coin {
            get { return _firstTimeClearBonus_coin;}
            private set { _firstTimeClearBonus_coin = value; }
        }

        /// <summary>
        /// The stored array is returned here too. Since the element type is a struct, assigning
        /// challenge_list[i].reward changes the stored entry directly.
        /// </summary>
        public STAGEINFO_CHALLENGE_LIST[] challenge_list {
            get { return _challenge_list;}
            private set { _challenge_list = value; }
        }

        public uint rivalTalkUid {
            get { return _rivalTalkUid;}
            private set { _rivalTalkUid = value; }
        }

        public byte attribute {
            get { return _attribute;}
            private set { _attribute = value; }
        }

        public byte costType {
            get { return _costType;}
            private set { _costType = value; }
        }

        public byte costStamina {
            get { return _costStamina;}
            private set { _costStamina = value; }
        }

        public byte stage_type {
            get { return _stage_type;}
            private set { _stage_type = value; }
        }

        public byte default_lock {
            get { return _default_lock;}
            private set { _default_lock = value; }
        }

        public byte enableContinue {
            get { return _enableContinue;}
            private set { _enableContinue = value; }
        }

        public byte enableMulti {
            get { return _enableMulti;}
            private set { _enableMulti = value; }
        }

        public byte multiResetType {
            get { return _multiResetType;}
            private set { _multiResetType = value; }
        }

        public byte enableSpeedTicket {
            get { return _enableSpeedTicket;}
            private set { _enableSpeedTicket = value; }
        }

        /// <summary>
        /// Reads a fixed layout of 168 bytes in all. It consists of eleven 32-bit values (44
        /// bytes), 15 unlock entries (60) and six more 32-bit values (24). Then come three
        /// challenge entries (24), rivalTalkUid (4), nine single-byte fields (9) and three
        /// discarded bytes.
        /// </summary>
        public void AttachData(Stream stream, AccessorBase<STAGEINFO> accessor)
        {
            var bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32() ;
            _indexMsg = bin.ReadUInt32() ;
            _title = bin.ReadUInt32() ;
            _bossImage = bin.ReadUInt32() ;
            _detailImage = bin.ReadUInt32() ;
            _synopsis = bin.ReadUInt32() ;
            _count = bin.ReadInt32() ;
            _talkBeforeBattle = bin.ReadUInt32() ;
            _battleStage = bin.ReadUInt32() ;
            _talkAfterBattle = bin.ReadUInt32() ;
            _costItem = bin.ReadUInt32() ;
            // A fresh array is made for every record, so records never share unlock_stage storage.
            _unlock_stage = new uint[15];
            for(int _n = 0; _n < UNLOCK_STAGE_NUMBER; ++_n) {
                _unlock_stage[_n] = bin.ReadUInt32();
            }

            _recommendedLevel = bin.ReadInt32() ;
            _eventPointId = bin.ReadUInt32() ;
            _eventPointNum = bin.ReadInt32() ;
            _resetSchedule = bin.ReadUInt32() ;
            _firstTimeClearBonus_item = bin.ReadUInt32() ;
            _firstTimeClearBonus_coin = bin.ReadUInt32() ;
            // The new elements start zeroed. _challenge_list[_n] is an array element, so calling
            // AttachData on it fills the stored struct rather than a copy.
            _challenge_list = new STAGEINFO_CHALLENGE_LIST[3];
            for(int _n = 0; _n < CHALLENGE_LIST_NUMBER; ++_n) {
                // Passing bin keeps one reader and one position for the whole record while the
                // three entries read their 24 bytes.
                _challenge_list[_n].AttachData(bin, accessor);
            }

            _rivalTalkUid = bin.ReadUInt32() ;
            _attribute = bin.ReadByte() ;
            _costType = bin.ReadByte() ;
            _costStamina = bin.ReadByte() ;
            _stage_type = bin.ReadByte() ;
            _default_lock = bin.ReadByte() ;
            _enableContinue = bin.ReadByte() ;
            _enableMulti = bin.ReadByte() ;
            _multiResetType = bin.ReadByte() ;
            _enableSpeedTicket = bin.ReadByte() ;
            // The last three bytes are read and discarded, so the reader ends 168 bytes past where
            // the record began.
            bin.ReadByte();
            bin.ReadByte();
            bin.ReadByte();
        }

    } 

}
