/*
 * Loads a table in which each record is a single 32-bit resource id, and serves the records by
 * position. attach parses the header, then reads each record at a fixed stride into _table, which
 * the indexer and get_resId read from.
 */
using UnityEngine;
using System.IO;

using System.IO.Compression;

namespace DBaccessor
{
	/// <summary>
	/// type:TIPSFULLSCREEN
	/// </summary>
	[System.Serializable]
	public struct TIPSFULLSCREEN 
	{
				/// <summary>
				/// リソースId
				/// </summary>
		[UnityEngine.SerializeField]
		private uint 		 _resId ;
		
						/// <summary>
						/// リソースId
						/// </summary>
		public uint resId
		{
			get{ return _resId; }
			private set{ _resId = value; }
		}
			
		
		
		/// <summary>
		/// レコードサイズ
		/// </summary>
		public const int RECORD_SIZE = 0;
		
		// 内部データの解析
	  	public void AttachData( System.IO.Stream stream , AccessorBase<TIPSFULLSCREEN> accessor )
		{
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);
			// The whole record is this one value, read little-endian as BinaryReader always does.
			this._resId = bin.ReadUInt32();
		}

	}
	
	
	/// <summary>
	/// type:TipsFullScreen
	/// </summary>
	[System.Serializable]
	public class TipsFullScreen_accessor : AccessorBase<TIPSFULLSCREEN>
	{
		// シリアライズしたデータとしてロードした時に実行する初期化
		public TipsFullScreen_accessor()
		{
		}


		// 直にロードした時用の初期化　将来的には同じロード処理ひとまとめにしたい
		public TipsFullScreen_accessor(byte [] tableheader)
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
			int res = _attach_header(tableheader , "TipsFullScreen_accessor" , 0);
			// On a negative header result the previous _table is left in place.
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
				_table = new System.Collections.Generic.List<TIPSFULLSCREEN>();
				
				// When GetSize() returns 0 the loop is skipped, _table ends up empty, and attach
				// still returns 0.
				for(int record=0;record< GetSize();record++){
					TIPSFULLSCREEN	temp_header = new TIPSFULLSCREEN();
					
					/// <summary>
					/// Seeking for every record means the next record's position depends only on
					/// dataofs, not on the 4 bytes just read.
					/// </summary>
					memory.Seek(dataofs,SeekOrigin.Begin);
					temp_header.AttachData(memory,this);
					
					// テーブル内容を追加
					_table.Add(temp_header);
					
					dataofs += datasize;
				}
				
			}

			return 0;
		}

	    
	    /// <summary>
	    /// 本体
	    /// </summary>
	    /// <param name="id"></param>
	    public TIPSFULLSCREEN this[int recordno]{
	        get {
	            try{
                    return this._table[recordno];
	            }
	            catch(System.Exception e){
	              // Exceptions from a bad index are printed and replaced by a TIPSFULLSCREEN with
	              // resId 0.
	              System.Console.WriteLine(e);
	              return new TIPSFULLSCREEN();                    
	            }
	            
	        }
	            
	    }
	    
		/// <summary>
		/// Throws ArgumentOutOfRangeException for a bad recordno instead of falling back.
		/// </summary>
		public System.UInt32 get_resId(int recordno){return this._table[recordno].resId;}
		
    } // end of class

} // end of namespace
