/*
 * Loads card skill records from a byte array and looks them up by uid. attach checks the header
 * and seeks to each record's computed offset. CARDSKILLDEF.AttachData then reads a uid, ten skill
 * values and a skill type, and attach records the uid's position in _uidtable. The indexer returns
 * a default record on failure, while HasUIDRecord, the getters and the enumerator read _uidtable
 * directly.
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
	public struct CARDSKILLDEF
	{
		public const int SKILL_NUMBER = 10;
		public const uint NONE = 0;
		[SerializeField][Tooltip("UID")]
		private uint _uid;
		public uint uid{ get{ return _uid; } private set{_uid = value;} }
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = SKILL_NUMBER)]
		[SerializeField][Tooltip("スキル")]
		private uint[] _skill;
		public uint[] skill{ get{ return _skill; } private set{_skill = value;} }
		[SerializeField]
		private uint _skillType;
		public uint skillType{ get{ return _skillType; } private set{_skillType = value;} }

		public const int RECORD_SIZE = 0;

		// read binary and attach
		public void AttachData(System.IO.Stream stream, AccessorBase<CARDSKILLDEF> accessor)
		{
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);

			// uid
			_uid = bin.ReadUInt32();
			// Each record is 48 bytes as read: uid (4), ten uint32 skills (40) and skillType (4);
			// SKILL_NUMBER sets the loop count and the array length together.
			_skill = new uint[SKILL_NUMBER];
			for(int i = 0; i<SKILL_NUMBER; i++){
				_skill[i] = bin.ReadUInt32();
			}
			_skillType = bin.ReadUInt32();
		}
	}

	[Serializable()]
	public class CardSkillDef_accessor : AccessorBase<CARDSKILLDEF>
	{
		public CardSkillDef_accessor() {}
		public CardSkillDef_accessor(byte[] tableheader) { attach(tableheader); }

		private Dictionary<uint, int> _uidtable;

		// Attach binary to accessor
		public override int attach(byte[] tableheader)
		{
			int ret = _attach_header(tableheader, "CardSkillDef_accessor", CARDSKILLDEF.RECORD_SIZE);
			if (ret < 0)
				return ret;

			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(tableheader))
			{
				int data_ofs = GetTableDataOffset();
				int t_size = GetTableSize();
				_table = new List<CARDSKILLDEF>();
				_uidtable = new Dictionary<uint, int>();
				for (int i = 0; i < GetSize(); i++)
				{
					CARDSKILLDEF argh = new CARDSKILLDEF();

					// テーブルのどこのオフセットに対応エレメントが記されているか計算済みなのでデータをアタッチ
					stream.Seek(data_ofs, System.IO.SeekOrigin.Begin);
					argh.AttachData(stream,this);
					_table.Add( argh );
					// The value stored is i, the record's position, which equals its index in
					// _table because it is added right after _table.Add.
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

		public CARDSKILLDEF this[uint uid]
		{ get { try
				{ return _table[_uidtable[uid]]; }
				catch(Exception e)
					{ Console.WriteLine(e);
					  return new CARDSKILLDEF();	} } }

		/// <summary>
		/// UIDからレコード存在確認
		/// <param name="uid">uid</param>
		/// <returns>存在するならtrue</returns>
		public bool HasUIDRecord(uint uid) { return _uidtable.ContainsKey(uid); }

		public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
		/// <summary>
		/// idx runs 0 to SKILL_NUMBER - 1 and anything else throws IndexOutOfRangeException; an
		/// unknown uid throws KeyNotFoundException first.
		/// </summary>
		public uint get_skill(uint uid, int idx) { return _table[_uidtable[uid]].skill[idx]; }
		public uint get_skillType(uint uid) { return _table[_uidtable[uid]].skillType; }
	}
}
