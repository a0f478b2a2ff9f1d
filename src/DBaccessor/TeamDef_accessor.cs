/*
 * Reads the team definition table, where each record is four 32-bit values: a name id and three
 * resource ids. attach checks the header through the base class, then seeks to each record, parses
 * it with TEAMDEF.AttachData and appends it to _table. Lookups go by list position only.
 */
using UnityEngine;
using System.IO;

using System.IO.Compression;

namespace DBaccessor
{
	/// <summary>
	/// type:2 TeamDef
	/// </summary>
	[System.Serializable]
	public struct TEAMDEF 
	{
				/// <summary>
				/// チーム名
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "チーム名" )]
		private uint 		 _name  ;
		
						/// <summary>
						/// チーム名
						/// </summary>
		public uint name 
		{
			get{ return _name; }
			private set{ _name = value; }
		}
			

				/// <summary>
				/// チームアイコンリソース
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "チームアイコンリソース" )]
		private uint 		 _iconResId  ;
		
						/// <summary>
						/// チームアイコンリソース
						/// </summary>
		public uint iconResId 
		{
			get{ return _iconResId; }
			private set{ _iconResId = value; }
		}
			

				/// <summary>
				/// メンバー選択画面での選択時校章（学校アイコン）リソース
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "メンバー選択画面での選択時校章（学校アイコン）リソース" )]
		private uint 		 _selectIconResId  ;
		
						/// <summary>
						/// メンバー選択画面での選択時校章（学校アイコン）リソース
						/// </summary>
		public uint selectIconResId 
		{
			get{ return _selectIconResId; }
			private set{ _selectIconResId = value; }
		}
			

				/// <summary>
				/// メンバー選択・詳細用の背景
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "メンバー選択・詳細用の背景" )]
		private uint 		 _backgroundResId  ;
		
						/// <summary>
						/// メンバー選択・詳細用の背景
						/// </summary>
		public uint backgroundResId 
		{
			get{ return _backgroundResId; }
			private set{ _backgroundResId = value; }
		}
			
		
		
		/// <summary>
		/// レコードサイズ
		/// </summary>
		public const int RECORD_SIZE = 0;
		
		// 内部データの解析
	  	public void AttachData( System.IO.Stream stream , AccessorBase<TEAMDEF> accessor )
		{
			// Reads 16 bytes with no padding; the reader stays undisposed so the shared
			// MemoryStream stays open for the next record.
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);
			this._name = bin.ReadUInt32();
			this._iconResId = bin.ReadUInt32();
			this._selectIconResId = bin.ReadUInt32();
			this._backgroundResId = bin.ReadUInt32();
		}

	}
	
	
	/// <summary>
	/// type:TeamDef
	/// </summary>
	[System.Serializable]
	public class TeamDef_accessor : AccessorBase<TEAMDEF>
	{
		// シリアライズしたデータとしてロードした時に実行する初期化
		public TeamDef_accessor()
		{
		}


		// 直にロードした時用の初期化　将来的には同じロード処理ひとまとめにしたい
		public TeamDef_accessor(byte [] tableheader)
		{
			// attach's result is dropped here; a caller that needs the header status should use
			// the parameterless constructor and call attach itself.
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
			int res = _attach_header(tableheader , "TeamDef_accessor" , 0);
			if(res < 0){
				return res;
			}
			

			// データの解析
			using(MemoryStream memory = new MemoryStream(tableheader))
			{
				// 読み込むデータ位置の初期化
				int dataofs  = GetTableDataOffset();
				// datasize is the stride between records: record n is read at GetTableDataOffset()
				// + n × datasize.
				int datasize = GetTableSize();
				
				// テーブルの容量を確保
				_table = new System.Collections.Generic.List<TEAMDEF>();
				
				for(int record=0;record< GetSize();record++){
					TEAMDEF	temp_header = new TEAMDEF();
					
					/// <summary>
					/// Each record is reached by an absolute seek, so if a record's fields take
					/// fewer bytes than the stride, the remaining bytes are never read.
					/// </summary>
					memory.Seek(dataofs,SeekOrigin.Begin);
					temp_header.AttachData(memory,this);
					
					// テーブル内容を追加
					_table.Add(temp_header);
					
					dataofs += datasize;
				}
				
			}

			// 0 means every record was read; failures come back earlier as the negative header
			// result.
			return 0;
		}

	    
	    /// <summary>
	    /// 本体
	    /// </summary>
	    /// <param name="id"></param>
	    public TEAMDEF this[int recordno]{
	        get {
	            try{
                    return this._table[recordno];
	            }
	            catch(System.Exception e){
	              // A bad index is printed and yields a TEAMDEF with all four ids 0.
	              System.Console.WriteLine(e);
	              return new TEAMDEF();                    
	            }
	            
	        }
	            
	    }
	    
		/// <summary>
		/// No fallback here: an out-of-range recordno throws ArgumentOutOfRangeException.
		/// </summary>
		public System.UInt32 get_name(int recordno){return this._table[recordno].name;}
		public System.UInt32 get_iconResId(int recordno){return this._table[recordno].iconResId;}
		public System.UInt32 get_selectIconResId(int recordno){return this._table[recordno].selectIconResId;}
		public System.UInt32 get_backgroundResId(int recordno){return this._table[recordno].backgroundResId;}
		
    } // end of class

} // end of namespace
