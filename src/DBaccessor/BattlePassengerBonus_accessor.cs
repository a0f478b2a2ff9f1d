using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
 // @file BattlePassengerBonus_accessor.cs
// BATTLEPASSENGERBONUS利用
//
// このファイルはツールにより自動生成されました。修正しないでください。
//

/// <summary>
/// バトル中の車長パッシブスキルボーナス
/// </summary>
[System.Serializable]
public struct BATTLEPASSENGERBONUS_ADDBONUSRATES
{
	/// 加算補正値
	[SerializeField]
	[Tooltip("戦車と車長が一致")]
	public long hp;
	/// 加算補正値
	[SerializeField]
	public long attack;
	/// 加算補正値
	[SerializeField]
	public long defense;
	/// 加算補正値
	[SerializeField]
	public long reload;

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( BinaryReader bin , AccessorBase< BATTLEPASSENGERBONUS > accessor )
	{
		// The order hp, attack, defense, reload must match the binary layout; each value takes
		// eight bytes.
		hp	= bin.ReadInt64();
		attack	= bin.ReadInt64();
		defense	= bin.ReadInt64();
		reload	= bin.ReadInt64();
	}
}


/// <summary>
/// バトル中の車長パッシブスキルボーナス
/// </summary>
[System.Serializable]
public struct BATTLEPASSENGERBONUS
{
	/// ユニークID
	[SerializeField]
	[Tooltip("ユニークID")]
	private uint _uid;
	/// ユニークID
	/// @see _uid
	public uint uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}

	/// 加算補正値
	[SerializeField]
	[Tooltip("加算補正値")]
	[MarshalAs( UnmanagedType.ByValArray , SizeConst=2 )]
	private BATTLEPASSENGERBONUS_ADDBONUSRATES[] _addBonusRates;
	/// 加算補正値の要素数
	public const int ADDBONUSRATES_NUMBER = 2;
	/// 属性
	public const uint Attribute = 1;
	/// 役割
	public const uint Role = 2;
	/// チーム
	public const uint Team = 3;
	/// レコードサイズ
	public const int RECORD_SIZE = 0;
	/// 加算補正値
	/// @see _addBonusRates
	public BATTLEPASSENGERBONUS_ADDBONUSRATES[] addBonusRates
	{
		get { return _addBonusRates; }
		private set { _addBonusRates = value; }
	}

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( Stream stream , AccessorBase< BATTLEPASSENGERBONUS > accessor )
	{
	// パディング含め全フィールドを読み取るため、ストリームで読み取る
		BinaryReader bin = new BinaryReader( stream );
	_uid = bin.ReadUInt32();
	// Four bytes are skipped after the uid so the 64-bit bonus values that follow start on an
	// eight-byte boundary.
	bin.ReadByte();
	bin.ReadByte();
	bin.ReadByte();
	bin.ReadByte();

	// 加算補正値
	_addBonusRates = new BATTLEPASSENGERBONUS_ADDBONUSRATES[ADDBONUSRATES_NUMBER ];
	// Reads two groups of four 64-bit values, 64 bytes in all, right after the padded uid.
	for ( int ii = 0 ; ii < ADDBONUSRATES_NUMBER ; ++ii )
	{
		_addBonusRates[ ii ].AttachData( bin , accessor );
	}
	}
}


/// <summary>
/// バトル中の車長パッシブスキルボーナス
/// @note 簡易逆参照アクセス
/// </summary>
[System.Serializable]
public class BattlePassengerBonus_accessor : AccessorBase< BATTLEPASSENGERBONUS >
{
	/// uid検索用テーブル
	Dictionary< uint , int > _uidtable;

	/// コンストラクタ
	public BattlePassengerBonus_accessor()
	{
	}

	/// コンストラクタ(テーブルヘッダ指定）
	/// @param[in] tableheader テーブルヘッダ
	public BattlePassengerBonus_accessor( byte[] tableheader )
	{
		attach( tableheader );
	}

