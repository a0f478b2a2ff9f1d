/*
 * Loads BOOKMARK records from a byte buffer and serves them by uid. Each record is a UInt32 uid,
 * two Int32 values turned into title and url by the accessor's GetStringUTF8, one
 * change_accesspoint byte, and three bytes that are read and dropped. attach reads the records at
 * a fixed stride into _table and _uidtable, and lookups go through _uidtable to _table.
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
	public struct BOOKMARK
	{
		[SerializeField]		private uint _uid;
		public uint uid { get { return _uid; } private set { _uid = value; } }

		[SerializeField]		[TooltipAttribute("タイトル")]	private string _title;
		public string title { get { return _title; } private set { _title = value; } }

		[SerializeField]		[TooltipAttribute("URL")]	private string _url;
		public string url { get { return _url; } private set { _url = value; } }

		[SerializeField]		[TooltipAttribute("wordpressで作成したページは1,それ以外は0")]	private byte _change_accesspoint;
		public byte change_accesspoint { get { return _change_accesspoint; } private set { _change_accesspoint = value; } }

		// constant
		public const uint CONTACT = 1;
		public const uint FAQ = 2;
		public const uint TERMS = 3;
		public const uint PRIVACY = 4;
		public const uint MAIL = 6;
			public const uint COPYRIGHT = 7;
			public const uint HELP = 9;
			public const uint NOTICE = 10;
			public const uint OPERATING_ENVIRONMENT = 11;

		// accessor
		public void AttachData( Stream stream, AccessorBase<BOOKMARK> accessor )
		{
			BinaryReader bin = new BinaryReader(stream);
			_uid		= bin.ReadUInt32();
			// title and url are resolved in that order, matching the field order in the record:
			// uid at bytes 0–3, title at 4–7 and url at 8–11.
			_title 	= accessor.GetStringUTF8( bin.ReadInt32() );
			_url 	= accessor.GetStringUTF8( bin.ReadInt32() );
			_change_accesspoint	= bin.ReadByte();
			// The three discarded bytes pad the record to 16 bytes after the one-byte
			// change_accesspoint at offset 12.
			bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
		}

		public const int RECORD_SIZE = 0;

	}

	[Serializable]
	public class BookMark_accessor : AccessorBase<BOOKMARK>
	{
		// attach data
		private Dictionary<uint,int> _uidtable;

		public BookMark_accessor()
		{
		}

		public BookMark_accessor( byte[] tableheader )
		{
			attach( tableheader );
		}

		public override int attach( byte[] tableheader )
		{
			var ret = _attach_header( tableheader, "BookMark_accessor", 0 );


			if ( ret < 0 ) return ret;

			using(MemoryStream stream = new MemoryStream(tableheader))
			{
				var offset = GetTableDataOffset();
				var recordsize = GetTableSize();
                _table = new List<BOOKMARK>();
                _uidtable = new Dictionary<uint,int>();
				for(var i=0;	i<GetSize();	i++)
				{
					var record = new BOOKMARK();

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
		
		public BOOKMARK this[uint uid]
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
					// The fallback record has null title and url, and change_accesspoint 0.
					return new BOOKMARK();
				}
			}
		}

		public bool HasUIDRecord( uint uid )
		{
			return _uidtable.ContainsKey( uid );
		}

		public uint get_uid( uint uid ) { return _table[_uidtable[uid]].uid;}
		public string get_title( uint uid ) { return _table[_uidtable[uid]].title;}
		/// <summary>
		/// These getters throw KeyNotFoundException for an unknown uid, so check HasUIDRecord first
		/// when the uid may be absent.
		/// </summary>
		public byte get_change_accesspoint( uint uid ) { return _table[_uidtable[uid]].change_accesspoint;}
		public string get_url( uint uid ) { return _table[_uidtable[uid]].url;}

	}
}
