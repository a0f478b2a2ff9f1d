// DBaccessor.BattleRivalParamOption_accessor の実装(auto generate)

using System;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
    /// <summary>
    /// Loads rival-parameter option records from a single byte buffer and looks them up by uid.
    /// attach first runs the base header check. It then seeks to each record, starting at
    /// GetTableDataOffset and stepping by GetTableSize, and lets the struct's AttachData read a
    /// 4-byte uid there. Each record is stored in _table while _uidtable maps its uid to its list
    /// position. All lookups go through that map: the indexer turns a miss into an empty record,
    /// while get_uid throws.
    /// </summary>
    [System.Serializable]
    public struct BATTLERIVALPARAMOPTION{
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("ユニークID")]
        private uint   _uid;
        /// <summary>
        /// 参照対象なし
        /// </summary>
        public const uint RefTo_Nil = 10;
        /// <summary>
        /// キャラクタ図鑑を参照
        /// </summary>
        public const uint RefTo_CharacterInfo = 11;
        /// <summary>
        /// 平賀図鑑を参照
        /// </summary>
        public const uint RefTo_BocoInfo = 12;
		public const Int32 RECORD_SIZE = 0;
        public uint uid
        {
            get { return _uid; }
            private set { _uid = value; }
        }

        public void AttachData(Stream stream, AccessorBase<BATTLERIVALPARAMOPTION> accessor)
        {
			var reader = new BinaryReader(stream);
			this._uid = (uint)reader.ReadUInt32();
        }
    };

    [System.Serializable]
    public class BattleRivalParamOption_accessor : AccessorBase<BATTLERIVALPARAMOPTION>
    {

        /// <summary>
        /// Null until attach gets past the header check; before that, HasUIDRecord and get_uid
        /// throw and the indexer returns an empty record.
        /// </summary>
        private Dictionary<uint, int> _uidtable;

        public BattleRivalParamOption_accessor()
        {
        }

        public BattleRivalParamOption_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }

        public override int attach(byte[] tableheader)
        {
            var ret = this._attach_header(tableheader, "BattleRivalParamOption_accessor", 0);
            if (ret < 0) { return ret; }

            using (var s = new MemoryStream(tableheader))
            {
                int offset = this.GetTableDataOffset();
                int rsize = this.GetTableSize();

                _table = new List<BATTLERIVALPARAMOPTION>();
                _uidtable = new Dictionary<uint, int>();
                for (int index=0; index < this.GetSize(); index++)
                {
                    var value = new BATTLERIVALPARAMOPTION();
                    s.Seek(offset, SeekOrigin.Begin);
                    value.AttachData(s, this);
                    _table.Add(value);
                    // Dictionary.Add throws on a repeated uid, which ends attach part way with
                    // both collections holding only the records before it.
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
        /// A missing uid raises KeyNotFoundException, which is written to the console and turned
        /// into a default record whose uid is 0. Use HasUIDRecord to tell a miss apart from a
        /// stored record with uid 0.
        /// </summary>
        public BATTLERIVALPARAMOPTION this[uint uid]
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
                    return new BATTLERIVALPARAMOPTION();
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
        #endregion
    }
}
