/*
 * Loads the CLUBAPPROVALTYPE table, whose records carry only a uid, and answers whether a uid
 * exists and where it sits. attach reads one record per stride into the list and fills _uidtable
 * from uid to list position. HasUIDRecord, the indexer and get_uid all go through that map, so
 * attach has to succeed first.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
[System.Serializable]
public struct CLUBAPPROVALTYPE
{
	[UnityEngine.SerializeField]
	private uint	_uid;	/* 申請方式uid。( uid。) */
	
	/// <summary>
	/// ApprovalAuto and ApprovalPermission are the fixed uid values 0 and 1, which callers can test
	/// with HasUIDRecord; whether they are present depends on the loaded data.
	/// </summary>
	public const uint ApprovalAuto = 0;
	public const uint ApprovalPermission = 1;
	public const int RECORD_SIZE = 0;
	public uint uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}
	
	public void AttachData(Stream stream,AccessorBase<CLUBAPPROVALTYPE> accessor)
	{
		BinaryReader bin = new BinaryReader(stream);
		_uid = bin.ReadUInt32();
	}
}
[System.Serializable]
public class ClubApprovalType_accessor : AccessorBase<CLUBAPPROVALTYPE>
{
	private Dictionary<uint,int>	_uidtable;
	///**
	 //コンストラクタ
	 //*/
	public ClubApprovalType_accessor()
	{
	}
	public ClubApprovalType_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}
	public override int attach(byte[] tableheader)
	{
		int ret = _attach_header(tableheader,"ClubApprovalType_accessor",0);
		if(ret < 0) return ret;
		using(MemoryStream ms = new MemoryStream(tableheader))
		{
			int offset = GetTableDataOffset();
			int size = GetTableSize();
			_table = new List<CLUBAPPROVALTYPE>();	// リストの初期化
			_uidtable = new Dictionary<uint,int>();
			for(int i=0; i<GetSize(); i++)	// レコード数分のループ
			{
				CLUBAPPROVALTYPE record = new CLUBAPPROVALTYPE();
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
	public CLUBAPPROVALTYPE this[uint uid]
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
				return new CLUBAPPROVALTYPE();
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
	 //@brief レコード( uid 指定) 申請方式uid。
	 //@param uid レコードキー武器uid
	 //@return	申請方式uid。
	 //*/
	public uint get_uid(uint uid)
	{
		// Returns the uid it was given when that uid exists and throws KeyNotFoundException when
		// it does not, so it also works as a strict existence check.
		return _table[ _uidtable[uid] ].uid;
	}
}
}
