/*
 * Loads the CHARATERCOMPATIBILITY table, where each record holds a uid and two single-byte
 * numbers, statrNo and EndNo, and serves them by uid. attach decodes each fixed-stride slot,
 * appends it to the list and records uid-to-position in _uidtable, which the indexer and get_
 * methods resolve through. This class has no HasUIDRecord, so the uid enumerator is the way to see
 * which keys exist.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
[System.Serializable]
public struct CHARATERCOMPATIBILITY
{
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("CharacterInfo テーブルの")]
	private uint	_uid;	/* キャラのUID( uid。) */
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("値2")]
	private byte	_statrNo;	/* 開始位置のインデックス値( 8bit。) */
	[UnityEngine.SerializeField]
	private byte	_EndNo;	/* 開始位置から数えた欲しい相性の数( 8bit。) */
	
	/// <summary>
	/// Equals uint.MaxValue, the largest value a uid field can hold.
	/// </summary>
	public const uint ラベル= 4294967295;
	public const int RECORD_SIZE = 0;
	public uint uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}
	public byte statrNo
	{
		get { return _statrNo; }
		private set { _statrNo = value; }
	}
	public byte EndNo
	{
		get { return _EndNo; }
		private set { _EndNo = value; }
	}
	
	/// <summary>
	/// Consumes 8 bytes: a 4-byte uid, the two single bytes (each 0 to 255) and 2 skipped bytes.
	/// </summary>
	public void AttachData(Stream stream,AccessorBase<CHARATERCOMPATIBILITY> accessor)
	{
		BinaryReader bin = new BinaryReader(stream);
		_uid = bin.ReadUInt32();
		_statrNo = bin.ReadByte();
		_EndNo = bin.ReadByte();
		bin.ReadByte();	// padding
		bin.ReadByte();	// padding
	}
}
[System.Serializable]
public class CharaterCompatibility_accessor : AccessorBase<CHARATERCOMPATIBILITY>
{
	private Dictionary<uint,int>	_uidtable;
	///**
	 //コンストラクタ
	 //*/
	public CharaterCompatibility_accessor()
	{
	}
	public CharaterCompatibility_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}
	public override int attach(byte[] tableheader)
	{
		int ret = _attach_header(tableheader,"CharaterCompatibility_accessor",0);
		if(ret < 0) return ret;
		using(MemoryStream ms = new MemoryStream(tableheader))
		{
			int offset = GetTableDataOffset();
			int size = GetTableSize();
			_table = new List<CHARATERCOMPATIBILITY>();	// リストの初期化
			_uidtable = new Dictionary<uint,int>();
			for(int i=0; i<GetSize(); i++)	// レコード数分のループ
			{
				CHARATERCOMPATIBILITY record = new CHARATERCOMPATIBILITY();
				// Seeking to the computed offset keeps every record aligned to the table stride
				// even if that stride exceeds the 8 bytes AttachData reads; with a data offset of
				// 16 and a stride of 8, records start at 16, 24 and 32.
				ms.Seek(offset,SeekOrigin.Begin);
				record.AttachData(ms,this);
				_table.Add(record);
				// A repeated uid makes Dictionary.Add throw, ending attach with only the earlier
				// records loaded.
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
	public CHARATERCOMPATIBILITY this[uint uid]
	{
		get
		{
			try
			{
				return _table[ _uidtable[uid] ];
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e);
				return new CHARATERCOMPATIBILITY();
			}
		}
	}
	///**
	 //@brief レコード( uid 指定) キャラのUID
	 //@param uid レコードキー武器uid
	 //@return	キャラのUID
	 //*/
	public uint get_uid(uint uid)
	{
		// Unlike the indexer, the get_ methods let KeyNotFoundException escape for an unknown uid.
		return _table[ _uidtable[uid] ].uid;
	}
	///**
	 //@brief レコード( uid 指定) 開始位置のインデックス値
	 //@param uid レコードキー武器uid
	 //@return	開始位置のインデックス値
	 //*/
	public byte get_statrNo(uint uid)
	{
		return _table[ _uidtable[uid] ].statrNo;
	}
	///**
	 //@brief レコード( uid 指定) 開始位置から数えた欲しい相性の数
	 //@param uid レコードキー武器uid
	 //@return	開始位置から数えた欲しい相性の数
	 //*/
	public byte get_EndNo(uint uid)
	{
		return _table[ _uidtable[uid] ].EndNo;
	}
}
}
