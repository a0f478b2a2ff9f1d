/*
 * Parses BATTLEWAVEPARAMOPTION records, a uid followed by one float argument, from a byte buffer.
 * It keeps them in _table, with _uidtable mapping each uid to its position. attach must run and
 * succeed before lookups. The indexer swallows lookup errors, while the get_ methods let them
 * propagate.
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
	public struct BATTLEWAVEPARAMOPTION
	{
		// constant
		public const uint Nil = 0u;

		// ユニークID
		[SerializeField]		[TooltipAttribute("ユニークID")]	private uint _uid;
		public uint uid { get { return _uid; } private set { _uid = value; } }

		// float_arg0
		[SerializeField]		[TooltipAttribute("引数【浮動小数】")]	private float _float_arg0;
		public float float_arg0 { get { return _float_arg0; } private set { _float_arg0 = value; } }

		// accessor
		public void AttachData( Stream stream, AccessorBase<BATTLEWAVEPARAMOPTION> accessor )
		{
			BinaryReader bin = new BinaryReader(stream);
			_uid		= bin.ReadUInt32();
			// ReadSingle takes the next 4 bytes as a little-endian IEEE 754 float, so a record
			// spans 8 bytes: uid at 0 and float at 4.
			_float_arg0	= bin.ReadSingle();
		}

		public const int RECORD_SIZE = 0;

	}

	[Serializable]
	public class BattleWaveParamOption_accessor : AccessorBase<BATTLEWAVEPARAMOPTION>
	{
		// attach data
		private Dictionary<uint,int> _uidtable;

		public BattleWaveParamOption_accessor()
		{
		}

		public BattleWaveParamOption_accessor( byte[] tableheader )
		{
			attach( tableheader );
		}

		public override int attach( byte[] tableheader )
		{
			var ret = _attach_header( tableheader, "BattleWaveParamOption_accessor", 0 );


			if ( ret < 0 ) return ret;

			using(MemoryStream stream = new MemoryStream(tableheader))
			{
				var offset = GetTableDataOffset();
				var recordsize = GetTableSize();
                _table = new List<BATTLEWAVEPARAMOPTION>();
                _uidtable = new Dictionary<uint,int>();
				for(var i=0;	i<GetSize();	i++)
				{
					var record = new BATTLEWAVEPARAMOPTION();

					stream.Seek(offset,SeekOrigin.Begin);
					record.AttachData( stream, this );
					_table.Add(record);
					_uidtable.Add( record.uid, i );

					// Offsets advance by the stride from GetTableSize(). With data at 64 and a
					// stride of 8, record 2 starts at 80.
					offset += recordsize;
				}
			}
			
			return 0;
		}

		public IEnumerator<uint> GetEnumerator()
		{
			foreach ( var key in _uidtable.Keys ) yield return key;
		}
		
		public BATTLEWAVEPARAMOPTION this[uint uid]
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
					// The fallback record has float_arg0 equal to 0.0f.
					return new BATTLEWAVEPARAMOPTION();
				}
			}
		}

		public bool HasUIDRecord( uint uid )
		{
			return _uidtable.ContainsKey( uid );
		}

		public uint get_uid( uint uid ) { return _table[_uidtable[uid]].uid;}
		/// <summary>
		/// Throws KeyNotFoundException for an unknown uid, so guard with HasUIDRecord when absence
		/// is possible.
		/// </summary>
		public float get_float_arg0( uint uid ) { return _table[_uidtable[uid]].float_arg0;}

	}
}
