/*
 * Loads the CLUBPOLICYINFO table, whose records hold only a uid, and lets callers test for and
 * fetch uids. attach decodes one 4-byte uid per stride into the list and indexes each one by uid
 * in _uidtable. The indexer, HasUIDRecord and get_uid all read that map.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
[System.Serializable]
public struct CLUBPOLICYINFO
{
	[UnityEngine.SerializeField]
	private uint	_uid;	/* クラブ方針ごとのUID( uid。) */
	
	/// <summary>
	/// The policy constants sit in the range 1001 to 1004 and the approval constants in 2001 to
	/// 2002, so the two groups never share a value within one uid key space.
	/// </summary>
	public const uint PolicyShoshinsha = 1001;	/* 初心者がやって来る。( 方針uid。) */
	public const uint PolicyNonbiri = 1002;	/* のびのびとする。( 方針uid。) */
	public const uint PolicyGanbaru = 1003;	/* 頑張る人が集まる( 方針uid。) */
	public const uint PolicySaikyou = 1004;	/* 最強を目指す( 方針uid。) */
	public const uint ApprovalAuto = 2001;	/* 自動( 申請方式uid。) */
	public const uint ApprovalPermission = 2002;	/* 許可制( 申請方式uid。) */
	public const int RECORD_SIZE = 0;
	public uint uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}
	
	public void AttachData(Stream stream,AccessorBase<CLUBPOLICYINFO> accessor)
	{
		BinaryReader bin = new BinaryReader(stream);
		_uid = bin.ReadUInt32();
	}
}
[System.Serializable]
public class ClubPolicyInfo_accessor : AccessorBase<CLUBPOLICYINFO>
{
	private Dictionary<uint,int>	_uidtable;
	///**
	 //コンストラクタ
	 //*/
	public ClubPolicyInfo_accessor()
	{
	}
	public ClubPolicyInfo_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}
	public override int attach(byte[] tableheader)
	{
		int ret = _attach_header(tableheader,"ClubPolicyInfo_accessor",0);
		if(ret < 0) return ret;
		using(MemoryStream ms = new MemoryStream(tableheader))
		{
			int offset = GetTableDataOffset();
			int size = GetTableSize();
			_table = new List<CLUBPOLICYINFO>();	// リストの初期化
			_uidtable = new Dictionary<uint,int>();
			// GetSize() is called on every pass. With a count of zero the loop never runs and both
			// collections stay empty, so HasUIDRecord then returns false for every uid.
			for(int i=0; i<GetSize(); i++)	// レコード数分のループ
			{
				CLUBPOLICYINFO record = new CLUBPOLICYINFO();
				ms.Seek(offset,SeekOrigin.Begin);
				record.AttachData(ms,this);
				_table.Add(record);
				_uidtable.Add(record.uid,i);
				offset += size;	// 次レコードへのオフセット
			}
		}
		return 0;
	}
	/// <summary>
	/// Yields each loaded uid key. Dictionary enumeration does not promise insertion order, so do
	/// not treat the sequence as table order.
	/// </summary>
	public IEnumerator<uint> GetEnumerator()
	{
		foreach(var elem in _uidtable)
		{
			yield return elem.Key;
		}
	}
	public CLUBPOLICYINFO this[uint uid]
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
				return new CLUBPOLICYINFO();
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
	 //@brief レコード( uid 指定) クラブ方針ごとのUID
	 //@param uid レコードキー武器uid
	 //@return	クラブ方針ごとのUID
	 //*/
	public uint get_uid(uint uid)
	{
		return _table[ _uidtable[uid] ].uid;
	}
}
}
