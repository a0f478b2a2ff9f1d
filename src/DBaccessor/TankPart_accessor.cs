/*
 * Parses the tank part table, in which each TANKPART holds a tank id, twelve TANKPART_PARTLIST
 * entries and a level. TankPart_accessor.attach checks the header, then seeks to each record and
 * calls TANKPART.AttachData. That method creates one BinaryReader and passes it to each entry, so
 * the entries are read one after another from the same position. Records are reached by list
 * position through the indexer and get_ helpers, or searched by tank id and level with Find.
 */
using UnityEngine;
using System.IO;
using System.Runtime.InteropServices;

using System.IO.Compression;

namespace DBaccessor
{
	/// <summary>
	/// type:2 TankPartList
	/// </summary>
	[System.Serializable]
	public struct TANKPART_PARTLIST 
	{
				/// <summary>
				/// 旧パーツ合計値
				/// </summary>
		[UnityEngine.SerializeField]
		public uint 		OldTotal ;

				/// <summary>
				/// 1-5:熟練　6-10:伝導 11-15:コーティング 16-20:耐久 21-25:オールマイティ
				/// </summary>
		[UnityEngine.SerializeField]
		public uint 		EnhancementMaterial1 ;

				/// <summary>
				/// 1-5:熟練　6-10:伝導 11-15:コーティング 16-20:耐久 21-25:オールマイティ
				/// </summary>
		[UnityEngine.SerializeField]
		public uint 		EnhancementMaterial2 ;

				/// <summary>
				/// 1-5:熟練　6-10:伝導 11-15:コーティング 16-20:耐久 21-25:オールマイティ
				/// </summary>
		[UnityEngine.SerializeField]
		public ushort 		EnhancementMaterialCount ;

				/// <summary>
				/// 1-5:熟練　6-10:伝導 11-15:コーティング 16-20:耐久 21-25:オールマイティ
				/// </summary>
		[UnityEngine.SerializeField]
		public ushort 		EnhancementRiseValue ;