	/// テーブルデータのアタッチ
    /// @param[in] tableheader テーブルヘッダ
    /// @return 0にて成功
	public override int attach( byte[] tableheader )
	{
		// アタッチ
		int sts = _attach_header( tableheader , "BattlePassengerBonus_accessor" , 0 );
		if ( sts < 0 )
		{
			return sts;
		}

		using ( MemoryStream stream = new MemoryStream( tableheader ) )
		{
			int offset = GetTableDataOffset();

			int sz = GetTableSize();
			_table = new List< BATTLEPASSENGERBONUS >();
			_uidtable = new Dictionary< uint , int >();

			for ( int i = 0 ; i < GetSize() ; ++i )
			{
				BATTLEPASSENGERBONUS record = new BATTLEPASSENGERBONUS();

				stream.Seek( offset , SeekOrigin.Begin );
				record.AttachData( stream , this );
		
				_table.Add( record );
				// A repeated uid makes Add throw, ending the load partway with a partly built
				// table.
				_uidtable.Add( record.uid , i );

				offset += sz;
			}
		}
		return 0;
	}

	/// ユニークキー値列挙
	public IEnumerator< uint > GetEnumerator()
	{
		foreach ( var t in _uidtable )
			yield return t.Key;
	}

	/// uid で検索
	/// @param[in] uid ユニークID
	/// @return BATTLEPASSENGERBONUSデータ
	public BATTLEPASSENGERBONUS this[ uint uid ]
	{
		get
		{
			try
			{
				// An unknown uid gives a default record whose addBonusRates array is null, so
				// indexing it afterwards throws.
				return _table[ _uidtable[ uid ] ];
			}
			catch ( Exception diverr )
			{
				Console.WriteLine( diverr );
				return new BATTLEPASSENGERBONUS();
			}
		}
	}

	/// uid レコード存在確認
	/// @param[in] uid ユニークID
	/// @return uidレコードが存在すればtrue
	public bool HasUIDRecord( uint uid )
	{
		// Check this before the get_ methods, which throw on an unknown uid instead of returning a
		// default.
		return _uidtable.ContainsKey( uid );
	}

	/// <summary>
	/// uid 値を取得する
	/// </summary>
	/// @param[in] uid
	/// 	ユニークID
	/// @return 
	/// 	ユニークID
	public uint get_uid( uint uid )
	{
		return _table[_uidtable[ uid ]].uid;
	}

	/// <summary>
	/// addBonusRates_hp 値を取得する
	/// </summary>
	/// @brief 戦車と車長が一致
	/// @param[in] uid
	/// 	ユニークID
	/// 	@see _uid
	/// @param[in] idx
	/// 	加算補正値配列インデックス
	/// 	@see _addBonusRates
	/// @return 
	/// 	加算補正値
	public long get_addBonusRates_hp( uint uid , int idx )
	{
		// idx must be 0 or 1 (ADDBONUSRATES_NUMBER is 2); other values throw
		// IndexOutOfRangeException.
		return _table[_uidtable[ uid ]].addBonusRates[ idx].hp;
	}

	/// <summary>
	/// addBonusRates_attack 値を取得する
	/// </summary>
	/// <param name="uid">
	/// ユニークID
	///  @see _uid
	/// </param>
	/// <param name="idx">
	/// 加算補正値配列インデックス
	///  @see _addBonusRates
	/// </param>
	/// <returns>
	/// 加算補正値
	/// </returns>
	public long get_addBonusRates_attack( uint uid , int idx )
	{
		return _table[_uidtable[ uid ]].addBonusRates[ idx].attack;
	}

	/// <summary>
	/// addBonusRates_defense 値を取得する
	/// </summary>
	/// <param name="uid">
	/// ユニークID
	///  @see _uid
	/// </param>
	/// <param name="idx">
	/// 加算補正値配列インデックス
	///  @see _addBonusRates
	/// </param>
	/// <returns>
	/// 加算補正値
	/// </returns>
	public long get_addBonusRates_defense( uint uid , int idx )
	{
		return _table[_uidtable[ uid ]].addBonusRates[ idx].defense;
	}

	/// <summary>
	/// addBonusRates_reload 値を取得する
	/// </summary>
	/// <param name="uid">
	/// ユニークID
	///  @see _uid
	/// </param>
	/// <param name="idx">
	/// 加算補正値配列インデックス
	///  @see _addBonusRates
	/// </param>
	/// <returns>
	/// 加算補正値
	/// </returns>
	public long get_addBonusRates_reload( uint uid , int idx )
	{
		return _table[_uidtable[ uid ]].addBonusRates[ idx].reload;
	}
}
}
