// DBaccessor.BattleSkillDef_accessor の実装(auto generate)

using System;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
    /// <summary>
    /// Describes skill definitions for battle, each record holding a uid and a battle skill icon
    /// number, plus 51 Skill_ constants numbered 0 through 50 declared as plain values.
    /// BattleSkillDef_accessor loads all records from one byte buffer. After the base header check
    /// it seeks to each record at a fixed stride and lets the struct's AttachData read it. The
    /// records are kept in a list, with a uid-to-index dictionary beside it. Reads go through that
    /// dictionary: the indexer absorbs misses and the get_ methods throw on them.
    /// </summary>
    [System.Serializable]
    public struct BATTLESKILLDEF{
        /// <summary>
        /// The only key the accessor uses; records must carry distinct uids, or attach throws when
        /// a repeated one is added to the dictionary.
        /// </summary>
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("変更不可")]
        private uint   _uid;
        /// <summary>
        /// どれにも当てはまらない
        /// </summary>
        public const uint Skill_All = 0;
        /// <summary>
        /// 攻撃
        /// </summary>
        public const uint Skill_Attack = 1;
        /// <summary>
        /// 回復
        /// </summary>
        public const uint Skill_Heal = 2;
        /// <summary>
        /// 強化
        /// </summary>
        public const uint Skill_Buff = 3;
        /// <summary>
        /// 弱体
        /// </summary>
        public const uint Skill_Debuff = 4;
        /// <summary>
        /// 状態変化
        /// </summary>
        public const uint Skill_Bad = 5;
        /// <summary>
        /// 対キャラ高火力単発攻撃
        /// </summary>
        public const uint Skill_HardAttack = 6;
        /// <summary>
        /// 対キャラ高火力範囲攻撃
        /// </summary>
        public const uint Skill_RangeHardAttack = 7;
        /// <summary>
        /// 対キャラ高火力全体攻撃
        /// </summary>
        public const uint Skill_AllHardAttack = 8;
        /// <summary>
        /// 対キャラ高火力貫通攻撃
        /// </summary>
        public const uint Skill_ThroughAttack = 9;
        /// <summary>
        /// 対戦車高火力
        /// </summary>
        public const uint Skill_BarrelBreak = 10;
        /// <summary>
        /// 対戦車走行不能化高火力
        /// </summary>
        public const uint Skill_EngineBreak = 11;
        /// <summary>
        /// 単体　火力強化
        /// </summary>
        public const uint Skill_AtackBuff = 12;
        /// <summary>
        /// クリティカル値上昇
        /// </summary>
        public const uint Skill_CriticalBuff = 13;
        /// <summary>
        /// バッドステータス解除
        /// </summary>
        public const uint Skill_BadStatusFix = 14;
        /// <summary>
        /// 防御力強化
        /// </summary>
        public const uint Skill_DefenseBuff = 15;
        /// <summary>
        /// 範囲防御力強化
        /// </summary>
        public const uint Skill_RangeDefenseBuff = 16;
        /// <summary>
        /// 範囲防御力弱化
        /// </summary>
        public const uint Skill_RangeDefenseDebuff = 17;
        /// <summary>
        /// 自分のみの回復
        /// </summary>
        public const uint Skill_SoloHeal = 18;
        /// <summary>
        /// 戦車の走行不能解除
        /// </summary>
        public const uint Skill_EngineBreakFix = 19;
        /// <summary>
        /// 自己バフ：防御強化
        /// </summary>
        public const uint Skill_RareMiho001 = 20;
        /// <summary>
        /// 自己バフ：命中＆攻撃強化
        /// </summary>
        public const uint Skill_RareMiho002 = 21;
        /// <summary>
        /// 自己バフ：範囲攻撃強化
        /// </summary>
        public const uint Skill_RareMiho003 = 22;
        /// <summary>
        /// 自己バフ：範囲攻撃強化＋命中低下耐性
        /// </summary>
        public const uint Skill_RareMiho004 = 23;
        /// <summary>
        /// 自己バフ：防御強化
        /// </summary>
        public const uint Skill_RareHana001 = 24;
        /// <summary>
        /// 自己バフ：命中強化
        /// </summary>
        public const uint Skill_RareHana002 = 25;
        /// <summary>
        /// 自己バフ：攻撃力・攻撃速度強化
        /// </summary>
        public const uint Skill_RareMomo001 = 26;
        /// <summary>
        /// 自己バフ：高火力対キャラ火力強化
        /// </summary>
        public const uint Skill_RareMomo002 = 27;
        /// <summary>
        /// 味方回復
        /// </summary>
        public const uint Skill_RareOryou001 = 28;
        /// <summary>
        /// 味方バフ：防御力強化
        /// </summary>
        public const uint Skill_RareOryou002 = 29;
        /// <summary>
        /// 自己バフ：防御力・攻撃力強化
        /// </summary>
        public const uint Skill_RareKei001 = 30;
        /// <summary>
        /// 対車両付与スキル：走行不能化高火力
        /// </summary>
        public const uint Skill_RareKei002 = 31;
        /// <summary>
        /// 範囲火力強化
        /// </summary>
        public const uint Skill_RangeAtackBuff = 32;
        /// <summary>
        /// 火力弱化
        /// </summary>
        public const uint Skill_AtackDebuff = 33;
        /// <summary>
        /// 範囲火力弱化
        /// </summary>
        public const uint Skill_RangeAtackDebuff = 34;
        /// <summary>
        /// ブロック率強化
        /// </summary>
        public const uint Skill_BlockBuff = 35;
        /// <summary>
        /// 防御力弱化
        /// </summary>
        public const uint Skill_DefenseDebuff = 36;
        /// <summary>
        /// 自己バフ：攻撃力強化／クリティカル強化
        /// </summary>
        public const uint Skill_RareMiho005 = 37;
        /// <summary>
        /// 自己バフ：攻撃力強化／命中強化
        /// </summary>
        public const uint Skill_RareMiho006 = 38;
        /// <summary>
        /// 自己バフ：攻撃力強化／命中低下耐性
        /// </summary>
        public const uint Skill_RareYukari001 = 39;
        /// <summary>
        /// 自己バフ：攻撃力強化／防御力・命中回避強化
        /// </summary>
        public const uint Skill_RareYukari002 = 40;
        /// <summary>
        /// 自己バフ：防御力＆ブロック率強化
        /// </summary>
        public const uint Skill_RareNoriko001 = 41;
        /// <summary>
        /// 自己バフ：対戦車高火力
        /// </summary>
        public const uint Skill_RareDarjeeling001 = 42;
        /// <summary>
        /// バフ＋デバフ：火力／範囲火力弱体化
        /// </summary>
        public const uint Skill_RareDarjeeling002 = 43;
        /// <summary>
        /// 自己バフ：防御力＆ブロック率強化
        /// </summary>
        public const uint Skill_RareKey003 = 44;
        /// <summary>
        /// 自己バフ：塹壕＆ブロック率強化
        /// </summary>
        public const uint Skill_RareAnchovy001 = 45;
        /// <summary>
        /// 自己バフ：火力＆命中強化
        /// </summary>
        public const uint Skill_RareAnchovy002 = 46;
        /// <summary>
        /// 味方バフ：防御力＆ブロック率強化
        /// バッドステータス解除
        /// </summary>
        public const uint Skill_RareMaho001 = 47;
        /// <summary>
        /// 味方バフ：防御力＆ブロック率強化
        /// </summary>
        public const uint Skill_RareMaho002 = 48;
        /// <summary>
        /// 自己バフ：回復＆敵防御デバフ
        /// </summary>
        public const uint Skill_RareKatyusha001 = 49;
        /// <summary>
        /// 自己バフ：対戦車高火力＆敵防御デバフ
        /// </summary>
        public const uint Skill_RareKatyusha002 = 50;
		/// <summary>
		/// attach takes its record stride from GetTableSize, not from this constant.
		/// </summary>
		public const Int32 RECORD_SIZE = 0;
        public uint uid
        {
            get { return _uid; }
            private set { _uid = value; }
        }

		/// <summary>
		/// バトル用スキルアイコン
		/// </summary>
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("バトル用スキルアイコン")]
        private UInt32 _battle_skill_icon;
        public UInt32 battle_skill_icon
        {
            get { return _battle_skill_icon; }
            private set { _battle_skill_icon = value; }
        }

        /// <summary>
        /// Reads 8 bytes from the stream's current position, the uid and then the icon number; this
        /// record type does not use the accessor argument.
        /// </summary>
        public void AttachData(Stream stream, AccessorBase<BATTLESKILLDEF> accessor)
        {
			// The reader is left undisposed so the accessor's MemoryStream stays open for the next
			// seek.
			var reader = new BinaryReader(stream);
			this._uid = (uint)reader.ReadUInt32();
			this._battle_skill_icon = (UInt32)reader.ReadUInt32();
        }
    };

    /// <summary>
    /// Holds every skill definition from one table buffer in _table, in file order, with _uidtable
    /// giving the list index for each uid.
    /// </summary>
    [System.Serializable]
    public class BattleSkillDef_accessor : AccessorBase<BATTLESKILLDEF>
    {

        /// <summary>
        /// Null until attach passes the header check; the indexer, HasUIDRecord and the get_
        /// methods all depend on it.
        /// </summary>
        private Dictionary<uint, int> _uidtable;

        /// <summary>
        /// Leaves the accessor empty; attach must run before any lookup.
        /// </summary>
        public BattleSkillDef_accessor()
        {
        }

        /// <summary>
        /// Loads straight away. The status code from attach is not kept, so a failed header leaves
        /// the accessor as if default-constructed.
        /// </summary>
        public BattleSkillDef_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }

        public override int attach(byte[] tableheader)
        {
            var ret = this._attach_header(tableheader, "BattleSkillDef_accessor", 0);
            // A negative status from the header step is returned at once, before _table and
            // _uidtable are replaced, so records from any earlier attach stay in place.
            if (ret < 0) { return ret; }

            using (var s = new MemoryStream(tableheader))
            {
                // Offset of the first record inside the buffer; each later record starts rsize
                // bytes further on.
                int offset = this.GetTableDataOffset();
                int rsize = this.GetTableSize();

                _table = new List<BATTLESKILLDEF>();
                _uidtable = new Dictionary<uint, int>();
                for (int index=0; index < this.GetSize(); index++)
                {
                    var value = new BATTLESKILLDEF();
                    // Because each record is reached by a seek, AttachData may read fewer bytes
                    // than the stride. If the stride were 12, the 8 bytes read here would leave 4
                    // that the next seek skips.
                    s.Seek(offset, SeekOrigin.Begin);
                    value.AttachData(s, this);
                    _table.Add(value);
                    // The index matches the record's position in _table because both grow together
                    // in this loop.
                    _uidtable.Add(value.uid, index);

                    offset += rsize; 
                }
            }
            // Returns 0 even when GetSize reports zero records, leaving empty collections.
            return 0;
        }

        /// <summary>
        /// Exposes the uids, not the records, in the dictionary's enumeration order, which is not
        /// guaranteed to match file order. Having this method lets foreach run over the accessor
        /// directly.
        /// </summary>
        public System.Collections.Generic.IEnumerator<uint> GetEnumerator()
        {
            foreach (System.Collections.Generic.KeyValuePair<uint, int> pair in _uidtable)
            {
                yield return pair.Key;
            }
        }

        /// <summary>
        /// Catches any exception, including KeyNotFoundException for an unknown uid, writes it to
        /// the console and returns a default record with uid 0 and icon 0.
        /// </summary>
        public BATTLESKILLDEF this[uint uid]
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
                    return new BATTLESKILLDEF();
                }
            }
        }

        /// <summary>
        /// A cheap check before calling the get_ methods, which do not catch a missing uid.
        /// </summary>
        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        #region auto generate
				/// <summary>
		/// 変更不可
		/// </summary>
		public UInt32   get_uid(UInt32 uid) {
			// Looks the uid up and returns it unchanged, so it only confirms presence; an unknown
			// uid throws KeyNotFoundException.
			return _table[_uidtable[uid]].uid;
		}

		/// <summary>
		/// バトル用スキルアイコン
		/// </summary>
		public UInt32   get_battle_skill_icon(UInt32 uid) {
			// Same lookup as get_uid; it throws for an unknown uid instead of returning 0 like the
			// indexer.
			return _table[_uidtable[uid]].battle_skill_icon;
		}

        #endregion
    }
}
