/*
 * Loads BATTLEICONRESOURCE records from a table image and looks them up by uid. attach checks the
 * header through _attach_header, then starts at GetTableDataOffset() and reads GetSize() records
 * at a fixed stride of GetTableSize(). It keeps each record in _table and its list position in
 * _uidtable. The indexer and the get_ methods go from uid to position to record, so attach must
 * succeed before any lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
	/// <summary>
	/// 簡易逆参照テーブル
	/// </summary>
	[System.Serializable]
	public class BattleIconResource_accessor : AccessorBase<BATTLEICONRESOURCE>
	{
		// uid検索用テーブル
		Dictionary< uint , int > _uidtable;
	
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BattleIconResource_accessor()
		{
		}

		/// <summary>
		/// コンストラクタ(テーブルヘッダ指定）
		/// </summary>
		/// <param name="tableheader">テーブルヘッダ</param>
		public BattleIconResource_accessor( byte[] tableheader )
		{
			attach( tableheader );
		}


		/// テーブルデータのアタッチ
        ///
        /// @param tableheader
        ///     テーブルヘッダ
        ///
        /// @return
        ///     0にて成功
		public override int attach( byte[] tableheader )
		{
			// アタッチ
			int sts = _attach_header( tableheader , "BattleIconResource_accessor" , 0 );
			if ( sts < 0 )
			{
				return sts;
			}

			using ( MemoryStream stream = new MemoryStream( tableheader ) )
			{
				int offset = GetTableDataOffset();

				int sz = GetTableSize();
				_table = new List< BATTLEICONRESOURCE >();
				_uidtable = new Dictionary< uint , int >();

				for ( int i = 0 ; i < GetSize() ; ++i )
				{
					BATTLEICONRESOURCE record = new BATTLEICONRESOURCE();

					stream.Seek( offset , SeekOrigin.Begin );
					record.AttachData( stream , this );
			
					_table.Add( record );
					// A repeated uid makes Dictionary.Add throw, so attach ends with that
					// exception instead of returning 0.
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

		// uid で検索
		public BATTLEICONRESOURCE this[ uint uid ]
		{
			get
			{
				try
				{
					// A missing uid, or an accessor that was never attached, raises an exception
					// here that is logged and turned into a default record; get_uid and
					// get_resourceUid have no such catch and throw instead.
					return _table[ _uidtable[ uid ] ];
				}
				catch ( Exception diverr )
				{
					Console.WriteLine( diverr );
					return new BATTLEICONRESOURCE();
				}
			}
		}

		/// <summary>
		/// uid 値を取得する
		/// </summary>
		/// @param[in] uid バトルアイコンリソース定義uid
		/// @return バトルアイコンリソース定義uid
		public uint get_uid( uint uid )
		{
			return _table[_uidtable[ uid ]].uid;
		}

		/// <summary>
		/// resourceUid 値を取得する
		/// </summary>
		/// @param[in] uid バトルアイコンリソース定義uid
		/// @return リソースuid (resource.json) 
		public uint get_resourceUid( uint uid )
		{
			return _table[_uidtable[ uid ]].resourceUid;
		}
	}
}
