using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
 // @file BattleReactionUISettings_accessor.cs
// BATTLEREACTIONUISETTINGS利用
//
// このファイルはツールにより自動生成されました。修正しないでください。
//

/// <summary>
/// バトル中の効果結果UIドキュメント定義
/// </summary>
[System.Serializable]
public struct BATTLEREACTIONUISETTINGS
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

	/// 未設定
	public const uint Nil = 0;
	/// 一般ダメージ
	public const uint Damage = 1;
	/// 回復 幸運
	public const uint Heal = 2;
	/// 必殺
	public const uint Critical = 3;
	/// 完全耐性
	public const uint Block = 4;
	/// 被必殺
	public const uint Losing = 5;
	/// 回避
	public const uint Avoid = 6;
	/// 失敗
	public const uint Miss = 7;
	/// 効果抜群
	public const uint Effective = 8;
	/// 軽減攻撃
	public const uint NotEffective = 9;
	/// レコードサイズ
	public const int RECORD_SIZE = 0;

	/// 数値の色
	[SerializeField]
	[Tooltip("数値の色")]
	private uint _numberColor;
	/// 数値の色
	/// @see _numberColor
	public uint numberColor
	{
		get { return _numberColor; }
		private set { _numberColor = value; }
	}

	/// キャプション設定
	[SerializeField]
	[Tooltip("キャプション設定")]
	[MarshalAs( UnmanagedType.ByValArray , SizeConst=2 )]
	private uint[] _captions;
	/// キャプション設定の要素数
	public const int CAPTIONS_NUMBER = 2;
	/// キャプション設定
	/// @see _captions
	public uint[] captions
	{
		get { return _captions; }
		private set { _captions = value; }
	}

	/// スケールレベル
	[SerializeField]
	[Tooltip("スケールレベル")]
	private sbyte _forceScaleLevel;
	/// スケールレベル
	/// @see _forceScaleLevel
	public sbyte forceScaleLevel
	{
		get { return _forceScaleLevel; }
		private set { _forceScaleLevel = value; }
	}

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( Stream stream , AccessorBase< BATTLEREACTIONUISETTINGS > accessor )
	{
	// パディング含め全フィールドを読み取るため、ストリームで読み取る
		BinaryReader bin = new BinaryReader( stream );
	_uid = bin.ReadUInt32();
	_numberColor = bin.ReadUInt32();

	// キャプション設定
	_captions = new uint[ CAPTIONS_NUMBER ];
	for ( int ii = 0 ; ii < CAPTIONS_NUMBER ; ++ii )
	{
		_captions[ ii ] = bin.ReadUInt32();
	}
	// The scale level is signed, one byte; a comment elsewhere says 0 means the value from the
	// scale settings file is used.
	_forceScaleLevel = bin.ReadSByte();
	// Three bytes pad the record up to a four-byte multiple, 20 bytes in all.
	bin.ReadByte();
	bin.ReadByte();
	bin.ReadByte();
	}
}


/// <summary>
/// バトル中の効果結果UIドキュメント定義
/// @note 簡易逆参照アクセス
/// </summary>
[System.Serializable]
public class BattleReactionUISettings_accessor : AccessorBase< BATTLEREACTIONUISETTINGS >
{
	/// uid検索用テーブル
	Dictionary< uint , int > _uidtable;

	/// コンストラクタ
	public BattleReactionUISettings_accessor()
	{
	}

	/// コンストラクタ(テーブルヘッダ指定）
	/// @param[in] tableheader テーブルヘッダ
	public BattleReactionUISettings_accessor( byte[] tableheader )
	{
		attach( tableheader );
	}

	/// テーブルデータのアタッチ
    /// @param[in] tableheader テーブルヘッダ
    /// @return 0にて成功
	public override int attach( byte[] tableheader )
	{
		// アタッチ
		int sts = _attach_header( tableheader , "BattleReactionUISettings_accessor" , 0 );
		if ( sts < 0 )
		{
			return sts;
		}

		using ( MemoryStream stream = new MemoryStream( tableheader ) )
		{
			int offset = GetTableDataOffset();

			int sz = GetTableSize();
			_table = new List< BATTLEREACTIONUISETTINGS >();
			_uidtable = new Dictionary< uint , int >();

			for ( int i = 0 ; i < GetSize() ; ++i )
			{
				BATTLEREACTIONUISETTINGS record = new BATTLEREACTIONUISETTINGS();

				stream.Seek( offset , SeekOrigin.Begin );
				record.AttachData( stream , this );
		
				_table.Add( record );
				// A repeated uid makes Add throw during loading.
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
	/// @return BATTLEREACTIONUISETTINGSデータ
	public BATTLEREACTIONUISETTINGS this[ uint uid ]
	{
		get
		{
			try
			{
				// An unknown uid returns a default record with uid 0, equal to Nil, and a null
				// captions array.
				return _table[ _uidtable[ uid ] ];
			}
			catch ( Exception diverr )
			{
				Console.WriteLine( diverr );
				return new BATTLEREACTIONUISETTINGS();
			}
		}
	}

	/// uid レコード存在確認
	/// @param[in] uid ユニークID
	/// @return uidレコードが存在すればtrue
	public bool HasUIDRecord( uint uid )
	{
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
	/// forceScaleLevel 値を取得する
	/// </summary>
	/// @brief 0:scaleSetting.json の値を使用する
	/// @param[in] uid
	/// 	ユニークID
	/// 	@see _uid
	/// @return 
	/// 	スケールレベル
	public sbyte get_forceScaleLevel( uint uid )
	{
		return _table[_uidtable[ uid ]].forceScaleLevel;
	}

	/// <summary>
	/// numberColor 値を取得する
	/// </summary>
	/// <param name="uid">
	/// ユニークID
	///  @see _uid
	/// </param>
	/// <returns>
	/// 数値の色
	/// </returns>
	public uint get_numberColor( uint uid )
	{
		return _table[_uidtable[ uid ]].numberColor;
	}

	/// <summary>
	/// captions 値を取得する
	/// </summary>
	/// <param name="uid">
	/// ユニークID
	///  @see _uid
	/// </param>
	/// <param name="idx">
	/// キャプション設定配列インデックス
	///  @see _captions
	/// </param>
	/// <returns>
	/// キャプション設定
	/// </returns>
	public uint get_captions( uint uid , int idx )
	{
		// idx must be 0 or 1; CAPTIONS_NUMBER is 2.
		return _table[_uidtable[ uid ]].captions[ idx];
	}

	/// <summary>
	/// UIDの配列を返す
	/// </summary>
	/// <returns>UIDの配列</returns>
	public uint[] GetUIDArray()
	{
		// The copy is sized from the key count at this moment, so changing it later does not
		// affect the table.
		uint[] uidArray = new uint[_uidtable.Keys.Count];
		_uidtable.Keys.CopyTo(uidArray, 0);
		return uidArray;
	}
}
}
