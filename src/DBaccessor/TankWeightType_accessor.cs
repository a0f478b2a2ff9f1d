using UnityEngine;
using System.IO;

using System.IO.Compression;

namespace DBaccessor
{
	/// <summary>
	/// type:2 TankWeightType
	/// </summary>
	[System.Serializable]
	public struct TANKWEIGHTTYPE 
	{
		
				/// <summary>
				///豆戦車
				/// </summary>
		public const int  Tankette = 0;
				/// <summary>
				///軽戦車
				/// </summary>
		public const int  Light = 1;
				/// <summary>
				///中戦車
				/// </summary>
		public const int  Medium = 2;
				/// <summary>
				///重戦車
				/// </summary>
		public const int  Heavy = 3;

				/// <summary>
				/// 戦車の属性名
				/// </summary>
		[UnityEngine.SerializeField]
		private uint 		 _name ;
		
						/// <summary>
						/// 戦車の属性名
						/// </summary>
		public uint name
		{
			// Set only from the table. The Tankette to Heavy constants above are values 0 to 3 and
			// are not read from the data.
			get{ return _name; }
			private set{ _name = value; }
		}
			
		
		
		/// <summary>
		/// レコードサイズ
		/// </summary>
		public const int RECORD_SIZE = 0;
		
		// 内部データの解析
	  	public void AttachData( System.IO.Stream stream , AccessorBase<TANKWEIGHTTYPE> accessor )
		{
			// One 4-byte field per record. The stride still comes from GetTableSize(), so any
			// extra bytes are skipped by the seek.
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);
			this._name = bin.ReadUInt32();
		}

	}
	
	
	/// <summary>
	/// type:TankWeightType
	/// </summary>
	[System.Serializable]
	public class TankWeightType_accessor : AccessorBase<TANKWEIGHTTYPE>
	{
		// シリアライズしたデータとしてロードした時に実行する初期化
		public TankWeightType_accessor()
		{
		}


		// 直にロードした時用の初期化　将来的には同じロード処理ひとまとめにしたい
		public TankWeightType_accessor(byte [] tableheader)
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
			int res = _attach_header(tableheader , "TankWeightType_accessor" , 0);
			// The header result is checked before the stream is opened, so a failed header reads
			// no records.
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
				_table = new System.Collections.Generic.List<TANKWEIGHTTYPE>();
				
				// GetSize() is called on every pass, and the loop runs that many records starting
				// from GetTableDataOffset().
				for(int record=0;record< GetSize();record++){
					TANKWEIGHTTYPE	temp_header = new TANKWEIGHTTYPE();
					
					memory.Seek(dataofs,SeekOrigin.Begin);
					temp_header.AttachData(memory,this);
					
					// テーブル内容を追加
					_table.Add(temp_header);
					
					/// <summary>
					/// The offset only ever moves forward by a fixed stride, so records are read in
					/// file order.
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
	    public TANKWEIGHTTYPE this[int recordno]{
	        get {
	            try{
                    // The record number is the list position, which is the order in the file.
                    return this._table[recordno];
	            }
	            catch(System.Exception e){
	              System.Console.WriteLine(e);
	              // The fallback has name 0, so callers cannot tell a bad index from a real record
	              // whose name is 0.
	              return new TANKWEIGHTTYPE();                    
	            }
	            
	        }
	            
	    }
	    
		/// <summary>
		/// Throws on an out-of-range recordno, where the indexer would not.
		/// </summary>
		public System.UInt32 get_name(int recordno){return this._table[recordno].name;}
		
    } // end of class

} // end of namespace
