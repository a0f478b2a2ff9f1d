using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
 // @file BattlePassiveTriggerOptionDef_accessor.cs
// BATTLEPASSIVETRIGGEROPTIONDEF利用
//
// このファイルはツールにより自動生成されました。修正しないでください。
//

/// <summary>
/// バトルパッシブトリガーオプション定義
/// </summary>
[System.Serializable]
public struct BATTLEPASSIVETRIGGEROPTIONDEF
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

	/// 以上
	public const uint GREATER_EQUAL = 1;
	/// に等しい
	public const uint EQUAL = 2;
	/// レコードサイズ
	public const int RECORD_SIZE = 0;

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( Stream stream , AccessorBase< BATTLEPASSIVETRIGGEROPTIONDEF > accessor )
	{
	// パディング含め全フィールドを読み取るため、ストリームで読み取る
		BinaryReader bin = new BinaryReader( stream );
	// Only the uid is stored; the comparison kinds exist only as the constants above.
	_uid = bin.ReadUInt32();
	}
}


/// <summary>
/// バトルパッシブトリガーオプション定義
/// @note 簡易逆参照アクセス
/// </summary>
[System.Serializable]
public class BattlePassiveTriggerOptionDef_accessor : AccessorBase< BATTLEPASSIVETRIGGEROPTIONDEF >
{
	/// uid検索用テーブル
	Dictionary< uint , int > _uidtable;

	/// コンストラクタ
	public BattlePassiveTriggerOptionDef_accessor()
	{
	}

	/// コンストラクタ(テーブルヘッダ指定）
	/// @param[in] tableheader テーブルヘッダ
	public BattlePassiveTriggerOptionDef_accessor( byte[] tableheader )
	{
		attach( tableheader );
	}

	/// テーブルデータのアタッチ
    /// @param[in] tableheader テーブルヘッダ
    /// @return 0にて成功
	public override int attach( byte[] tableheader )
	{
		// アタッチ
		int sts = _attach_header( tableheader , "BattlePassiveTriggerOptionDef_accessor" , 0 );
		if ( sts < 0 )
		{
			return sts;
		}

		using ( MemoryStream stream = new MemoryStream( tableheader ) )
		{
			int offset = GetTableDataOffset();

			int sz = GetTableSize();
			_table = new List< BATTLEPASSIVETRIGGEROPTIONDEF >();
			_uidtable = new Dictionary< uint , int >();

			for ( int i = 0 ; i < GetSize() ; ++i )
			{
				BATTLEPASSIVETRIGGEROPTIONDEF record = new BATTLEPASSIVETRIGGEROPTIONDEF();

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
	/// @return BATTLEPASSIVETRIGGEROPTIONDEFデータ
	public BATTLEPASSIVETRIGGEROPTIONDEF this[ uint uid ]
	{
		get
		{
			try
			{
				// An unknown uid returns a default record with uid 0, which matches neither
				// GREATER_EQUAL nor EQUAL.
				return _table[ _uidtable[ uid ] ];
			}
			catch ( Exception diverr )
			{
				Console.WriteLine( diverr );
				return new BATTLEPASSIVETRIGGEROPTIONDEF();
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
}
}
