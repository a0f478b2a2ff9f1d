using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
 // @file BattlePassiveSkill_accessor.cs
// BATTLEPASSIVESKILL利用
//
// このファイルはツールにより自動生成されました。修正しないでください。
//

/// <summary>
/// バトルパッシブスキル
/// </summary>
[System.Serializable]
public struct BATTLEPASSIVESKILL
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

	/// トリガー区分
	[SerializeField]
	private uint _trigger;
	/// トリガー区分
	/// @see _trigger
	public uint trigger
	{
		get { return _trigger; }
		private set { _trigger = value; }
	}

	/// トリガーに対応した引数
	/// <list type="table">
	/// <item>(トリガー) OnHpBorder </item>
	/// <item>(argsの要素) HPの基準(%) </item>
	/// <item>(argsの要素) 味方 : 1, 敵 : 2 </item>
	/// </list>
	/// <list type="table">
	/// <item>(トリガー) OnSickEffect </item>
	/// <item>(argsの要素) BATTEEFFECTTYPEのuid </item>
	/// <item>(argsの要素) 味方 : 1, 敵 : 2 </item>
	/// </list>
	/// <list type="table">
	/// <item>(トリガー) OnOverTotalTurn </item>
	/// <item>(argsの要素) 経過するターン数 </item>
	/// </list>
	[SerializeField]
	[Tooltip("トリガーに対応した引数")]
	[MarshalAs( UnmanagedType.ByValArray , SizeConst=3 )]
	private int[] _args;
	/// トリガーに対応した引数の要素数
	public const int ARGS_NUMBER = 3;
	/// 未設定
	public const uint Nil = 0;
	/// レコードサイズ
	public const int RECORD_SIZE = 0;
	/// トリガーに対応した引数
	/// @see _args
	public int[] args
	{
		get { return _args; }
		private set { _args = value; }
	}

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( Stream stream , AccessorBase< BATTLEPASSIVESKILL > accessor )
	{
	// パディング含め全フィールドを読み取るため、ストリームで読み取る
		BinaryReader bin = new BinaryReader( stream );
	_uid = bin.ReadUInt32();
	// The uid and trigger are each four bytes, so the args follow with no padding, for 20 bytes
	// per record.
	_trigger = bin.ReadUInt32();

	// トリガーに対応した引数
	_args = new int[ ARGS_NUMBER ];
	for ( int ii = 0 ; ii < ARGS_NUMBER ; ++ii )
	{
		// All three args are always read, even when the trigger uses fewer, such as
		// OnOverTotalTurn with one.
		_args[ ii ] = bin.ReadInt32();
	}
	}
}


/// <summary>
/// バトルパッシブスキル
/// @note 簡易逆参照アクセス
/// </summary>
[System.Serializable]
public class BattlePassiveSkill_accessor : AccessorBase< BATTLEPASSIVESKILL >
{
	/// uid検索用テーブル
	Dictionary< uint , int > _uidtable;

	/// コンストラクタ
	public BattlePassiveSkill_accessor()
	{
	}

	/// コンストラクタ(テーブルヘッダ指定）
	/// @param[in] tableheader テーブルヘッダ
	public BattlePassiveSkill_accessor( byte[] tableheader )
	{
		attach( tableheader );
	}

	/// テーブルデータのアタッチ
    /// @param[in] tableheader テーブルヘッダ
    /// @return 0にて成功
	public override int attach( byte[] tableheader )
	{
		// アタッチ
		int sts = _attach_header( tableheader , "BattlePassiveSkill_accessor" , 0 );
		if ( sts < 0 )
		{
			return sts;
		}

		using ( MemoryStream stream = new MemoryStream( tableheader ) )
		{
			int offset = GetTableDataOffset();

			int sz = GetTableSize();
			_table = new List< BATTLEPASSIVESKILL >();
			_uidtable = new Dictionary< uint , int >();

			for ( int i = 0 ; i < GetSize() ; ++i )
			{
				BATTLEPASSIVESKILL record = new BATTLEPASSIVESKILL();

				stream.Seek( offset , SeekOrigin.Begin );
				record.AttachData( stream , this );
		
				_table.Add( record );
				// A repeated uid makes Add throw and leaves the load unfinished.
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
	/// @return BATTLEPASSIVESKILLデータ
	public BATTLEPASSIVESKILL this[ uint uid ]
	{
		get
		{
			try
			{
				// For an unknown uid the default record has trigger 0, equal to Nil, and a null
				// args array.
				return _table[ _uidtable[ uid ] ];
			}
			catch ( Exception diverr )
			{
				Console.WriteLine( diverr );
				return new BATTLEPASSIVESKILL();
			}
		}
	}

	/// uid レコード存在確認
	/// @param[in] uid ユニークID
	/// @return uidレコードが存在すればtrue
	public bool HasUIDRecord( uint uid )
	{
		// Use this to tell a missing uid apart from a real record, since the indexer returns a
		// default silently.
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
	/// trigger 値を取得する
	/// </summary>
	/// @param[in] uid
	/// 	ユニークID
	/// 	@see _uid
	/// @return 
	/// 	トリガー区分
	public uint get_trigger( uint uid )
	{
		return _table[_uidtable[ uid ]].trigger;
	}

	/// <summary>
	/// args 値を取得する
	/// </summary>
	/// @param[in] uid
	/// 	ユニークID
	/// 	@see _uid
	/// @param[in] idx 
	/// 	トリガーに対応した引数配列インデックス
	/// 	@see _args
	/// @return 
	/// 	トリガーに対応した引数
	public int get_args( uint uid , int idx )
	{
		// idx must be from 0 to 2; ARGS_NUMBER is 3.
		return _table[_uidtable[ uid ]].args[ idx];
	}
}
}
