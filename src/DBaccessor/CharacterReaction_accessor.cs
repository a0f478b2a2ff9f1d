using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
/// <summary>
/// One idle-animation trigger slot: three string offsets resolved through the table's UTF-8 string
/// area, then a float wait time, 16 bytes in all.
/// </summary>
[System.Serializable]
public struct CHARACTERREACTION_TALKTRIGGER
{
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("体")]
	public string body;	/* 体( 2・文字列。) */
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("頭")]
	public string head;	/* 頭( 2・文字列。) */
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("髪")]
	public string hair;	/* 髪( 2・文字列。) */
	[UnityEngine.SerializeField] [UnityEngine.Tooltip("待機時間")]
	public float waitTime;	/* 待機時間 */
	
	/// <summary>
	/// Reads through the caller's reader so the four slots follow one another in the parent
	/// record's byte order.
	/// </summary>
	public void AttachData(BinaryReader bin,AccessorBase<CHARACTERREACTION> accessor)
	{
		body = accessor.GetStringUTF8((int)bin.ReadInt32());
		head = accessor.GetStringUTF8((int)bin.ReadInt32());
		hair = accessor.GetStringUTF8((int)bin.ReadInt32());
		waitTime = bin.ReadSingle();
	}
}
/// <summary>
/// A reaction record, keyed by uid. It holds six 32-bit fields, four trigger slots and three
/// end-trigger strings, 24 + 4*16 + 12 = 100 bytes as read.
/// </summary>
[System.Serializable]
public struct CHARACTERREACTION
{
	[UnityEngine.SerializeField]
	private uint	_uid;	/* CharacterInfo にない キャラは 100000番台( uid。) */
	[UnityEngine.SerializeField]
	private uint	_textGroup;	/* テキストグループ( uid。) */
	[UnityEngine.SerializeField]
	private uint	_text;	/* 台本（Textテーブルの値を直接入れています。)( uid。) */
	[UnityEngine.SerializeField]
	private int	_voice;	/* 音声 */
	[UnityEngine.SerializeField]
	private uint	_lipSync;	/* リップシンクID( uid。) */
	[UnityEngine.SerializeField]
	private uint	_trigger;	/* 反応のトリガー( 列挙子。 CHARACTERREACTIONTRIGGER。) */
	[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray,SizeConst=CHARACTERREACTION.TALKTRIGGER_NUMBER)]	[UnityEngine.SerializeField]
	private CHARACTERREACTION_TALKTRIGGER[]	_TalkTrigger;	/* 待機トリガー( CharacterReactionTalkTriggers。) */
	[UnityEngine.SerializeField]
	private string	_endTriggerBody;	/* 反応終了時の体トリガー( 2・文字列。) */
	[UnityEngine.SerializeField]
	private string	_endTriggerHead;	/* 反応終了時の頭トリガー( 2・文字列。) */
	[UnityEngine.SerializeField]
	private string	_endTriggerHair;	/* 反応終了時の髪トリガー( 2・文字列。) */
	
	/// <summary>
	/// Changing this changes how many bytes each record reads, so it must match the table's layout.
	/// </summary>
	public const int TALKTRIGGER_NUMBER = 4;
	public const int RECORD_SIZE = 0;
	public uint uid
	{
		get { return _uid; }
		private set { _uid = value; }
	}
	public uint textGroup
	{
		get { return _textGroup; }
		private set { _textGroup = value; }
	}
	public uint text
	{
		get { return _text; }
		private set { _text = value; }
	}
	public int voice
	{
		get { return _voice; }
		private set { _voice = value; }
	}
	public uint lipSync
	{
		get { return _lipSync; }
		private set { _lipSync = value; }
	}
	public uint trigger
	{
		get { return _trigger; }
		private set { _trigger = value; }
	}
	public CHARACTERREACTION_TALKTRIGGER[] TalkTrigger
	{
		get { return _TalkTrigger; }
		private set { _TalkTrigger = value; }
	}
	public string endTriggerBody
	{
		get { return _endTriggerBody; }
		private set { _endTriggerBody = value; }
	}
	public string endTriggerHead
	{
		get { return _endTriggerHead; }
		private set { _endTriggerHead = value; }
	}
	public string endTriggerHair
	{
		get { return _endTriggerHair; }
		private set { _endTriggerHair = value; }
	}
	
	public void AttachData(Stream stream,AccessorBase<CHARACTERREACTION> accessor)
	{
		BinaryReader bin = new BinaryReader(stream);
		_uid = bin.ReadUInt32();
		_textGroup = bin.ReadUInt32();
		_text = bin.ReadUInt32();
		_voice = bin.ReadInt32();
		_lipSync = bin.ReadUInt32();
		_trigger = bin.ReadUInt32();
		// The array is allocated per record, so records never share trigger slots.
		_TalkTrigger = new CHARACTERREACTION_TALKTRIGGER[TALKTRIGGER_NUMBER];
		for(int i=0; i<TALKTRIGGER_NUMBER; ++i)
		{
			_TalkTrigger[i].AttachData(bin,accessor);
		}
		_endTriggerBody = accessor.GetStringUTF8((int)bin.ReadInt32());
		_endTriggerHead = accessor.GetStringUTF8((int)bin.ReadInt32());
		_endTriggerHair = accessor.GetStringUTF8((int)bin.ReadInt32());
	}
}
/// <summary>
/// Reaction table with a uid-to-row index built alongside the list.
/// </summary>
[System.Serializable]
public class CharacterReaction_accessor : AccessorBase<CHARACTERREACTION>
{
	private Dictionary<uint,int>	_uidtable;
	///**
	 //コンストラクタ
	 //*/
	public CharacterReaction_accessor()
	{
	}
	public CharacterReaction_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}
	public override int attach(byte[] tableheader)
	{
		int ret = _attach_header(tableheader,"CharacterReaction_accessor",0);
		if(ret < 0) return ret;
		using(MemoryStream ms = new MemoryStream(tableheader))
		{
			int offset = GetTableDataOffset();
			int size = GetTableSize();
			_table = new List<CHARACTERREACTION>();	// リストの初期化
			_uidtable = new Dictionary<uint,int>();
			for(int i=0; i<GetSize(); i++)	// レコード数分のループ
			{
				CHARACTERREACTION record = new CHARACTERREACTION();
				ms.Seek(offset,SeekOrigin.Begin);
				record.AttachData(ms,this);
				_table.Add(record);
				// Dictionary.Add throws on a repeated uid, so a table with duplicate uids fails to
				// attach partway through.
				_uidtable.Add(record.uid,i);
				offset += size;	// 次レコードへのオフセット
			}
		}
		return 0;
	}
	/// <summary>
	/// Yields uids in dictionary order, which is not guaranteed to match row order.
	/// </summary>
	public IEnumerator<uint> GetEnumerator()
	{
		foreach(var elem in _uidtable)
		{
			yield return elem.Key;
		}
	}
	public CHARACTERREACTION this[uint uid]
	{
		get
		{
			try
			{
				// An unknown uid is logged and yields a default record whose TalkTrigger array is
				// null.
				return _table[ _uidtable[uid] ];
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e);
				return new CHARACTERREACTION();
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
	 //@brief レコード( uid 指定) uid
	 //@param uid レコードキー武器uid
	 //@return	uid
	 //*/
	public uint get_uid(uint uid)
	{
		// The uid getters throw KeyNotFoundException on an unknown uid, unlike the indexer.
		return _table[ _uidtable[uid] ].uid;
	}
	///**
	 //@brief レコード( uid 指定) テキストグループ
	 //@param uid レコードキー武器uid
	 //@return	テキストグループ
	 //*/
	public uint get_textGroup(uint uid)
	{
		return _table[ _uidtable[uid] ].textGroup;
	}
	///**
	 //@brief レコード( uid 指定) 台本（Textテーブルの値を直接入れています。)
	 //@param uid レコードキー武器uid
	 //@return	台本（Textテーブルの値を直接入れています。)
	 //*/
	public uint get_text(uint uid)
	{
		return _table[ _uidtable[uid] ].text;
	}
	///**
	 //@brief レコード( uid 指定) 音声
	 //@param uid レコードキー武器uid
	 //@return	音声
	 //*/
	public int get_voice(uint uid)
	{
		return _table[ _uidtable[uid] ].voice;
	}
	///**
	 //@brief レコード( uid 指定) リップシンクID
	 //@param uid レコードキー武器uid
	 //@return	リップシンクID
	 //*/
	public uint get_lipSync(uint uid)
	{
		return _table[ _uidtable[uid] ].lipSync;
	}
	///**
	 //@brief レコード( uid 指定) 反応のトリガー
	 //@param uid レコードキー武器uid
	 //@return	反応のトリガー
	 //*/
	public uint get_trigger(uint uid)
	{
		return _table[ _uidtable[uid] ].trigger;
	}
	///**
	 //@brief レコード( uid 指定) 待機トリガーの体
	 //@param uid レコードキー武器uid
	 //@param idx セルID
	 //@return	待機トリガーの体
	 //*/
	public string get_TalkTrigger_body(uint uid,int idx)
	{
		// idx must be 0 to 3; anything else throws from the array access.
		return _table[ _uidtable[uid] ].TalkTrigger[idx].body;
	}
	///**
	 //@brief レコード( uid 指定) 待機トリガーの頭
	 //@param uid レコードキー武器uid
	 //@param idx セルID
	 //@return	待機トリガーの頭
	 //*/
	public string get_TalkTrigger_head(uint uid,int idx)
	{
		return _table[ _uidtable[uid] ].TalkTrigger[idx].head;
	}
	///**
	 //@brief レコード( uid 指定) 待機トリガーの髪
	 //@param uid レコードキー武器uid
	 //@param idx セルID
	 //@return	待機トリガーの髪
	 //*/
	public string get_TalkTrigger_hair(uint uid,int idx)
	{
		return _table[ _uidtable[uid] ].TalkTrigger[idx].hair;
	}
	///**
	 //@brief レコード( uid 指定) 待機トリガーの待機時間
	 //@param uid レコードキー武器uid
	 //@param idx セルID
	 //@return	待機トリガーの待機時間
	 //*/
	public float get_TalkTrigger_waitTime(uint uid,int idx)
	{
		return _table[ _uidtable[uid] ].TalkTrigger[idx].waitTime;
	}
	///**
	 //@brief レコード( uid 指定) 反応終了時体トリガー
	 //@param uid レコードキー武器uid
	 //@return	反応終了時体トリガー
	 //*/
	public string get_endTriggerBody(uint uid)
	{
		return _table[ _uidtable[uid] ].endTriggerBody;
	}
	///**
	 //@brief レコード( uid 指定) 反応終了時頭トリガー
	 //@param uid レコードキー武器uid
	 //@return	反応終了時頭トリガー
	 //*/
	public string get_endTriggerHead(uint uid)
	{
		return _table[ _uidtable[uid] ].endTriggerHead;
	}
	///**
	 //@brief レコード( uid 指定) 反応終了時髪トリガー
	 //@param uid レコードキー武器uid
	 //@return	反応終了時髪トリガー
	 //*/
	public string get_endTriggerHair(uint uid)
	{
		return _table[ _uidtable[uid] ].endTriggerHair;
	}
}
}
