	/*
	 *	This is an auto-generated code.
	 */

	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	namespace DBaccessor
	{

		/// <summary>
		/// Turns one binary table into ITEMTYPEDEF records held in the base class's _table list,
		/// and builds a uid index next to it so a record can be found by uid or by load position.
		/// </summary>
		[Serializable]
		public class ItemTypeDef_accessor : AccessorBase<ITEMTYPEDEF>
		{
			/// <summary>
			/// Maps each record's uid to its position in _table. Every attach call that gets past
			/// the header check builds it from scratch.
			/// </summary>
			private Dictionary<uint, int> _uidtable;

			/// Constructor
			public ItemTypeDef_accessor()
			{
			}
			public ItemTypeDef_accessor(Byte[] tableheader)
			{
				// The status from attach is dropped here. If the header is rejected with a
				// negative value, _uidtable stays null and a later HasUIDRecord or get_ call
				// throws.
				attach(tableheader);
			}

			/// for upper class: テーブルデータをベースクラスが保持できる形式に変換して格納する。
			override public int attach(Byte[] tableheader)
			{
				int ret = _attach_header(tableheader, "ItemTypeDef_accessor", 0);
				if (ret < 0) return ret;

				using (MemoryStream ms = new MemoryStream(tableheader)) {
					int table_size_bytes = GetTableDataOffset();
					int record_size_bytes = GetTableSize();
					_table = new List<ITEMTYPEDEF>();
					_uidtable = new Dictionary<uint, int>();
					for (int r=0; r<GetSize(); r++) {
						ITEMTYPEDEF data = new ITEMTYPEDEF();
						// Each record is read from its own start, the data offset plus r times the
						// stride from GetTableSize(), so a record reader that consumes fewer bytes
						// than the stride cannot shift later records. For example, with offset 64
						// and stride 12, records begin at 64, 76 and 88.
						ms.Seek(table_size_bytes, SeekOrigin.Begin);
						data.AttachData(ms, this);
						_table.Add(data);
						// Dictionary.Add throws ArgumentException on a repeated uid. That ends
						// attach with _table holding only the records read before the duplicate.
						_uidtable.Add(data.uid, r);
						table_size_bytes += record_size_bytes;
					}
				}
				return 0;
			}

			/// Some things useful...
			public IEnumerator<uint> GetEnumerator()
			{
				foreach (System.Collections.Generic.KeyValuePair<uint, int> ent in _uidtable) {
					yield return ent.Key;
				}
			}
			public ITEMTYPEDEF this[uint uid]
			{
				get {
					try {
						int __index = _uidtable[uid];
						return	_table[__index];
					} catch (System.Exception e) {
						Console.WriteLine(e);
						return default(ITEMTYPEDEF);
					}
				}
			}

			public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }
			/// <summary>
			/// Looks up by load position, not by uid, and throws for a position outside the list.
			/// </summary>
			public ITEMTYPEDEF GetData(int index) { return _table[index]; }
			public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
			public byte get_PresentCategory(uint uid) { return _table[_uidtable[uid]].PresentCategory; }
			public byte get_ItemListUI(uint uid) { return _table[_uidtable[uid]].ItemListUI; }

		} /* end of accessor class */

	} // end of namespace DBaccessor
