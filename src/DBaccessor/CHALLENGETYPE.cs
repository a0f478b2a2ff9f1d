/*
 * Loads challenge type records from a byte array and looks them up by uid. attach checks the
 * header and seeks to each record's offset. CHALLENGETYPE.AttachData then reads a uint32 uid, an
 * int32 id and one count byte followed by three padding bytes. attach records each uid's position
 * in _uidtable. Besides the uid-based indexer and getters, GetData reads a record by its position
 * in load order.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor
{
	[Serializable()]
	public struct CHALLENGETYPE
	{
		/// <summary>
		/// Compile-time uint values on the struct; AttachData neither reads nor compares them.
		/// </summary>
		public const uint TEAM_COUNT = 1001;
		public const uint SPECIFIC_LEADER_CHARACTER_RARITY = 1002;
		public const uint SPECIFIC_LEADER_CHARACTER_ATTRIBUTE_TYPE = 1003;
		public const uint SPECIFIC_LEADER_CHARACTER_TYPE = 1004;
		public const uint SPECIFIC_TANK = 1005;
		public const uint SPECIFIC_TANK_TYPE = 1006;
		public const uint EXTRA_ATTACK_COUNT = 2001;
		public const uint ALL_SKILL_COUNT = 2002;
		public const uint HEAL_SKILL_COUNT = 2003;
		public const uint ATTACK_SKILL_COUNT = 2004;
		public const uint EXTRA_ATTACK_FINISH_FLAG = 2005;
		public const uint CONTINUE_COUNT = 2006;
		public const uint DEFEATED_COUNT = 2007;
		public const uint MAX_DAMAGE_NUM = 2008;
		public const uint DAMAGED_NUM = 2009;
		public const uint FINISH_TIME = 2010;
		public const uint BAD_STATUS_COUNT = 2011;
		[SerializeField][Tooltip("UID")]
		private uint _uid;
		public uint uid{ get{ return _uid; } private set{ _uid = value;} }
		[SerializeField][Tooltip("クライアントから送られてくる配列番号")]
		private int _battle_challenge_id;
		public int battle_challenge_id{ get{ return _battle_challenge_id; } private set{_battle_challenge_id = value;} }
		[SerializeField][Tooltip("クライアントカウントデータサイズ")]
		private byte _countSize;
		public byte countSize{ get{ return _countSize; } private set{_countSize = value;} }

		public const int RECORD_SIZE = 0;

		// read binary and attach
		public void AttachData(System.IO.Stream stream, AccessorBase<CHALLENGETYPE> accessor)
		{
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);

			// uid
			_uid = bin.ReadUInt32();
			_battle_challenge_id = bin.ReadInt32();
			// One data byte plus the three padding bytes fill a 4-byte slot, so each record totals
			// 12 bytes: 4 for uid, 4 for battle_challenge_id and 4 here.
			_countSize = bin.ReadByte();
			// padding skip 3 byte
			bin.ReadByte();
			bin.ReadByte();
			bin.ReadByte();
		}
	}

	[Serializable()]
	public class ChallengeType_accessor : AccessorBase<CHALLENGETYPE>
	{
		public ChallengeType_accessor() {}
		public ChallengeType_accessor(byte[] tableheader) { attach(tableheader); }

		private Dictionary<uint, int> _uidtable;

		// Attach binary to accessor
		public override int attach(byte[] tableheader)
		{
			int ret = _attach_header(tableheader, "ChallengeType_accessor", CHALLENGETYPE.RECORD_SIZE);
			if (ret < 0)
				return ret;

			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(tableheader))
			{
				int data_ofs = GetTableDataOffset();
				int t_size = GetTableSize();
				_table = new List<CHALLENGETYPE>();
				_uidtable = new Dictionary<uint, int>();
				for (int i = 0; i < GetSize(); i++)
				{
					CHALLENGETYPE argh = new CHALLENGETYPE();

					// テーブルのどこのオフセットに対応エレメントが記されているか計算済みなのでデータをアタッチ
					stream.Seek(data_ofs, System.IO.SeekOrigin.Begin);
					argh.AttachData(stream,this);
					_table.Add( argh );
					// A repeated uid makes Dictionary.Add throw ArgumentException, leaving _table
					// with only the records read before it.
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

		/// <summary>
		/// A missing uid throws KeyNotFoundException inside the try; it is logged and answered with
		/// a default record whose fields are all 0.
		/// </summary>
		public CHALLENGETYPE this[uint uid]
		{ get { try
				{ return _table[_uidtable[uid]]; }
				catch(Exception e)
					{ Console.WriteLine(e);
					  return new CHALLENGETYPE();	} } }

		/// <summary>
		/// UIDからレコード存在確認
		/// <param name="uid">uid</param>
		/// <returns>存在するならtrue</returns>
		public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }

		/// <summary>
		/// index is a position in _table, the same number stored in _uidtable, so GetData(i) and
		/// this[uid] return the same record when _uidtable[uid] is i; a bad index throws
		/// ArgumentOutOfRangeException, with no catch.
		/// </summary>
		public CHALLENGETYPE GetData(int index) { return _table[index]; }
		public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
		public int get_battle_challenge_id(uint uid) { return _table[_uidtable[uid]].battle_challenge_id; }
		public byte get_countSize(uint uid) { return _table[_uidtable[uid]].countSize; }
	}
} //end namespace;
