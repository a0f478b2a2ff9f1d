/*
 * Loads a table whose records carry only a uid and serves them by uid, using the same attach,
 * seek-per-record and uid-index scheme as AttributeType_accessor. AttachData reads a single 4-byte
 * uid. The stride between records comes from GetTableSize(), so any further bytes in a record are
 * skipped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor
{
	[Serializable]
	public struct BADSTATUSEFFECTDEF
	{
		[SerializeField][Tooltip("ユニークID")]
		private uint _uid;


		/// <summary>
		/// The named uids run 0 to 10. Burn shares 0 with the default uid, so by uid alone the
		/// indexer's fallback record on a miss looks like a Burn record.
		/// </summary>
		public const uint Burn = 0;
		public const uint OilLeak = 1;
		public const uint Faint = 2;
		public const uint Hurt = 3;
		public const uint Breakdown = 4;
		public const uint Jam = 5;
		public const uint NoGuard = 6;
		public const uint Poor_Visibility = 7;
		public const uint Short = 8;
		public const uint Sleep = 9;
		public const uint Confusion = 10;

		public const int RECORD_SIZE = 0;

		public uint uid
		{
			get { return this._uid; }
			private set { this._uid = value; }
		}

		public void AttachData(Stream stream, AccessorBase<BADSTATUSEFFECTDEF> accessor)
		{
			BinaryReader r = new BinaryReader(stream);

			_uid = r.ReadUInt32();
		}
	}

	[Serializable]
	public class BadStatusEffectDef_accessor : AccessorBase<BADSTATUSEFFECTDEF>
	{
		private Dictionary<uint, int> _uidtable;

		public BadStatusEffectDef_accessor() { }
		public BadStatusEffectDef_accessor(byte[] tableheader) { attach(tableheader); }
		/// <summary>
		/// Record i starts at GetTableDataOffset() + i * GetTableSize(). A repeated uid makes
		/// Dictionary.Add throw, leaving _table and _uidtable partly filled.
		/// </summary>
		public override int attach(byte[] tableheader)
		{
			int offset = _attach_header(tableheader, "BadStatusEffectDef_accessor", 0);
			if (offset < 0) return offset;

			using (MemoryStream stream = new MemoryStream(tableheader))
			{
				int work = (int)GetTableDataOffset();
				int recordsize = (int)GetTableSize();
				_table = new List<BADSTATUSEFFECTDEF>();
				_uidtable = new Dictionary<uint, int>();
				for (uint idx = 0, size = GetSize(); idx < size; ++idx)
				{
					BADSTATUSEFFECTDEF data = new BADSTATUSEFFECTDEF();
					stream.Seek(work, SeekOrigin.Begin);
					data.AttachData(stream, this);
					_table.Add(data);
					_uidtable.Add(data.uid, (int)idx);
					work += recordsize;
				}
			}

			return 0;
		}

		public IEnumerator<uint> GetEnumerator()
		{
			foreach (var pair in _uidtable)
			{
				yield return pair.Key;
			}
		}

		public BADSTATUSEFFECTDEF this[uint uid]
		{
			get
			{
				try
				{
					return _table[_uidtable[uid]];
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					BADSTATUSEFFECTDEF data = new BADSTATUSEFFECTDEF();
					return data;
				}
			}
		}

		public bool HasUIDRecord(uint uid)
		{
			return _uidtable.ContainsKey(uid);
		}

		public uint get_uid(uint uid)
		{
			return this._table[this._uidtable[uid]].uid;
		}

	}
}
