// DBaccessor.BattleStageParam_accessor の実装(auto generate)

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DBaccessor
{
    /// <summary>
    /// Loads stage parameters for battles and serves them by uid. AttachData reads each record's
    /// fields in this order: wave settings, a drop setting, and clear-time experience for cards and
    /// for the player. Then come a fixed array of RECOMMENDATTRIBUTE_NUMBER (5) recommended
    /// attributes, a boss attribute and a terrain value. The accessor validates the header, then
    /// seeks record by record at a fixed stride, storing each decoded record in _table and its uid
    /// in _uidtable. The indexer returns an empty record on a miss, while the get_ methods throw.
    /// </summary>
    [System.Serializable]
    public struct BATTLESTAGEPARAM{
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("ユニークID")]
        private uint   _uid;
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("開始ウェーブ")]
        private UInt32 _beginWave;
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("特殊開始ウェーブ")]
        private UInt32 _anotherBeginWave;
        /// <summary>
        /// Kept as the raw unsigned value read; nothing here converts or range-checks it.
        /// </summary>
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("特殊開始ウェーブ選択確率")]
        private UInt32 _anotherBeginDecideRate;
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("ドロップ設定")]
        private UInt32 _dropSettings;
        /// <summary>
        /// Signed, unlike the wave and drop fields; ReadInt32 keeps negative values intact.
        /// </summary>
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("クリア時カード経験値")]
        private Int32  _clearCardExp;
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("クリア時プレイヤー経験値")]
        private Int32  _clearPlayerExp;
        /// <summary>
        /// 推奨
        /// </summary>
        public const uint Nil = 0;
        /// <summary>
        /// 推奨属性
        /// </summary>
        public const Int32 RECOMMENDATTRIBUTE_NUMBER = 5;
        /// <summary>
        /// SizeConst matches RECOMMENDATTRIBUTE_NUMBER, and AttachData allocates the same length,
        /// so every loaded record has exactly 5 entries.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=BATTLESTAGEPARAM.RECOMMENDATTRIBUTE_NUMBER)]
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("自軍の推奨編成属性")]
        private uint[]  _recommendAttribute;
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("対ボス推奨属性")]
        private UInt32 _recommendAttributeForBoss;
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("地形")]
        private Int32  _stage_terrain;
		/// <summary>
		/// attach uses GetTableSize as the stride, not this value.
		/// </summary>
		public const Int32 RECORD_SIZE = 0;
        public uint uid
        {
            get { return _uid; }
            private set { _uid = value; }
        }
        public UInt32 beginWave
        {
            get { return _beginWave; }
            private set { _beginWave = value; }
        }
        public UInt32 anotherBeginWave
        {
            get { return _anotherBeginWave; }
            private set { _anotherBeginWave = value; }
        }
        public UInt32 anotherBeginDecideRate
        {
            get { return _anotherBeginDecideRate; }
            private set { _anotherBeginDecideRate = value; }
        }
        public UInt32 dropSettings
        {
            get { return _dropSettings; }
            private set { _dropSettings = value; }
        }
        public Int32 clearCardExp
        {
            get { return _clearCardExp; }
            private set { _clearCardExp = value; }
        }
        public Int32 clearPlayerExp
        {
            get { return _clearPlayerExp; }
            private set { _clearPlayerExp = value; }
        }
        /// <summary>
        /// Hands out the stored array, so changes to its elements show up in every later read of
        /// the same record.
        /// </summary>
        public uint[] recommendAttribute
        {
            get { return _recommendAttribute; }
            private set { _recommendAttribute = value; }
        }
        public UInt32 recommendAttributeForBoss
        {
            get { return _recommendAttributeForBoss; }
            private set { _recommendAttributeForBoss = value; }
        }
        public Int32 stage_terrain
        {
            get { return _stage_terrain; }
            private set { _stage_terrain = value; }
        }

        /// <summary>
        /// Field offsets within a record are: uid 0, beginWave 4, anotherBeginWave 8,
        /// anotherBeginDecideRate 12, dropSettings 16, clearCardExp 20, clearPlayerExp 24,
        /// recommendAttribute 28 to 47, recommendAttributeForBoss 48 and stage_terrain 52, for 56
        /// bytes read in total. Reordering any line below shifts every later field.
        /// </summary>
        public void AttachData(Stream stream, AccessorBase<BATTLESTAGEPARAM> accessor)
        {
			var reader = new BinaryReader(stream);
			this._uid = (uint)reader.ReadUInt32();
			this._beginWave = (UInt32)reader.ReadUInt32();
			this._anotherBeginWave = (UInt32)reader.ReadUInt32();
			this._anotherBeginDecideRate = (UInt32)reader.ReadUInt32();
			this._dropSettings = (UInt32)reader.ReadUInt32();
			this._clearCardExp = (Int32)reader.ReadInt32();
			this._clearPlayerExp = (Int32)reader.ReadInt32();
			// A new array per record, so records never share attribute storage.
			this._recommendAttribute = new uint[BATTLESTAGEPARAM.RECOMMENDATTRIBUTE_NUMBER];
			for (int i = 0; i < BATTLESTAGEPARAM.RECOMMENDATTRIBUTE_NUMBER; i++) {
				this._recommendAttribute[i] = (uint)reader.ReadUInt32();
			}
			this._recommendAttributeForBoss = (UInt32)reader.ReadUInt32();
			this._stage_terrain = (Int32)reader.ReadInt32();
        }
    };

    [System.Serializable]
    public class BattleStageParam_accessor : AccessorBase<BATTLESTAGEPARAM>
    {

        /// <summary>
        /// Maps uid to _table index; null until attach gets past the header check.
        /// </summary>
        private Dictionary<uint, int> _uidtable;

        public BattleStageParam_accessor()
        {
        }

        /// <summary>
        /// Loads at once; the status code from attach is dropped.
        /// </summary>
        public BattleStageParam_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }

        public override int attach(byte[] tableheader)
        {
            var ret = this._attach_header(tableheader, "BattleStageParam_accessor", 0);
            // On a negative status attach returns before touching _table, so records from any
            // earlier attach remain.
            if (ret < 0) { return ret; }

            using (var s = new MemoryStream(tableheader))
            {
                int offset = this.GetTableDataOffset();
                int rsize = this.GetTableSize();

                _table = new List<BATTLESTAGEPARAM>();
                _uidtable = new Dictionary<uint, int>();
                for (int index=0; index < this.GetSize(); index++)
                {
                    var value = new BATTLESTAGEPARAM();
                    s.Seek(offset, SeekOrigin.Begin);
                    value.AttachData(s, this);
                    _table.Add(value);
                    // A repeated uid makes Dictionary.Add throw, stopping the load with only the
                    // earlier records kept.
                    _uidtable.Add(value.uid, index);

                    offset += rsize; 
                }
            }
            return 0;
        }

        /// <summary>
        /// Yields uids only, in dictionary order.
        /// </summary>
        public System.Collections.Generic.IEnumerator<uint> GetEnumerator()
        {
            foreach (System.Collections.Generic.KeyValuePair<uint, int> pair in _uidtable)
            {
                yield return pair.Key;
            }
        }

        /// <summary>
        /// A miss is logged and answered with a default record: all numbers are 0 and
        /// recommendAttribute is null, so reading that array throws.
        /// </summary>
        public BATTLESTAGEPARAM this[uint uid]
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
                    return new BATTLESTAGEPARAM();
                }
            }
        }

        /// <summary>
        /// Use this before the get_ calls, which throw on an unknown uid.
        /// </summary>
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
		/// 開始ウェーブ
		/// </summary>
		public UInt32   get_beginWave(UInt32 uid) {
			// Like every get_ method here, this goes straight to the dictionary with no fallback.
			return _table[_uidtable[uid]].beginWave;
		}

		/// <summary>
		/// 特殊開始ウェーブ
		/// </summary>
		public UInt32   get_anotherBeginWave(UInt32 uid) {
			return _table[_uidtable[uid]].anotherBeginWave;
		}

		/// <summary>
		/// 特殊開始ウェーブ選択確率
		/// </summary>
		public UInt32   get_anotherBeginDecideRate(UInt32 uid) {
			return _table[_uidtable[uid]].anotherBeginDecideRate;
		}

		/// <summary>
		/// ドロップ設定
		/// </summary>
		public UInt32   get_dropSettings(UInt32 uid) {
			return _table[_uidtable[uid]].dropSettings;
		}

		/// <summary>
		/// クリア時カード経験値
		/// </summary>
		public Int32   get_clearCardExp(UInt32 uid) {
			return _table[_uidtable[uid]].clearCardExp;
		}

		/// <summary>
		/// クリア時プレイヤー経験値
		/// </summary>
		public Int32   get_clearPlayerExp(UInt32 uid) {
			return _table[_uidtable[uid]].clearPlayerExp;
		}

		/// <summary>
		/// 自軍の推奨編成属性
		/// </summary>
		public UInt32   get_recommendAttribute(UInt32 uid,Int32 idx) {
            // idx must be 0 to 4, or the array access throws; an unknown uid throws before the
            // array is reached.
            return _table[_uidtable[uid]].recommendAttribute[idx];
		}

		/// <summary>
		/// 対ボス推奨属性
		/// </summary>
		public UInt32   get_recommendAttributeForBoss(UInt32 uid) {
			return _table[_uidtable[uid]].recommendAttributeForBoss;
		}

		/// <summary>
		/// 地形
		/// </summary>
		public Int32   get_stage_terrain(UInt32 uid) {
			return _table[_uidtable[uid]].stage_terrain;
		}

        #endregion
    }
}
