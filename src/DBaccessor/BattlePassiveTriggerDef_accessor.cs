using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
 // @file BattlePassiveTriggerDef_accessor.cs
// BATTLEPASSIVETRIGGERDEF利用
//
// このファイルはツールにより自動生成されました。修正しないでください。
//

/// <summary>
/// バトルパッシブトリガー定義
/// </summary>
[System.Serializable]
public struct BATTLEPASSIVETRIGGERDEF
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

	/// バトル開始時
	public const uint OnBattleBegin = 1;
	/// ウェーブ開始 (始まる前に発動)
	public const uint OnWaveBegin = 2;
	/// HP値がある境界にある時
	public const uint OnHpBorder = 3;
	/// いずれかのチームがいなくなった時
	public const uint OnTeamLeft = 4;
	/// 毒等の状態異常にかかった時
	public const uint OnSickEffect = 5;
	/// N ターン過ぎた時
	public const uint OnOverTotalTurn = 6;
	/// レコードサイズ
	public const int RECORD_SIZE = 0;

	/// 構造体データのアタッチ
	///
	/// @param bin
	///    バイナリストリーム
	public void AttachData( Stream stream , AccessorBase< BATTLEPASSIVETRIGGERDEF > accessor )
	{
	// パディング含め全フィールドを読み取るため、ストリームで読み取る
		BinaryReader bin = new BinaryReader( stream );
	// Only the uid is stored; the trigger kinds exist only as the constants above.
	_uid = bin.ReadUInt32();
	}
}


/// <summary>
/// バトルパッシブトリガー定義
/// @note 簡易逆参照アクセス
/// </summary>
[System.Serializable]
public class BattlePassiveTriggerDef_accessor : AccessorBase< BATTLEPASSIVETRIGGERDEF >
{
	/// uid検索用テーブル
	Dictionary< uint , int > _uidtable;

	/// コンストラクタ
	public BattlePassiveTriggerDef_accessor()
	{
	}

	/// コンストラクタ(テーブルヘッダ指定）
	/// @param[in] tableheader テーブルヘッダ
	public BattlePassiveTriggerDef_accessor( byte[] tableheader )
	{
		attach( tableheader );
	}

	/// テーブルデータのアタッチ
    /// @param[in] tableheader テーブルヘッダ
    /// @return 0にて成功
	public override int attach( byte[] tableheader )
	{
		// アタッチ
		int sts = _attach_header( tableheader , "BattlePassiveTriggerDef_accessor" , 0 );
		if ( sts < 0 )
		{
			return sts;
		}

		using ( MemoryStream stream = new MemoryStream( tableheader ) )
		{
			int offset = GetTableDataOffset();

			int sz = GetTableSize();
			_table = new List< BATTLEPASSIVETRIGGERDEF >();
			_uidtable = new Dictionary< uint , int >();

			for ( int i = 0 ; i < GetSize() ; ++i )
			{
				BATTLEPASSIVETRIGGERDEF record = new BATTLEPASSIVETRIGGERDEF();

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
	/// @return BATTLEPASSIVETRIGGERDEFデータ
	public BATTLEPASSIVETRIGGERDEF this[ uint uid ]
	{
		get
		{
			try
			{
				// An unknown uid returns a default record with uid 0, which is not one of the
				// trigger constants.
				return _table[ _uidtable[ uid ] ];
			}
			catch ( Exception diverr )
			{
				Console.WriteLine( diverr );
				return new BATTLEPASSIVETRIGGERDEF();
			}
		}
	}

	/// uid レコード存在確認
	/// @param[in] uid ユニークID
	/// @return uidレコードが存在すればtrue
	public bool HasUIDRecord( uint uid )
	{
		// The get_uid method below throws for an unknown uid, so check with this first.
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
