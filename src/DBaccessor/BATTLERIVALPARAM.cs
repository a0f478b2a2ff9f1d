/*
 * Describes one enemy record of the battle table and rebuilds it from a fixed little-endian binary
 * layout. BATTLERIVALPARAM.AttachData wraps the caller's stream in a BinaryReader and reads every
 * field in declaration order. It hands the same reader to BATTLERIVALPARAM_SPEC and to each
 * BATTLERIVALPARAM_PASSIVE, so they continue from the current position. spec is filled through the
 * _spec field because the spec property would return a copy. Bytes read and thrown away are
 * padding that keeps the 8-byte fields aligned. The caller must place the stream at the start of a
 * record before the call, and the record's properties can be written only by AttachData.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
 // @file BattleRivalParam_accessor.cs
// BATTLERIVALPARAM利用
//
// このファイルはツールにより自動生成されました。修正しないでください。
//

/// <summary>
/// 性能
/// </summary>
[System.Serializable]
public struct BATTLERIVALPARAM_SPEC
{
	/// クールタイム
	[SerializeField]
	public long coolTime;
	/// ヒットポイントの最大値
	[SerializeField]
	public int hp;
	/// 攻撃力
	[SerializeField]
	public int attack;
	/// 防御力
	[SerializeField]
	public int defense;
	/// リロード力
	[SerializeField]
	public int reload;
	/// 命中値
	[SerializeField]
	public int accuracy;
	/// 回避値
	[SerializeField]
	public int evasion;
	/// 必殺力
	[SerializeField]
	public int critical;
	/// 軽減補正力
	[SerializeField]
	public int block;

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( BinaryReader bin , AccessorBase< BATTLERIVALPARAM > accessor )
	{
		// Reads 40 bytes: one 8-byte coolTime, then eight 4-byte values; the order must match the
		// binary layout, since swapping two reads shifts every later field.
		coolTime	= bin.ReadInt64();
		hp	= bin.ReadInt32();
		attack	= bin.ReadInt32();
		defense	= bin.ReadInt32();
		reload	= bin.ReadInt32();
		accuracy	= bin.ReadInt32();
		evasion	= bin.ReadInt32();
		critical	= bin.ReadInt32();
		block	= bin.ReadInt32();
	}
}


/// <summary>
/// パッシブスキル
/// </summary>
[System.Serializable]
public struct BATTLERIVALPARAM_PASSIVE
{
	/// 行動スキル
	[SerializeField]
	[Tooltip("スロット1")]
	public uint action;
	/// 発動条件
	[SerializeField]
	public uint condition;

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( BinaryReader bin , AccessorBase< BATTLERIVALPARAM > accessor )
	{
		// Reads 8 bytes per slot, action then condition; BATTLERIVALPARAM calls this three times
		// back to back, so slot i starts 8*i bytes after the passive array begins.
		action	= bin.ReadUInt32();
		condition	= bin.ReadUInt32();
	}
}


/// <summary>
/// バトル中に出てくる通常状態の敵情報
/// </summary>
[System.Serializable]
public struct BATTLERIVALPARAM
{
	/// ユニークID
	[SerializeField]
	[Tooltip("ユニークID")]
	private uint _uid;
	/// ユニークID
	/// @see _uid
	public uint uid
	{
		// The setters are private, so callers can only read; the fields change only through
		// AttachData.
		get { return _uid; }
		private set { _uid = value; }
	}

	/// 性能
	[SerializeField]
	[Tooltip("性能")]
	private BATTLERIVALPARAM_SPEC _spec;
	/// 性能
	/// @see _spec
	public BATTLERIVALPARAM_SPEC spec
	{
		get { return _spec; }
		private set { _spec = value; }
	}

	/// 加算属性耐性値
	[SerializeField]
	[Tooltip("属性耐性値")]
	[MarshalAs( UnmanagedType.ByValArray , SizeConst=6 )]
	private long[] _addResists;
	/// 加算属性耐性値の要素数
	public const int ADDRESISTS_NUMBER = 6;
	/// 加算属性耐性値
	/// @see _addResists
	public long[] addResists
	{
		// Returns the array itself, so a caller that writes into it changes the record held by the
		// accessor.
		get { return _addResists; }
		private set { _addResists = value; }
	}

	/// アクティブスキルチャージ割合
	[SerializeField]
	[Tooltip("アクティブスキルチャージ割合")]
	private long _activeSkillChargeRatePerTurn;
	/// アクティブスキルチャージ割合
	/// @see _activeSkillChargeRatePerTurn
	public long activeSkillChargeRatePerTurn
	{
		get { return _activeSkillChargeRatePerTurn; }
		private set { _activeSkillChargeRatePerTurn = value; }
	}

	/// 必殺技チャージ割合
	[SerializeField]
	[Tooltip("必殺技チャージ割合")]
	private long _extraChargeRatePerTurn;
	/// 必殺技チャージ割合
	/// @see _extraChargeRatePerTurn
	public long extraChargeRatePerTurn
	{
		get { return _extraChargeRatePerTurn; }
		private set { _extraChargeRatePerTurn = value; }
	}

	/// 属性
	[SerializeField]
	[Tooltip("属性")]
	private uint _attribute;
	/// 属性
	/// @see _attribute
	public uint attribute
	{
		get { return _attribute; }
		private set { _attribute = value; }
	}

	/// 対状態異常耐性
	[SerializeField]
	[Tooltip("対状態異常耐性")]
	[MarshalAs( UnmanagedType.ByValArray , SizeConst=11 )]
	private int[] _resistBadEffect;
	/// 対状態異常耐性の要素数
	public const int RESISTBADEFFECT_NUMBER = 11;
	/// 対状態異常耐性
	/// @see _resistBadEffect
	public int[] resistBadEffect
	{
		get { return _resistBadEffect; }
		private set { _resistBadEffect = value; }
	}

	/// AIルーチン
	[SerializeField]
	[Tooltip("AIルーチン")]
	private uint _routine;
	/// AIルーチン
	/// @see _routine
	public uint routine
	{
		get { return _routine; }
		private set { _routine = value; }
	}

	/// パッシブスキル配列
	[SerializeField]
	[MarshalAs( UnmanagedType.ByValArray , SizeConst=3 )]
	private BATTLERIVALPARAM_PASSIVE[] _passive;
	/// パッシブスキル配列の要素数
	public const int PASSIVE_NUMBER = 3;
	/// 未設定
	public const uint Nil = 0;
	/// レコードサイズ
	public const int RECORD_SIZE = 0;
	/// パッシブスキル配列
	/// @see _passive
	public BATTLERIVALPARAM_PASSIVE[] passive
	{
		get { return _passive; }
		private set { _passive = value; }
	}

	/// ドロップ設定
	[SerializeField]
	[Tooltip("ドロップ設定")]
	private uint _dropSettings;
	/// ドロップ設定
	/// @see _dropSettings
	public uint dropSettings
	{
		get { return _dropSettings; }
		private set { _dropSettings = value; }
	}

	/// 戦車情報
	[SerializeField]
	[Tooltip("戦車情報")]
	private uint _tank;
	/// 戦車情報
	/// @see _tank
	public uint tank
	{
		get { return _tank; }
		private set { _tank = value; }
	}

	/// 戦車搭載キャラ
	[SerializeField]
	[Tooltip("戦車搭載キャラ")]
	private uint _character;
	/// 戦車搭載キャラ
	/// @see _character
	public uint character
	{
		get { return _character; }
		private set { _character = value; }
	}

	/// プライマリアクセサリ
	[SerializeField]
	[Tooltip("プライマリアクセサリ")]
	private uint _primaryAccessory;
	/// プライマリアクセサリ
	/// @see _primaryAccessory
	public uint primaryAccessory
	{
		get { return _primaryAccessory; }
		private set { _primaryAccessory = value; }
	}

	/// 車長顔アイコン
	[SerializeField]
	[Tooltip("車長顔アイコン")]
	private uint _face;
	/// 車長顔アイコン
	/// @see _face
	public uint face
	{
		get { return _face; }
		private set { _face = value; }
	}

	/// カットインキャラ絵
	[SerializeField]
	[Tooltip("カットインキャラ絵")]
	private uint _skillCutIn;
	/// カットインキャラ絵
	/// @see _skillCutIn
	public uint skillCutIn
	{
		get { return _skillCutIn; }
		private set { _skillCutIn = value; }
	}

	/// 車長レベル
	[SerializeField]
	[Tooltip("車長レベル")]
	private uint _level;
	/// 車長レベル
	/// @see _level
	public uint level
	{
		get { return _level; }
		private set { _level = value; }
	}

	/// HP数値隠蔽
	[SerializeField]
	[Tooltip("HP数値隠蔽")]
	private int _isHpSecret;
	/// HP数値隠蔽
	/// @see _isHpSecret
	public int isHpSecret
	{
		get { return _isHpSecret; }
		private set { _isHpSecret = value; }
	}

	/// キャラ参照先定義
	[SerializeField]
	[Tooltip("キャラ参照先定義")]
	private byte _referenceCharacterResource;
	/// キャラ参照先定義
	/// @see _referenceCharacterResource
	public byte referenceCharacterResource
	{
		get { return _referenceCharacterResource; }
		private set { _referenceCharacterResource = value; }
	}

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( Stream stream , AccessorBase< BATTLERIVALPARAM > accessor )
	{
	// パディング含め全フィールドを読み取るため、ストリームで読み取る
		BinaryReader bin = new BinaryReader( stream );
	// The record begins with the 4-byte uid; the reader advances the caller's stream, and because
	// it is never disposed the stream stays open for the next record's Seek.
	_uid = bin.ReadUInt32();
	// Four discarded bytes move the position from 4 to 8, so coolTime, the first 8-byte value in
	// spec, starts on an 8-byte boundary.
	bin.ReadByte();
	bin.ReadByte();
	bin.ReadByte();
	bin.ReadByte();

	// 性能
	_spec.AttachData( bin , accessor );

	// 加算属性耐性値
	_addResists = new long[ ADDRESISTS_NUMBER ];
	// Fresh arrays are allocated on every attach, sized by the same constants as the MarshalAs
	// SizeConst values (6, 11 and 3); after spec, these six longs occupy offsets 48 to 95.
	for ( int ii = 0 ; ii < ADDRESISTS_NUMBER ; ++ii )
	{
		_addResists[ ii ] = bin.ReadInt64();
	}
	// The two charge rates sit at offsets 96 and 104, followed by the 4-byte attribute at 112.
	_activeSkillChargeRatePerTurn = bin.ReadInt64();
	_extraChargeRatePerTurn = bin.ReadInt64();
	_attribute = bin.ReadUInt32();

	// 対状態異常耐性
	_resistBadEffect = new int[ RESISTBADEFFECT_NUMBER ];
	// Eleven 4-byte resistances occupy offsets 116 to 159, then routine at 160.
	for ( int ii = 0 ; ii < RESISTBADEFFECT_NUMBER ; ++ii )
	{
		_resistBadEffect[ ii ] = bin.ReadInt32();
	}
	_routine = bin.ReadUInt32();

	// パッシブスキル配列
	_passive = new BATTLERIVALPARAM_PASSIVE[ PASSIVE_NUMBER ];
	for ( int ii = 0 ; ii < PASSIVE_NUMBER ; ++ii )
	{
		// Each element is filled in place through the array index; the three slots occupy offsets
		// 164 to 187, 8 bytes apiece.
		_passive[ ii ].AttachData( bin , accessor );
	}
	// Seven 4-byte ids follow at offsets 188 to 215, then isHpSecret at 216.
	_dropSettings = bin.ReadUInt32();
	_tank = bin.ReadUInt32();
	_character = bin.ReadUInt32();
	_primaryAccessory = bin.ReadUInt32();
	_face = bin.ReadUInt32();
	_skillCutIn = bin.ReadUInt32();
	_level = bin.ReadUInt32();
	_isHpSecret = bin.ReadInt32();
	// The single byte at offset 220 is followed by three discarded bytes, so the bytes consumed
	// come to 224, a multiple of 8.
	_referenceCharacterResource = bin.ReadByte();
	bin.ReadByte();
	bin.ReadByte();
	bin.ReadByte();
	}
}
}
