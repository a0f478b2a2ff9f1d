/*
 * Loads skill title records, each a title and a levelup value, from a byte array and serves them
 * by record number. attach checks the header, seeks to each record's offset and reads two uint32
 * values through CARDSKILLTITLEDEF.AttachData. There is no uid map, so position in _table is the
 * only key.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor
{
	[Serializable()]
	public struct CARDSKILLTITLEDEF
	{
	    /// <summary>
	    /// Nested enum with values 0 through 5; the accessor takes an int record number, so passing
	    /// these values to it needs an explicit cast.
	    /// </summary>
	    public enum Defs
	    {
	    
		    Extra = 0,
		    Active_01 = 1,
		    Active_02 = 2,
	    
		    Passive_01 = 3,
		    Passive_02 = 4,
		    Passive_03= 5,
	    
	    }
		[SerializeField][Tooltip("タイトル")]
		private uint _title;
		public uint title{ get{ return _title; } private set{_title = value;} }
		[SerializeField][Tooltip("レベルアップボタン")]
		private uint _levelup;
		public uint levelup{ get{ return _levelup; } private set{_levelup = value;} }

		public const int RECORD_SIZE = 0;

		// read binary and attach
		public void AttachData(System.IO.Stream stream, AccessorBase<CARDSKILLTITLEDEF> accessor)
		{
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);

			// title
			_title = bin.ReadUInt32();
			// Each record is 8 bytes as read, title then levelup.
			_levelup = bin.ReadUInt32();
		}
	}

	[Serializable()]
	public class CardSkillTitleDef_accessor : AccessorBase<CARDSKILLTITLEDEF>
	{
		public CardSkillTitleDef_accessor() {}
		public CardSkillTitleDef_accessor(byte[] tableheader) { attach(tableheader); }

		// Attach binary to accessor
		public override int attach(byte[] tableheader)
		{
			int ret = _attach_header(tableheader, "CardSkillTitleDef_accessor", CARDSKILLTITLEDEF.RECORD_SIZE);
			if (ret < 0)
				return ret;

			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(tableheader))
			{
				int data_ofs = GetTableDataOffset();
				int t_size = GetTableSize();
				_table = new List<CARDSKILLTITLEDEF>();
				for (int i = 0; i < GetSize(); i++)
				{
					CARDSKILLTITLEDEF argh = new CARDSKILLTITLEDEF();

					// テーブルのどこのオフセットに対応エレメントが記されているか計算済みなのでデータをアタッチ
					stream.Seek(data_ofs, System.IO.SeekOrigin.Begin);
					argh.AttachData(stream,this);
					_table.Add( argh );
					//文字列データ読み込みのために次のレコードまでオフセットを計算
					data_ofs += t_size;
				}
			}
			return 0;
		}
		/// <summary>
		/// An out-of-range recordno is caught and logged, giving a record with both values 0; the
		/// get_ methods below throw instead.
		/// </summary>
		public CARDSKILLTITLEDEF this[int recordno]
		{ get { try
				{ return _table[recordno]; }
				catch(Exception e)
					{ Console.WriteLine(e);
					  return new CARDSKILLTITLEDEF();	} } }

		public uint get_title(int recordno) { return _table[recordno].title; }
		public uint get_levelup(int recordno) { return _table[recordno].levelup; }
	}

}
