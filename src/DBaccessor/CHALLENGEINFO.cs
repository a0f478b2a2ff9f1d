/*
 * Loads challenge records from a byte array and looks them up by uid. Each CHALLENGEINFO holds a
 * uid, a detail value and a fixed list of five CHALLENGEINFO_CHALLENGE_LIST entries, each a type
 * plus four parameters. attach checks the header, seeks to each record's offset and calls
 * CHALLENGEINFO.AttachData. That method reads its own fields, then hands the same BinaryReader to
 * each list entry, so the entries continue from where the parent stopped. The uid-to-position map
 * built during loading backs the indexer, HasUIDRecord, the getters and the enumerator.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

namespace DBaccessor
{
	[Serializable()]
	public struct CHALLENGEINFO_CHALLENGE_LIST
	{
		[SerializeField][Tooltip("条件1")]
		public uint challenge_type;
		[SerializeField][Tooltip("引数1")]
		public uint param1;
		[SerializeField][Tooltip("引数2")]
		public uint param2;
		[SerializeField][Tooltip("引数3")]
		public uint param3;
		[SerializeField][Tooltip("引数4")]
		public uint param4;

		// read binary and attach
		public void AttachData(System.IO.BinaryReader bin, AccessorBase<CHALLENGEINFO> accessor)
		{
			// Reads five uint32 values, 20 bytes, from the reader's current position; it takes a
			// BinaryReader rather than a Stream so it continues the parent record's read instead
			// of starting a new reader.
			challenge_type = bin.ReadUInt32();
			param1 = bin.ReadUInt32();
			param2 = bin.ReadUInt32();
			param3 = bin.ReadUInt32();
			param4 = bin.ReadUInt32();
		}
	}

	[Serializable()]
	public struct CHALLENGEINFO
	{
		public const int CHALLENGE_LIST_NUMBER = 5;
		public const uint None = 0;
		[SerializeField][Tooltip("UID")]
		private uint _uid;
		public uint uid{ get{ return _uid; } private set{_uid = value;} }
		[SerializeField][Tooltip("チャレンジ内容")]
		private uint _detail;
		public uint detail{ get{ return _detail; } private set{_detail = value;} }
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = CHALLENGE_LIST_NUMBER)]
		[SerializeField]
		private CHALLENGEINFO_CHALLENGE_LIST[] _challenge_list;
		public CHALLENGEINFO_CHALLENGE_LIST[] challenge_list{ get{ return _challenge_list; } private set{_challenge_list = value;} }

		public const int RECORD_SIZE = 0;

		// read binary and attach
		public void AttachData(System.IO.Stream stream, AccessorBase<CHALLENGEINFO> accessor)
		{
			// Each record reads 108 bytes: uid and detail (8) plus five list entries of 20 bytes
			// each (100).
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);

			// uid
			_uid = bin.ReadUInt32();
			_detail = bin.ReadUInt32();
			_challenge_list = new CHALLENGEINFO_CHALLENGE_LIST[CHALLENGE_LIST_NUMBER];
			for(int i = 0; i<CHALLENGE_LIST_NUMBER; i++){
				// Calling AttachData on an array element changes that element in place; called on
				// a List element or a copied local, it would change only a copy.
				_challenge_list[i].AttachData(bin, accessor);
			}
		}
	}

	[Serializable()]
	public class ChallengeInfo_accessor : AccessorBase<CHALLENGEINFO>
	{
		public ChallengeInfo_accessor() {}
		public ChallengeInfo_accessor(byte[] tableheader) { attach(tableheader); }

		private Dictionary<uint, int> _uidtable;

		// Attach binary to accessor
		public override int attach(byte[] tableheader)
		{
			int ret = _attach_header(tableheader, "ChallengeInfo_accessor", CHALLENGEINFO.RECORD_SIZE);
			if (ret < 0)
				return ret;

			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(tableheader))
			{
				int data_ofs = GetTableDataOffset();
				int t_size = GetTableSize();
				_table = new List<CHALLENGEINFO>();
				_uidtable = new Dictionary<uint, int>();
				for (int i = 0; i < GetSize(); i++)
				{
					CHALLENGEINFO argh = new CHALLENGEINFO();

					// テーブルのどこのオフセットに対応エレメントが記されているか計算済みなのでデータをアタッチ
					stream.Seek(data_ofs, System.IO.SeekOrigin.Begin);
					// argh is a local variable, so AttachData fills it in place, and _table.Add
					// then stores a copy of the filled struct.
					argh.AttachData(stream,this);
					_table.Add( argh );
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
			foreach (KeyValuePair<uint, int> pair in _uidtable)
			{
				yield return pair.Key;
			}
		}

		public CHALLENGEINFO this[uint uid]
		{ get { try
				{ return _table[_uidtable[uid]]; }
				catch(Exception e)
					{ Console.WriteLine(e);
					  return new CHALLENGEINFO();	} } }

		/// <summary>
		/// UIDからレコード存在確認
		/// <param name="uid">uid</param>
		/// <returns>存在するならtrue</returns>
		public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }

		public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
		public uint get_detail(uint uid) { return _table[_uidtable[uid]].detail; }
		/// <summary>
		/// idx selects one of the five list entries, 0 to 4, and anything else throws
		/// IndexOutOfRangeException; an unknown uid throws KeyNotFoundException before idx is used.
		/// </summary>
		public uint get_challenge_list_challenge_type(uint uid, int idx) { return _table[_uidtable[uid]].challenge_list[idx].challenge_type; }
		public uint get_challenge_list_param1(uint uid, int idx) { return _table[_uidtable[uid]].challenge_list[idx].param1; }
		public uint get_challenge_list_param2(uint uid, int idx) { return _table[_uidtable[uid]].challenge_list[idx].param2; }
		public uint get_challenge_list_param3(uint uid, int idx) { return _table[_uidtable[uid]].challenge_list[idx].param3; }
		public uint get_challenge_list_param4(uint uid, int idx) { return _table[_uidtable[uid]].challenge_list[idx].param4; }
	}
} //end namespace;
