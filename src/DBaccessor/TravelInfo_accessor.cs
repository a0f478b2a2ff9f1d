/*
 * Loads the travel table. Each TRAVELINFO record holds six 32-bit ids followed by four five-entry
 * arrays: three of 32-bit values and one of 16-bit values. attach reads every record at a fixed
 * stride and, as it goes, maps each record's uid to its list position in _uidtable. The indexer,
 * HasUIDRecord and the get_ helpers look records up by uid through that dictionary, while GetData
 * takes a list position, so the two kinds of key must not be mixed.
 */
using UnityEngine;
using System.IO;
using System.Runtime.InteropServices;

using System.IO.Compression;

namespace DBaccessor
{
	/// <summary>
	/// type:TravelInfo
	/// </summary>
	[System.Serializable]
	public struct TRAVELINFO 
	{
		[UnityEngine.SerializeField]
		private uint 		 _uid ;
		
		public uint uid
		{
			get{ return _uid; }
			private set{ _uid = value; }
		}
			

				/// <summary>
				/// リスト表示画像
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "リスト表示画像" )]
		private uint 		 _listImage ;
		
						/// <summary>
						/// リスト表示画像
						/// </summary>
		public uint listImage
		{
			get{ return _listImage; }
			private set{ _listImage = value; }
		}
			

				/// <summary>
				/// 選択リスト表示画像
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "選択リスト表示画像" )]
		private uint 		 _selectListImage ;
		
						/// <summary>
						/// 選択リスト表示画像
						/// </summary>
		public uint selectListImage
		{
			get{ return _selectListImage; }
			private set{ _selectListImage = value; }
		}
			

				/// <summary>
				/// リザルト表示画像
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "リザルト表示画像" )]
		private uint 		 _resultImage ;
		
						/// <summary>
						/// リザルト表示画像
						/// </summary>
		public uint resultImage
		{
			get{ return _resultImage; }
			private set{ _resultImage = value; }
		}
			

				/// <summary>
				/// お出かけ先名
				/// </summary>
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "お出かけ先名" )]
		private uint 		 _name ;
		
						/// <summary>
						/// お出かけ先名
						/// </summary>
		public uint name
		{
			get{ return _name; }
			private set{ _name = value; }
		}
			

		[UnityEngine.SerializeField]
		private uint 		 _lottery ;
		
		public uint lottery
		{
			get{ return _lottery; }
			private set{ _lottery = value; }
		}
			

				/// <summary>
				/// 偵察時時間（分単位）　指定幅
				/// </summary>
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=  5)]
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "偵察時時間（分単位）　指定幅" )]
		private uint[] 	_elapseTime ; 
		
						/// <summary>
						/// 偵察時時間（分単位）　指定幅
						/// </summary>
		public uint[] elapseTime
		{
			// TRAVELINFO is a struct holding array references, so a copy returned by the indexer
			// or GetData shares these arrays with _table; writing into them changes the stored
			// record.
			get{ return _elapseTime; }
			private set{ _elapseTime = value; }
		}
			

		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=  5)]
		[UnityEngine.SerializeField]
		private uint[] 	_lotterys ; 
		
		public uint[] lotterys
		{
			get{ return _lotterys; }
			private set{ _lotterys = value; }
		}
			

				/// <summary>
				/// 獲得コイン　時間ごと
				/// </summary>
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=  5)]
		[UnityEngine.SerializeField]
		[UnityEngine.Tooltip( "獲得コイン時間ごと" )]
		private uint[] 	_coins ; 
		
						/// <summary>
						/// 獲得コイン　時間ごと
						/// </summary>
		public uint[] coins
		{
			get{ return _coins; }
			private set{ _coins = value; }
		}
			

		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=  5)]
		[UnityEngine.SerializeField]
		private ushort[] 	_girlpowers ; 
		
		public ushort[] girlpowers
		{
			get{ return _girlpowers; }
			private set{ _girlpowers = value; }
		}
			
		

		
		/// <summary>
		/// These counts must match the literal 5 in each AttachData loop; getters with an idx
		/// argument accept 0..4.
		/// </summary>
		public const int ELAPSETIME_NUMBER = 5;
		public const int LOTTERYS_NUMBER = 5;
		public const int COINS_NUMBER = 5;
		public const int GIRLPOWERS_NUMBER = 5;
		
		/// <summary>
		/// レコードサイズ
		/// </summary>
		public const int RECORD_SIZE = 0;
		
		// 内部データの解析
	  	public void AttachData( System.IO.Stream stream , AccessorBase<TRAVELINFO> accessor )
		{
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);
			this._uid = bin.ReadUInt32();
			this._listImage = bin.ReadUInt32();
			this._selectListImage = bin.ReadUInt32();
			this._resultImage = bin.ReadUInt32();
			this._name = bin.ReadUInt32();
			this._lottery = bin.ReadUInt32();
			// The six single fields read so far take 24 bytes.
			this._elapseTime = new uint[5];
			for (int x__ = 0; x__ < 5; x__++ ) {
				this._elapseTime[x__] = bin.ReadUInt32();
			}
			this._lotterys = new uint[5];
			for (int x__ = 0; x__ < 5; x__++ ) {
				this._lotterys[x__] = bin.ReadUInt32();
			}
			this._coins = new uint[5];
			for (int x__ = 0; x__ < 5; x__++ ) {
				this._coins[x__] = bin.ReadUInt32();
			}
			// After three arrays of five 4-byte values (60 bytes) come five 2-byte values (10
			// bytes); with the padding below, a record is 24 + 60 + 10 + 2 = 96 bytes.
			this._girlpowers = new ushort[5];
			for (int x__ = 0; x__ < 5; x__++ ) {
				this._girlpowers[x__] = bin.ReadUInt16();
			}
			// Two padding bytes round the 94 bytes of fields up to a multiple of 4.
			bin.ReadByte();
			bin.ReadByte();
		}

	}
	
	
	/// <summary>
	/// type:TravelInfo
	/// </summary>
	[System.Serializable]
	public class TravelInfo_accessor : AccessorBase<TRAVELINFO>
	{
		/// <summary>
		/// Holds uid → list position; the parameterless constructor does not create it, only attach
		/// does.
		/// </summary>
		private System.Collections.Generic.Dictionary<uint,int> _uidtable;

		// シリアライズしたデータとしてロードした時に実行する初期化
		public TravelInfo_accessor()
		{
		}


		// 直にロードした時用の初期化　将来的には同じロード処理ひとまとめにしたい
		public TravelInfo_accessor(byte [] tableheader)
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
			int res = _attach_header(tableheader , "TravelInfo_accessor" , 0);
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
				_table = new System.Collections.Generic.List<TRAVELINFO>();
				
				// キーテーブルの作成
				_uidtable = new System.Collections.Generic.Dictionary<uint,int>();
				
				// A duplicate uid makes Dictionary.Add throw ArgumentException out of attach, and
				// the records before it are already in _table.
				for(int record=0;record< GetSize();record++){
					TRAVELINFO	temp_header = new TRAVELINFO();
					
					memory.Seek(dataofs,SeekOrigin.Begin);
					temp_header.AttachData(memory,this);
					
					// テーブル内容を追加
					_table.Add(temp_header);
					// ユニークIDを登録
					_uidtable.Add(temp_header.@uid,record);
					
					dataofs += datasize;
				}
				
			}

			return 0;
		}

	    
		public System.Collections.Generic.IEnumerator<uint> GetEnumerator()
		{
			// Enumerates uids in dictionary order, which is not guaranteed to follow record order;
			// the public GetEnumerator lets the accessor be used in foreach.
			foreach(var pair in _uidtable)
			{
				yield return pair.Key;
			}
		}
		
	    /// <summary>
	    /// 本体
	    /// </summary>
	    /// <param name="id"></param>
	    public TRAVELINFO this[uint uid]{
	        get {
	            try{
                    return this._table[this._uidtable[uid]];
	            }
	            catch(System.Exception e){
	              // A uid missing from _uidtable is printed and answered with a TRAVELINFO whose
	              // ids are 0 and whose arrays are null, so indexing elapseTime on the result
	              // throws NullReferenceException.
	              System.Console.WriteLine(e);
	              return new TRAVELINFO();                    
	            }
	            
	        }
	            
	    }
	    
	    /// <summary>
	    /// IDのレコードが存在するか調べる
	    /// </summary>
	    /// <returns> good/bad </returns>
	    /// <param name="id">Identifier.</param>
	    public bool HasUIDRecord(uint uid)
	    {
	        // Checks the dictionary only, so it returns false for every uid before attach has run
	        // successfully.
	        return _uidtable.ContainsKey(uid);
	    }										
	    
	    /// <summary>
	    /// Takes a list position, not a uid: GetData(0) is the first record read, whatever its uid,
	    /// and an out-of-range position throws ArgumentOutOfRangeException.
	    /// </summary>
	    public TRAVELINFO GetData(int index){return this._table[index];}
	    
		public System.UInt32 get_uid(uint uid){return this._table[this._uidtable[uid]].uid;}
		public System.UInt32 get_listImage(uint uid){return this._table[this._uidtable[uid]].listImage;}
		public System.UInt32 get_selectListImage(uint uid){return this._table[this._uidtable[uid]].selectListImage;}
		public System.UInt32 get_resultImage(uint uid){return this._table[this._uidtable[uid]].resultImage;}
		public System.UInt32 get_name(uint uid){return this._table[this._uidtable[uid]].name;}
		public System.UInt32 get_lottery(uint uid){return this._table[this._uidtable[uid]].lottery;}
		/// <summary>
		/// No fallback in these helpers: an unknown uid throws KeyNotFoundException, and an idx
		/// outside 0..4 throws IndexOutOfRangeException.
		/// </summary>
		public System.UInt32 get_elapseTime(uint uid,int idx){return this._table[this._uidtable[uid]].elapseTime[idx];}
		public System.UInt16 get_girlpowers(uint uid,int idx){return this._table[this._uidtable[uid]].girlpowers[idx];}
		public System.UInt32 get_lotterys(uint uid,int idx){return this._table[this._uidtable[uid]].lotterys[idx];}
		public System.UInt32 get_coins(uint uid,int idx){return this._table[this._uidtable[uid]].coins[idx];}
		
    } // end of class

} // end of namespace
