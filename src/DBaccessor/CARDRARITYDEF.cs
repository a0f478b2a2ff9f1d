/*
 * Loads a table of rarity definition records from a byte array and serves them by zero-based
 * record number. CardRarityDef_accessor.attach has the base class check the header. It then seeks
 * to each record's offset and lets CARDRARITYDEF.AttachData read a fixed run of little-endian
 * values. The parsed records live in the inherited _table list in read order, so position is the
 * only lookup key and there is no uid map.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.InteropServices;

namespace DBaccessor
{
	[Serializable()]
	public struct CARDRARITYDEF
	{
		/// <summary>
		/// Sets both the length of limit_level and how many int32 values AttachData reads into it;
		/// the MarshalAs size uses the same constant.
		/// </summary>
		public const int LIMIT_LEVEL_NUMBER = 5;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = LIMIT_LEVEL_NUMBER)]
		[SerializeField][Tooltip("限界突破")]
		private int[] _limit_level;
		public int[] limit_level{ get{ return _limit_level; } private set{_limit_level = value;} }
		[SerializeField][Tooltip("限界突破上限")]
		private int _limit_max;
		public int limit_max{ get{ return _limit_max; } private set{_limit_max = value;} }
		[SerializeField][Tooltip("レベル上限")]
		private int _level_max;
		public int level_max{ get{ return _level_max; } private set{_level_max = value;} }
		[SerializeField][Tooltip("運レベル上限")]
		private int _luck_max;
		public int luck_max{ get{ return _luck_max; } private set{_luck_max = value;} }
		public const int SKILLUP_NUMBER = 4;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = SKILLUP_NUMBER)]
		[SerializeField][Tooltip("スキルレベルアップ")]
		private float[] _skillUp;
		public float[] skillUp{ get{ return _skillUp; } private set{_skillUp = value;} }
		[SerializeField][Tooltip("クローバーカードのメッセージ")]
		private uint _cloverName;
		public uint cloverName{ get{ return _cloverName; } private set{_cloverName = value;} }

		public const int None = 0;
		public const int Grade_01 = 1;
		public const int Grade_02 = 2;
		public const int Grade_03 = 3;
		public const int Grade_04 = 4;
		public const int Grade_05 = 5;
		/// <summary>
		/// Every term is multiplied by zero, so this evaluates to 0; that is the value attach hands
		/// to _attach_header.
		/// </summary>
		public const int RECORD_SIZE = 0 * 4 + 0 * 4 * LIMIT_LEVEL_NUMBER + 0 * 4 * SKILLUP_NUMBER;

		// read binary and attach
		public void AttachData(System.IO.Stream stream, AccessorBase<CARDRARITYDEF> accessor)
		{
			// Reads in this order: 5 int32 limit levels (20 bytes), limit_max, level_max and
			// luck_max (12 bytes), 4 floats (16 bytes) and one uint32, 52 bytes per record; the
			// read order must match the binary layout exactly.
			System.IO.BinaryReader bin = new System.IO.BinaryReader(stream);

			// limit_level
			_limit_level = new int[LIMIT_LEVEL_NUMBER];
			for(int i=0; i<LIMIT_LEVEL_NUMBER; i++){
				_limit_level[i] = bin.ReadInt32();
			}
			_limit_max = bin.ReadInt32();
			_level_max = bin.ReadInt32();
			_luck_max = bin.ReadInt32();
			_skillUp = new float[SKILLUP_NUMBER];
			for(int i=0; i<SKILLUP_NUMBER; i++){
				_skillUp[i] = bin.ReadSingle();
			}
			_cloverName = bin.ReadUInt32();
		}
	}

	[Serializable()]
	public class CardRarityDef_accessor : AccessorBase<CARDRARITYDEF>
	{
		public CardRarityDef_accessor() {}
		public CardRarityDef_accessor(byte[] tableheader) { attach(tableheader); }

		// Attach binary to accessor
		public override int attach(byte[] tableheader)
		{
			// A negative result from the header check is returned unchanged and no records are
			// read.
			int ret = _attach_header(tableheader, "CardRarityDef_accessor", CARDRARITYDEF.RECORD_SIZE);
			if (ret < 0)
				return ret;

			using (System.IO.MemoryStream stream = new System.IO.MemoryStream(tableheader))
			{
				int data_ofs = GetTableDataOffset();
				int t_size = GetTableSize();
				_table = new List<CARDRARITYDEF>();
				// Each pass seeks to data_ofs before reading, so where a record starts depends on
				// the running offset plus GetTableSize, not on how many bytes AttachData consumed.
				for (int i = 0; i < GetSize(); i++)
				{
					CARDRARITYDEF argh = new CARDRARITYDEF();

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
		/// An out-of-range record number is caught and logged, and a default record comes back with
		/// null arrays, so indexing its limit_level or skillUp throws. Arrays are reference types,
		/// so a returned copy shares its arrays with the stored record.
		/// </summary>
		public CARDRARITYDEF this[int recordno]
		{ get { try
				{ return _table[recordno]; }
				catch(Exception e)
					{ Console.WriteLine(e);
					  return new CARDRARITYDEF();	} } }


		/// <summary>
		/// These getters have no catch: a bad recordno throws ArgumentOutOfRangeException and a bad
		/// idx throws IndexOutOfRangeException.
		/// </summary>
		public int get_limit_level(int recordno, int idx) { return _table[recordno].limit_level[idx]; }
		public int get_limit_max(int recordno) { return _table[recordno].limit_max; }
		public int get_level_max(int recordno) { return _table[recordno].level_max; }
		public int get_luck_max(int recordno) { return _table[recordno].luck_max; }
		public float get_skillUp(int recordno, int idx) { return _table[recordno].skillUp[idx]; }
		public uint get_cloverName(int recordno) { return _table[recordno].cloverName; }
			
		/// <summary>
		/// 限界突破レベルの最大値を取得する
		/// </summary>
		/// <returns>限界突破レベルの最大値</returns>
		public int GetLimitLevelMax(int rarity)
		{
			// The rarity argument is used directly as a record number. Linq Max scans all five
			// entries, e.g. limit_level {0, 1, 2, 3, 4} gives 4.
			CARDRARITYDEF def = _table[rarity];

			var max = def.limit_level.Max();

			return max;
		}
	}
}
