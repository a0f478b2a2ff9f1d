/*
 * Reads a binary table of fixed-layout attribute records into ATTRIBUTETYPE values and serves them
 * by uid. AttributeType_accessor.attach checks the header through the base class. It then seeks to
 * each record, lets ATTRIBUTETYPE.AttachData read the fields in declaration order, appends the
 * record to _table and maps its uid to that list position in _uidtable. Every lookup goes through
 * _uidtable and then _table, so attach must run first.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor
{
	/// <summary>
	/// A default-constructed record, such as the one the indexer returns on a miss, has null arrays
	/// and 0 in every uint field.
	/// </summary>
	[Serializable]
	public struct ATTRIBUTETYPE
	{
		[SerializeField][Tooltip("ユニークID")]
		private uint _uid;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = WEAKNESSADDRATE_NUMBER)]
		[SerializeField][Tooltip("相性に応じて加算されるダメージ倍率")]
		private float[] _weaknessAddRate;

		[SerializeField][Tooltip("属性名")]
		private uint _name;

		[SerializeField][Tooltip("表示アイコン")]
		private uint _icon;

		[SerializeField][Tooltip("表示アイコン（大）")]
		private uint _iconL;

		[SerializeField][Tooltip("部隊編成用の属性別背景")]
		private uint _deckBackground;

		[SerializeField][Tooltip("表示アイコン")]
		private uint _iconForBattle;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = LEVELUPITEM_NUMBER)]
		[SerializeField][Tooltip("レベルアップアイテム")]
		private uint[] _levelupItem;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = SKILLUPITEM_NUMBER)]
		[SerializeField][Tooltip("スキルアップアイテム")]
		private uint[] _skillupItem;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = CARD_ICON_FRAME_NUMBER)]
		[SerializeField][Tooltip("カードアイコン枠")]
		private uint[] _card_icon_frame;

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = CARD_IMAGE_FRAME_NUMBER)]
		[SerializeField][Tooltip("カード画像枠")]
		private uint[] _card_image_frame;

		public const int WEAKNESSADDRATE_NUMBER = 6;
		public const int LEVELUPITEM_NUMBER = 3;
		public const int SKILLUPITEM_NUMBER = 3;
		public const int CARD_ICON_FRAME_NUMBER = 6;
		public const int CARD_IMAGE_FRAME_NUMBER = 6;

		/// <summary>
		/// Nil is 0, which is also the uid of a default-constructed record.
		/// </summary>
		public const uint Nil = 0;
		public const uint Red = 1;
		public const uint Green = 2;
		public const uint Blue = 3;
		public const uint White = 4;
		public const uint Black = 5;

		public const int RECORD_SIZE = 0;

		public uint uid
		{
			get { return this._uid; }
			private set { this._uid = value; }
		}

		/// <summary>
		/// The setters are private, but the getters hand out the array itself, so callers can
		/// change its elements in place.
		/// </summary>
		public float[] weaknessAddRate
		{
			get { return _weaknessAddRate; }
			private set { _weaknessAddRate = value; }
		}

		public uint name
		{
			get { return this._name; }
			private set { this._name = value; }
		}

		public uint icon
		{
			get { return this._icon; }
			private set { this._icon = value; }
		}

		public uint iconL
		{
			get { return this._iconL; }
			private set { this._iconL = value; }
		}

		public uint deckBackground
		{
			get { return this._deckBackground; }
			private set { this._deckBackground = value; }
		}

		public uint iconForBattle
		{
			get { return this._iconForBattle; }
			private set { this._iconForBattle = value; }
		}

		public uint[] levelupItem
		{
			get { return _levelupItem; }
			private set { _levelupItem = value; }
		}

		public uint[] skillupItem
		{
			get { return _skillupItem; }
			private set { _skillupItem = value; }
		}

		public uint[] card_icon_frame
		{
			get { return _card_icon_frame; }
			private set { _card_icon_frame = value; }
		}

		public uint[] card_image_frame
		{
			get { return _card_image_frame; }
			private set { _card_image_frame = value; }
		}

		/// <summary>
		/// Reads one record from the stream's current position, 4 bytes per value in BinaryReader's
		/// little-endian format. The order is the uid, six floats, five uints, then arrays of 3, 3,
		/// 6 and 6 uints: 4+24+20+12+12+24+24 = 120 bytes. The accessor argument is not used.
		/// </summary>
		public void AttachData(Stream stream, AccessorBase<ATTRIBUTETYPE> accessor)
		{
			BinaryReader r = new BinaryReader(stream);

			_uid = r.ReadUInt32();

			_weaknessAddRate = new float[WEAKNESSADDRATE_NUMBER];
			for (int i = 0; i < WEAKNESSADDRATE_NUMBER; ++i)
			{
				_weaknessAddRate[i] = r.ReadSingle();
			}

			_name = r.ReadUInt32();

			_icon = r.ReadUInt32();

			_iconL = r.ReadUInt32();

			_deckBackground = r.ReadUInt32();

			_iconForBattle = r.ReadUInt32();

			_levelupItem = new uint[LEVELUPITEM_NUMBER];
			for (int i = 0; i < LEVELUPITEM_NUMBER; ++i)
			{
				_levelupItem[i] = r.ReadUInt32();
			}

			_skillupItem = new uint[SKILLUPITEM_NUMBER];
			for (int i = 0; i < SKILLUPITEM_NUMBER; ++i)
			{
				_skillupItem[i] = r.ReadUInt32();
			}

			_card_icon_frame = new uint[CARD_ICON_FRAME_NUMBER];
			for (int i = 0; i < CARD_ICON_FRAME_NUMBER; ++i)
			{
				_card_icon_frame[i] = r.ReadUInt32();
			}

			_card_image_frame = new uint[CARD_IMAGE_FRAME_NUMBER];
			for (int i = 0; i < CARD_IMAGE_FRAME_NUMBER; ++i)
			{
				_card_image_frame[i] = r.ReadUInt32();
			}

		}
	}

	[Serializable]
	public class AttributeType_accessor : AccessorBase<ATTRIBUTETYPE>
	{
		/// <summary>
		/// Maps each uid to its index in _table. Dictionary.Add throws on a duplicate uid, which
		/// stops the load partway.
		/// </summary>
		private Dictionary<uint, int> _uidtable;

		public AttributeType_accessor() { }
		/// <summary>
		/// The status from attach is discarded; on a negative result _uidtable stays null.
		/// </summary>
		public AttributeType_accessor(byte[] tableheader) { attach(tableheader); }
		/// <summary>
		/// Returns the negative value from _attach_header on failure and 0 on success. Record i is
		/// read from GetTableDataOffset() + i * GetTableSize(): with offset 64 and size 120, record
		/// 2 starts at byte 304. Seeking before each record skips any bytes AttachData does not
		/// read.
		/// </summary>
		public override int attach(byte[] tableheader)
		{
			int offset = _attach_header(tableheader, "AttributeType_accessor", 0);
			if (offset < 0) return offset;

			using (MemoryStream stream = new MemoryStream(tableheader))
			{
				int work = (int)GetTableDataOffset();
				int recordsize = (int)GetTableSize();
				_table = new List<ATTRIBUTETYPE>();
				_uidtable = new Dictionary<uint, int>();
				for (uint idx = 0, size = GetSize(); idx < size; ++idx)
				{
					ATTRIBUTETYPE data = new ATTRIBUTETYPE();
					stream.Seek(work, SeekOrigin.Begin);
					data.AttachData(stream, this);
					_table.Add(data);
					_uidtable.Add(data.uid, (int)idx);
					work += recordsize;
				}
			}

			return 0;
		}

		/// <summary>
		/// Yields uids in Dictionary enumeration order, which need not match record order.
		/// </summary>
		public IEnumerator<uint> GetEnumerator()
		{
			foreach (var pair in _uidtable)
			{
				yield return pair.Key;
			}
		}

		/// <summary>
		/// A missing uid, or a null table before attach, is caught here rather than thrown. The
		/// exception goes to the console and a default record comes back.
		/// </summary>
		public ATTRIBUTETYPE this[uint uid]
		{
			get
			{
				try
				{
					return _table[_uidtable[uid]];
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					ATTRIBUTETYPE data = new ATTRIBUTETYPE();
					return data;
				}
			}
		}

		/// <summary>
		/// The get_ methods throw KeyNotFoundException for an unknown uid, so this check lets
		/// callers avoid that.
		/// </summary>
		public bool HasUIDRecord(uint uid)
		{
			return _uidtable.ContainsKey(uid);
		}

		/// <summary>
		/// The index is the load position, 0 to GetSize()-1.
		/// </summary>
		public ATTRIBUTETYPE GetData(int index)
		{
			return _table[index];
		}

		public uint get_uid(uint uid)
		{
			return this._table[this._uidtable[uid]].uid;
		}

		/// <summary>
		/// idx runs 0 to 5 here and for the card frame getters, and 0 to 2 for levelupItem and
		/// skillupItem. Other values throw IndexOutOfRangeException.
		/// </summary>
		public float get_weaknessAddRate(uint uid, int idx)
		{
			return this._table[this._uidtable[uid]].weaknessAddRate[idx];
		}

		public uint get_name(uint uid)
		{
			return this._table[this._uidtable[uid]].name;
		}

		public uint get_icon(uint uid)
		{
			return this._table[this._uidtable[uid]].icon;
		}

		public uint get_iconL(uint uid)
		{
			return this._table[this._uidtable[uid]].iconL;
		}

		public uint get_deckBackground(uint uid)
		{
			return this._table[this._uidtable[uid]].deckBackground;
		}

		public uint get_iconForBattle(uint uid)
		{
			return this._table[this._uidtable[uid]].iconForBattle;
		}

		public uint get_levelupItem(uint uid, int idx)
		{
			return this._table[this._uidtable[uid]].levelupItem[idx];
		}

		public uint get_skillupItem(uint uid, int idx)
		{
			return this._table[this._uidtable[uid]].skillupItem[idx];
		}

		public uint get_card_icon_frame(uint uid, int idx)
		{
			return this._table[this._uidtable[uid]].card_icon_frame[idx];
		}

		public uint get_card_image_frame(uint uid, int idx)
		{
			return this._table[this._uidtable[uid]].card_image_frame[idx];
		}

	}
}
