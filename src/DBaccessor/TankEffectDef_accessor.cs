/*
 * Loads TANKEFFECTDEF records from a byte table into a list plus a uid-to-index dictionary, then
 * serves lookups by uid. attach must run, directly or through the byte-array constructor, before
 * any lookup. The indexer falls back to a default record for an unknown uid, while get_uid throws.
 */
namespace DBaccessor
{
	using UnityEngine;
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;

	[System.Serializable]
	public class TankEffectDef_accessor : AccessorBase<TANKEFFECTDEF>
	{

		private Dictionary<uint,int> _uidtable;

		public TankEffectDef_accessor()
		{
		}

		public TankEffectDef_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}

		public override int attach(byte[] tableheader)
		{
			int err = _attach_header(tableheader, "TankEffectDef_accessor", 0);
			if (0 > err)
			{
				return err;
			}

			using (MemoryStream ms = new MemoryStream(tableheader))
			{

				int offset = GetTableDataOffset();
				int tablesize = GetTableSize();

				_table = new List<TANKEFFECTDEF>();
				_uidtable = new Dictionary<uint, int>();

				for (int i=0;i<GetSize();++i)
				{
					TANKEFFECTDEF data = new TANKEFFECTDEF();
					// Seeking to each record's computed start keeps record i at the data offset
					// plus i times the stride, even if AttachData reads a different number of
					// bytes.
					ms.Seek(offset, SeekOrigin.Begin);
					data.AttachData(ms, this);

					_table.Add(data);

					_uidtable.Add(data.uid, i);

					offset += tablesize;
				}

			}

			return 0;				
		}


		public IEnumerator<uint> GetEnumerator()
		{
			foreach( KeyValuePair<uint,int> pair in _uidtable)
			{
				yield return pair.Key;
			}
		}

		public TANKEFFECTDEF this[uint uid]
		{
			get 
			{ 
				try
				{
					return _table[_uidtable[uid]];
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
					return new TANKEFFECTDEF();
				}
			}
				
		}

		public bool HasUIDRecord(uint uid)
		{
			return (_uidtable.ContainsKey(uid));
		}


		public uint get_uid(uint uid)
		{
			return _table[_uidtable[uid]].uid;
		}


	}

}
