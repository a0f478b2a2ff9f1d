/*
 * Loads the CHARACTERINTRODUCTIONINFO table from a byte image into a list and serves records by
 * their position in that list, with no uid map. attach walks the record area in fixed strides, and
 * the indexer and get_ methods read from the list it builds.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
[System.Serializable]
public class CharacterIntroductionInfo_accessor : AccessorBase<CHARACTERINTRODUCTIONINFO>
{
	///**
	 //コンストラクタ
	 //*/
	public CharacterIntroductionInfo_accessor()
	{
	}
	public CharacterIntroductionInfo_accessor(byte[] tableheader)
	{
		attach(tableheader);
	}
	public override int attach(byte[] tableheader)
	{
		// A negative header result is returned unchanged and no records are read; the byte-array
		// constructor discards this value.
		int ret = _attach_header(tableheader,"CharacterIntroductionInfo_accessor",0);
		if(ret < 0) return ret;
		using(MemoryStream ms = new MemoryStream(tableheader))
		{
			int offset = GetTableDataOffset();
			int size = GetTableSize();
			_table = new List<CHARACTERINTRODUCTIONINFO>();	// リストの初期化
			for(int i=0; i<GetSize(); i++)	// レコード数分のループ
			{
				CHARACTERINTRODUCTIONINFO record = new CHARACTERINTRODUCTIONINFO();
				ms.Seek(offset,SeekOrigin.Begin);
				record.AttachData(ms,this);
				_table.Add(record);
				offset += size;	// 次レコードへのオフセット
			}
		}
		return 0;
	}
	/// <summary>
	/// An out-of-range position is caught here, logged to the console and answered with a zeroed
	/// record, while the get_ methods below throw instead.
	/// </summary>
	public CHARACTERINTRODUCTIONINFO this[int recordno]
	{
		get
		{
			try
			{
				return _table[recordno];
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e);
				return new CHARACTERINTRODUCTIONINFO();
			}
		}
	}
	///**
	 //@brief レコード( index 指定) 名称
	 //@param recordno	 レコード番号
	 //@return	名称
	 //*/
	public uint get_name(int recordno)
	{
		return _table[recordno].name;
	}
	public uint get_CV(int recordno)
	{
		return _table[recordno].CV;
	}
	public uint get_detail(int recordno)
	{
		return _table[recordno].detail;
	}
	public uint get_image(int recordno)
	{
		return _table[recordno].image;
	}
}
}
