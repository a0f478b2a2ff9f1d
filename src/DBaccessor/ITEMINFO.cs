/*
 * Holds one item-info record: a uid, name, icon, small icon, attribute, effect value, maximum and
 * detail text, then a navigation stage and its fallback text, then a type, a price and a
 * navigation type. AttachData reads them in declaration order from a little-endian stream.
 * ItemInfo_accessor calls it once per record after seeking to the record's start.
 */
using System;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
[System.Serializable]
public struct ITEMINFO
{

    // ユニークID
    [UnityEngine.SerializeField]/**/uint _uid;

    // 名前
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("名前")]/**/uint _name;

    // アイコン画像
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("アイコン")]/**/uint _icon;

    // アイコン画像(小)
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("小さいアイコン")]/**/uint _mini_icon;

    // タイプ
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("属性")]/**/uint _attribute;

    // 効果
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("効果量")]/**/uint _value;

    // 最大数
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("最大数")]/**/uint _max;

    // 詳細説明文
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("詳細説明文")]/**/uint _detail_text;

    // 遷移先のステージ
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("取得ナビのステージ")]/**/uint _navi_stage;

    // ステージがないときに書く文章
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("取得ナビのステージがないときに出す文章")]/**/uint _navi_not_have_stage_text;

    // 種類
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("タイプ")]/**/ushort _type;

    // 値段
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("使用費")]/**/ushort _price;

    // 遷移先の種類
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("取得ナビの種類")]/**/byte _navi_type;
    /// <summary>
    /// Named codes with their labels in the comments. They are compile-time constants, so switch
    /// cases can use them.
    /// </summary>
    [NonSerialized]
    public const uint GameCoin = 10000;	// ゲームコイン
    [NonSerialized]
    public const uint TankCoin = 11000;	// 戦車コイン
    [NonSerialized]
    public const uint ClubMedal = 12000;	// 会員メダル
    [NonSerialized]
    public const uint RareMedal = 13000;	// レアメダル
    [NonSerialized]
    public const uint StaminaRecovery = 30000;	// スタミナ回復
    [NonSerialized]
    public const uint SpeedTicket = 31000;	// スタミナ回復速度UP
    [NonSerialized]
    public const uint LpRecovery = 32000;	// 指定カードのLP回復
    [NonSerialized]
    public const uint LpAllRecovery = 32001;	// 全カードのLP回復
    [NonSerialized]
    public const uint PvpTicketRecovery = 33000;	// PvP出撃チケット回復
    [NonSerialized]
    public const uint GashaTicket = 50000;	// ガシャチケット
    [NonSerialized]
    public const uint CardSkillUpAbsolutely = 110000;	// カードスキル強化確定
    [NonSerialized]
    public const uint UnlockTicket = 151000;	// ロック解除チケット
    [NonSerialized]
    public const uint AmuletItem = 170000;	// 護符

    public const int RECORD_SIZE = 0;

	/// <summary>
	/// Each property is get-only outside the struct; AttachData sets the values through the backing
	/// fields.
	/// </summary>
	public uint uid {
		get { return _uid; }
		private set { _uid = value; }
	}
    public uint name {
        get { return _name; }
        private set { _name = value; }
    }
    public uint icon {
        get { return _icon; }
        private set { _icon = value; }
    }
    public uint mini_icon {
        get { return _mini_icon; }
        private set { _mini_icon = value; }
    }
    public uint attribute {
        get { return _attribute; }
        private set { _attribute = value; }
    }
    /// <summary>
    /// Inside this setter the contextual keyword value still means the assigned value, not the
    /// property named value, so the setter stores the incoming argument.
    /// </summary>
    public uint value {
        get { return _value; }
        private set { _value = value; }
    }
    public uint max {
        get { return _max; }
        private set { _max = value; }
    }
    public uint detail_text {
        get { return _detail_text; }
        private set { _detail_text = value; }
    }
    public uint navi_stage {
        get { return _navi_stage; }
        private set { _navi_stage = value; }
    }
    public uint navi_not_have_stage_text {
        get { return _navi_not_have_stage_text; }
        private set { _navi_not_have_stage_text = value; }
    }
    /// <summary>
    /// type and price are 16-bit unsigned, so each holds 0 to 65535. navi_type, a byte, holds 0 to
    /// 255.
    /// </summary>
    public ushort type {
        get { return _type; }
        private set { _type = value; }
    }
    public ushort price {
        get { return _price; }
        private set { _price = value; }
    }
    public byte navi_type {
        get { return _navi_type; }
        private set { _navi_type = value; }
    }

    /// <summary>
    /// The ten uint fields take bytes 0 to 39 in declaration order (uid 0, name 4, and so on up to
    /// navi_not_have_stage_text at 36). After them come type at 40, price at 42 and navi_type at
    /// 44. The reads run back to back, so inserting or moving a line shifts every field after it.
    /// </summary>
    public void AttachData(Stream stream , AccessorBase<ITEMINFO> accessor )
    {
        BinaryReader binaryReader = new BinaryReader(stream);

        // ユニークID
        _uid = binaryReader.ReadUInt32();
        // 名前
        _name = binaryReader.ReadUInt32();
        // アイコン画像
        _icon = binaryReader.ReadUInt32();
        // アイコン画像(小)
        _mini_icon = binaryReader.ReadUInt32();
        // タイプ
        _attribute = binaryReader.ReadUInt32();
        // 効果
        _value = binaryReader.ReadUInt32();
        // 最大数
        _max = binaryReader.ReadUInt32();
        // 詳細説明文
        _detail_text = binaryReader.ReadUInt32();
        // 遷移先のステージ
        _navi_stage = binaryReader.ReadUInt32();
        // ステージがないときに書く文章
        _navi_not_have_stage_text = binaryReader.ReadUInt32();
        // 種類
        _type = binaryReader.ReadUInt16();
        // 値段
        _price = binaryReader.ReadUInt16();
        // 遷移先の種類
        _navi_type = binaryReader.ReadByte();
        // The three trailing reads consume bytes 45 to 47, making 48 bytes in all. attach seeks
        // per record, so these reads don't set where the next record starts.
        binaryReader.ReadByte();
        binaryReader.ReadByte();
        binaryReader.ReadByte();
    }
}
}
