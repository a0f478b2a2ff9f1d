/*
 * Loads the tank upgrade table, where each record gives an upgrade material, a coin cost and a
 * tank level, into a list addressed by record position. attach validates the header, seeks to each
 * record at a fixed stride and lets TANKUPGRADE.AttachData read its fields. The indexer and the
 * get_ helpers read from the resulting list.
 */
using UnityEngine;
using System.IO;

using System.IO.Compression;

namespace DBaccessor
{
	/// <summary>
	/// type:2 TankUpgrade
	/// </summary>
	[System.Serializable]
	public struct TANKUPGRADE 
	{
				/// <summary>
				/// レベルアップ素材
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "レベルアップ素材" )]
		private uint 		 _UpgradeMaterial ;
		
						/// <summary>
						/// レベルアップ素材
						/// </summary>
		public uint UpgradeMaterial
		{
			get{ return _UpgradeMaterial; }
			private set{ _UpgradeMaterial = value; }
		}
			

				/// <summary>
				/// レベルアップ時の消費コイン
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "レベルアップ時の消費コイン" )]
		private uint 		 _UpgradeCoin ;
		
						/// <summary>
						/// レベルアップ時の消費コイン
						/// </summary>
		public uint UpgradeCoin
		{
			get{ return _UpgradeCoin; }
			private set{ _UpgradeCoin = value; }
		}
			

				/// <summary>
				/// レベル
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "レベル" )]
		private ushort 		 _TankLevel ;
		
						/// <summary>
						/// レベル
						/// </summary>
		public ushort TankLevel
		{
			get{ return _TankLevel; }
			private set{ _TankLevel = value; }
		}
			
		
		
		/// <summary>
		/// レコードサイズ
		/// </summary>
		public const int RECORD_SIZE = 0;
		
		// 内部データの解析
	  	public void AttachData( System.IO.Stream stream , AccessorBase<TANKUPGRADE> accessor )
		{
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);
			this._UpgradeMaterial = bin.ReadUInt32();
			this._UpgradeCoin = bin.ReadUInt32();
			// Record layout: 4 + 4 + 2 bytes of fields plus the 2 padding bytes skipped below, 12
			// bytes per record.
			this._TankLevel = bin.ReadUInt16();
			bin.ReadByte();
			bin.ReadByte();
		}

	}
	
	
	/// <summary>
	/// type:TankUpgrade
	/// </summary>
	[System.Serializable]
	public class TankUpgrade_accessor : AccessorBase<TANKUPGRADE>
	{
		// シリアライズしたデータとしてロードした時に実行する初期化
		public TankUpgrade_accessor()
		{
		}


		// 直にロードした時用の初期化　将来的には同じロード処理ひとまとめにしたい
		public TankUpgrade_accessor(byte [] tableheader)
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
			int res = _attach_header(tableheader , "TankUpgrade_accessor" , 0);
			// _table is not touched on this path, so a failed re-attach keeps whatever the
			// accessor held before.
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
				_table = new System.Collections.Generic.List<TANKUPGRADE>();
				
				// GetSize() is called again on every pass and gives the record count; a count of
				// zero leaves an empty table, and attach still returns 0.
				for(int record=0;record< GetSize();record++){
					TANKUPGRADE	temp_header = new TANKUPGRADE();
					
					memory.Seek(dataofs,SeekOrigin.Begin);
					temp_header.AttachData(memory,this);
					
					// テーブル内容を追加
					_table.Add(temp_header);
					
					/// <summary>
					/// Record n is read at GetTableDataOffset() + n × datasize; for example, record
					/// 2 starts two strides past the first.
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
	    public TANKUPGRADE this[int recordno]{
	        get {
	            try{
                    return this._table[recordno];
	            }
	            catch(System.Exception e){
	              // A bad record number is printed and answered with a TANKUPGRADE whose fields
	              // are all zero, which looks the same as a real record of zeros.
	              System.Console.WriteLine(e);
	              return new TANKUPGRADE();                    
	            }
	            
	        }
	            
	    }
	    
		/// <summary>
		/// These helpers have no try/catch, so a bad recordno throws ArgumentOutOfRangeException to
		/// the caller.
		/// </summary>
		public System.UInt16 get_TankLevel(int recordno){return this._table[recordno].TankLevel;}
		public System.UInt32 get_UpgradeMaterial(int recordno){return this._table[recordno].UpgradeMaterial;}
		public System.UInt32 get_UpgradeCoin(int recordno){return this._table[recordno].UpgradeCoin;}
		
    } // end of class

} // end of namespace
