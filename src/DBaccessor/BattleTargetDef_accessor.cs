// DBaccessor.BattleTargetDef_accessor の実装(auto generate)

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DBaccessor
{
    /// <summary>
    /// Loads battle target definitions and serves them by uid. Each record holds a uid, a 16-bit
    /// source, FILTERS_NUMBER (5) 16-bit filters and a one-byte pattern; the Myself and Penetrate
    /// constants are declared beside them as plain values. The accessor checks the header, seeks to
    /// each record at a fixed stride, decodes it with AttachData and indexes it by uid. The indexer
    /// falls back to an empty record, while the get_ methods throw.
    /// </summary>
    [System.Serializable]
    public struct BATTLETARGETDEF{
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("ユニークID")]
        private uint   _uid;
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("ソース")]
        private UInt16 _source;
        /// <summary>
        /// フィルターの最大配列数
        /// </summary>
        public const Int32 FILTERS_NUMBER = 5;
        /// <summary>
        /// SizeConst mirrors FILTERS_NUMBER, and AttachData always allocates 5 entries.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=BATTLETARGETDEF.FILTERS_NUMBER)]
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("フィルター")]
        private ushort[]  _filters;
        /// <summary>
        /// 自分自身を指定
        /// </summary>
        public const uint Myself = 0;
        /// <summary>
        /// これより大きい値はpatternごとに意味が異なる
        /// </summary>
        public const uint Penetrate = 16;
        /// <summary>
        /// A single unsigned byte, so its values range from 0 to 255.
        /// </summary>
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("選択対象の種類")]
        private Byte   _pattern;
		public const Int32 RECORD_SIZE = 0;
        public uint uid
        {
            get { return _uid; }
            private set { _uid = value; }
        }
        public UInt16 source
        {
            get { return _source; }
            private set { _source = value; }
        }
        public ushort[] filters
        {
            get { return _filters; }
            private set { _filters = value; }
        }
        public Byte pattern
        {
            get { return _pattern; }
            private set { _pattern = value; }
        }

        /// <summary>
        /// Reads 4 + 2 + 5 × 2 + 1 = 17 bytes of fields, then 3 more that are discarded, 20 bytes
        /// in all.
        /// </summary>
        public void AttachData(Stream stream, AccessorBase<BATTLETARGETDEF> accessor)
        {
			var reader = new BinaryReader(stream);
			this._uid = (uint)reader.ReadUInt32();
			this._source = (UInt16)reader.ReadUInt16();
			this._filters = new ushort[BATTLETARGETDEF.FILTERS_NUMBER];
			for (int i = 0; i < BATTLETARGETDEF.FILTERS_NUMBER; i++) {
				this._filters[i] = (ushort)reader.ReadUInt16();
			}
			this._pattern = (Byte)reader.ReadByte();
			// These three reads keep no value; they only move the stream on by 3 bytes. attach
			// seeks to every record itself, so the stride, not these reads, decides where the next
			// record begins.
			reader.ReadByte();
			reader.ReadByte();
			reader.ReadByte();
        }
    };

    [System.Serializable]
    public class BattleTargetDef_accessor : AccessorBase<BATTLETARGETDEF>
    {

        /// <summary>
        /// Maps uid to _table index; built only by attach.
        /// </summary>
        private Dictionary<uint, int> _uidtable;

        public BattleTargetDef_accessor()
        {
        }

        public BattleTargetDef_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }

        public override int attach(byte[] tableheader)
        {
            var ret = this._attach_header(tableheader, "BattleTargetDef_accessor", 0);
            if (ret < 0) { return ret; }

            using (var s = new MemoryStream(tableheader))
            {
                int offset = this.GetTableDataOffset();
                int rsize = this.GetTableSize();

                _table = new List<BATTLETARGETDEF>();
                _uidtable = new Dictionary<uint, int>();
                for (int index=0; index < this.GetSize(); index++)
                {
                    var value = new BATTLETARGETDEF();
                    s.Seek(offset, SeekOrigin.Begin);
                    value.AttachData(s, this);
                    _table.Add(value);
                    // A repeated uid throws here and leaves the load half done.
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
        /// On a miss, the default record has filters set to null and every other field set to 0.
        /// </summary>
        public BATTLETARGETDEF this[uint uid]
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
                    return new BATTLETARGETDEF();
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
		/// 選択対象の種類
		/// </summary>
		public Byte   get_pattern(UInt32 uid) {
			// Returns the raw byte; mapping it to a meaning is left to callers.
			return _table[_uidtable[uid]].pattern;
		}

		/// <summary>
		/// ソース
		/// </summary>
		public UInt16   get_source(UInt32 uid) {
			return _table[_uidtable[uid]].source;
		}

		/// <summary>
		/// フィルター
		/// </summary>
		public UInt16   get_filters(UInt32 uid,Int32 idx) {
            // idx must be 0 to 4; any other index throws, as does an unknown uid.
            return _table[_uidtable[uid]].filters[idx];
		}

        #endregion
    }
}