				/// <summary>
				/// パーツ1
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "パーツ1" )]
		public byte 		RiseType ;
		
		// 内部データの解析
	  	public void AttachData( System.IO.BinaryReader bin , AccessorBase<TANKPART> accessor )
		{
			// Each entry takes 20 bytes: three 4-byte values, two 2-byte values, RiseType, and the
			// three bytes skipped below.
			this.OldTotal = bin.ReadUInt32();
			this.EnhancementMaterial1 = bin.ReadUInt32();
			this.EnhancementMaterial2 = bin.ReadUInt32();
			this.EnhancementMaterialCount = bin.ReadUInt16();
			this.EnhancementRiseValue = bin.ReadUInt16();
			this.RiseType = bin.ReadByte();
			// These three reads skip padding; without them every later entry and the level would
			// be read 3 bytes early.
			bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
		}

	}


	/// <summary>
	/// type:2 TankPart
	/// </summary>
	[System.Serializable]
	public struct TANKPART 
	{
				/// <summary>
				/// この装備表に指定された戦車のid
				/// </summary>
		[UnityEngine.SerializeField]
		private uint 		 _TankId ;
		
						/// <summary>
						/// この装備表に指定された戦車のid
						/// </summary>
		public uint TankId
		{
			get{ return _TankId; }
			private set{ _TankId = value; }
		}
			

				/// <summary>
				/// 装備リストの1つめはデフォルト装備であり、
				/// 例えば6つめの場合は、デフォルトを含んだ6つめになる
				/// </summary>
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=  12)]
		[UnityEngine.SerializeField]
		private DBaccessor.TANKPART_PARTLIST[]  	_PartList ;
		
						/// <summary>
						/// 装備リストの1つめはデフォルト装備であり、
						/// 例えば6つめの場合は、デフォルトを含んだ6つめになる
						/// </summary>
		public DBaccessor.TANKPART_PARTLIST[] PartList
		{
			get{ return _PartList; }
			private set{ _PartList = value; }
		}
			

				/// <summary>
				/// Lv.XXXと表示される数字
				/// これの数字が装備レベルを表示しない場合は0とする
				/// </summary>
		[UnityEngine.SerializeField]
		private ushort 		 _TankLevel ;
		
						/// <summary>
						/// Lv.XXXと表示される数字
						/// これの数字が装備レベルを表示しない場合は0とする
						/// </summary>
		public ushort TankLevel
		{
			get{ return _TankLevel; }
			private set{ _TankLevel = value; }
		}
			
		

		/// <summary>
		/// Must equal the literal 12 used in AttachData, so change both together.
		/// </summary>
		public const int PARTLIST_NUMBER = 12;
		
		/// <summary>
		/// レコードサイズ
		/// </summary>
		public const int RECORD_SIZE = 0;
		
		// 内部データの解析
	  	public void AttachData( System.IO.Stream stream , AccessorBase<TANKPART> accessor )
		{
			// The reader is left undisposed because disposing a BinaryReader closes the
			// MemoryStream it wraps, and the Seek for the next record in attach would then fail.
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);
			this._TankId = bin.ReadUInt32();
			// Whole record: 4 (TankId) + 12 × 20 (entries) + 2 (level) + 2 padding = 248 bytes.
			this._PartList = new TANKPART_PARTLIST[12];
			for (int x__ = 0; x__ < 12; x__++ ) {
				// AttachData is called on the array element itself, so it fills the stored struct;
				// calling it on a local copy would leave the entry at default values.
				this._PartList[x__].AttachData(bin,accessor);
			}
			this._TankLevel = bin.ReadUInt16();
			bin.ReadByte();
			bin.ReadByte();
		}

	}
	
	
	/// <summary>
	/// type:TankPart
	/// </summary>
	[System.Serializable]
	public class TankPart_accessor : AccessorBase<TANKPART>
	{
		// シリアライズしたデータとしてロードした時に実行する初期化
		public TankPart_accessor()
		{
		}


		// 直にロードした時用の初期化　将来的には同じロード処理ひとまとめにしたい
		public TankPart_accessor(byte [] tableheader)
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
			int res = _attach_header(tableheader , "TankPart_accessor" , 0);
			if(res < 0){
				return res;
			}
			

			// データの解析
			using(MemoryStream memory = new MemoryStream(tableheader))
			{
				// 読み込むデータ位置の初期化
				int dataofs  = GetTableDataOffset();
				// The next record starts datasize bytes after this one, whatever number of bytes
				// AttachData consumed.
				int datasize = GetTableSize();
				
				// テーブルの容量を確保
				_table = new System.Collections.Generic.List<TANKPART>();
				
				for(int record=0;record< GetSize();record++){
					TANKPART	temp_header = new TANKPART();
					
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
	    public TANKPART this[int recordno]{
	        get {
	            try{
                    // An index outside 0..Count-1 throws ArgumentOutOfRangeException, which is
                    // printed and turned into a default TANKPART whose PartList is null.
                    return this._table[recordno];
	            }
	            catch(System.Exception e){
	              System.Console.WriteLine(e);
	              return new TANKPART();                    
	            }
	            
	        }
	            
	    }
	    

		public System.UInt32 get_TankId(int recordno){return this._table[recordno].TankId;}
		public System.UInt16 get_TankLevel(int recordno){return this._table[recordno].TankLevel;}
		/// <summary>
		/// No fallback here: a bad recordno throws ArgumentOutOfRangeException, and an idx outside
		/// 0..11 throws IndexOutOfRangeException.
		/// </summary>
		public byte get_PartList_RiseType(int recordno,int idx){return this._table[recordno].PartList[idx].RiseType;}
		public System.UInt32 get_PartList_OldTotal(int recordno,int idx){return this._table[recordno].PartList[idx].OldTotal;}
		public System.UInt32 get_PartList_EnhancementMaterial1(int recordno,int idx){return this._table[recordno].PartList[idx].EnhancementMaterial1;}
		public System.UInt32 get_PartList_EnhancementMaterial2(int recordno,int idx){return this._table[recordno].PartList[idx].EnhancementMaterial2;}
		public System.UInt16 get_PartList_EnhancementMaterialCount(int recordno,int idx){return this._table[recordno].PartList[idx].EnhancementMaterialCount;}
		public System.UInt16 get_PartList_EnhancementRiseValue(int recordno,int idx){return this._table[recordno].PartList[idx].EnhancementRiseValue;}
		
	    /// <summary>
	    /// レコード検索
	    /// </summary>
	    /// <returns>The find.</returns>
	    /// <param name="index">Index.</param>
	    public TANKPART Find(					
					uint tank_uid,
					int level		
					)
		{
			// Returns the first record in table order that matches both keys, or default(TANKPART)
			// (TankId 0, PartList null) when none does. TankLevel is widened to int for the
			// comparison, so a negative level or one above 65535 never matches.
			return this._table.Find(			
				(x)=>{ return (x.TankId == tank_uid && x.TankLevel == level); }   // ←の==の左右の変数をDBから指定できます
			);
		}


    } // end of class

} // end of namespace
