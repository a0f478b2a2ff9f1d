/*
 * Loads the parameter kind table, whose records hold only a uid, and serves lookups by that uid.
 * ValueVariantDef_accessor.attach checks the header, seeks to each record, has
 * VALUEVARIANTDEF.AttachData read the 4-byte uid, then indexes the record by it.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor {
	/** 可変パラメータの種別 **/
	[System.Serializable]
	public struct VALUEVARIANTDEF{
		/** UID **/
		[Tooltip("変更不可")]
		[SerializeField]
		 private uint _uid;
		/** 不明 **/
		public const uint Nil = 0;
		/** パーセント指定 **/
		public const uint Percent = 1;
		public const int RECORD_SIZE = 0;
		/** UID **/
		public uint uid {
			get { return _uid; }
			private set{ _uid = value; }
		}

		/** 再帰的にデータ展開を行って構造体に入れる **/
		public void AttachData( Stream stream, AccessorBase<VALUEVARIANTDEF> accessor){
			BinaryReader bin = new BinaryReader(stream);
			// Reads only 4 bytes; attach's per-record seek skips any further bytes in the stride.
			_uid                       = bin.ReadUInt32();
		}
	}

	[System.Serializable]
	public class ValueVariantDef_accessor : AccessorBase<VALUEVARIANTDEF>{
		
		private Dictionary<uint, int> _uidtable;

		public ValueVariantDef_accessor() : base(){}
		public ValueVariantDef_accessor( byte[] tableheader ){ attach(tableheader); }
		public override int attach( byte[] tableheader ){
			int status = _attach_header( tableheader, "ValueVariantDef_accessor", 0 );
			if( status < 0 ) return status;

			using(MemoryStream stream = new MemoryStream(tableheader)){
				int offset = GetTableDataOffset();
				int diff = GetTableSize();
				_table = new List<VALUEVARIANTDEF>();
				_uidtable = new Dictionary<uint, int>();
				for(uint i=0; i<GetSize(); ++i){
					VALUEVARIANTDEF table;
					table = new VALUEVARIANTDEF();
					stream.Seek( offset, System.IO.SeekOrigin.Begin );
					table.AttachData(stream, this);
					_table.Add( table);
					// A repeated uid makes Dictionary.Add throw, ending the load partway.
					_uidtable.Add( table.uid, (int)i);
					offset += diff;
				}
			}
			return 0;
		}

		public IEnumerator<uint> GetEnumerator(){
			foreach( KeyValuePair<uint,int> kvp in _uidtable ){
				yield return kvp.Key;
			}
		}

		public VALUEVARIANTDEF this[uint uid] {
			get {
				try{
					return _table[ _uidtable[uid] ];
				} catch( Exception e ){
					Console.WriteLine(e);
				}
				// A missing uid is logged and gives a default struct whose uid is 0, the same
				// value as Nil.
				return new VALUEVARIANTDEF();
			}
		}

		public bool HasUIDRecord( uint uid ){
			return _uidtable.ContainsKey( uid );
		}


		public uint get_uid( uint uid ){
			// Throws KeyNotFoundException for an unknown uid, unlike the indexer.
			return _table[ _uidtable[uid] ].uid;
		} 

	}
}
