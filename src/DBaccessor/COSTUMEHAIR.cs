/*
 * Reads a table of fixed-stride binary records from a byte array into COSTUMEHAIR structs and
 * indexes them by uid. attach lets _attach_header check the header first, then visits GetSize()
 * records, starting at GetTableDataOffset() and stepping by GetTableSize() bytes. Each record is
 * filled by AttachData and appended to _table, and _uidtable maps its uid to its list position.
 * Every lookup goes through _uidtable and then _table, so attach must succeed before any lookup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.IO;

namespace DBaccessor{
	[System.Serializable]
	public struct COSTUMEHAIR{
		[SerializeField]
		private uint _uid;
		[SerializeField]
		private uint _charaUid;
		[SerializeField]
		private uint _sortId;
		[SerializeField]
		[Tooltip("髪モデルの指定")]
		private uint _hairResource;
		[SerializeField]
		[Tooltip("会話用髪モデルの指定")]
		private uint _hairTalkResource;
		[SerializeField]
		[Tooltip("名前")]
		private uint _name;
		[SerializeField]
		[Tooltip("着せ替え画面に表示するアイコン用のテクスチャ指定")]
		private uint _iconResource;
		[SerializeField]
		[Tooltip("衣装専用のオーバーライドアニメータ設定")]
		private uint _overrideAnimatorController;
		[SerializeField]
		private uint _CostumeChangeAction;
		[SerializeField]
		[Tooltip("髪用アクセサリー設定用のロケータ")]
		private string _accessoriesLoc;
		[SerializeField]
		[Tooltip("髪用アクセサリー")]
		private uint _accessories;
		[SerializeField]
		[Tooltip("非表示設定（帽子など）")]
		private byte _hideObject;
		
		public uint uid{get{return _uid;} private set{_uid = value;}}
		public uint charaUid{get{return _charaUid;} private set{_charaUid = value;}}
		public uint sortId{get{return _sortId;} private set{_sortId = value;}}
		public uint hairResource{get{return _hairResource;} private set{_hairResource = value;}}
		public uint hairTalkResource{get{return _hairTalkResource;} private set{_hairTalkResource = value;}}
		public uint name{get{return _name;} private set{_name = value;}}
		public uint iconResource{get{return _iconResource;} private set{_iconResource = value;}}
		public uint overrideAnimatorController{get{return _overrideAnimatorController;} private set{_overrideAnimatorController = value;}}
		public uint CostumeChangeAction{get{return _CostumeChangeAction;} private set{_CostumeChangeAction = value;}}
		public string accessoriesLoc{get{return _accessoriesLoc;} private set{_accessoriesLoc = value;}}
		public uint accessories{get{return _accessories;} private set{_accessories = value;}}
		public byte hideObject{get{return _hideObject;} private set{_hideObject = value;}}
		
		public const int RECORD_SIZE = 0;
		
		/// <summary>
		/// Reads one record from the stream's current position, in little-endian order: nine uints
		/// (36 bytes), an int32 string reference resolved through the accessor (4), one uint (4),
		/// one byte and three skipped bytes, 48 bytes in all. The reader is not disposed, because
		/// disposing a BinaryReader also closes the underlying stream that attach reuses for later
		/// records.
		/// </summary>
		public void AttachData(Stream stream, AccessorBase<COSTUMEHAIR> accessor){
			BinaryReader br = new BinaryReader(stream);
			_uid = br.ReadUInt32();
			_charaUid = br.ReadUInt32();
			_sortId = br.ReadUInt32();
			_hairResource = br.ReadUInt32();
			_hairTalkResource = br.ReadUInt32();
			_name = br.ReadUInt32();
			_iconResource = br.ReadUInt32();
			_overrideAnimatorController = br.ReadUInt32();
			_CostumeChangeAction = br.ReadUInt32();
			// Only the int32 stored in the record is read here, and the accessor turns it into the
			// string.
			_accessoriesLoc = accessor.GetStringUTF8(br.ReadInt32());
			_accessories = br.ReadUInt32();
			_hideObject = br.ReadByte();
			// These three reads skip the bytes after hideObject, so the read ends 48 bytes after
			// the record start.
			br.ReadByte();
			br.ReadByte();
			br.ReadByte();
		}
	}
	
	[System.Serializable]
	public class CostumeHair_accessor : AccessorBase<COSTUMEHAIR>{
		
		Dictionary<uint, int> _uidtable;
		
		public CostumeHair_accessor(){}
		public CostumeHair_accessor(byte[] tableheader){
			attach(tableheader);
		}
		
		public override int attach(byte[] tableheader){
			// Any negative code from the header check is returned unchanged, and then no table is
			// built.
			int _open_error_code =  _attach_header(tableheader, "CostumeHair_accessor", 0);
			if(_open_error_code < 0){
				return _open_error_code;
			}
			using(MemoryStream m = new MemoryStream(tableheader)){
				int dataoffset_index = GetTableDataOffset();
				int tablesize = GetTableSize();
				_table = new List<COSTUMEHAIR>();
				_uidtable = new Dictionary<uint, int>();
				for(uint i=0;i<GetSize();i++){
					COSTUMEHAIR tempCOSTUMEHAIR = new COSTUMEHAIR();
					// The stream is seeked before every record, so the stride comes from tablesize
					// and not from the bytes AttachData consumed. With offset 64 and tablesize 48,
					// records start at 64, 112 and 160.
					m.Seek(dataoffset_index, SeekOrigin.Begin);
					tempCOSTUMEHAIR.AttachData(m, this);
					_table.Add(tempCOSTUMEHAIR);
					// Dictionary.Add throws on a repeated uid, and the exception leaves attach
					// with only the earlier records loaded.
					_uidtable.Add(tempCOSTUMEHAIR.uid, (int)i);
					dataoffset_index += tablesize;
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Yields uids in the dictionary's enumeration order, not in sortId order.
		/// </summary>
		public IEnumerator<uint> GetEnumerator(){
			foreach(var pair in _uidtable){
				yield return pair.Key;
			}
		}
		
		/// <summary>
		/// A missing uid throws KeyNotFoundException, and a table that was never attached throws
		/// NullReferenceException. Both are caught and logged, and the indexer returns a zeroed
		/// struct whose uid is 0 and whose accessoriesLoc is null.
		/// </summary>
		public COSTUMEHAIR this[uint uid] { 
			get {
				try{
					return _table[_uidtable[uid]];
				}catch(Exception e){
					Console.WriteLine(e);
					return new COSTUMEHAIR();
				}
			}
		}
		
		/// <summary>
		/// Unlike the indexer, the get_ accessors below catch nothing, so call this first to avoid
		/// KeyNotFoundException.
		/// </summary>
		public bool HasUIDRecord(uint uid){return _uidtable.ContainsKey(uid);}
		public uint get_charaUid(uint uid){ return _table[_uidtable[uid]].charaUid;}
		public uint get_sortId(uint uid){ return _table[_uidtable[uid]].sortId;}
		public uint get_uid(uint uid){ return _table[_uidtable[uid]].uid;}
		public uint get_hairResource(uint uid){ return _table[_uidtable[uid]].hairResource;}
		public uint get_hairTalkResource(uint uid){ return _table[_uidtable[uid]].hairTalkResource;}
		public uint get_name(uint uid){ return _table[_uidtable[uid]].name;}
		public uint get_iconResource(uint uid){ return _table[_uidtable[uid]].iconResource;}
		public uint get_overrideAnimatorController(uint uid){ return _table[_uidtable[uid]].overrideAnimatorController;}
		public uint get_CostumeChangeAction(uint uid){ return _table[_uidtable[uid]].CostumeChangeAction;}
		public byte get_hideObject(uint uid){ return _table[_uidtable[uid]].hideObject;}
		public string get_accessoriesLoc(uint uid){ return _table[_uidtable[uid]].accessoriesLoc;}
		public uint get_accessories(uint uid){ return _table[_uidtable[uid]].accessories;}
		
	}
	
}
