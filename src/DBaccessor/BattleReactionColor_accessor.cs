using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
 // @file BattleReactionColor_accessor.cs
// BATTLEREACTIONCOLOR利用
//
// このファイルはツールにより自動生成されました。修正しないでください。
//

/// <summary>
/// バトル中の効果結果オーバーレイの色
/// </summary>
[System.Serializable]
public struct BATTLEREACTIONCOLOR
{
	/// 配列値
	[SerializeField]
	[MarshalAs( UnmanagedType.ByValArray , SizeConst=10 )]
	private uint[] _numbers;
	/// 配列値の要素数
	public const int NUMBERS_NUMBER = 10;
	/// 未設定
	public const int Nil = 0;
	/// 赤
	public const int Red = 1;
	/// 緑
	public const int Green = 2;
	/// 青
	public const int Blue = 3;
	/// 黄
	public const int Yellow = 4;
	/// 紫
	public const int Purple = 5;
	/// グレー
	public const int Gray = 6;
	/// 白
	public const int White = 7;
	/// レコードサイズ
	public const int RECORD_SIZE = 0;
	/// 配列値
	/// @see _numbers
	public uint[] numbers
	{
		get { return _numbers; }
		private set { _numbers = value; }
	}

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( Stream stream , AccessorBase< BATTLEREACTIONCOLOR > accessor )
	{
	// パディングフィールドなし

		BinaryReader bin = new BinaryReader( stream );
	// 配列値
	_numbers = new uint[ NUMBERS_NUMBER ];
	for ( int ii = 0 ; ii < NUMBERS_NUMBER ; ++ii )
	{
		// Ten 32-bit values are read back to back, 40 bytes per record, with no padding.
		_numbers[ ii ] = bin.ReadUInt32();
	}
	}
}


/// <summary>
/// バトル中の効果結果オーバーレイの色
/// @note 配列返却型DBです。
/// </summary>
[System.Serializable]
public class BattleReactionColor_accessor : AccessorBase< BATTLEREACTIONCOLOR >
{
	/// コンストラクタ
	public BattleReactionColor_accessor()
	{
	}

	/// コンストラクタ(テーブルヘッダ指定）
	/// @param[in] tableheader テーブルヘッダ
	public BattleReactionColor_accessor( byte[] tableheader )
	{
		attach( tableheader );
	}

	/// テーブルデータのアタッチ
    ///
    /// @param[in] tableheader
    ///     テーブルヘッダ
    ///
    /// @return 
    ///     0にて成功
	public override int attach( byte[] tableheader )
	{
		// アタッチ
		int sts = _attach_header( tableheader , "BattleReactionColor_accessor" , 0 );
		if ( sts < 0 )
		{
			return sts;
		}

		using ( MemoryStream stream = new MemoryStream( tableheader ) )
		{
			int offset = GetTableDataOffset();

			int sz = GetTableSize();
			// This table has no uid column, so records are found only by their position in the
			// file.
			_table = new List< BATTLEREACTIONCOLOR >();

			for ( int i = 0 ; i < GetSize() ; ++i )
			{
				BATTLEREACTIONCOLOR record = new BATTLEREACTIONCOLOR();

				stream.Seek( offset , SeekOrigin.Begin );
				record.AttachData( stream , this );
		
				_table.Add( record );

				offset += sz;
			}
		}
		return 0;
	}

	/// 指定レコードデータ参照
	/// @param[in] recordno レコード値
	/// @return BATTLEREACTIONCOLORデータ
	public BATTLEREACTIONCOLOR this[ int recordno ]
	{
		get
		{
			try
			{
				// A record number out of range gives a default record whose numbers array is null.
				return _table[ recordno ];
			}
			catch ( Exception diverr )
			{
				Console.WriteLine( diverr );
				return new BATTLEREACTIONCOLOR();
			}
		}
	}

	/// <summary>
	/// numbers 値を取得する
	/// </summary>
	/// @param[in] recordno レコード値
	/// @param[in] idx 
	/// 	配列インデックス
	/// 	@see _numbers
	/// @return 
	/// 	配列値
	public uint get_numbers( int recordno , int idx )
	{
		// Both recordno and idx are checked only by the list and array, so an out-of-range value
		// throws; idx runs from 0 to 9.
		return _table[recordno].numbers[ idx ];
	}
}
}
