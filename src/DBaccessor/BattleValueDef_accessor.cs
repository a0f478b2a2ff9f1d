/*
 * Loads BATTLEVALUEDEF records, each holding only a uid, from a byte buffer and serves them by uid
 * through a list plus a uid-to-index dictionary built in attach.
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
	public struct BATTLEVALUEDEF
	{
		// ユニークID
		[SerializeField]		[TooltipAttribute("変更不可")]	private uint _uid;
		public uint uid { get { return _uid; } private set { _uid = value; } }

		public const uint Immediate = 0u;
		public const uint Percent = 1u;

		// accessor
		public void AttachData( Stream stream, AccessorBase<BATTLEVALUEDEF> accessor )
		{
			// Reads a single little-endian UInt32 uid. attach positions the stream before each
			// call, so this never has to skip trailing bytes.
			BinaryReader bin = new BinaryReader(stream);
			_uid		= bin.ReadUInt32();
		}

		public const int RECORD_SIZE = 0;

	}

	[Serializable]
	public class BattleValueDef_accessor : AccessorBase<BATTLEVALUEDEF>
	{
		// attach data
		private Dictionary<uint,int> _uidtable;

		public BattleValueDef_accessor()
		{
		}

		public BattleValueDef_accessor( byte[] tableheader )
		{
			attach( tableheader );
		}

		public override int attach( byte[] tableheader )
		{
			var ret = _attach_header( tableheader, "BattleValueDef_accessor", 0 );


			if ( ret < 0 ) return ret;

			using(MemoryStream stream = new MemoryStream(tableheader))
			{
				var offset = GetTableDataOffset();
				var recordsize = GetTableSize();
                // attach replaces both collections with fresh instances, so calling it again
                // discards every previously loaded record.
                _table = new List<BATTLEVALUEDEF>();
                _uidtable = new Dictionary<uint,int>();
				for(var i=0;	i<GetSize();	i++)
				{
					var record = new BATTLEVALUEDEF();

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
		
		public BATTLEVALUEDEF this[uint uid]
		{
			get
			{
				try
				{
					return _table[_uidtable[uid]];
				}
				catch ( Exception e )
				{
					// Any exception in the lookup, such as KeyNotFoundException for an unknown
					// uid, is written to the console, and a zeroed record is returned.
					Console.WriteLine(e);
					return new BATTLEVALUEDEF();
				}
			}
		}

		public bool HasUIDRecord( uint uid )
		{
			return _uidtable.ContainsKey( uid );
		}

		/// <summary>
		/// Unlike the indexer, this throws KeyNotFoundException when the uid is absent.
		/// </summary>
		public uint get_uid( uint uid ) { return _table[_uidtable[uid]].uid;}

	}
}
