/*
 * Loads tip records, each a pair of 32-bit ids for a title and a body message, into a list
 * addressed by position. attach validates the header through the base class and walks the records
 * at the stride the header supplies. Each TIPSINFO.AttachData reads its two fields from the start
 * of its record.
 */
using UnityEngine;
using System.IO;

using System.IO.Compression;

namespace DBaccessor
{
	/// <summary>
	/// type:2 TipsInfo
	/// </summary>
	[System.Serializable]
	public struct TIPSINFO 
	{
				/// <summary>
				/// タイトルメッセージ
				/// </summary>
		[UnityEngine.SerializeField]
		private uint 		 _title ;
		
						/// <summary>
						/// タイトルメッセージ
						/// </summary>
		public uint title
		{
			get{ return _title; }
			private set{ _title = value; }
		}
			

				/// <summary>
				/// 本文
				/// </summary>
		[UnityEngine.SerializeField]
		private uint 		 _message ;
		
						/// <summary>
						/// 本文
						/// </summary>
		public uint message
		{
			get{ return _message; }
			private set{ _message = value; }
		}
			
		
		
		/// <summary>
		/// レコードサイズ
		/// </summary>
		public const int RECORD_SIZE = 0;
		
		// 内部データの解析
	  	public void AttachData( System.IO.Stream stream , AccessorBase<TIPSINFO> accessor )
		{
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);
			// Title is the first 4 bytes and message the next 4, giving 8 bytes per record with no
			// padding.
			this._title = bin.ReadUInt32();
			this._message = bin.ReadUInt32();
		}

	}
	
	
	/// <summary>
	/// type:TipsInfo
	/// </summary>
	[System.Serializable]
	public class TipsInfo_accessor : AccessorBase<TIPSINFO>
	{
		// シリアライズしたデータとしてロードした時に実行する初期化
		public TipsInfo_accessor()
		{
		}


		// 直にロードした時用の初期化　将来的には同じロード処理ひとまとめにしたい
		public TipsInfo_accessor(byte [] tableheader)
		{
			attach(tableheader);
		}
		
		/// <summary>
		/// テーブルをアタッチする
		/// </summary>
		/// <returns>The attach.</returns>
		/// <param name="tableheader">Tableheader.</param>
		public override int attach(byte [] tableheader)
		{
			// ヘッダの解析
			int res = _attach_header(tableheader , "TipsInfo_accessor" , 0);
			// A negative result from the header parse is returned as is, and _table is not
			// rebuilt.
			if(res < 0){
				return res;
			}
			

			// データの解析
			using(MemoryStream memory = new MemoryStream(tableheader))
			{
				// 読み込むデータ位置の初期化
				int dataofs  = GetTableDataOffset();
				int datasize = GetTableSize();
				
				// テーブルの容量を確保
				_table = new System.Collections.Generic.List<TIPSINFO>();
				
				// The loop bound is GetSize(), so the list ends up with exactly that many entries,
				// in file order.
				for(int record=0;record< GetSize();record++){
					TIPSINFO	temp_header = new TIPSINFO();
					
					memory.Seek(dataofs,SeekOrigin.Begin);
					temp_header.AttachData(memory,this);
					
					// テーブル内容を追加
					_table.Add(temp_header);
					
					/// <summary>
					/// Moving on by datasize rather than by the 8 bytes read keeps each read at its
					/// record's start even if the stride includes extra bytes.
					/// </summary>
					dataofs += datasize;
				}
				
			}

			return 0;
		}

	    
	    /// <summary>
	    /// 本体
	    /// </summary>
	    /// <param name="id"></param>
	    public TIPSINFO this[int recordno]{
	        get {
	            try{
                    return this._table[recordno];
	            }
	            catch(System.Exception e){
	              // An index outside the list is printed and answered with a TIPSINFO whose title
	              // and message are both 0.
	              System.Console.WriteLine(e);
	              return new TIPSINFO();                    
	            }
	            
	        }
	            
	    }
	    
		/// <summary>
		/// These throw ArgumentOutOfRangeException for a bad recordno instead of using the
		/// indexer's fallback.
		/// </summary>
		public System.UInt32 get_title(int recordno){return this._table[recordno].title;}
		public System.UInt32 get_message(int recordno){return this._table[recordno].message;}
		
    } // end of class

} // end of namespace
