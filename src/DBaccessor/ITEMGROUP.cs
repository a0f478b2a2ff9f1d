/*
 * Holds one item-group record: a uid, two name values, three icon values, a message ID, a
 * detail-text value and a one-byte present category. ItemGroup_accessor seeks to each record and
 * calls AttachData, which reads the fields in declaration order as little-endian integers.
 */
using System;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
[System.Serializable]
public partial struct ITEMGROUP
{

    // ユニークID
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("ユニークID")]/**/uint _uid;

    // プレゼントの名前
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("名前")]/**/uint _name;

    // プレゼントの名前2
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("名前2")]/**/uint _name2;

    // アイコン画像
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("アイコン画像")]/**/uint _icon;
    [UnityEngine.SerializeField]/**/uint _icon_sub;

    // アイコン画像(小)
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("小さいアイコン画像")]/**/uint _mini_icon;

    // メッセージ
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("獲得時メッセージ")]/**/uint _MessageId;

    // 詳細説明文
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("詳細説明文")]/**/uint _DetailText;

    // プレゼントカテゴリ
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("プレゼントカテゴリ")]/**/byte _PresentCategory;
    /// <summary>
    /// Category codes 0 to 10. PresentCategory is a byte, so comparing it with these uint constants
    /// widens it implicitly with no cast.
    /// </summary>
    [NonSerialized]
    public const uint NONE = 0;	// 未設定
    [NonSerialized]
    public const uint Item = 1;	// アイテム
    [NonSerialized]
    public const uint CashPoint = 2;	// 有料石
    [NonSerialized]
    public const uint Card = 3;	// カード
    [NonSerialized]
    public const uint Tank = 4;	// 戦車
    [NonSerialized]
    public const uint Scenario = 5;	// シナリオ
    [NonSerialized]
    public const uint Clothes_Hair = 6;	// 衣装 髪型
    [NonSerialized]
    public const uint Clothes_Body = 7;	// 衣装 服
    [NonSerialized]
    public const uint ExtendCardList = 8;	// カードリスト拡張
    [NonSerialized]
    public const uint ExtendTankList = 9;	// 戦車リスト拡張
    [NonSerialized]
    public const uint LoginBonus = 10;	// ログインボーナス

    public const int RECORD_SIZE = 0;

	/// <summary>
	/// The properties give other types read-only access; AttachData writes the backing fields
	/// directly.
	/// </summary>
	public uint uid {
		get { return _uid; }
		private set { _uid = value; }
	}
    public uint name {
        get { return _name; }
        private set { _name = value; }
    }
    public uint name2 {
        get { return _name2; }
        private set { _name2 = value; }
    }
    public uint icon {
        get { return _icon; }
        private set { _icon = value; }
    }
    public uint icon_sub {
        get { return _icon_sub; }
        private set { _icon_sub = value; }
    }
    public uint mini_icon {
        get { return _mini_icon; }
        private set { _mini_icon = value; }
    }
    public uint MessageId {
        get { return _MessageId; }
        private set { _MessageId = value; }
    }
    public uint DetailText {
        get { return _DetailText; }
        private set { _DetailText = value; }
    }
    public byte PresentCategory {
        get { return _PresentCategory; }
        private set { _PresentCategory = value; }
    }

    /// <summary>
    /// Byte offsets inside a record are uid 0, name 4, name2 8, icon 12, icon_sub 16, mini_icon 20,
    /// MessageId 24, DetailText 28 and PresentCategory 32. Each read starts where the previous one
    /// ended, so moving any line would shift every later field.
    /// </summary>
    public void AttachData(Stream stream , AccessorBase<ITEMGROUP> accessor )
    {
        BinaryReader binaryReader = new BinaryReader(stream);

        // ユニークID
        _uid = binaryReader.ReadUInt32();
        // プレゼントの名前
        _name = binaryReader.ReadUInt32();
        // プレゼントの名前2
        _name2 = binaryReader.ReadUInt32();
        // アイコン画像
        _icon = binaryReader.ReadUInt32();
        _icon_sub = binaryReader.ReadUInt32();
        // アイコン画像(小)
        _mini_icon = binaryReader.ReadUInt32();
        // メッセージ
        _MessageId = binaryReader.ReadUInt32();
        // 詳細説明文
        _DetailText = binaryReader.ReadUInt32();
        // プレゼントカテゴリ
        _PresentCategory = binaryReader.ReadByte();
        // These three reads take the bytes after the category, bringing the total to 36 bytes.
        // attach seeks to every record's start, so they don't position the next record.
        binaryReader.ReadByte();
        binaryReader.ReadByte();
        binaryReader.ReadByte();
    }
}
}
