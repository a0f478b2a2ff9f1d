/*
 * Reads BATTLETARGETRULE records, each just a 4-byte uid, from a byte buffer and indexes them by
 * uid. attach validates the header, then walks GetSize() records at a fixed stride into _table and
 * _uidtable. The indexer, HasUIDRecord and get_uid read those two collections, so they depend on
 * attach having run.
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
	public struct BATTLETARGETRULE
	{
		// constant
		public const uint Nil = 0u;
		public const uint Myself = 1u;
		public const uint Target = 2u;
		public const uint OwnTeam = 3u;
		public const uint RivalTeam = 4u;
		public const uint All = 5u;
		public const uint Hit = 6u;
		public const uint RuleDisabled = 100u;
		public const uint ChooseOne = 101u;
		public const uint Alive = 102u;
		public const uint KnockOut = 103u;
		public const uint Forward = 104u;
		public const uint Back = 105u;
		public const uint Penetrate = 106u;
		public const uint HpLeast = 107u;
		public const uint HpGreatest = 108u;
		public const uint RarityLeast = 109u;
		public const uint RarityGreatest = 110u;
		public const uint MaxHpLeast = 111u;
		public const uint MaxHpGreatest = 112u;
		public const uint AttackLeast = 113u;
		public const uint AttackGreatest = 114u;
		public const uint DefenseLeast = 115u;
		public const uint DefenseGreatest = 116u;
		public const uint ReloadLeast = 117u;
		public const uint ReloadGreatest = 118u;
		public const uint Shuffle = 119u;
		public const uint HpRateLeast = 120u;
		public const uint HpRateGreatest = 121u;

		// ユニークID
		[SerializeField]		[TooltipAttribute("ユニークID")]	private uint _uid;
		public uint uid { get { return _uid; } private set { _uid = value; } }

		// accessor
		public void AttachData( Stream stream, AccessorBase<BATTLETARGETRULE> accessor )
		{
			// Only the first 4 bytes are read, as a little-endian UInt32. attach seeks to the next
			// record itself, so bytes past these are never consumed here.
			BinaryReader bin = new BinaryReader(stream);
			_uid		= bin.ReadUInt32();
		}

		public const int RECORD_SIZE = 0;

	}

	[Serializable]
	public class BattleTargetRule_accessor : AccessorBase<BATTLETARGETRULE>
	{
		// attach data
		private Dictionary<uint,int> _uidtable;

		public BattleTargetRule_accessor()
		{
		}

		public BattleTargetRule_accessor( byte[] tableheader )
		{
			attach( tableheader );
		}

		public override int attach( byte[] tableheader )
		{
			var ret = _attach_header( tableheader, "BattleTargetRule_accessor", 0 );


			if ( ret < 0 ) return ret;

			using(MemoryStream stream = new MemoryStream(tableheader))
			{
				var offset = GetTableDataOffset();
				var recordsize = GetTableSize();
                _table = new List<BATTLETARGETRULE>();
                _uidtable = new Dictionary<uint,int>();
				// GetSize() is re-evaluated on every pass. With a size of 0 the loop does not run,
				// and attach still returns 0 with empty tables.
				for(var i=0;	i<GetSize();	i++)
				{
					var record = new BATTLETARGETRULE();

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
			// Uids come out in Dictionary key order, which the library does not promise to match
			// table order.
			foreach ( var key in _uidtable.Keys ) yield return key;
		}
		
		public BATTLETARGETRULE this[uint uid]
		{
			get
			{
				try
				{
					return _table[_uidtable[uid]];
				}
				catch ( Exception e )
				{
					// A missing uid is logged here and a record with uid 0 is returned, which has
					// the same value as the Nil code.
					Console.WriteLine(e);
					return new BATTLETARGETRULE();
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
