// DBaccessor.BattleRivalTalk_accessor の実装(auto generate)

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DBaccessor
{
    /// <summary>
    /// Loads rival talk records and serves them by uid. Each record is a uid, a signed voice group
    /// id and a fixed array of DATAUID_NUMBER (15) unsigned ids. The accessor checks the header,
    /// then seeks once per record at a fixed stride. AttachData decodes the fields in order, and
    /// the uid is mapped to the record's list index. A record takes 4 + 4 + 15 × 4 = 68 bytes of
    /// reads, and any bytes up to the next stride are skipped by the seek.
    /// </summary>
    [System.Serializable]
    public struct BATTLERIVALTALK{
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("ユニークID")]
        private uint   _uid;
        [UnityEngine.SerializeField]
        private Int32  _voiceGroupId;
        /// <summary>
        /// 会話データの最大配列数
        /// </summary>
        public const Int32 DATAUID_NUMBER = 15;
        /// <summary>
        /// SizeConst keeps the marshaled array length equal to DATAUID_NUMBER, and AttachData
        /// allocates the same length, so every loaded record has exactly 15 entries.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=BATTLERIVALTALK.DATAUID_NUMBER)]
        [UnityEngine.SerializeField]
        private uint[]  _dataUID;
		public const Int32 RECORD_SIZE = 0;
        public uint uid
        {
            get { return _uid; }
            private set { _uid = value; }
        }
        public Int32 voiceGroupId
        {
            get { return _voiceGroupId; }
            private set { _voiceGroupId = value; }
        }
        /// <summary>
        /// Returns the stored array itself, so writes to its elements change the record held in
        /// _table even though the struct is returned by value.
        /// </summary>
        public uint[] dataUID
        {
            get { return _dataUID; }
            private set { _dataUID = value; }
        }

        public void AttachData(Stream stream, AccessorBase<BATTLERIVALTALK> accessor)
        {
			var reader = new BinaryReader(stream);
			this._uid = (uint)reader.ReadUInt32();
			this._voiceGroupId = (Int32)reader.ReadInt32();
			this._dataUID = new uint[BATTLERIVALTALK.DATAUID_NUMBER];
			for (int i = 0; i < BATTLERIVALTALK.DATAUID_NUMBER; i++) {
				this._dataUID[i] = (uint)reader.ReadUInt32();
			}
        }
    };

    [System.Serializable]
    public class BattleRivalTalk_accessor : AccessorBase<BATTLERIVALTALK>
    {

        /// <summary>
        /// Maps each uid to its position in _table; null until attach gets past the header check.
        /// </summary>
        private Dictionary<uint, int> _uidtable;

        public BattleRivalTalk_accessor()
        {
        }

        public BattleRivalTalk_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }

        public override int attach(byte[] tableheader)
        {
            var ret = this._attach_header(tableheader, "BattleRivalTalk_accessor", 0);
            if (ret < 0) { return ret; }

            using (var s = new MemoryStream(tableheader))
            {
                int offset = this.GetTableDataOffset();
                int rsize = this.GetTableSize();

                _table = new List<BATTLERIVALTALK>();
                _uidtable = new Dictionary<uint, int>();
                for (int index=0; index < this.GetSize(); index++)
                {
                    var value = new BATTLERIVALTALK();
                    s.Seek(offset, SeekOrigin.Begin);
                    value.AttachData(s, this);
                    _table.Add(value);
                    _uidtable.Add(value.uid, index);

                    offset += rsize; 
                }
            }
            return 0;
        }

        public System.Collections.Generic.IEnumerator<uint> GetEnumerator()
        {
            foreach (System.Collections.Generic.KeyValuePair<uint, int> pair in _uidtable)
            {
                yield return pair.Key;
            }
        }

        /// <summary>
        /// On a miss the returned default record has a null dataUID, so indexing into it throws.
        /// </summary>
        public BATTLERIVALTALK this[uint uid]
        {
            get
            {
                try
                {
                    return _table[_uidtable[uid]];
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return new BATTLERIVALTALK();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        #region auto generate
				/// <summary>
		/// ユニークID
		/// </summary>
		public UInt32   get_uid(UInt32 uid) {
			return _table[_uidtable[uid]].uid;
		}

		/// <summary>
		/// 会話音声グループＩＤ
		/// </summary>
		public Int32   get_voiceGroupId(UInt32 uid) {
			return _table[_uidtable[uid]].voiceGroupId;
		}

		/// <summary>
		/// 会話eno配列
		/// </summary>
		public UInt32   get_dataUID(UInt32 uid,Int32 idx) {
			// idx must lie in 0 to 14, or the array access throws; an unknown uid throws from the
			// dictionary before that.
			return _table[_uidtable[uid]].dataUID[idx];
		}
        #endregion
    }
}
