/*
 * Loads the CLUBMARKINFO table, where each record holds a uid and an image uid, and looks up the
 * image for a given uid. attach seeks to each fixed-stride record, decodes two little-endian uint
 * values with AttachData, keeps the record in the list and maps its uid to its position in
 * _uidtable. All lookups resolve through that map, which exists only after attach has run.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
[System.Serializable]
public struct CLUBMARKINFO
{
	[UnityEngine.SerializeField]
	private uint	_uid;	/* クラブUID( uid。) */
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("称号画像")]
	private uint	_image;	/* 称号画像( uid。) */
	
	public const int RECORD_SIZE = 0;
	public uint uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}
	public uint image
	{
		get { return _image; }
		private set { _image = value; }
	}
	
	public void AttachData(Stream stream,AccessorBase<CLUBMARKINFO> accessor)
	{
		BinaryReader bin = new BinaryReader(stream);
		_uid = bin.ReadUInt32();
		_image = bin.ReadUInt32();
	}
}
[System.Serializable]
public class ClubMarkInfo_accessor : AccessorBase<CLUBMARKINFO>
{
	private Dictionary<uint,int>	_uidtable;
	///**
	 //コンストラクタ
	 //*/
	public ClubMarkInfo_accessor()
	{
	}
	public ClubMarkInfo_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}
	public override int attach(byte[] tableheader)
	{
		// A negative result leaves the list and _uidtable as they were and is returned to the
		// caller, and the byte-array constructor ignores it.
		int ret = _attach_header(tableheader,"ClubMarkInfo_accessor",0);
		if(ret < 0) return ret;
		using(MemoryStream ms = new MemoryStream(tableheader))
		{
			int offset = GetTableDataOffset();
			int size = GetTableSize();
			_table = new List<CLUBMARKINFO>();	// リストの初期化
			_uidtable = new Dictionary<uint,int>();
			for(int i=0; i<GetSize(); i++)	// レコード数分のループ
			{
				CLUBMARKINFO record = new CLUBMARKINFO();
				ms.Seek(offset,SeekOrigin.Begin);
				record.AttachData(ms,this);
				_table.Add(record);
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
	public CLUBMARKINFO this[uint uid]
	{
		get
		{
			try
			{
				// The catch turns an unknown uid into a logged message and a zeroed record whose
				// image is 0.
				return _table[ _uidtable[uid] ];
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e);
				return new CLUBMARKINFO();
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
	 //@brief レコード( uid 指定) クラブUID
	 //@param uid レコードキー武器uid
	 //@return	クラブUID
	 //*/
	public uint get_uid(uint uid)
	{
		return _table[ _uidtable[uid] ].uid;
	}
	///**
	 //@brief レコード( uid 指定) 称号画像
	 //@param uid レコードキー武器uid
	 //@return	称号画像
	 //*/
	public uint get_image(uint uid)
	{
		// Throws KeyNotFoundException for an unknown uid, so check with HasUIDRecord first when
		// the uid may be absent.
		return _table[ _uidtable[uid] ].image;
	}
}
}
