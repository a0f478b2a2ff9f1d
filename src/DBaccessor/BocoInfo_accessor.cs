/*
 * Parses BOCOINFO records from a byte buffer and indexes them by uid. Each record holds two UInt32
 * values followed by an Int32 that the owning accessor's GetStringUTF8 turns into
 * backPackLocatorName, which is why AttachData receives the accessor. attach must succeed before
 * any lookup. The indexer returns a default record for unknown uids, while the get_ methods throw.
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
	public struct BOCOINFO
	{
		// constant
		public const uint Nil = 0u;

		// ユニークID
		[SerializeField]		[TooltipAttribute("ユニークID")]	private uint _uid;
		public uint uid { get { return _uid; } private set { _uid = value; } }

		// bodyResource
		[SerializeField]		[TooltipAttribute("体モデルリソース")]	private uint _bodyResource;
		public uint bodyResource { get { return _bodyResource; } private set { _bodyResource = value; } }

		// backPackLocatorName
		[SerializeField]		[TooltipAttribute("バックパック(かご)ロケータ名")]	private string _backPackLocatorName;
		public string backPackLocatorName { get { return _backPackLocatorName; } private set { _backPackLocatorName = value; } }

		// accessor
		public void AttachData( Stream stream, AccessorBase<BOCOINFO> accessor )
		{
			BinaryReader bin = new BinaryReader(stream);
			_uid		= bin.ReadUInt32();
			_bodyResource = bin.ReadUInt32();
			// The text is not stored inline. The record carries only an Int32 at bytes 8–11, and
			// the string comes from GetStringUTF8 on the accessor passed in by attach.
			_backPackLocatorName = accessor.GetStringUTF8( bin.ReadInt32() );
		}

		public const int RECORD_SIZE = 0;

	}

	[Serializable]
	public class BocoInfo_accessor : AccessorBase<BOCOINFO>
	{
		// attach data
		private Dictionary<uint,int> _uidtable;

		public BocoInfo_accessor()
		{
		}

		public BocoInfo_accessor( byte[] tableheader )
		{
			attach( tableheader );
		}

		public override int attach( byte[] tableheader )
		{
			var ret = _attach_header( tableheader, "BocoInfo_accessor", 0 );


			if ( ret < 0 ) return ret;

			using(MemoryStream stream = new MemoryStream(tableheader))
			{
				var offset = GetTableDataOffset();
				var recordsize = GetTableSize();
                _table = new List<BOCOINFO>();
                _uidtable = new Dictionary<uint,int>();
				// Records are appended in table order, so _table[i] is the i-th record and
				// _uidtable[uid] gives back that i.
				for(var i=0;	i<GetSize();	i++)
				{
					var record = new BOCOINFO();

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
		
		public BOCOINFO this[uint uid]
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
					// On this fallback path backPackLocatorName is null, not an empty string.
					return new BOCOINFO();
				}
			}
		}

		public bool HasUIDRecord( uint uid )
		{
			return _uidtable.ContainsKey( uid );
		}

		public uint get_uid( uint uid ) { return _table[_uidtable[uid]].uid;}
		public uint get_bodyResource( uint uid ) { return _table[_uidtable[uid]].bodyResource;}
		/// <summary>
		/// Unlike the indexer, an unknown uid here throws KeyNotFoundException.
		/// </summary>
		public string get_backPackLocatorName( uint uid ) { return _table[_uidtable[uid]].backPackLocatorName;}

	}
}
