/*
 * Builds a uid-indexed lookup over BATTLETARGETPATTERN records read from a byte buffer. attach
 * checks the buffer with _attach_header and hands each record's bytes to
 * BATTLETARGETPATTERN.AttachData at a fixed stride, recording list positions in _uidtable. The
 * indexer and get_uid both resolve the uid through that dictionary.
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
	public class BattleTargetPattern_accessor  : AccessorBase<BATTLETARGETPATTERN>
	{
		// attach data
		private Dictionary<uint,int> _uidtable;

		public BattleTargetPattern_accessor()
		{
		}

		public BattleTargetPattern_accessor( byte[] tableheader )
		{
			attach( tableheader );
		}

		public override int attach( byte[] tableheader )
		{
			var ret = _attach_header( tableheader, "BattleTargetPattern_accessor", 0 );


			// A negative header result is returned as is, and any tables from an earlier attach
			// stay in place.
			if ( ret < 0 ) return ret;

			using(MemoryStream stream = new MemoryStream(tableheader))
			{
				var offset = GetTableDataOffset();
				var recordsize = GetTableSize();
                _table = new List<BATTLETARGETPATTERN>();
                _uidtable = new Dictionary<uint,int>();
				for(var i=0;	i<GetSize();	i++)
				{
					var record = new BATTLETARGETPATTERN();

					stream.Seek(offset,SeekOrigin.Begin);
					record.AttachData( stream, this );
					_table.Add(record);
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
		
		public BATTLETARGETPATTERN this[uint uid]
		{
			get
			{
				try
				{
					return _table[_uidtable[uid]];
				}
				catch ( Exception e )
				{
					// Unknown uids are logged and answered with a default-constructed record
					// rather than an exception.
					Console.WriteLine(e);
					return new BATTLETARGETPATTERN();
				}
			}
		}

		public bool HasUIDRecord( uint uid )
		{
			return _uidtable.ContainsKey( uid );
		}

		public uint get_uid( uint uid ) { return _table[_uidtable[uid]].uid;}

	}
}
