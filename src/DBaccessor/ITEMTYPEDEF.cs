/*
 * Holds one item-type definition: a uid plus two one-byte values, a present category and an
 * item-list-UI value. AttachData reads the uid as a little-endian 32-bit unsigned integer, then
 * the two bytes, then skips two more, so each record's fields take 8 bytes.
 */
using System;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
[System.Serializable]
public struct ITEMTYPEDEF
{

    // ユニークID
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("ユニークID")]/**/uint _uid;

    // プレゼントカテゴリ
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("プレゼントカテゴリ")]/**/byte _PresentCategory;

    // アイテムリストＵＩ
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("アイテムリストＵＩ")]/**/byte _ItemListUI;
    /// <summary>
    /// Type codes grouped by range, following their comments: 1 to 6 are currencies and coins, 1001
    /// to 1004 level-up items, 2001 to 2008 tickets, and 9001 and 9002 the quest key and the outing
    /// item.
    /// </summary>
    [NonSerialized]
    public const uint GameMoney = 1;	// ゲーム内通貨
    [NonSerialized]
    public const uint TankCoin = 2;	// 戦車コイン
    [NonSerialized]
    public const uint GuildCoin = 3;	// ギルドコイン
    [NonSerialized]
    public const uint RareMedal = 4;	// レアメダル
    [NonSerialized]
    public const uint ClubPoint = 5;	// クラブポイント
    [NonSerialized]
    public const uint EventTradeCoin = 6;	// イベント交換時に必要なコイン
    [NonSerialized]
    public const uint CharaBuildUp = 1001;	// キャラレベルアップ
    [NonSerialized]
    public const uint EvolutionLimitBreak = 1002;	// 進化レベルアップ
    [NonSerialized]
    public const uint TankBuildUp = 1003;	// 戦車レベルアップ
    [NonSerialized]
    public const uint CardSkillUp = 1004;	// スキルレベルアップ
    [NonSerialized]
    public const uint GashaTicket = 2001;	// ガシャチケット
    [NonSerialized]
    public const uint DepartureTicketRecovery = 2002;	// 出撃チケット回復
    [NonSerialized]
    public const uint QuestSkipTicket = 2003;	// クエストスキップ
    [NonSerialized]
    public const uint QuestReleaseTicket = 2004;	// クエストロック解除
    [NonSerialized]
    public const uint MatchTicketRecovery = 2005;	// スピードチケット
    [NonSerialized]
    public const uint PvpTicket = 2006;	// PvP出撃チケット
    [NonSerialized]
    public const uint LpRecoveryTicket = 2007;	// LP回復チケット
    [NonSerialized]
    public const uint PvpTicketRecovery = 2008;	// PvP出撃チケット
    [NonSerialized]
    public const uint QuestOpenKey = 9001;	// クエスト開放カギ
    [NonSerialized]
    public const uint OutingItem = 9002;	// お出かけ用アイテム

    public const int RECORD_SIZE = 0;

	public uint uid {
		get { return _uid; }
		private set { _uid = value; }
	}
    /// <summary>
    /// PresentCategory and ItemListUI are bytes, so each holds 0 to 255.
    /// </summary>
    public byte PresentCategory {
        get { return _PresentCategory; }
        private set { _PresentCategory = value; }
    }
    public byte ItemListUI {
        get { return _ItemListUI; }
        private set { _ItemListUI = value; }
    }

    public void AttachData(Stream stream , AccessorBase<ITEMTYPEDEF> accessor )
    {
        BinaryReader binaryReader = new BinaryReader(stream);

        // ユニークID
        _uid = binaryReader.ReadUInt32();
        // プレゼントカテゴリ
        _PresentCategory = binaryReader.ReadByte();
        // アイテムリストＵＩ
        _ItemListUI = binaryReader.ReadByte();
        // The layout is uid at bytes 0 to 3, PresentCategory at 4 and ItemListUI at 5. These two
        // reads take bytes 6 and 7. attach seeks to each record's start, so they don't place the
        // next record.
        binaryReader.ReadByte();
        binaryReader.ReadByte();
    }
}
}
