/*
 * Reads the CHARACTERROW table, which pairs a uid with a one-byte index, from a byte image and
 * looks records up by uid. attach seeks to each record in turn, lets CHARACTERROW.AttachData
 * decode it, stores it in the list and maps its uid to its list position in _uidtable. Every
 * lookup goes through that map, so attach must run first, since _uidtable is only created there.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
[System.Serializable]
public struct CHARACTERROW
{
	[UnityEngine.SerializeField]
	private uint	_uid;	/* キャラのUID( uid。) */
	[UnityEngine.SerializeField]
	private byte	_index;	/* CharTableのインデックス値( 8bit。) */
	
	public const int RECORD_SIZE = 0;
	public uint uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}
	public byte index
	{
		get { return _index; }
		private set { _index = value; }
	}
	
	/// <summary>
	/// Consumes 8 bytes: a little-endian 4-byte uid, the 1-byte index (0 to 255) and 3 skipped
	/// bytes.
	/// </summary>
	public void AttachData(Stream stream,AccessorBase<CHARACTERROW> accessor)
	{
		BinaryReader bin = new BinaryReader(stream);
		_uid = bin.ReadUInt32();
		_index = bin.ReadByte();
		bin.ReadByte();	// padding
		bin.ReadByte();	// padding
		bin.ReadByte();	// padding
	}
}
[System.Serializable]
public class CharacterRow_accessor : AccessorBase<CHARACTERROW>
{
	private Dictionary<uint,int>	_uidtable;
	///**
	 //コンストラクタ
	 //*/
	public CharacterRow_accessor()
	{
	}
	public CharacterRow_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}
	public override int attach(byte[] tableheader)
	{
		int ret = _attach_header(tableheader,"CharacterRow_accessor",0);
		if(ret < 0) return ret;
		using(MemoryStream ms = new MemoryStream(tableheader))
		{
			int offset = GetTableDataOffset();
			int size = GetTableSize();
			_table = new List<CHARACTERROW>();	// リストの初期化
			_uidtable = new Dictionary<uint,int>();
			for(int i=0; i<GetSize(); i++)	// レコード数分のループ
			{
				CHARACTERROW record = new CHARACTERROW();
				ms.Seek(offset,SeekOrigin.Begin);
				record.AttachData(ms,this);
				_table.Add(record);
				// Dictionary.Add throws on a repeated uid, so a duplicate uid in the data stops
				// loading part-way, with only the earlier records stored.
				_uidtable.Add(record.uid,i);
				offset += size;	// 次レコードへのオフセット
			}
		}
		return 0;
	}
	public IEnumerator<uint> GetEnumerator()
	{
		foreach(var elem in _uidtable)
		{
			yield return elem.Key;
		}
	}
	public CHARACTERROW this[uint uid]
	{
		get
		{
			try
			{
				// A uid missing from _uidtable, or a null _uidtable before attach, lands in the
				// catch, which logs the exception and returns a zeroed CHARACTERROW.
				return _table[ _uidtable[uid] ];
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e);
				return new CHARACTERROW();
			}
		}
	}
	///**
	/// @brief 有効な uid かどうか調べる
	 //@param uid 武器uid
	 //@return	有効な uid なら 1 を返す
	 //*/
	public bool HasUIDRecord(uint uid)
	{
		return _uidtable.ContainsKey(uid);
	}
	///**
	 //@brief レコード( uid 指定) キャラのUID
	 //@param uid レコードキー武器uid
	 //@return	キャラのUID
	 //*/
	public uint get_uid(uint uid)
	{
		return _table[ _uidtable[uid] ].uid;
	}
	///**
	 //@brief レコード( uid 指定) CharTableのインデックス値
	 //@param uid レコードキー武器uid
	 //@return	CharTableのインデックス値
	 //*/
	public byte get_index(uint uid)
	{
		return _table[ _uidtable[uid] ].index;
	}
}
}
