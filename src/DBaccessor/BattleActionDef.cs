/*
 * Loads battle action definition tables from binary blobs and serves lookups by uid. Each
 * accessor's attach runs the base header check, then seeks to every record at a fixed stride and
 * lets the record struct read its fields in order with a BinaryReader. It stores the records in
 * _table and maps each uid to its list index in _uidtable. The Is* helpers compare a record's
 * processor byte with BATTLEACTIONDEFOPTION codes, while the stun helpers test a uid against
 * static arrays. BATTLEACTIONPARAM records nest one main block and three effect blocks, all read
 * from the same reader, and InitializeExtensions must follow attach to build the bad-status uid
 * list.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

namespace DBaccessor
{

//-------------------------------------------------------

/// <summary>
///	 【Battle】行動定義
/// </summary>
[System.Serializable]
public struct BATTLEACTIONDEF
{
	/// <summary>
	/// Action-type codes in groups: 1–3 main actions, buff roots from 1010 spaced 100 apart, status
	/// effects 200–216, sick states 250–254, hate/clear/penetrate/revive 302–317 and charge
	/// 400–401. Values within a group are not all contiguous; for example, 202 and 251 are not
	/// defined.
	/// </summary>
	public const uint Nil = 0;		// 指定なし
	public const uint Main_Attack = 1;		// アタック
	public const uint Main_Heal = 2;		// ヒール
	public const uint Main_Assist = 3;		// アシスト
	public const uint Attack_Buff_Root = 1010;		// 【バフ】火力アップ
	public const uint Defense_Buff_Root = 1110;		// 【バフ】防御アップ
	public const uint Reload_Buff_Root = 1210;		// 【バフ】リロードアップ
	public const uint Critical_Buff_Root = 1310;		// 【バフ】クリティカルアップ
	public const uint Block_Buff_Root = 1410;		// 【バフ】ブロックアップ
	public const uint Resist_Red_Buff_Root = 1510;		// 【バフ】【赤】属性耐性アップ
	public const uint Resist_Green_Buff_Root = 1610;		// 【バフ】【緑】属性耐性アップ
	public const uint Resist_Blue_Buff_Root = 1710;		// 【バフ】【青】属性耐性アップ
	public const uint Resist_White_Buff_Root = 1810;		// 【バフ】【白】属性耐性アップ
	public const uint Resist_Black_Buff_Root = 1910;		// 【バフ】【黒】属性耐性アップ
	public const uint Vs_Red_Buff_Root = 2010;		// 【バフ】【赤】属性有利度アップ
	public const uint Vs_Green_Buff_Root = 2110;		// 【バフ】【緑】属性有利度アップ
	public const uint Vs_Blue_Buff_Root = 2210;		// 【バフ】【青】属性有利度アップ
	public const uint Vs_White_Buff_Root = 2310;		// 【バフ】【白】属性有利度アップ
	public const uint Vs_Black_Buff_Root = 2410;		// 【バフ】【黒】属性有利度アップ
	public const uint Burn_Resist_Buff_Root = 2510;		// 【バフ】【炎上】状態異常耐性アップ
	public const uint Faint_Resist_Buff_Root = 2610;		// 【バフ】【気絶】状態異常耐性アップ
	public const uint Hurt_Resist_Buff_Root = 2710;		// 【バフ】【損傷】状態異常耐性アップ
	public const uint OilLeak_Resist_Buff_Root = 2810;		// 【バフ】【燃料漏れ】状態異常耐性アップ
	public const uint Breakdown_Resist_Buff_Root = 2910;		// 【バフ】【故障】状態異常耐性アップ
	public const uint Jam_Resist_Buff_Root = 3010;		// 【バフ】【オーバーヒート】状態異常耐性アップ
	public const uint NoGuard_Resist_Buff_Root = 3110;		// 【バフ】【ノーガード】状態異常耐性アップ
	public const uint Poor_Visibility_Resist_Buff_Root = 3210;		// 【バフ】【視界不良】状態異常耐性アップ
	public const uint Short_Resist_Buff_Root = 3310;		// 【バフ】【ショート】状態異常耐性アップ
	public const uint Sleep_Resist_Buff_Root = 3410;		// 【バフ】【睡眠】状態異常耐性アップ
	public const uint Confusion_Resist_Buff_Root = 3510;		// 【バフ】【混乱】状態異常耐性アップ
	public const uint Regenerate = 200;		// 【状態異常】再生
	public const uint Taunt = 201;		// 【状態異常】挑発
	public const uint Burn = 203;		// 【状態異常】炎上
	public const uint OilLeak = 204;		// 【状態異常】燃料漏れ
	public const uint Faint = 205;		// 【状態異常】気絶
	public const uint Guard_Through = 206;		// 【状態異常】ガード貫通
	public const uint Penetrate_Disabled = 207;		// 【状態異常】貫通妨害
	public const uint Acceleration = 208;		// 【状態異常】加速
	public const uint Hurt = 209;		// 【状態異常】損傷
	public const uint Breakdown = 210;		// 【状態異常】故障
	public const uint Jam = 211;		// 【状態異常】オーバーヒート
	public const uint NoGuard = 212;		// 【状態異常】ノーガード
	public const uint Poor_Visibility = 213;		// 【状態異常】視界不良
	public const uint Short = 214;		// 【状態異常】ショート
	public const uint Sleep = 215;		// 【状態異常】睡眠
	public const uint Confusion = 216;		// 【状態異常】混乱
	public const uint Regenerate_Sick = 250;		// 再生病
	public const uint Penetrate_Sick = 252;		// 貫通病
	public const uint Burn_Sick = 253;		// 炎上病
	public const uint Short_Sick = 254;		// ショート病
	public const uint Hate_Add = 302;		// ヘイト増加
	public const uint Hate_Sub = 303;		// ヘイト減少
	public const uint Clear_Buff = 304;		// バフ解除
	public const uint Clear_Debuff = 305;		// デバフ解除
	public const uint Clear_Good_Status = 306;		// 良状態異常解除
	public const uint Clear_Bad_Status = 307;		// 悪状態異常解除
	public const uint Clear_Random_Buff = 308;		// ランダムバフ解除
	public const uint Clear_Random_Debuff = 309;		// ランダムデバフ解除
	public const uint Clear_Random_Good_Status = 310;		// ランダム良状態異常解除
	public const uint Clear_Random_Bad_Status = 311;		// ランダム悪状態異常解除
	public const uint Clear_All_Buff = 312;		// 全バフ解除
	public const uint Clear_All_Debuff = 313;		// 全デバフ解除
	public const uint Clear_All_Good_Status = 314;		// 全良状態異常解除
	public const uint Clear_All_Bad_Status = 315;		// 全悪状態異常解除
	public const uint Penetrate = 316;		// 貫通
	public const uint Revive = 317;		// 復活
	public const uint Charge_Skill = 400;		// スキルターン増減
	public const uint Charge_Extra = 401;		// エクストラターン増減
	public const int RECORD_SIZE = 0;

	/// <summary>
	/// Each field is private with a private setter, so code outside the struct can only read it.
	/// AttachData sets the backing fields directly, and SerializeField keeps them visible to
	/// Unity's serializer.
	/// </summary>
	[SerializeField, Tooltip("変更不可")]
	private uint _uid;		// ユニークID
	public uint uid { get { return this._uid; } private set { this._uid = value; } }

	[SerializeField, Tooltip("状態変化効果グループ")]
	private uint _group;		// 状態変化効果グループ
	public uint group { get { return this._group; } private set { this._group = value; } }

	[SerializeField, Tooltip("上書き優先度")]
	private int _priority;		// 上書き優先度
	public int priority { get { return this._priority; } private set { this._priority = value; } }

	[SerializeField, Tooltip("【状態変化】ターン終了時アクション反映")]
	private uint _onPostAction;		// 【状態変化】ターン終了時アクション反映
	public uint onPostAction { get { return this._onPostAction; } private set { this._onPostAction = value; } }

	[SerializeField, Tooltip("ターン終了時アクション発動優先度")]
	private int _postActionOrderPriority;		// ターン終了時アクション発動優先度
	public int postActionOrderPriority { get { return this._postActionOrderPriority; } private set { this._postActionOrderPriority = value; } }

	[SerializeField, Tooltip("引数0")]
	private int _arg0;		// 引数0
	public int arg0 { get { return this._arg0; } private set { this._arg0 = value; } }

	[SerializeField, Tooltip("引数1")]
	private int _arg1;		// 引数1
	public int arg1 { get { return this._arg1; } private set { this._arg1 = value; } }

	[SerializeField, Tooltip("汎用エフェクト")]
	private uint _commonEffect;		// 汎用エフェクト
	public uint commonEffect { get { return this._commonEffect; } private set { this._commonEffect = value; } }

	[SerializeField, Tooltip("アイコンリソース")]
	private uint _effectIconResource;		// アイコンリソース
	public uint effectIconResource { get { return this._effectIconResource; } private set { this._effectIconResource = value; } }

	[SerializeField, Tooltip("被行動車に表示される行動結果に応じたUI設定")]
	private uint _uiSettings;		// 被行動車に表示される行動結果に応じたUI設定
	public uint uiSettings { get { return this._uiSettings; } private set { this._uiSettings = value; } }

	[SerializeField, Tooltip("被行動車に表示される行動結果に応じたUI設定（解除時）")]
	private uint _uiSettingsAtClear;		// 被行動車に表示される行動結果に応じたUI設定（解除時）
	public uint uiSettingsAtClear { get { return this._uiSettingsAtClear; } private set { this._uiSettingsAtClear = value; } }

	[SerializeField, Tooltip("処理先")]
	private byte _processor;		// 処理先
	public byte processor { get { return this._processor; } private set { this._processor = value; } }

	[SerializeField, Tooltip("味方から受けた場合の上書きルール")]
	private byte _overrideByAlly;		// 味方から受けた場合の上書きルール
	public byte overrideByAlly { get { return this._overrideByAlly; } private set { this._overrideByAlly = value; } }

	[SerializeField, Tooltip("敵から受けた場合の上書きルール")]
	private byte _overrideByRival;		// 敵から受けた場合の上書きルール
	public byte overrideByRival { get { return this._overrideByRival; } private set { this._overrideByRival = value; } }

	[SerializeField, Tooltip("状態異常耐性参照先")]
	private sbyte _resistBadStatusIndex;		// 状態異常耐性参照先
	public sbyte resistBadStatusIndex { get { return this._resistBadStatusIndex; } private set { this._resistBadStatusIndex = value; } }
	/// <summary>
	/// データの作成
	/// </summary>
	/// <param name="stream">ストリーム</param>
	public void AttachData(Stream stream, AccessorBase<BATTLEACTIONDEF> accessor)
	{
		// Reads from the stream's current position, which attach has already seeked to the record
		// start. The reads are little-endian in declaration order: eleven 4-byte values, then four
		// single bytes, 48 bytes in all. Reordering any read shifts every later field. Disposing
		// this reader would also close the MemoryStream that attach seeks again for the next
		// record.
		var bin = new BinaryReader(stream);

		this._uid = bin.ReadUInt32();
		this._group = bin.ReadUInt32();
		this._priority = bin.ReadInt32();
		this._onPostAction = bin.ReadUInt32();
		this._postActionOrderPriority = bin.ReadInt32();
		this._arg0 = bin.ReadInt32();
		this._arg1 = bin.ReadInt32();
		this._commonEffect = bin.ReadUInt32();
		this._effectIconResource = bin.ReadUInt32();
		this._uiSettings = bin.ReadUInt32();
		this._uiSettingsAtClear = bin.ReadUInt32();
		this._processor = bin.ReadByte();
		this._overrideByAlly = bin.ReadByte();
		this._overrideByRival = bin.ReadByte();
		// This is the only signed field; as an sbyte, stored bytes 0x80–0xFF become −128 to −1.
		this._resistBadStatusIndex = bin.ReadSByte();
	}
};

/// <summary>
///	 【Battle】行動定義テーブル
/// </summary>
[System.Serializable]
public class BattleActionDef_accessor : AccessorBase<BATTLEACTIONDEF>
{
	/// <summary>
	/// Maps each record's uid to its index in _table. Every attach that passes the header check
	/// rebuilds it.
	/// </summary>
	private Dictionary<uint, int> _uidtable;

	public BattleActionDef_accessor() {}
	/// <summary>
	/// The return code from attach is dropped here, so a negative header result leaves _uidtable
	/// null on a fresh accessor.
	/// </summary>
	public BattleActionDef_accessor(byte[] tableheader)
	{
		this.attach(tableheader);
	}
	public override int attach(byte[] tableheader)
	{
		// A negative code from the header check is returned before any record is read, leaving the
		// previous tables untouched.
		int error_code = this._attach_header(tableheader, "BattleActionDef_accessor", 0);
		if (error_code < 0)
			return error_code;

		using(var stream = new MemoryStream(tableheader))
		{
			// Record i is read at offset + i × recordsize, so each record's start depends only on
			// the stride, not on how many bytes AttachData consumed. For example, with offset 16
			// and stride 48, record 2 starts at byte 112.
			var offset = this.GetTableDataOffset();
			var recordsize = this.GetTableSize();

			// Both collections are replaced rather than cleared, so a second attach discards all
			// earlier records.
			this._table = new List<BATTLEACTIONDEF>();
			this._uidtable = new Dictionary<uint, int>();

			for(int i = 0; i < this.GetSize(); ++i)
			{
				// r is a struct local. AttachData fills it in place, then Add stores a copy, so
				// the read must come before Add.
				var r = new BATTLEACTIONDEF();
				stream.Seek(offset, SeekOrigin.Begin);
				r.AttachData(stream, this);
				this._table.Add(r);

				// Dictionary.Add throws ArgumentException on a repeated uid. That exception leaves
				// attach with the rows read so far already in _table.
				this._uidtable.Add(r.uid, i);
				offset += recordsize;
			}
		}

		return 0;
	}
	/// <summary>
	/// Yields uids in the dictionary's enumeration order, which need not match file order. A public
	/// GetEnumerator lets foreach run over the accessor itself.
	/// </summary>
	public IEnumerator<uint> GetEnumerator()
	{
		foreach (var pair in this._uidtable)
		{
			yield return pair.Key;
		}
	}
	/// <summary>
	/// Unlike the get_* methods, this catches every exception, such as a missing uid or an
	/// unattached table. It writes the exception to the console and returns a record with all
	/// fields zero, so processor reads as Nil.
	/// </summary>
	public BATTLEACTIONDEF this[uint uid]
	{
		get
		{
			try{
				return this._table[this._uidtable[uid]];
			}catch(System.Exception exception)
			{
				System.Console.WriteLine(exception);
				return new BATTLEACTIONDEF();
			}
		}
	}
	/// <summary>
	/// Check this before calling any get_* method, since those throw KeyNotFoundException for an
	/// unknown uid.
	/// </summary>
	public bool HasUIDRecord(uint uid)
	{
		return this._uidtable.ContainsKey(uid);
	}
	/// <summary>
	/// Each get_* method does one dictionary lookup and one list index. Because the keys are the
	/// records' own uids, get_uid returns its argument for any uid present.
	/// </summary>
	public uint get_uid(uint uid)
	{
		return this._table[this._uidtable[uid]].uid;
	}
	public byte get_processor(uint uid)
	{
		return this._table[this._uidtable[uid]].processor;
	}
	public uint get_group(uint uid)
	{
		return this._table[this._uidtable[uid]].group;
	}
	public int get_priority(uint uid)
	{
		return this._table[this._uidtable[uid]].priority;
	}
	public byte get_overrideByAlly(uint uid)
	{
		return this._table[this._uidtable[uid]].overrideByAlly;
	}
	public byte get_overrideByRival(uint uid)
	{
		return this._table[this._uidtable[uid]].overrideByRival;
	}
	public uint get_onPostAction(uint uid)
	{
		return this._table[this._uidtable[uid]].onPostAction;
	}
	public int get_postActionOrderPriority(uint uid)
	{
		return this._table[this._uidtable[uid]].postActionOrderPriority;
	}
	public sbyte get_resistBadStatusIndex(uint uid)
	{
		return this._table[this._uidtable[uid]].resistBadStatusIndex;
	}
	public int get_arg0(uint uid)
	{
		return this._table[this._uidtable[uid]].arg0;
	}
	public int get_arg1(uint uid)
	{
		return this._table[this._uidtable[uid]].arg1;
	}
	public uint get_commonEffect(uint uid)
	{
		return this._table[this._uidtable[uid]].commonEffect;
	}
	public uint get_effectIconResource(uint uid)
	{
		return this._table[this._uidtable[uid]].effectIconResource;
	}
	public uint get_uiSettings(uint uid)
	{
		return this._table[this._uidtable[uid]].uiSettings;
	}
	public uint get_uiSettingsAtClear(uint uid)
	{
		return this._table[this._uidtable[uid]].uiSettingsAtClear;
	}
	/// <summary>
	/// Returns a fresh copy of the keys, so the caller can change the array without touching the
	/// table.
	/// </summary>
	public uint[] GetUIDArray()
	{
		var array = new uint[this._uidtable.Keys.Count];
		this._uidtable.Keys.CopyTo(array, 0);
		return array;
	}
	/// <summary>
	/// processor is a byte, widened to uint for the comparison. For example, processor 10 makes
	/// this true, while 11 makes IsDeBuff true instead.
	/// </summary>
	public bool IsBuff(uint uid)
	{
		return BATTLEACTIONDEFOPTION.Process_Buff == this.get_processor(uid);
	}

	public bool IsDeBuff(uint uid)
	{
		return BATTLEACTIONDEFOPTION.Process_Debuff == this.get_processor(uid);
	}

	/// <summary>
	/// Reads processor once and accepts either 10 or 11. An unknown uid throws from get_processor.
	/// </summary>
	public bool IsBuffDebuff(uint uid)
	{
		var processor = this.get_processor(uid);
		return BATTLEACTIONDEFOPTION.Process_Debuff == processor || BATTLEACTIONDEFOPTION.Process_Buff == processor;
	}

	/// <summary>
	/// Good and bad status use codes 12 and 13. Buff and debuff codes 10 and 11 do not count as
	/// status effects.
	/// </summary>
	public bool IsGoodStatusEffect(uint uid)
	{
		return BATTLEACTIONDEFOPTION.Process_Good_Status == this.get_processor(uid);
	}

	public bool IsBadStatusEffect(uint uid)
	{
		return BATTLEACTIONDEFOPTION.Process_Bad_Status == this.get_processor(uid);
	}

	public bool IsStatusEffect(uint uid)
	{
		var processor = this.get_processor(uid);
		return BATTLEACTIONDEFOPTION.Process_Good_Status == processor || BATTLEACTIONDEFOPTION.Process_Bad_Status == processor;
	}
    /// <summary>
    /// スタン行動定義に含まれる処理か確認
    /// </summary>
	public bool IsStunDefault(uint uid)
	{
        // The stun checks compare the uid only with the static arrays below and never consult the
        // loaded table, so they work before attach and do not throw. For example,
        // IsStunDefault(205) is true because Faint is 205.
        for( int i = 0; i < StunDefaultEffectDefs.Length; i++)
        {
		    if (StunDefaultEffectDefs[i] == uid )
            {
                return true;
            }
        }
        return false;
	}

    /// <summary>
    /// アクティブスキルスタン行動定義に含まれる処理か確認
    /// </summary>
	public bool IsStunActiveSkill(uint uid)
	{
        // OilLeak (204) is in this set but not in the default set, while Faint (205) and Hurt
        // (209) appear in both.
        for( int i = 0; i < StunActiveSkillEffectDefs.Length; i++)
        {
		    if (StunActiveSkillEffectDefs[i] == uid )
            {
                return true;
            }
        }
        return false;
	}

    /// <summary>
    /// エクストラターススタン行動定義に含まれる処理か確認
    /// </summary>
	public bool IsStunExtra(uint uid)
	{
        // Only Faint (205) and Breakdown (210) match here, so Hurt (209) returns false.
        for( int i = 0; i < StunExtraEffectDefs.Length; i++)
        {
		    if (StunExtraEffectDefs[i] == uid )
            {
                return true;
            }
        }
        return false;
	}

	/// <summary>
	/// Call this only after a successful attach, because CreateBadStatusList walks _table by index.
	/// </summary>
	public void InitializeExtensions()
	{
		// 拡張
		CreateBadStatusList();
	}
	/// <summary>
	/// An existing list is cleared and reused, so any reference to it held elsewhere sees the
	/// rebuilt contents. Uids are added in table order.
	/// </summary>
	private void CreateBadStatusList()
	{
		//開始時のみでOK
		if( BadStatusAssignedUidList == null )
			BadStatusAssignedUidList = new List<uint>();
		else
			BadStatusAssignedUidList.Clear();

		var count = GetSize();
		for( int i = 0; i < count; ++i )
		{
			// IsBadStatusEffect looks the uid up again through _uidtable. That resolves to this
			// same row, because attach registered every row's uid.
			if( IsBadStatusEffect( _table[i].uid ) )
			{
				BadStatusAssignedUidList.Add( _table[i].uid );
			}
		}
	}

	/// <summary>
	/// Null until InitializeExtensions runs. Afterwards it holds the uid of every record whose
	/// processor is Process_Bad_Status (13).
	/// </summary>
	public List<UInt32> BadStatusAssignedUidList;

	/// <summary>
	/// These arrays are static and shared by every accessor instance, and Faint appears in all
	/// three.
	/// </summary>
	public static UInt32[] StunDefaultEffectDefs = { BATTLEACTIONDEF.Faint, BATTLEACTIONDEF.Hurt, BATTLEACTIONDEF.Jam };
	public static UInt32[] StunActiveSkillEffectDefs = { BATTLEACTIONDEF.Faint, BATTLEACTIONDEF.OilLeak, BATTLEACTIONDEF.Hurt };
	public static UInt32[] StunExtraEffectDefs = { BATTLEACTIONDEF.Faint, BATTLEACTIONDEF.Breakdown, }; // エクストラターンに切り替え原因となる行動
};

//-------------------------------------------------------

/// <summary>
///	 【Battle】行動主オプション定義
/// </summary>
[System.Serializable]
public struct BATTLEACTIONDEFOPTION
{
	/// <summary>
	/// These codes are compared with the byte fields of BATTLEACTIONDEF. The Is* helpers above test
	/// only 10–13, and every value here, up to 152, fits in a byte.
	/// </summary>
	public const uint Nil = 0;		// 指定なし
	public const uint Process_Damage = 1;		// 戦闘不能
	public const uint Process_Heal = 2;		// HP回復
	public const uint Process_Assist = 3;		// 射撃要請
	public const uint Process_Buff = 10;		// バフ
	public const uint Process_Debuff = 11;		// デバフ
	public const uint Process_Good_Status = 12;		// 【状態変化】良状態変化
	public const uint Process_Bad_Status = 13;		// 【状態変化】悪状態変化
	public const uint Process_Burn = 20;		// 【状態持続】燃焼
	public const uint Process_Penetrate = 21;		// 【状態持続】貫通
	public const uint Process_Short = 22;		// 【状態持続】ショート
	public const uint Process_Regenerate = 23;		// 【状態持続】再生
	public const uint Process_Hate = 30;		// 【状態持続】ヘイト管理
	public const uint Process_Clear_Status_Effect = 31;		// 【状態持続】効果解除
	public const uint Process_Revive = 32;		// 【状態持続】復活
	public const uint Process_Charge = 40;		// 【行動変更】行動ゲージ操作
	/// <summary>
	/// Greater_Equal and Greater differ only when the two priorities are equal.
	/// </summary>
	public const uint Override_Disable = 100;		// 常に上書きしない
	public const uint Override_Always = 101;		// 常に上書きする
	public const uint Override_Priority_Greater_Equal = 102;		// 優先度が同じかそれより大きいとき上書きする
	public const uint Override_Priority_Greater = 103;		// 優先度がそれより大きいとき上書きする
	public const uint Clear_Effect_Select = 150;		// 効果指定で消去する
	public const uint Clear_Effect_Random = 151;		// 条件に合致する効果をランダムで消去する
	public const uint Clear_Effect_All_In_Category = 152;		// 条件に合致する全ての効果を消去する
	public const int RECORD_SIZE = 0;

	[SerializeField, Tooltip("ユニークID")]
	private uint _uid;		// ユニークID
	public uint uid { get { return this._uid; } private set { this._uid = value; } }
	/// <summary>
	/// データの作成
	/// </summary>
	/// <param name="stream">ストリーム</param>
	public void AttachData(Stream stream, AccessorBase<BATTLEACTIONDEFOPTION> accessor)
	{
		// An option record holds only a 4-byte uid; none of the constants above is read from the
		// data.
		var bin = new BinaryReader(stream);

		this._uid = bin.ReadUInt32();
	}
};

/// <summary>
///	 【Battle】行動主オプション定義テーブル
/// </summary>
[System.Serializable]
public class BattleActionDefOption_accessor : AccessorBase<BATTLEACTIONDEFOPTION>
{
	private Dictionary<uint, int> _uidtable;

	public BattleActionDefOption_accessor() {}
	public BattleActionDefOption_accessor(byte[] tableheader)
	{
		this.attach(tableheader);
	}
	/// <summary>
	/// Follows the same flow as BattleActionDef_accessor.attach: header check, a fixed-stride seek
	/// for each record, and a uid-to-index map. A duplicate uid throws from Dictionary.Add.
	/// </summary>
	public override int attach(byte[] tableheader)
	{
		int error_code = this._attach_header(tableheader, "BattleActionDefOption_accessor", 0);
		if (error_code < 0)
			return error_code;

		using(var stream = new MemoryStream(tableheader))
		{
			var offset = this.GetTableDataOffset();
			var recordsize = this.GetTableSize();

			this._table = new List<BATTLEACTIONDEFOPTION>();
			this._uidtable = new Dictionary<uint, int>();

			for(int i = 0; i < this.GetSize(); ++i)
			{
				var r = new BATTLEACTIONDEFOPTION();
				stream.Seek(offset, SeekOrigin.Begin);
				r.AttachData(stream, this);
				this._table.Add(r);

				this._uidtable.Add(r.uid, i);
				offset += recordsize;
			}
		}

		return 0;
	}
	public IEnumerator<uint> GetEnumerator()
	{
		foreach (var pair in this._uidtable)
		{
			yield return pair.Key;
		}
	}
	/// <summary>
	/// For a missing uid or an unattached table, it logs the exception and returns a zeroed record.
	/// </summary>
	public BATTLEACTIONDEFOPTION this[uint uid]
	{
		get
		{
			try{
				return this._table[this._uidtable[uid]];
			}catch(System.Exception exception)
			{
				System.Console.WriteLine(exception);
				return new BATTLEACTIONDEFOPTION();
			}
		}
	}
	public bool HasUIDRecord(uint uid)
	{
		return this._uidtable.ContainsKey(uid);
	}
	public uint get_uid(uint uid)
	{
		// Throws KeyNotFoundException for an unknown uid; otherwise it returns the argument.
		return this._table[this._uidtable[uid]].uid;
	}
};

//-------------------------------------------------------

/// <summary>
///	 【Battle】行動パラメータ主
/// </summary>
[System.Serializable]
public struct BATTLEACTIONPARAM_MAIN
{
	/// <summary>
	/// This block's fields are public, unlike the outer records. Layout: eight Int64 values (64
	/// bytes), then two uints and nine ints (44 bytes), then 4 padding bytes, 112 bytes in total.
	/// </summary>
	[SerializeField, Tooltip("倍率")]
	public Int64 baseScale;		// 倍率
	[SerializeField, Tooltip("対象の防御力スケール補正")]
	public Int64 subTargetDefenseScale;		// 対象の防御力スケール補正
	[SerializeField, Tooltip("乱数補正")]
	public Int64 addRandomWidth;		// 乱数補正
	[SerializeField, Tooltip("残り1両")]
	public Int64 correctionByRemainingMember1;		// 残り1両
	[SerializeField, Tooltip("残り2両")]
	public Int64 correctionByRemainingMember2;		// 残り2両
	[SerializeField, Tooltip("残り3両")]
	public Int64 correctionByRemainingMember3;		// 残り3両
	[SerializeField, Tooltip("残り4両")]
	public Int64 correctionByRemainingMember4;		// 残り4両
	[SerializeField, Tooltip("残り5両")]
	public Int64 correctionByRemainingMember5;		// 残り5両
	[SerializeField, Tooltip("ターゲットの選択")]
	public uint to;		// ターゲットの選択
	[SerializeField, Tooltip("主行動タイプ")]
	public uint action;		// 主行動タイプ
	[SerializeField, Tooltip("固定ダメージ値")]
	public int baseAddFixed;		// 固定ダメージ値
	[SerializeField, Tooltip("属性")]
	public int attribute;		// 属性
	[SerializeField, Tooltip("キラー対象")]
	public int killer;		// キラー対象
	[SerializeField, Tooltip("キラー効果発生率")]
	public int killability;		// キラー効果発生率
	[SerializeField, Tooltip("命中補正値")]
	public int addAccuracy;		// 命中補正値
	[SerializeField, Tooltip("対象の回避補正値")]
	public int subTargetEvasion;		// 対象の回避補正値
	[SerializeField, Tooltip("クリティカル補正値")]
	public int addCritical;		// クリティカル補正値
	[SerializeField, Tooltip("対象のブロック補正値")]
	public int subTargetBlock;		// 対象のブロック補正値
	[SerializeField, Tooltip("ヒットした対象に付加するヘイト値")]
	public int addHateByHit;		// ヒットした対象に付加するヘイト値
	/// <summary>
	/// データの作成
	/// </summary>
	/// <param name="stream">ストリーム</param>
	public void AttachData(BinaryReader bin, AccessorBase<BATTLEACTIONPARAM> accessor)
	{
		// Takes the caller's BinaryReader instead of a stream, so it continues exactly where
		// BATTLEACTIONPARAM.AttachData stopped. By this point the outer padding has put the first
		// Int64 at byte 8 of the record.
		this.baseScale = bin.ReadInt64();
		this.subTargetDefenseScale = bin.ReadInt64();
		this.addRandomWidth = bin.ReadInt64();
		this.correctionByRemainingMember1 = bin.ReadInt64();
		this.correctionByRemainingMember2 = bin.ReadInt64();
		this.correctionByRemainingMember3 = bin.ReadInt64();
		this.correctionByRemainingMember4 = bin.ReadInt64();
		this.correctionByRemainingMember5 = bin.ReadInt64();
		this.to = bin.ReadUInt32();
		this.action = bin.ReadUInt32();
		this.baseAddFixed = bin.ReadInt32();
		this.attribute = bin.ReadInt32();
		this.killer = bin.ReadInt32();
		this.killability = bin.ReadInt32();
		this.addAccuracy = bin.ReadInt32();
		this.subTargetEvasion = bin.ReadInt32();
		this.addCritical = bin.ReadInt32();
		this.subTargetBlock = bin.ReadInt32();
		this.addHateByHit = bin.ReadInt32();

		// パディング
		bin.ReadByte();
		// The four skipped bytes bring the block from 108 to 112 bytes, a multiple of 8. Dropping
		// them would shift every field read afterwards.
		bin.ReadByte();
		bin.ReadByte();
		bin.ReadByte();
	}
};

/// <summary>
///	 【Battle】行動パラメータ副
/// </summary>
[System.Serializable]
public struct BATTLEACTIONPARAM_EFFECTS
{
	/// <summary>
	/// Nine 4-byte fields, 36 bytes per entry with no padding, so the three entries in
	/// BATTLEACTIONPARAM take 108 bytes.
	/// </summary>
	[SerializeField, Tooltip("ターゲット")]
	public uint to;		// ターゲット
	[SerializeField, Tooltip("サブコマンド")]
	public uint action;		// サブコマンド
	[SerializeField, Tooltip("行動成功率")]
	public uint successRate;		// 行動成功率
	[SerializeField, Tooltip("持続ターン数")]
	public int effectiveTurn;		// 持続ターン数
	[SerializeField, Tooltip("引数")]
	public int arg0;		// 引数
	[SerializeField]
	public int arg1;
	[SerializeField]
	public int arg2;
	[SerializeField]
	public int arg3;
	[SerializeField]
	public int arg4;
	/// <summary>
	/// データの作成
	/// </summary>
	/// <param name="stream">ストリーム</param>
	public void AttachData(BinaryReader bin, AccessorBase<BATTLEACTIONPARAM> accessor)
	{
		// There is no seek, so each effect starts exactly where the previous effect, or the
		// cooldown and level fields, ended.
		this.to = bin.ReadUInt32();
		this.action = bin.ReadUInt32();
		this.successRate = bin.ReadUInt32();
		this.effectiveTurn = bin.ReadInt32();
		this.arg0 = bin.ReadInt32();
		this.arg1 = bin.ReadInt32();
		this.arg2 = bin.ReadInt32();
		this.arg3 = bin.ReadInt32();
		this.arg4 = bin.ReadInt32();
	}
};

//-------------------------------------------------------

/// <summary>
///	 【Battle】行動パラメータ
/// </summary>
[System.Serializable]
public struct BATTLEACTIONPARAM
{
	/// <summary>
	/// Sizes the effects array in AttachData and has to agree with the SizeConst of 3 on _effects.
	/// </summary>
	public const int EFFECTS_NUMBER = 3;	// サブコマンド配列
	public const uint Nil = 0;		// 指定なし
	public const int RECORD_SIZE = 0;

	[SerializeField, Tooltip("変更不可")]
	private uint _uid;		// ユニークID
	public uint uid { get { return this._uid; } private set { this._uid = value; } }

	[SerializeField]
	private BATTLEACTIONPARAM_MAIN _main;
	/// <summary>
	/// BATTLEACTIONPARAM_MAIN is a struct, so main hands out a copy. AttachData therefore writes to
	/// _main, not through this property.
	/// </summary>
	public BATTLEACTIONPARAM_MAIN main { get { return this._main; } private set { this._main = value; } }

	[SerializeField, Tooltip("クールタイム")]
	private int _activeCoolTime;		// クールタイム
	public int activeCoolTime { get { return this._activeCoolTime; } private set { this._activeCoolTime = value; } }

	[SerializeField]
	private uint _level;
	public uint level { get { return this._level; } private set { this._level = value; } }

	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3), SerializeField, Tooltip("サブコマンド配列")]
	private BATTLEACTIONPARAM_EFFECTS[] _effects;		// サブコマンド配列
	/// <summary>
	/// Returns the array itself, so a caller's changes to its elements reach the stored record
	/// despite the private setter.
	/// </summary>
	public BATTLEACTIONPARAM_EFFECTS[] effects { get { return this._effects; } private set { this._effects = value; } }

	[SerializeField]
	private uint _skill_name;
	public uint skill_name { get { return this._skill_name; } private set { this._skill_name = value; } }

	[SerializeField]
	private uint _skill_flavor;
	public uint skill_flavor { get { return this._skill_flavor; } private set { this._skill_flavor = value; } }

	[SerializeField]
	private uint _skill_icon;
	public uint skill_icon { get { return this._skill_icon; } private set { this._skill_icon = value; } }

	[SerializeField]
	private uint _battle_skill_def;
	public uint battle_skill_def { get { return this._battle_skill_def; } private set { this._battle_skill_def = value; } }

	[SerializeField, Tooltip("行動カテゴリ")]
	private byte _category;		// 行動カテゴリ
	public byte category { get { return this._category; } private set { this._category = value; } }

	[SerializeField]
	private byte _action_level;		// 行動レベル
	public byte action_level { get { return this._action_level; } private set { this._action_level = value; } }
	/// <summary>
	/// データの作成
	/// </summary>
	/// <param name="stream">ストリーム</param>
	public void AttachData(Stream stream, AccessorBase<BATTLEACTIONPARAM> accessor)
	{
		// Full record layout: uid 4, padding 4, main 112, cooldown 4, level 4, three effects 108,
		// four uints 16, two bytes plus 2 padding, 256 bytes in all.
		var bin = new BinaryReader(stream);

		// After the 4-byte uid, four padding bytes place main's first Int64 at offset 8.
		this._uid = bin.ReadUInt32();

		// パディング
		bin.ReadByte();
		bin.ReadByte();
		bin.ReadByte();
		bin.ReadByte();

		// Calling AttachData on the field fills the stored struct in place. The same call through
		// the main property would fill only a temporary copy.
		this._main.AttachData(bin, accessor);
		this._activeCoolTime = bin.ReadInt32();
		this._level = bin.ReadUInt32();
		// A new array is allocated on each call. Each element is then filled through its array
		// slot, which is a variable, so the read lands in the array itself.
		this._effects = new BATTLEACTIONPARAM_EFFECTS[BATTLEACTIONPARAM.EFFECTS_NUMBER];
		for (int i = 0; i < BATTLEACTIONPARAM.EFFECTS_NUMBER; ++i)
		{
			this._effects[i].AttachData(bin, accessor);
		}
		this._skill_name = bin.ReadUInt32();
		this._skill_flavor = bin.ReadUInt32();
		this._skill_icon = bin.ReadUInt32();
		this._battle_skill_def = bin.ReadUInt32();
		// These two bytes plus the two padding bytes after them round the record to 256 bytes. The
		// stride between records still comes from GetTableSize in attach.
		this._category = bin.ReadByte();
		this._action_level = bin.ReadByte();

		// パディング
		bin.ReadByte();
		bin.ReadByte();
	}
};

}	// DBaccessor
