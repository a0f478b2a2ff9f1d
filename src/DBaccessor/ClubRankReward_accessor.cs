using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
/// <summary>
/// One reward step of eight bytes: a signed arg then a reward uint.
/// </summary>
[System.Serializable]
public struct CLUBRANKREWARD_PROGRESS_LIST
{
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("0")]
	public int	arg;	/* ランキングの状況によるアイテム割合( 2。) */
	[UnityEngine.SerializeField]
	public uint	reward;	/* 報酬アイテムの基準amount( uid。) */
	
	public void AttachData(BinaryReader bin,AccessorBase<CLUBRANKREWARD> accessor)
	{
		arg = bin.ReadInt32();
		reward = bin.ReadUInt32();
	}
}
/// <summary>
/// A ranking reward band: uid, a duration string offset, a start and end rank, then five reward
/// steps, 16 + 5*8 = 56 bytes as read.
/// </summary>
[System.Serializable]
public struct CLUBRANKREWARD
{
	[UnityEngine.SerializeField]
	private uint	_uid;	/* クラブランキング報酬D( uid。) */
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("集計期間")]
	private string	_duration;	/* 集計期間ID( 1。) */
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("順位(開始)")]
	private int	_rank_start;	/* ランキングの順位範囲の始点( 4。) */
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("順位(終了)")]
	private int	_rank_end;	/* ランキングの順位範囲の終点( 4。) */
	[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray,SizeConst=CLUBRANKREWARD.PROGRESS_LIST_NUMBER)]	[UnityEngine.SerializeField] [UnityEngine.Tooltip("段階数")]
	private CLUBRANKREWARD_PROGRESS_LIST[]	_progress_list;	/* 報酬アイテムの一覧の段階数( プログレスリスト。) */
	
	/// <summary>
	/// Changing this changes the record length, so it must match the table layout.
	/// </summary>
	public const int PROGRESS_LIST_NUMBER = 5;
	public const int RECORD_SIZE = 0;
	public uint uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}
	public string duration
	{
		get { return _duration; }
		private set { _duration = value; }
	}
	public int rank_start
	{
		get { return _rank_start; }
		private set { _rank_start = value; }
	}
	public int rank_end
	{
		get { return _rank_end; }
		private set { _rank_end = value; }
	}
	public CLUBRANKREWARD_PROGRESS_LIST[] progress_list
	{
		get { return _progress_list; }
		private set { _progress_list = value; }
	}
	
	public void AttachData(Stream stream,AccessorBase<CLUBRANKREWARD> accessor)
	{
		BinaryReader bin = new BinaryReader(stream);
		_uid = bin.ReadUInt32();
		// Reads a string offset and resolves it through the table's UTF-8 string area.
		_duration = accessor.GetStringUTF8((int)bin.ReadInt32());
		_rank_start = bin.ReadInt32();
		_rank_end = bin.ReadInt32();
		// A fresh array for each record, so records never share reward steps.
		_progress_list = new CLUBRANKREWARD_PROGRESS_LIST[PROGRESS_LIST_NUMBER];
		for(int i=0; i<PROGRESS_LIST_NUMBER; ++i)
		{
			_progress_list[i].AttachData(bin,accessor);
		}
	}
}
/// <summary>
/// Ranking reward table keyed by uid; repeated uids make attach throw.
/// </summary>
[System.Serializable]
public class ClubRankReward_accessor : AccessorBase<CLUBRANKREWARD>
{
	private Dictionary<uint,int>	_uidtable;
	///**
	 //コンストラクタ
	 //*/
	public ClubRankReward_accessor()
	{
	}
	public ClubRankReward_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}
	public override int attach(byte[] tableheader)
	{
		int ret = _attach_header(tableheader,"ClubRankReward_accessor",0);
		if(ret < 0) return ret;
		using(MemoryStream ms = new MemoryStream(tableheader))
		{
			int offset = GetTableDataOffset();
			int size = GetTableSize();
			_table = new List<CLUBRANKREWARD>();	// リストの初期化
			_uidtable = new Dictionary<uint,int>();
			for(int i=0; i<GetSize(); i++)	// レコード数分のループ
			{
				CLUBRANKREWARD record = new CLUBRANKREWARD();
				ms.Seek(offset,SeekOrigin.Begin);
				record.AttachData(ms,this);
				_table.Add(record);
				// Dictionary.Add throws on a duplicate uid and stops the load partway.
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
	public CLUBRANKREWARD this[uint uid]
	{
		get
		{
			try
			{
				// An unknown uid gives a default record with a null duration and a null
				// progress_list.
				return _table[ _uidtable[uid] ];
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e);
				return new CLUBRANKREWARD();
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
	 //@brief レコード( uid 指定) 集計期間ID
	 //@param uid レコードキー武器uid
	 //@return	集計期間ID
	 //*/
	public string get_duration(uint uid)
	{
		return _table[ _uidtable[uid] ].duration;
	}
	///**
	 //@brief レコード( uid 指定) クラブランキング報酬D
	 //@param uid レコードキー武器uid
	 //@return	クラブランキング報酬D
	 //*/
	public uint get_uid(uint uid)
	{
		return _table[ _uidtable[uid] ].uid;
	}
	///**
	 //@brief レコード( uid 指定) ランキングの順位範囲の始点
	 //@param uid レコードキー武器uid
	 //@return	ランキングの順位範囲の始点
	 //*/
	public int get_rank_start(uint uid)
	{
		return _table[ _uidtable[uid] ].rank_start;
	}
	///**
	 //@brief レコード( uid 指定) ランキングの順位範囲の終点
	 //@param uid レコードキー武器uid
	 //@return	ランキングの順位範囲の終点
	 //*/
	public int get_rank_end(uint uid)
	{
		return _table[ _uidtable[uid] ].rank_end;
	}
	///**
	 //@brief レコード( uid 指定)  0
	 //@param uid レコードキー武器uid
	 //@param idx セルID
	 //@return	0
	 //*/
	public int get_progress_list_arg(uint uid,int idx)
	{
		// idx must be 0 to 4; anything else throws from the array access.
		return _table[ _uidtable[uid] ].progress_list[idx].arg;
	}
	///**
	 //@brief レコード( uid 指定) 報酬アイテムの基準amount
	 //@param uid レコードキー武器uid
	 //@param idx セルID
	 //@return	報酬アイテムの基準amount
	 //*/
	public uint get_progress_list_reward(uint uid,int idx)
	{
		return _table[ _uidtable[uid] ].progress_list[idx].reward;
	}
}
}
