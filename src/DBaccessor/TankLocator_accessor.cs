/*
 * Loads a table of TANKLOCATOR records from a byte array and indexes them by uid. attach reads the
 * header through the base class, then parses each record and stores its list position under its
 * uid in _uidtable. The indexer, HasUIDRecord and the get_ helpers all go through that dictionary
 * to reach _table, so none of them can be used before a successful attach.
 */
using UnityEngine;
using System.IO;

using System.IO.Compression;

namespace DBaccessor
{
	/// <summary>
	/// type:TankLocator
	/// </summary>
	[System.Serializable]
	public class TankLocator_accessor : AccessorBase<TANKLOCATOR>
	{
		/// <summary>
		/// Maps each record's uid to its position in _table; the parameterless constructor does not
		/// create it, only attach does.
		/// </summary>
		private System.Collections.Generic.Dictionary<uint,int> _uidtable;

		// シリアライズしたデータとしてロードした時に実行する初期化
		public TankLocator_accessor()
		{
		}


		// 直にロードした時用の初期化　将来的には同じロード処理ひとまとめにしたい
		public TankLocator_accessor(byte [] tableheader)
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
			int res = _attach_header(tableheader , "TankLocator_accessor" , 0);
			// A negative header result is passed back unchanged, and neither _table nor _uidtable
			// is replaced.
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
				_table = new System.Collections.Generic.List<TANKLOCATOR>();
				
				// キーテーブルの作成
				_uidtable = new System.Collections.Generic.Dictionary<uint,int>();
				
				// If a uid appears twice, Dictionary.Add throws ArgumentException out of attach,
				// and the records before it are already in _table.
				for(int record=0;record< GetSize();record++){
					TANKLOCATOR	temp_header = new TANKLOCATOR();
					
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
			// Yields uids in dictionary order, which is not tied to record order; a public
			// GetEnumerator lets callers use foreach on the accessor.
			foreach(var pair in _uidtable)
			{
				yield return pair.Key;
			}
		}
		
	    /// <summary>
	    /// 本体
	    /// </summary>
	    /// <param name="id"></param>
	    public TANKLOCATOR this[uint uid]{
	        get {
	            try{
                    return this._table[this._uidtable[uid]];
	            }
	            catch(System.Exception e){
	              // An unknown uid raises KeyNotFoundException, which is printed and answered with
	              // a new TANKLOCATOR; call HasUIDRecord to tell a missing uid from a real record.
	              System.Console.WriteLine(e);
	              return new TANKLOCATOR();                    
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
	        return _uidtable.ContainsKey(uid);
	    }						
			
		/// <summary>
		/// These helpers have no fallback, so an unknown uid throws KeyNotFoundException; a
		/// successful get_uid returns its own argument, because the key is the record's uid.
		/// </summary>
		public System.UInt32 get_uid(uint uid){return this._table[this._uidtable[uid]].uid;}
		public string get_name(uint uid){return this._table[this._uidtable[uid]].name;}
		public byte get_isFollowGround(uint uid){return this._table[this._uidtable[uid]].isFollowGround;}

    } // end of class

} // end of namespace
