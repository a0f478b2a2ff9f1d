/*
 * Reads tutorial friend team records, each with a name id, a tank id, six card entries and a tank
 * level, into a list addressed by record position. attach seeks to each record in turn.
 * TUTORIALFRIENDTEAM.AttachData wraps the stream in one BinaryReader, passes it to
 * TUTORIALFRIENDTEAM_CARD.AttachData for each of the six cards so they are read one after another,
 * then reads the level. The indexer returns whole records, and the get_ helpers return single
 * fields, including a card's id and level by index.
 */
using UnityEngine;
using System.IO;
using System.Runtime.InteropServices;

using System.IO.Compression;

namespace DBaccessor
{
	/// <summary>
	/// type:2 TutorialFriendTeam_card
	/// </summary>
	[System.Serializable]
	public struct TUTORIALFRIENDTEAM_CARD 
	{
		
		
				/// <summary>
				/// カードID
				/// </summary>
		[UnityEngine.SerializeField]
		public uint 		id ;

				/// <summary>
				/// カードのレベル
				/// </summary>
		[UnityEngine.SerializeField]
		public byte 		lv ;

		
		// 内部データの解析
	  	public void AttachData( System.IO.BinaryReader bin , AccessorBase<TUTORIALFRIENDTEAM> accessor )
		{
			// A card takes 8 bytes: the 4-byte id, the 1-byte level and three padding bytes
			// skipped below.
			this.id = bin.ReadUInt32();
			this.lv = bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
		}

	}


	/// <summary>
	/// type:2 TutorialFriendTeam
	/// </summary>
	[System.Serializable]
	public struct TUTORIALFRIENDTEAM 
	{
				/// <summary>
				/// チーム名
				/// </summary>
		[UnityEngine.SerializeField]
		private uint 		 _name ;
		
						/// <summary>
						/// チーム名
						/// </summary>
		public uint name
		{
			get{ return _name; }
			private set{ _name = value; }
		}
			

				/// <summary>
				/// 戦車
				/// </summary>
		[UnityEngine.SerializeField]
		private uint 		 _tank ;
		
						/// <summary>
						/// 戦車
						/// </summary>
		public uint tank
		{
			get{ return _tank; }
			private set{ _tank = value; }
		}
			

				/// <summary>
				/// カードリスト
				/// </summary>
		[MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst=  6)]
		[UnityEngine.SerializeField]
		private DBaccessor.TUTORIALFRIENDTEAM_CARD[]  	_card ;
		
						/// <summary>
						/// カードリスト
						/// </summary>
		public DBaccessor.TUTORIALFRIENDTEAM_CARD[] card
		{
			get{ return _card; }
			private set{ _card = value; }
		}
			

				/// <summary>
				/// 戦車のレベル
				/// </summary>
		[UnityEngine.SerializeField]
		private byte 		 _tankLv ;
		
						/// <summary>
						/// 戦車のレベル
						/// </summary>
		public byte tankLv
		{
			get{ return _tankLv; }
			private set{ _tankLv = value; }
		}
			

		/// <summary>
		/// Must stay equal to the literal 6 in AttachData; get_card_id and get_card_lv accept idx
		/// 0..5.
		/// </summary>
		public const int CARD_NUMBER = 6;
		
		public const int TutorialFriendTeam = 0;
		
		/// <summary>
		/// レコードサイズ
		/// </summary>
		public const int RECORD_SIZE = 0;
		
		// 内部データの解析
	  	public void AttachData( System.IO.Stream stream , AccessorBase<TUTORIALFRIENDTEAM> accessor )
		{
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);
			this._name = bin.ReadUInt32();
			this._tank = bin.ReadUInt32();
			// Record layout: 4 (name) + 4 (tank) + 6 × 8 (cards) + 1 (tankLv) + 3 padding = 60
			// bytes.
			this._card = new TUTORIALFRIENDTEAM_CARD[6];
			for (int x__ = 0; x__ < 6; x__++ ) {
				// AttachData is called on the array element itself, so it fills the stored card;
				// calling it on a copy of the struct would leave the array entry zeroed.
				this._card[x__].AttachData(bin,accessor);
			}
			// tankLv comes straight after the cards, so each card must consume exactly 8 bytes for
			// it to be read at offset 4 + 4 + 48 = 56.
			this._tankLv = bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
		}

	}
	
	
	/// <summary>
	/// type:TutorialFriendTeam
	/// </summary>
	[System.Serializable]
	public class TutorialFriendTeam_accessor : AccessorBase<TUTORIALFRIENDTEAM>
	{
		// シリアライズしたデータとしてロードした時に実行する初期化
		public TutorialFriendTeam_accessor()
		{
		}


		// 直にロードした時用の初期化　将来的には同じロード処理ひとまとめにしたい
		public TutorialFriendTeam_accessor(byte [] tableheader)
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
			int res = _attach_header(tableheader , "TutorialFriendTeam_accessor" , 0);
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
				_table = new System.Collections.Generic.List<TUTORIALFRIENDTEAM>();
				
				for(int record=0;record< GetSize();record++){
					TUTORIALFRIENDTEAM	temp_header = new TUTORIALFRIENDTEAM();
					
					memory.Seek(dataofs,SeekOrigin.Begin);
					temp_header.AttachData(memory,this);
					
					// テーブル内容を追加
					_table.Add(temp_header);
					
					/// <summary>
					/// The next record's offset comes from the header's stride, not from the 60
					/// bytes just consumed.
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
	    public TUTORIALFRIENDTEAM this[int recordno]{
	        get {
	            try{
                    return this._table[recordno];
	            }
	            catch(System.Exception e){
	              // A bad index is printed and answered with a TUTORIALFRIENDTEAM whose card array
	              // is null, so a caller that indexes card on it gets NullReferenceException.
	              System.Console.WriteLine(e);
	              return new TUTORIALFRIENDTEAM();                    
	            }
	            
	        }
	            
	    }
	    

		public System.UInt32 get_name(int recordno){return this._table[recordno].name;}
		public System.UInt32 get_tank(int recordno){return this._table[recordno].tank;}
		public byte get_tankLv(int recordno){return this._table[recordno].tankLv;}
		/// <summary>
		/// A bad recordno throws ArgumentOutOfRangeException, and an idx outside 0..5 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public System.UInt32 get_card_id(int recordno,int idx){return this._table[recordno].card[idx].id;}
		public byte get_card_lv(int recordno,int idx){return this._table[recordno].card[idx].lv;}
		
    } // end of class

} // end of namespace
