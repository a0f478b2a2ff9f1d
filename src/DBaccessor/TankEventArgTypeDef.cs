/*
 * Defines a record type holding only a uid, read as one little-endian uint, and an accessor that
 * parses a table of them into a list with a uid index. The constants name uid values in two
 * groups, 0 to 2 and 10 to 18. Lookup works as in the other accessors: on failure the indexer
 * returns a default record with uid 0, which equals Void, and get_uid throws for unknown uids.
 */
namespace DBaccessor
{
	using UnityEngine;
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;

	[System.Serializable]
	public struct TANKEVENTARGTYPEDEF
	{

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("ユニークID")]
		uint _uid;
		public uint uid { get{ return _uid;  } private set {_uid = value;} }
		public const uint Void = 0;
		public const uint Stage = 1;
		public const uint ActionCategory = 2;
		public const uint ActionCategory_Default = 10;
		public const uint ActionCategory_ActiveSkill = 11;
		public const uint ActionCategory_Extra = 12;
		public const uint ActionCategory_Penetrate = 13;
		public const uint ActionCategory_Sleep = 14;
		public const uint ActionCategory_Confusion = 15;
		public const uint ActionCategory_Front = 16;
		public const uint ActionCategory_Back = 17;
		public const uint ActionCategory_All = 18;

		public const int RECORD_SIZE = 0;
		public void AttachData( Stream stream, AccessorBase<TANKEVENTARGTYPEDEF> accessor )
		{
			BinaryReader bin = new BinaryReader(stream);

			_uid = bin.ReadUInt32();
		}

	}

	[System.Serializable]
	public class TankEventArgTypeDef_accessor : AccessorBase<TANKEVENTARGTYPEDEF>
	{

		/// <summary>
		/// Maps each uid to its position in _table. It stays null until attach gets past the header
		/// check.
		/// </summary>
		private Dictionary<uint,int> _uidtable;

		public TankEventArgTypeDef_accessor()
		{
		}

		public TankEventArgTypeDef_accessor(byte[] tableheader)
		{
			// The error code from attach is dropped here. If the header is rejected, the tables
			// stay null, so later lookups throw or, in the indexer, fall back to a default record.
			attach(tableheader);
		}

		public override int attach(byte[] tableheader)
		{
			int err = _attach_header(tableheader, "TankEventArgTypeDef_accessor", 0);
			if (0 > err)
			{
				return err;
			}

			using (MemoryStream ms = new MemoryStream(tableheader))
			{

				int offset = GetTableDataOffset();
				int tablesize = GetTableSize();

				_table = new List<TANKEVENTARGTYPEDEF>();
				_uidtable = new Dictionary<uint, int>();

				for (int i=0;i<GetSize();++i)
				{
					TANKEVENTARGTYPEDEF data = new TANKEVENTARGTYPEDEF();
					// Only 4 bytes are read per record, so the stride from GetTableSize, not the
					// read length, decides where the next record starts.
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

		public TANKEVENTARGTYPEDEF this[uint uid]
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
					return new TANKEVENTARGTYPEDEF();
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
