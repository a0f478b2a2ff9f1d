/*
 * Loads BOCOACCESSORY records, each a uid and an accessoryResource value, from a byte buffer and
 * serves them by uid. attach fills _table in file order and fills _uidtable with uid-to-index
 * pairs. Lookups resolve the index from _uidtable and read the field from _table.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using System.IO;

using System.Runtime.InteropServices;			// MarshalAs を使うために必要

using UnityEngine;

namespace DBaccessor
{
	[Serializable]
	public struct BOCOACCESSORY
	{
		// constant
		public const uint Nil = 0u;

		// ユニークID
		[SerializeField]		[TooltipAttribute("ユニークID")]	private uint _uid;
		public uint uid { get { return _uid; } private set { _uid = value; } }

		// accessoryResource
		[SerializeField]		[TooltipAttribute("荷物モデルリソース")]	private uint _accessoryResource;
		public uint accessoryResource { get { return _accessoryResource; } private set { _accessoryResource = value; } }

		// accessor
		public void AttachData( Stream stream, AccessorBase<BOCOACCESSORY> accessor )
		{
			BinaryReader bin = new BinaryReader(stream);
			_uid		= bin.ReadUInt32();
			// Both fields are little-endian UInt32, so the record's data occupies bytes 0–7 of its
			// slot.
			_accessoryResource = bin.ReadUInt32();
		}

		public const int RECORD_SIZE = 0;

	}

	[Serializable]
	public class BocoAccessory_accessor : AccessorBase<BOCOACCESSORY>
	{
		// attach data
		private Dictionary<uint,int> _uidtable;

		public BocoAccessory_accessor()
		{
		}

		public BocoAccessory_accessor( byte[] tableheader )
		{
			// Construction ignores attach's return code. Callers needing the header result should
			// use the parameterless constructor and call attach themselves.
			attach( tableheader );
		}

		public override int attach( byte[] tableheader )
		{
			var ret = _attach_header( tableheader, "BocoAccessory_accessor", 0 );


			if ( ret < 0 ) return ret;

			using(MemoryStream stream = new MemoryStream(tableheader))
			{
				var offset = GetTableDataOffset();
				var recordsize = GetTableSize();
                _table = new List<BOCOACCESSORY>();
                _uidtable = new Dictionary<uint,int>();
				for(var i=0;	i<GetSize();	i++)
				{
					var record = new BOCOACCESSORY();

					stream.Seek(offset,SeekOrigin.Begin);
					record.AttachData( stream, this );
					_table.Add(record);
					// Index i equals the record's position in _table, which is what every lookup
					// relies on.
					_uidtable.Add( record.uid, i );

					offset += recordsize;
				}
			}
			
			return 0;
		}

		public IEnumerator<uint> GetEnumerator()
		{
			foreach ( var key in _uidtable.Keys ) yield return key;
		}
		
		public BOCOACCESSORY this[uint uid]
		{
			get
			{
				try
				{
					return _table[_uidtable[uid]];
				}
				catch ( Exception e )
				{
					Console.WriteLine(e);
					return new BOCOACCESSORY();
				}
			}
		}

		public bool HasUIDRecord( uint uid )
		{
			return _uidtable.ContainsKey( uid );
		}

		public uint get_uid( uint uid ) { return _table[_uidtable[uid]].uid;}
		/// <summary>
		/// Returns the accessoryResource of the record mapped from uid, and throws
		/// KeyNotFoundException if that uid was never loaded.
		/// </summary>
		public uint get_accessoryResource( uint uid ) { return _table[_uidtable[uid]].accessoryResource;}

	}
}
