/*
 * Parses BATTLEWAVEPARAM records from a byte buffer and indexes them by uid. Each record is twelve
 * little-endian UInt32 values: uid, bgm, backGround, two scrollMode entries, five tanks entries
 * and two nextTo entries. attach reads them at a fixed stride into _table and _uidtable. The get_
 * methods pick a record by uid and, for the array fields, an element by index.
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
	public struct BATTLEWAVEPARAM
	{
		// ユニークID
		[SerializeField]		[TooltipAttribute("ユニークID")]	private uint _uid;
		public uint uid { get { return _uid; } private set { _uid = value; } }

		// bgm
		[SerializeField]		private uint _bgm;
		public uint bgm { get { return _bgm; } private set { _bgm = value; } }

		// backGround
		[SerializeField]		private uint _backGround;
		public uint backGround { get { return _backGround; } private set { _backGround = value; } }

		// scrollMode
		public const int SCROLLMODE_NUMBER = 2;
		[MarshalAs (UnmanagedType.ByValArray, SizeConst=SCROLLMODE_NUMBER)]
		[SerializeField]		private uint[] _scrollMode;
		public uint[] scrollMode { get { return _scrollMode; } private set { _scrollMode = value; } }

		// tanks
		public const int TANKS_NUMBER = 5;
		[MarshalAs (UnmanagedType.ByValArray, SizeConst=TANKS_NUMBER)]
		[SerializeField]		private uint[] _tanks;
		public uint[] tanks { get { return _tanks; } private set { _tanks = value; } }

		// nextTo
		public const int NEXTTO_NUMBER = 2;
		[MarshalAs (UnmanagedType.ByValArray, SizeConst=NEXTTO_NUMBER)]
		[SerializeField]		private uint[] _nextTo;
		public uint[] nextTo { get { return _nextTo; } private set { _nextTo = value; } }

		// accessor
		public void AttachData( Stream stream, AccessorBase<BATTLEWAVEPARAM> accessor )
		{
			BinaryReader bin = new BinaryReader(stream);
			_uid		= bin.ReadUInt32();
			_bgm		= bin.ReadUInt32();
			_backGround	= bin.ReadUInt32();
			// Fresh arrays are allocated per record. The literal counts 2, 5 and 2 match
			// SCROLLMODE_NUMBER, TANKS_NUMBER and NEXTTO_NUMBER and fix the layout: scrollMode at
			// bytes 12–19, tanks at 20–39 and nextTo at 40–47.
			_scrollMode = new uint[2];
			for ( var ccnt_scrollMode = 0; ccnt_scrollMode < 2; ccnt_scrollMode++)
			{
				_scrollMode[ccnt_scrollMode] = bin.ReadUInt32();
			}
			_tanks 		= new uint[5];
			for ( var ccnt_tanks = 0; ccnt_tanks < 5; ccnt_tanks++)
			{
				_tanks[ccnt_tanks] = bin.ReadUInt32();
			}
			_nextTo		= new uint[2];
			for ( var ccnt_nextTo = 0; ccnt_nextTo < 2; ccnt_nextTo++)
			{
				_nextTo[ccnt_nextTo] = bin.ReadUInt32();
			}
		}

		public const uint Nil = 0u;

		public const int RECORD_SIZE = 0;

	}

	[Serializable]
	public class BattleWaveParam_accessor : AccessorBase<BATTLEWAVEPARAM>
	{
		// attach data
		private Dictionary<uint,int> _uidtable;

		public BattleWaveParam_accessor()
		{
		}

		public BattleWaveParam_accessor( byte[] tableheader )
		{
			attach( tableheader );
		}

		public override int attach( byte[] tableheader )
		{
			var ret = _attach_header( tableheader, "BattleWaveParam_accessor", 0 );


			if ( ret < 0 ) return ret;

			using(MemoryStream stream = new MemoryStream(tableheader))
			{
				var offset = GetTableDataOffset();
				var recordsize = GetTableSize();
                _table = new List<BATTLEWAVEPARAM>();
                _uidtable = new Dictionary<uint,int>();
				for(var i=0;	i<GetSize();	i++)
				{
					var record = new BATTLEWAVEPARAM();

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
		
		/// <summary>
		/// The returned struct is a copy, but it shares its arrays with the stored record, so
		/// writing into scrollMode, tanks or nextTo of the result changes the table.
		/// </summary>
		public BATTLEWAVEPARAM this[uint uid]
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
					// The fallback record has null scrollMode, tanks and nextTo arrays, so
					// indexing into them throws NullReferenceException.
					return new BATTLEWAVEPARAM();
				}
			}
		}

		public bool HasUIDRecord( uint uid )
		{
			return _uidtable.ContainsKey( uid );
		}

		public uint get_uid( uint uid ) { return _table[_uidtable[uid]].uid;}
		public uint get_bgm( uint uid ) { return _table[_uidtable[uid]].bgm;}
		public uint get_backGround( uint uid ) { return _table[_uidtable[uid]].backGround;}
		/// <summary>
		/// idx must be 0 or 1 here, 0 to 4 for get_tanks and 0 or 1 for get_nextTo. Anything else
		/// throws IndexOutOfRangeException, and an unknown uid throws KeyNotFoundException.
		/// </summary>
		public uint get_scrollMode( uint uid, int idx ) { return _table[_uidtable[uid]].scrollMode[idx];}
		public uint get_tanks( uint uid, int idx ) { return _table[_uidtable[uid]].tanks[idx];}
		public uint get_nextTo( uint uid, int idx ) { return _table[_uidtable[uid]].nextTo[idx];}

	}
}
