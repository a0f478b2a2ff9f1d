/*
 * Defines the TANKEVENT record, which reads itself from a binary stream, and TankEvent_accessor,
 * which parses a whole table of those records and looks them up by uid. attach checks the header,
 * then seeks to each record in turn and lets the record's AttachData read its fields. Each parsed
 * record goes into _table, and its uid goes into _uidtable. The per-field getters throw for
 * unknown uids, whereas the indexer logs the exception and returns an empty record.
 */
namespace DBaccessor
{
	using UnityEngine;
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Collections;
	using System.Collections.Generic;

	[System.Serializable]
	public struct TANKEVENT
	{

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("ユニークID")]
		uint _uid;
		public uint uid { get{ return _uid;  } private set {_uid = value;} }
		/// <summary>
		/// Named uid values. Nil equals the uid of a default-constructed record, which is what the
		/// indexer hands back for a missing uid.
		/// </summary>
		public const uint Nil = 0;
		public const uint Fire = 1;
		public const uint Run = 2;
		public const uint Stop = 3;
		public const uint Hit = 4;
		public const uint HitLanding = 5;
		public const uint Crash = 6;
		public const uint dissolve = 7;
		public const uint Smoke = 8;
		public const uint Drift = 9;
		public const uint Flag = 10;
		public const uint FrameIN = 11;
		public const uint HitGround = 12;
		public const uint HitOnCrash = 13;


		public const int VARARG_NUMBER = 9;
		[System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst=9)]
		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute ("行動に対する可変長引数（各要素にセットする項目はargTypeの設定によって選択される場所が異なるため、こちらを参照の上設定すること！）")]
		int[] _varArg;
		public int[] varArg { get{ return _varArg;  } private set {_varArg = value;} }

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("実行内容")]
		ushort _func;
		public ushort func { get{ return _func;  } private set {_func = value;} }

		[UnityEngine.SerializeField]
		[UnityEngine.TooltipAttribute("引数が決まる条件")]
		byte _argType;
		public byte argType { get{ return _argType;  } private set {_argType = value;} }

		public const int RECORD_SIZE = 0;
		public void AttachData( Stream stream, AccessorBase<TANKEVENT> accessor )
		{
			// The reader is not disposed because disposing it would close the stream that attach
			// keeps using for later records.
			BinaryReader bin = new BinaryReader(stream);

			_uid = bin.ReadUInt32();
			_varArg = new int[9];
			for(int i=0;i<9;++i)
			{
				_varArg[i] = bin.ReadInt32();
			}
			_func = bin.ReadUInt16();
			_argType = bin.ReadByte();
			// Discarded byte, so a record reads 4 + 9×4 + 2 + 1 + 1 = 44 bytes.
			bin.ReadByte();
		}

	}

	[System.Serializable]
	public class TankEvent_accessor : AccessorBase<TANKEVENT>
	{

		private Dictionary<uint,int> _uidtable;

		public TankEvent_accessor()
		{
		}

		public TankEvent_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}

		public override int attach(byte[] tableheader)
		{
			int err = _attach_header(tableheader, "TankEvent_accessor", 0);
			if (0 > err)
			{
				return err;
			}

			using (MemoryStream ms = new MemoryStream(tableheader))
			{

				int offset = GetTableDataOffset();
				int tablesize = GetTableSize();

				_table = new List<TANKEVENT>();
				_uidtable = new Dictionary<uint, int>();

				for (int i=0;i<GetSize();++i)
				{
					TANKEVENT data = new TANKEVENT();
					ms.Seek(offset, SeekOrigin.Begin);
					data.AttachData(ms, this);

					_table.Add(data);

					// Dictionary.Add throws on a repeated uid, so a table with duplicate uids
					// makes attach throw instead of returning a code.
					_uidtable.Add(data.uid, i);

					offset += tablesize;
				}

			}

			return 0;				
		}


		public IEnumerator<uint> GetEnumerator()
		{
			foreach( KeyValuePair<uint,int> pair in _uidtable)
			{
				yield return pair.Key;
			}
		}

		public TANKEVENT this[uint uid]
		{
			get 
			{ 
				try
				{
					return _table[_uidtable[uid]];
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
					return new TANKEVENT();
				}
			}
				
		}

		public bool HasUIDRecord(uint uid)
		{
			return (_uidtable.ContainsKey(uid));
		}


		public uint get_uid(uint uid)
		{
			return _table[_uidtable[uid]].uid;
		}

		public ushort get_func(uint uid)
		{
			return _table[_uidtable[uid]].func;
		}

		public byte get_argType(uint uid)
		{
			return _table[_uidtable[uid]].argType;
		}


		/// <summary>
		/// idx must be 0 to 8 because VARARG_NUMBER is 9. An unknown uid throws
		/// KeyNotFoundException.
		/// </summary>
		public int get_varArg(uint uid, int idx)
		{
			return _table[_uidtable[uid]].varArg[idx];
		}


	}

}
