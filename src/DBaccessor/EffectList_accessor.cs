/*
 * Loads a table of EFFECTLIST records out of one byte buffer and indexes them by uid. attach first
 * validates the header through _attach_header, then reads each record from its own fixed-size slot
 * and keeps the uid-to-position map in _uidtable. All uid lookups go through that map into _table;
 * the indexer logs and returns a default record for an unknown uid, while the get_ accessors throw
 * instead.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DBaccessor{
	[Serializable]
	public class EffectList_accessor : AccessorBase<EFFECTLIST>{
		public EffectList_accessor(){
		}
		public EffectList_accessor( byte[] tableheader){
			attach (tableheader);
		}
		public uint[] GetUIDArray(){
			// The array follows the dictionary's key order, which is not guaranteed to match
			// record order.
			uint[] uids = new uint[ _uidtable.Keys.Count ];
			_uidtable.Keys.CopyTo (uids, 0);
			return uids;
		}
		public override int attach( byte[] tableheader){
			int result = _attach_header (tableheader, "EffectList_accessor", 0);
			if (result < 0) {
				return result;
			}
			using (MemoryStream stream = new MemoryStream (tableheader)) {
				int offset = GetTableDataOffset ();
				int recordSize = GetTableSize ();
				_table = new List<EFFECTLIST> ();
				_uidtable = new Dictionary<uint, int> ();
				for (int i = 0; i < GetSize (); ++i) {
					EFFECTLIST record = new EFFECTLIST ();
					// Record i starts at the data offset plus i times the record size, so the
					// stream is repositioned before every read.
					stream.Seek (offset, SeekOrigin.Begin);
					record.AttachData (stream, this);
					_table.Add (record);
					// Dictionary.Add throws on a repeated uid, so two records sharing a uid make
					// attach fail with an exception.
					_uidtable.Add (record.uid, i);
					offset += recordSize;
				}
			}
			return 0;
		}
		public IEnumerator<uint> GetEnumerator(){
			foreach (KeyValuePair<uint, int> pair in _uidtable) {
				yield return pair.Key;
			}
		}
		public EFFECTLIST this[ uint uid ]{
			get{
				try {
					return _table [_uidtable [uid]];
				} catch (Exception e) {
					Console.WriteLine (e);
					return default(EFFECTLIST);
				}
			}
		}
		public bool HasUIDRecord( uint uid){
			return _uidtable.ContainsKey (uid);
		}
		public EFFECTLIST GetData( int index){
			return _table [index];
		}
		public uint get_uid( uint uid){
			return _table [_uidtable [uid]].uid;
		}
		public uint get_resource( uint uid){
			return _table [_uidtable [uid]].resource;
		}
		public byte get_load_group( uint uid){
			return _table [_uidtable [uid]].load_group;
		}
		public byte get_loopFlag( uint uid){
			return _table [_uidtable [uid]].loopFlag;
		}

		private Dictionary<uint, int> _uidtable;
	}
}
