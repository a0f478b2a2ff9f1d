/*
 * Loads card role records from a byte array and looks them up by uid rather than by position.
 * attach checks the header, seeks to each record's offset and lets CARDROLEDEF.AttachData read
 * four 32-bit values. The third of these is turned into a string through the accessor's
 * GetStringUTF8. While reading, each uid is mapped to its record's position in _uidtable, which
 * the indexer, HasUIDRecord, the getters and the enumerator all go through.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor
{
	[Serializable()]
	public struct CARDROLEDEF
	{
		public const uint Clover = 0;
		[SerializeField][Tooltip("ユニークID")]
		private uint _uid;
		public uint uid{ get{ return _uid; } private set{ _uid = value;} }
		[SerializeField][Tooltip("名称")]
		private uint _name;
		public uint name{ get{ return _name; } private set{_name = value;} }
		[SerializeField][Tooltip("名称テキストのアウトライン色")]
		private string _outlineColor;
		public string outlineColor{ get{ return _outlineColor; } private set{_outlineColor = value;} }
		[SerializeField][Tooltip("カードアイコン")]
		private uint _cardIcon;
		public uint cardIcon{ get{ return _cardIcon; } private set{_cardIcon = value;} }

		public const int RECORD_SIZE = 0;

		// read binary and attach
		public void AttachData(System.IO.Stream stream, AccessorBase<CARDROLEDEF> accessor)
		{
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);

			// uid
			_uid = bin.ReadUInt32();
			_name = bin.ReadUInt32();
			// The int32 read here is not the text itself; it is passed to GetStringUTF8 on the
			// accessor, which is why AttachData takes the accessor as a parameter.
			_outlineColor = accessor.GetStringUTF8(bin.ReadInt32());
			_cardIcon = bin.ReadUInt32();
		}
	}

	[Serializable()]
	public class CardRoleDef_accessor : AccessorBase<CARDROLEDEF>
	{
		public CardRoleDef_accessor() {}
		public CardRoleDef_accessor(byte[] tableheader) { attach(tableheader); }

		/// <summary>
		/// Maps uid to index in _table; it is null until attach passes the header check, so
		/// HasUIDRecord and the getters throw NullReferenceException before then.
		/// </summary>
		private Dictionary<uint, int> _uidtable;

		// Attach binary to accessor
		public override int attach(byte[] tableheader)
		{
			int ret = _attach_header(tableheader, "CardRoleDef_accessor", CARDROLEDEF.RECORD_SIZE);
			if (ret < 0)
				return ret;

			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(tableheader))
			{
				int data_ofs = GetTableDataOffset();
				int t_size = GetTableSize();
				_table = new List<CARDROLEDEF>();
				_uidtable = new Dictionary<uint, int>();
				for (int i = 0; i < GetSize(); i++)
				{
					CARDROLEDEF argh = new CARDROLEDEF();

					// テーブルのどこのオフセットに対応エレメントが記されているか計算済みなのでデータをアタッチ
					stream.Seek(data_ofs, System.IO.SeekOrigin.Begin);
					argh.AttachData(stream,this);
					_table.Add( argh );
					// Dictionary.Add throws ArgumentException on a repeated uid, which ends attach
					// with only the records added up to that point.
					_uidtable.Add( argh.uid, i );
					//文字列データ読み込みのために次のレコードまでオフセットを計算
					data_ofs += t_size;
				}
			}
			return 0;
		}

		/// <summary>
		/// iteratorを返す
		/// </summary>
		/// <returns>iterator</returns>
		public IEnumerator<uint> GetEnumerator()
		{
			// Yields uids in dictionary enumeration order, which Dictionary does not promise to
			// match record order.
			foreach (KeyValuePair<uint, int> pair in _uidtable)
			{
				yield return pair.Key;
			}
		}

		public CARDROLEDEF this[uint uid]
		{ get { try
				{ return _table[_uidtable[uid]]; }
				catch(Exception e)
					{ Console.WriteLine(e);
					  return new CARDROLEDEF();	} } }

		/// <summary>
		/// UIDからレコード存在確認
		/// <param name="uid">uid</param>
		/// <returns>存在するならtrue</returns>
		public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }

		/// <summary>
		/// No catch here: an unknown uid throws KeyNotFoundException, unlike the indexer, which
		/// logs and returns a default record.
		/// </summary>
		public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
		public uint get_name(uint uid) { return _table[_uidtable[uid]].name; }
		public string get_outlineColor(uint uid) { return _table[_uidtable[uid]].outlineColor; }
		public uint get_cardIcon(uint uid) { return _table[_uidtable[uid]].cardIcon; }
	}
}
