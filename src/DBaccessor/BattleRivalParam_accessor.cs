// DBaccessor.BattleRivalParam_accessor の実装(auto generate)

using System;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
    /// <summary>
    /// Keeps BATTLERIVALPARAM records in file order in _table and maps each uid to its list
    /// position, so a uid lookup costs one dictionary probe plus a list index.
    /// </summary>
    [System.Serializable]
    public class BattleRivalParam_accessor : AccessorBase<BATTLERIVALPARAM>
    {

        /// <summary>
        /// Null until attach runs; the constructor without arguments leaves it unset, so
        /// HasUIDRecord and the get_ methods throw NullReferenceException before attach.
        /// </summary>
        private Dictionary<uint, int> _uidtable;

        public BattleRivalParam_accessor()
        {
        }

        public BattleRivalParam_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }

        public override int attach(byte[] tableheader)
        {
            var ret = this._attach_header(tableheader, "BattleRivalParam_accessor", 0);
            // A negative status from the header check is passed back before this method replaces
            // _table and _uidtable.
            if (ret < 0) { return ret; }

            using (var s = new MemoryStream(tableheader))
            {
                int offset = this.GetTableDataOffset();
                int rsize = this.GetTableSize();

                _table = new List<BATTLERIVALPARAM>();
                _uidtable = new Dictionary<uint, int>();
                for (int index=0; index < this.GetSize(); index++)
                {
                    var value = new BATTLERIVALPARAM();
                    // Seeking to each record's own offset keeps records in step even though
                    // AttachData always consumes 224 bytes, whatever the stride; with data offset
                    // D and stride S, record 2 starts at D + 2S.
                    s.Seek(offset, SeekOrigin.Begin);
                    value.AttachData(s, this);
                    _table.Add(value);
                    // A repeated uid makes Dictionary.Add throw, abandoning attach with _table
                    // holding the records read so far.
                    _uidtable.Add(value.uid, index);

                    offset += rsize; 
                }
            }
            return 0;
        }

        /// <summary>
        /// The public GetEnumerator lets foreach run over an accessor directly; it yields uids
        /// only, in the dictionary's order rather than necessarily file order.
        /// </summary>
        public System.Collections.Generic.IEnumerator<uint> GetEnumerator()
        {
            foreach (System.Collections.Generic.KeyValuePair<uint, int> pair in _uidtable)
            {
                yield return pair.Key;
            }
        }

        public BATTLERIVALPARAM this[uint uid]
        {
            get
            {
                try
                {
                    // Any failure, such as an unknown uid, is logged and returns a default record
                    // whose uid is 0 and whose array properties are null, so indexing addResists
                    // or passive on it throws NullReferenceException.
                    return _table[_uidtable[uid]];
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return new BATTLERIVALPARAM();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            // Check with this before the get_ methods, which throw KeyNotFoundException for an
            // unknown uid.
            return _uidtable.ContainsKey(uid);
        }

        public BATTLERIVALPARAM GetData(Int32 index)
        {
            // Indexes by position in file order, 0 to GetSize() - 1, not by uid; an out-of-range
            // index throws ArgumentOutOfRangeException.
            return _table[index];
        }

        #region auto generate
				/// <summary>
		/// ユニークID
		/// </summary>
		public UInt32   get_uid(UInt32 uid) {
			return _table[_uidtable[uid]].uid;
		}

		/// <summary>
		/// ステータス情報-体力
		/// レベル最大時ステータス
		/// </summary>
		public Int32   get_spec_hp(UInt32 uid) {
			// spec returns a copy of the nested struct, from which only the one value is taken.
			return _table[_uidtable[uid]].spec.hp;
		}

		/// <summary>
		/// ステータス情報-攻撃力
		/// </summary>
		public Int32   get_spec_attack(UInt32 uid) {
			return _table[_uidtable[uid]].spec.attack;
		}

		/// <summary>
		/// ステータス情報-装甲
		/// </summary>
		public Int32   get_spec_defense(UInt32 uid) {
			return _table[_uidtable[uid]].spec.defense;
		}

		/// <summary>
		/// ステータス情報-装填速度
		/// </summary>
		public Int32   get_spec_reload(UInt32 uid) {
			return _table[_uidtable[uid]].spec.reload;
		}

		/// <summary>
		/// ステータス情報-命中
		/// </summary>
		public Int32   get_spec_accuracy(UInt32 uid) {
			return _table[_uidtable[uid]].spec.accuracy;
		}

		/// <summary>
		/// ステータス情報-回避
		/// </summary>
		public Int32   get_spec_evasion(UInt32 uid) {
			return _table[_uidtable[uid]].spec.evasion;
		}

		/// <summary>
		/// ステータス情報-攻撃クールタイム
		/// </summary>
		public Int64   get_spec_coolTime(UInt32 uid) {
			return _table[_uidtable[uid]].spec.coolTime;
		}

		/// <summary>
		/// ステータス情報-クリティカル率
		/// </summary>
		public Int32   get_spec_critical(UInt32 uid) {
			return _table[_uidtable[uid]].spec.critical;
		}

		/// <summary>
		/// ステータス情報-ブロック率
		/// </summary>
		public Int32   get_spec_block(UInt32 uid) {
			return _table[_uidtable[uid]].spec.block;
		}

		/// <summary>
		/// 個体情報-耐性
		/// </summary>
		public Int64   get_addResists(UInt32 uid,Int32 idx) {
			// idx must be in 0..5 (ADDRESISTS_NUMBER - 1); 6 or more throws
			// IndexOutOfRangeException.
			return _table[_uidtable[uid]].addResists[idx];
		}

		/// <summary>
		/// 属性_
		/// </summary>
		public UInt32   get_attribute(UInt32 uid) {
			return _table[_uidtable[uid]].attribute;
		}

		/// <summary>
		/// 対バッドステータス耐性_
		/// </summary>
		public Int32   get_resistBadEffect(UInt32 uid,Int32 idx) {
			// idx ranges over 0..10, the 11 entries counted by RESISTBADEFFECT_NUMBER.
			return _table[_uidtable[uid]].resistBadEffect[idx];
		}

		/// <summary>
		/// 戦車ゲージチャージ
		/// 戦車ゲージチャージ-必要数
		/// </summary>
		public Int64   get_activeSkillChargeRatePerTurn(UInt32 uid) {
			return _table[_uidtable[uid]].activeSkillChargeRatePerTurn;
		}

		/// <summary>
		/// 戦車ゲージエクストラチャージ
		/// 戦車ゲージエクストラチャージ-必要数
		/// </summary>
		public Int64   get_extraChargeRatePerTurn(UInt32 uid) {
			return _table[_uidtable[uid]].extraChargeRatePerTurn;
		}

		/// <summary>
		/// 行動ルーチン
		/// </summary>
		public UInt32   get_routine(UInt32 uid) {
			return _table[_uidtable[uid]].routine;
		}

		/// <summary>
		/// パッシブスキル-発動アクション
		/// </summary>
		public UInt32   get_passive_action(UInt32 uid,Int32 idx) {
			// idx selects one of the three passive slots, 0..2; get_passive_condition with the
			// same idx reads the other value of that same slot.
			return _table[_uidtable[uid]].passive[idx].action;
		}

		/// <summary>
		/// パッシブスキル-発動条件
		/// </summary>
		public UInt32   get_passive_condition(UInt32 uid,Int32 idx) {
			return _table[_uidtable[uid]].passive[idx].condition;
		}

		/// <summary>
		/// ドロップ設定
		/// </summary>
		public UInt32   get_dropSettings(UInt32 uid) {
			return _table[_uidtable[uid]].dropSettings;
		}

		/// <summary>
		/// コスト
		/// 戦車コスト
		/// </summary>
		public UInt32   get_tank(UInt32 uid) {
			return _table[_uidtable[uid]].tank;
		}

		/// <summary>
		/// 参照キャラ素材
		/// </summary>
		public Byte   get_referenceCharacterResource(UInt32 uid) {
			return _table[_uidtable[uid]].referenceCharacterResource;
		}

		/// <summary>
		/// キャラクタ図鑑番号
		/// </summary>
		public UInt32   get_character(UInt32 uid) {
			return _table[_uidtable[uid]].character;
		}

		/// <summary>
		/// アクセサリ図鑑
		/// アクセサリ図鑑-対応図鑑
		/// </summary>
		public UInt32   get_primaryAccessory(UInt32 uid) {
			return _table[_uidtable[uid]].primaryAccessory;
		}

		/// <summary>
		/// 人物モデルバリエーション
		/// </summary>
		public UInt32   get_face(UInt32 uid) {
			return _table[_uidtable[uid]].face;
		}

		/// <summary>
		/// スキル用カットイン
		/// </summary>
		public UInt32   get_skillCutIn(UInt32 uid) {
			return _table[_uidtable[uid]].skillCutIn;
		}

		/// <summary>
		/// バトルの初期レベル
		/// </summary>
		public UInt32   get_level(UInt32 uid) {
			return _table[_uidtable[uid]].level;
		}

		/// <summary>
		/// バトル中の非表示のHP表示を行うか
		/// </summary>
		public Int32   get_isHpSecret(UInt32 uid) {
			return _table[_uidtable[uid]].isHpSecret;
		}

        #endregion
    }
}
