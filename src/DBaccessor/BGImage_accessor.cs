/*
 * Parses BGIMAGE records out of a byte buffer and serves them by uid. attach validates the buffer
 * with _attach_header. It then reads GetSize() records spaced GetTableSize() bytes apart, starting
 * at GetTableDataOffset(), filling _table and mapping each uid to its list index in _uidtable. All
 * lookups pass through _uidtable and then _table, so attach must succeed first.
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
	public struct BGIMAGE
	{
		// constant

		public const uint NONE = 	0;
		public const uint KEEP =	1;

		public const uint SchoolBuilding = 10000;
		public const uint GarageFront = 10001;
		public const uint Cafe = 10002;
		public const uint ShoppingMall = 10003;
		public const uint TouristOffice = 10004;
		public const uint MihoRoom = 10005;
		public const uint Garage = 10006;
		public const uint Black = 10007;
		public const uint PvPTop = 10008;
		public const uint PvPDeckSelect = 10009;

		[SerializeField]		private uint _uid;
		public uint uid { get { return _uid; } private set { _uid = value; } }

        // resId
        [SerializeField]		[TooltipAttribute("リソース")]	private uint _resId;
        public uint resId { get { return _resId; } private set { _resId = value; } }

		// accessor
		public void AttachData( Stream stream, AccessorBase<BGIMAGE> accessor )
		{
			// The reader is left undisposed because disposing a BinaryReader closes its stream,
			// and attach reuses that stream for the next record. Each record takes 8 bytes: two
			// little-endian UInt32 values.
			BinaryReader bin = new BinaryReader(stream);
			_uid		= bin.ReadUInt32();
            _resId 		= bin.ReadUInt32();
		}

		public const int RECORD_SIZE = 0;

	}

	[Serializable]
	public class BGImage_accessor : AccessorBase<BGIMAGE>
	{
		// attach data
		private Dictionary<uint,int> _uidtable;

		public BGImage_accessor()
		{
		}

		public BGImage_accessor( byte[] tableheader )
		{
			attach( tableheader );
		}

		public override int attach( byte[] tableheader )
		{
			var ret = _attach_header( tableheader, "BGImage_accessor", 0 );


			if ( ret < 0 ) return ret;

			using(MemoryStream stream = new MemoryStream(tableheader))
			{
				var offset = GetTableDataOffset();
				var recordsize = GetTableSize();
                _table = new List<BGIMAGE>();
                _uidtable = new Dictionary<uint,int>();
				for(var i=0;	i<GetSize();	i++)
				{
					var record = new BGIMAGE();

					// Seeking per record realigns the stream, so each record reads correctly even
					// if AttachData consumes fewer bytes than the stride.
					stream.Seek(offset,SeekOrigin.Begin);
					record.AttachData( stream, this );
					_table.Add(record);
					// Dictionary.Add throws ArgumentException on a repeated uid, which stops
					// attach partway.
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
		
		public BGIMAGE this[uint uid]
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
					// An unknown uid lands here and returns a record with uid and resId both 0,
					// whereas get_resId throws KeyNotFoundException instead.
					return new BGIMAGE();
				}
			}
		}

		public bool HasUIDRecord( uint uid )
		{
			return _uidtable.ContainsKey( uid );
		}

		public uint get_uid( uint uid ) { return _table[_uidtable[uid]].uid;}
        public uint get_resId( uint uid ) { return _table[_uidtable[uid]].resId; }

    }
}
