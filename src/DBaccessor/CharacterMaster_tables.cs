/*
 * Defines fixed-layout record structs for character master tables, and accessor classes that fill
 * lists of them from one byte array holding a table image. An accessor's attach passes the array
 * to _attach_header and returns any negative result unchanged. Otherwise it wraps the array in a
 * MemoryStream and seeks to each record start, computed as GetTableDataOffset() plus index times
 * GetTableSize(). Each record's AttachData then reads its fields in declaration order with a
 * BinaryReader. Keyed accessors also build a uid-to-position dictionary for lookups, while the
 * experience table is reached only by record index.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace DBaccessor
{
	/// <summary>
	/// CHARACTERANIMATORTRIGGER_DATA.
	/// </summary>
	[System.Serializable]
	public struct CHARACTERANIMATORTRIGGER
	{
		/// <summary>
		/// [SerializeField] lets Unity serialize this private field; outside Unity's serializer,
		/// the value is only set by AttachData through the field, since the property setter is
		/// private.
		/// </summary>
		[SerializeField]
		private UInt32 _uid;
		/// <summary>
		/// uid.
		/// </summary>
		public UInt32 uid
		{
			get
			{
				return _uid;
			}
			private set
			{
				_uid = value;
			}
		}
		/// <summary>
		/// Holds the trigger name as text. AttachData resolves it from a stored Int32 through the
		/// accessor rather than reading it inline.
		/// </summary>
		[SerializeField, Tooltip("トリガー名")]
		private String _Trigger;
		/// <summary>
		/// トリガー名.
		/// </summary>
		public String Trigger
		{
			get
			{
				return _Trigger;
			}
			private set
			{
				_Trigger = value;
			}
		}
		/// <summary>
		/// uid:NONE.
		/// </summary>
		public const UInt32 NONE = 0;
		/// <summary>
		/// uid:CHANGECOSTUME.
		/// </summary>
		public const UInt32 CHANGECOSTUME = 1;
		/// <summary>
		/// uid:GESTURE_WIN.
		/// </summary>
		public const UInt32 GESTURE_WIN = 2;
		/// <summary>
		/// uid:GESTURE_LOSE.
		/// </summary>
		public const UInt32 GESTURE_LOSE = 3;
		/// <summary>
		/// uid:ChangeCostume_SP.
		/// </summary>
		public const UInt32 ChangeCostume_SP = 4;
		/// <summary>
		/// uid:Gesture_GoOut.
		/// </summary>
		public const UInt32 Gesture_GoOut = 5;
		/// <summary>
		/// uid:Gesture_Home.
		/// </summary>
		public const UInt32 Gesture_Home = 6;
		/// <summary>
		/// uid:Gesture_MainHome_A.
		/// </summary>
		public const UInt32 Gesture_MainHome_A = 7;
		/// <summary>
		/// uid:Gesture_Gasya_A.
		/// </summary>
		public const UInt32 Gesture_Gasya_A = 8;
		/// <summary>
		/// uid:Gesture_Gasya_B.
		/// </summary>
		public const UInt32 Gesture_Gasya_B = 9;
		/// <summary>
		/// uid:Gesture_Gasya_C.
		/// </summary>
		public const UInt32 Gesture_Gasya_C = 10;
		/// <summary>
		/// attach moves between records by GetTableSize(), not by this constant, so its value does
		/// not affect parsing.
		/// </summary>
		public const int RECORD_SIZE = 0;
		/// <summary>
		/// Reads 8 bytes from the current stream position: a 4-byte uid, then a 4-byte signed value
		/// that is handed to GetStringUTF8. The caller must have seeked to the record start first.
		/// The reader is left undisposed, because disposing a BinaryReader closes the stream that
		/// attach keeps reusing.
		/// </summary>
		public void AttachData(Stream stream,AccessorBase<CHARACTERANIMATORTRIGGER> accessor)
		{
			BinaryReader reader;
			reader=new BinaryReader(stream);
			_uid=reader.ReadUInt32();
			// The Int32 read here is passed to accessor.GetStringUTF8 to get the text. A table
			// whose rows carry different values can therefore hold strings of any length while
			// keeping a fixed record stride.
			_Trigger=accessor.GetStringUTF8(reader.ReadInt32());
		}
	}
	/// <summary>
	/// CHARACTERANIMATORTRIGGER_ACCESSOR.
	/// </summary>
	[System.Serializable]
	public class CharacterAnimatorTrigger_accessor:AccessorBase<CHARACTERANIMATORTRIGGER>
	{
		/// <summary>
		/// Maps each uid to that record's position in _table. It is filled in the same loop as
		/// _table, so both stay in step.
		/// </summary>
		private Dictionary<UInt32,int> _uidtable;
		public CharacterAnimatorTrigger_accessor()
		{
		}
		/// <summary>
		/// The return code of attach is discarded here. A caller that needs to detect a negative
		/// header result should use the parameterless constructor and call attach itself.
		/// </summary>
		public CharacterAnimatorTrigger_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}
		/// <summary>
		/// Returns the negative code from _attach_header on failure, and 0 after all GetSize()
		/// records are loaded. _table and _uidtable are replaced with new collections on each
		/// successful header check, so calling attach again reloads from scratch.
		/// </summary>
		public override int attach(byte[] tableheader)
		{
			int ret;
			// The class name string and 0 are passed as given to the header check. A negative
			// return stops the method before any collection is rebuilt.
			ret=_attach_header(tableheader,"CharacterAnimatorTrigger_accessor",0);
			if(ret<0)
				return ret;
			// Seeks use SeekOrigin.Begin, so the data offset is absolute within tableheader, not
			// relative to the end of the header.
			using(MemoryStream stream=new MemoryStream(tableheader))
			{
				int dataoffset,recordsize;
				dataoffset=GetTableDataOffset();
				recordsize=GetTableSize();
				_table=new List<CHARACTERANIMATORTRIGGER>();
				_uidtable=new Dictionary<UInt32,int>();
				// Example: data offset 64, stride 8 and three records give reads at 64, 72 and 80.
				// Because each record is reseeked, the stride does not have to equal the bytes
				// AttachData consumes.
				for(int idx=0;idx<GetSize();idx++)
				{
					CHARACTERANIMATORTRIGGER record;
					record=new CHARACTERANIMATORTRIGGER();
					stream.Seek(dataoffset,SeekOrigin.Begin);
					record.AttachData(stream,this);
					_table.Add(record);
					// Dictionary.Add throws ArgumentException on a duplicate uid. That aborts
					// attach with _table already holding the rows read so far, and the exception
					// propagates to the caller.
					_uidtable.Add(record.uid,idx);
					dataoffset+=recordsize;
				}
			}
			return 0;
		}
		/// <summary>
		///  Get Enumerator.
		/// <summary>
		public new System.Collections.Generic.IEnumerator<UInt32> GetEnumerator()
		{
			// Yields uid keys, not records. The order is whatever Dictionary enumeration gives, so
			// callers needing table order should not rely on it. The new modifier hides the base
			// GetEnumerator only when called through this type.
			foreach(System.Collections.Generic.KeyValuePair<UInt32,int> pair in _uidtable)
			{
				yield return pair.Key;
			}
			yield break;
		}
		/// <summary>
		/// record member access(uid).
		/// <summary>
		public CHARACTERANIMATORTRIGGER this[UInt32 uid]
		{
			// A missing uid raises KeyNotFoundException, which is caught and printed to the
			// console. The caller then gets default(CHARACTERANIMATORTRIGGER), with uid 0 and a
			// null Trigger. The result is indistinguishable from a real row only if a row with uid
			// 0 also has a null trigger.
			get
			{
				try
				{
					return _table[_uidtable[uid]];
				}
				catch(Exception e)
				{
					Console.WriteLine(e);
				}
				return default(CHARACTERANIMATORTRIGGER);
			}
		}
		/// <summary>
		///  record exits in table from uid.
		/// <summary>
		/// <param name="uid">uid</param>
		public bool HasUIDRecord(UInt32 uid)
		{
			// Lets callers test a uid first, since the get_ methods below throw instead of
			// returning a default.
			return _uidtable.ContainsKey(uid);
		}
		/// <summary>
		/// uid.
		/// <summary>
		/// <param name="uid">uid</param>
		public UInt32 get_uid(UInt32 uid)
		{
			// Echoes the uid back once it is found. It mainly serves as an existence check that
			// throws KeyNotFoundException for unknown uids.
			return _table[_uidtable[uid]].uid;
		}
		/// <summary>
		/// トリガー名.
		/// <summary>
		/// <param name="uid">uid</param>
		public String get_Trigger(UInt32 uid)
		{
			// Throws KeyNotFoundException for an unknown uid, unlike the indexer, which returns a
			// default record.
			return _table[_uidtable[uid]].Trigger;
		}
	}
	/// <summary>
	/// CharacterCompatibility_accessor.
	/// </summary>
	[System.Serializable]
	public struct CHARACTERCOMPATIBILITY
	{
		/// <summary>
		/// Same pattern as the trigger record: the private field is written only by AttachData or
		/// Unity serialization.
		/// </summary>
		[SerializeField]
		private UInt32 _uid;
		/// <summary>
		/// uid.
		/// </summary>
		public UInt32 uid
		{
			get
			{
				return _uid;
			}
			private set
			{
				_uid = value;
			}
		}
		/// <summary>
		/// MarshalAs with SizeConst only affects interop marshaling. The 56-element length used
		/// when reading comes from AttachData allocating COMPATIBILITYLIST_NUMBER bytes.
		/// </summary>
		[SerializeField, MarshalAs(UnmanagedType.ByValArray, SizeConst = COMPATIBILITYLIST_NUMBER)]
		private byte[] _compatibilityList;
		/// <summary>
		/// compatibility.
		/// </summary>
		public byte[] compatibilityList
		{
			get
			{
				return _compatibilityList;
			}
			private set
			{
				_compatibilityList = value;
			}
		}
		public const int COMPATIBILITYLIST_NUMBER = 56;
		public const int RECORD_SIZE = 0;
		/// <summary>
		/// Reads 4 + 56 = 60 bytes: the uid, then COMPATIBILITYLIST_NUMBER single bytes in order.
		/// </summary>
		public void AttachData(Stream stream,AccessorBase<CHARACTERCOMPATIBILITY> accessor)
		{
			BinaryReader reader;
			reader=new BinaryReader(stream);
			_uid=reader.ReadUInt32();
			// A fresh array is allocated per record, so records never share one buffer even though
			// the getter returns the array itself.
			_compatibilityList=new byte[COMPATIBILITYLIST_NUMBER];
			for(int __idx=0;__idx<COMPATIBILITYLIST_NUMBER;++__idx)
				_compatibilityList[__idx]=reader.ReadByte();
		}
	}
	/// <summary>
	/// CHARACTERCOMPATIBILITY_ACCESSOR.
	/// </summary>
	[System.Serializable]
	public class CharacterCompatibility_accessor:AccessorBase<CHARACTERCOMPATIBILITY>
	{
		/// <summary>
		/// Same role as in the trigger accessor: uid to list position, built during attach.
		/// </summary>
		private Dictionary<UInt32,int> _uidtable;
		public CharacterCompatibility_accessor()
		{
		}
		public CharacterCompatibility_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}
		/// <summary>
		/// Same load sequence as the trigger accessor. Duplicate uids throw from Dictionary.Add and
		/// leave a partly filled _table.
		/// </summary>
		public override int attach(byte[] tableheader)
		{
			int ret;
			ret=_attach_header(tableheader,"CharacterCompatibility_accessor",0);
			if(ret<0)
				return ret;
			using(MemoryStream stream=new MemoryStream(tableheader))
			{
				int dataoffset,recordsize;
				dataoffset=GetTableDataOffset();
				recordsize=GetTableSize();
				_table=new List<CHARACTERCOMPATIBILITY>();
				_uidtable=new Dictionary<UInt32,int>();
				for(int idx=0;idx<GetSize();idx++)
				{
					CHARACTERCOMPATIBILITY record;
					record=new CHARACTERCOMPATIBILITY();
					stream.Seek(dataoffset,SeekOrigin.Begin);
					record.AttachData(stream,this);
					_table.Add(record);
					_uidtable.Add(record.uid,idx);
					dataoffset+=recordsize;
				}
			}
			return 0;
		}
		/// <summary>
		///  Get Enumerator.
		/// <summary>
		public new System.Collections.Generic.IEnumerator<UInt32> GetEnumerator()
		{
			// Enumerates keys in Dictionary order, not necessarily table order.
			foreach(System.Collections.Generic.KeyValuePair<UInt32,int> pair in _uidtable)
			{
				yield return pair.Key;
			}
			yield break;
		}
		/// <summary>
		/// record member access(uid).
		/// <summary>
		public CHARACTERCOMPATIBILITY this[UInt32 uid]
		{
			// Unknown uid or an unattached accessor is caught, logged, and turned into a default
			// record whose compatibilityList is null.
			get
			{
				try
				{
					return _table[_uidtable[uid]];
				}
				catch(Exception e)
				{
					Console.WriteLine(e);
				}
				return default(CHARACTERCOMPATIBILITY);
			}
		}
		/// <summary>
		///  record exits in table from uid.
		/// <summary>
		/// <param name="uid">uid</param>
		public bool HasUIDRecord(UInt32 uid)
		{
			// Checks key presence only; it does not read the record.
			return _uidtable.ContainsKey(uid);
		}
		/// <summary>
		/// uid.
		/// <summary>
		/// <param name="uid">uid</param>
		public UInt32 get_uid(UInt32 uid)
		{
			return _table[_uidtable[uid]].uid;
		}
		/// <summary>
		/// compatibility.
		/// <summary>
		/// <param name="uid">uid</param>
		public byte get_compatibilityList(UInt32 uid,int idx)
		{
			// idx must be within 0 to 55. Values outside that range throw
			// IndexOutOfRangeException, and an unknown uid throws KeyNotFoundException; neither is
			// caught here.
			return _table[_uidtable[uid]].compatibilityList[idx];
		}
	}
	/// <summary>
	/// CharacterCompatibilityList_accessor.
	/// </summary>
	[System.Serializable]
	public struct CHARACTERCOMPATIBILITYLIST
	{
		/// <summary>
		/// Each row stores a uid, a partner uid and one compatibility byte. The dictionary built by
		/// the accessor is keyed by uid alone.
		/// </summary>
		[SerializeField]
		private UInt32 _uid;
		/// <summary>
		/// uid.
		/// </summary>
		public UInt32 uid
		{
			get
			{
				return _uid;
			}
			private set
			{
				_uid = value;
			}
		}
		[SerializeField]
		private UInt32 _partnerUid;
		/// <summary>
		/// UID.
		/// </summary>
		public UInt32 partnerUid
		{
			get
			{
				return _partnerUid;
			}
			private set
			{
				_partnerUid = value;
			}
		}
		[SerializeField]
		private byte _compatibility;
		/// <summary>
		/// compatibility.
		/// </summary>
		public byte compatibility
		{
			get
			{
				return _compatibility;
			}
			private set
			{
				_compatibility = value;
			}
		}
		/// <summary>
		/// uid:ラベル.
		/// </summary>
		public const UInt32 ラベル = 0xffffffff;
		public const int RECORD_SIZE = 0;
		/// <summary>
		/// Reads 4 + 4 + 1 bytes of data plus 3 padding bytes, consuming 12 bytes per record.
		/// </summary>
		public void AttachData(Stream stream,AccessorBase<CHARACTERCOMPATIBILITYLIST> accessor)
		{
			BinaryReader reader;
			reader=new BinaryReader(stream);
			_uid=reader.ReadUInt32();
			_partnerUid=reader.ReadUInt32();
			_compatibility=reader.ReadByte();
			// Padding bytes are read and discarded to finish the record. attach reseeks before
			// each row, so these reads do not decide where the next row starts.
			reader.ReadByte(); //padding
			reader.ReadByte(); //padding
			reader.ReadByte(); //padding
		}
	}
	/// <summary>
	/// CHARACTERCOMPATIBILITYLIST_ACCESSOR.
	/// </summary>
	[System.Serializable]
	public class CharacterCompatibilityList_accessor:AccessorBase<CHARACTERCOMPATIBILITYLIST>
	{
		private Dictionary<UInt32,int> _uidtable;
		public CharacterCompatibilityList_accessor()
		{
		}
		public CharacterCompatibilityList_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}
		/// <summary>
		/// Each row's uid must be unique across the table, because Dictionary.Add rejects repeats.
		/// Two rows with the same uid and different partnerUid values would make attach throw.
		/// </summary>
		public override int attach(byte[] tableheader)
		{
			int ret;
			ret=_attach_header(tableheader,"CharacterCompatibilityList_accessor",0);
			if(ret<0)
				return ret;
			using(MemoryStream stream=new MemoryStream(tableheader))
			{
				int dataoffset,recordsize;
				dataoffset=GetTableDataOffset();
				recordsize=GetTableSize();
				_table=new List<CHARACTERCOMPATIBILITYLIST>();
				_uidtable=new Dictionary<UInt32,int>();
				for(int idx=0;idx<GetSize();idx++)
				{
					CHARACTERCOMPATIBILITYLIST record;
					record=new CHARACTERCOMPATIBILITYLIST();
					stream.Seek(dataoffset,SeekOrigin.Begin);
					record.AttachData(stream,this);
					_table.Add(record);
					_uidtable.Add(record.uid,idx);
					dataoffset+=recordsize;
				}
			}
			return 0;
		}
		/// <summary>
		///  Get Enumerator.
		/// <summary>
		public new System.Collections.Generic.IEnumerator<UInt32> GetEnumerator()
		{
			foreach(System.Collections.Generic.KeyValuePair<UInt32,int> pair in _uidtable)
			{
				yield return pair.Key;
			}
			yield break;
		}
		/// <summary>
		/// record member access(uid).
		/// <summary>
		public CHARACTERCOMPATIBILITYLIST this[UInt32 uid]
		{
			// Failure returns default(CHARACTERCOMPATIBILITYLIST), with uid, partnerUid and
			// compatibility all 0, after printing the exception.
			get
			{
				try
				{
					return _table[_uidtable[uid]];
				}
				catch(Exception e)
				{
					Console.WriteLine(e);
				}
				return default(CHARACTERCOMPATIBILITYLIST);
			}
		}
		/// <summary>
		/// uid.
		/// <summary>
		/// <param name="uid">uid</param>
		public UInt32 get_uid(UInt32 uid)
		{
			return _table[_uidtable[uid]].uid;
		}
		/// <summary>
		/// UID.
		/// <summary>
		/// <param name="uid">uid</param>
		public UInt32 get_partnerUid(UInt32 uid)
		{
			// Returns the partner uid stored for the row keyed by uid. An unknown uid throws
			// KeyNotFoundException.
			return _table[_uidtable[uid]].partnerUid;
		}
		/// <summary>
		/// compatibility.
		/// <summary>
		/// <param name="uid">uid</param>
		public byte get_compatibility(UInt32 uid)
		{
			return _table[_uidtable[uid]].compatibility;
		}
	}
	/// <summary>
	/// CHARACTEREXP_TABLE.
	/// </summary>
	[System.Serializable]
	public struct CHARACTEREXPTABLE
	{
		/// <summary>
		/// NextExp holds the experience needed to level up, and SumExp the cumulative experience.
		/// Both are unsigned 32-bit values read directly from the record.
		/// </summary>
		[SerializeField, Tooltip("レベルアップに必要な  経験値")]
		private UInt32 _NextExp;
		/// <summary>
		/// レベルアップに必要な  経験値.
		/// </summary>
		public UInt32 NextExp
		{
			get
			{
				return _NextExp;
			}
			private set
			{
				_NextExp = value;
			}
		}
		[SerializeField, Tooltip("累計の経験値")]
		private UInt32 _SumExp;
		/// <summary>
		/// 累計の経験値.
		/// </summary>
		public UInt32 SumExp
		{
			get
			{
				return _SumExp;
			}
			private set
			{
				_SumExp = value;
			}
		}
		public const int RECORD_SIZE = 0;
		/// <summary>
		/// Reads 8 bytes: NextExp then SumExp. The record has no uid, so rows are identified only
		/// by position.
		/// </summary>
		public void AttachData(Stream stream,AccessorBase<CHARACTEREXPTABLE> accessor)
		{
			BinaryReader reader;
			reader=new BinaryReader(stream);
			_NextExp=reader.ReadUInt32();
			_SumExp=reader.ReadUInt32();
		}
	}
	/// <summary>
	/// CHARACTEREXP_TABLE_accessor.
	/// </summary>
	[System.Serializable]
	public class CharacterExpTable_accessor:AccessorBase<CHARACTEREXPTABLE>
	{
		public CharacterExpTable_accessor()
		{
		}
		public CharacterExpTable_accessor(byte[] tableheader)
		{
			attach(tableheader);
		}
		/// <summary>
		/// Builds only _table, with no uid dictionary. Lookups go by zero-based record number in
		/// file order.
		/// </summary>
		public override int attach(byte[] tableheader)
		{
			int ret;
			ret=_attach_header(tableheader,"CharacterExpTable_accessor",0);
			if(ret<0)
				return ret;
			using(MemoryStream stream=new MemoryStream(tableheader))
			{
				int dataoffset,recordsize;
				dataoffset=GetTableDataOffset();
				recordsize=GetTableSize();
				_table=new List<CHARACTEREXPTABLE>();
				for(int idx=0;idx<GetSize();idx++)
				{
					CHARACTEREXPTABLE record;
					record=new CHARACTEREXPTABLE();
					stream.Seek(dataoffset,SeekOrigin.Begin);
					record.AttachData(stream,this);
					_table.Add(record);
					dataoffset+=recordsize;
				}
			}
			return 0;
		}
		/// <summary>
		/// record member access(index).
		/// <summary>
		public CHARACTEREXPTABLE this[int recordno]
		{
			// An index below 0 or at or beyond the record count raises
			// ArgumentOutOfRangeException. That is caught and logged, and the caller gets a record
			// with both values 0.
			get
			{
				try
				{
					return _table[recordno];
				}
				catch(Exception e)
				{
					Console.WriteLine(e);
				}
				return default(CHARACTEREXPTABLE);
			}
		}
		/// <summary>
		/// レベルアップに必要な  経験値.
		/// <summary>
		/// <param name="recordno">record index</param>
		public UInt32 get_NextExp(int recordno)
		{
			// No bounds handling: an out-of-range recordno throws ArgumentOutOfRangeException from
			// the list.
			return _table[recordno].NextExp;
		}
		/// <summary>
		/// 累計の経験値.
		/// <summary>
		/// <param name="recordno">record index</param>
		public UInt32 get_SumExp(int recordno)
		{
			return _table[recordno].SumExp;
		}
	}
	/// <summary>
	/// CHARACTERINFO.
	/// </summary>
	[System.Serializable]
	public struct CHARACTERINFO
	{
		/// <summary>
		/// Most fields here are UInt32 values stored as read. Only photography_action is turned
		/// into text, through the accessor during AttachData.
		/// </summary>
		[SerializeField]
		private UInt32 _uid;
		/// <summary>
		/// UID.
		/// </summary>
		public UInt32 uid
		{
			get
			{
				return _uid;
			}
			private set
			{
				_uid = value;
			}
		}
		[SerializeField, Tooltip("名前")]
		private UInt32 _name;
		/// <summary>
		/// name.
		/// </summary>
		public UInt32 name
		{
			get
			{
				return _name;
			}
			private set
			{
				_name = value;
			}
		}
		[SerializeField, Tooltip("身長")]
		private UInt32 _text_height;
		/// <summary>
		/// text_height.
		/// </summary>
		public UInt32 text_height
		{
			get
			{
				return _text_height;
			}
			private set
			{
				_text_height = value;
			}
		}
		[SerializeField, Tooltip("血液型")]
		private UInt32 _text_bloodType;
		/// <summary>
		/// text_bloodType.
		/// </summary>
		public UInt32 text_bloodType
		{
			get
			{
				return _text_bloodType;
			}
			private set
			{
				_text_bloodType = value;
			}
		}
		[SerializeField, Tooltip("誕生日")]
		private UInt32 _text_birtday;
		/// <summary>
		/// text_birtday.
		/// </summary>
		public UInt32 text_birtday
		{
			get
			{
				return _text_birtday;
			}
			private set
			{
				_text_birtday = value;
			}
		}
		[SerializeField, Tooltip("自己紹介")]
		private UInt32 _text_fvorite_tank;
		/// <summary>
		/// text_fvorite_tank.
		/// </summary>
		public UInt32 text_fvorite_tank
		{
			get
			{
				return _text_fvorite_tank;
			}
			private set
			{
				_text_fvorite_tank = value;
			}
		}
		[SerializeField, Tooltip("キャラ説明")]
		private UInt32 _commentary;
		/// <summary>
		/// commentary.
		/// </summary>
		public UInt32 commentary
		{
			get
			{
				return _commentary;
			}
			private set
			{
				_commentary = value;
			}
		}
		[SerializeField, Tooltip("素体アイコン")]
		private UInt32 _icon;
		/// <summary>
		/// icon.
		/// </summary>
		public UInt32 icon
		{
			get
			{
				return _icon;
			}
			private set
			{
				_icon = value;
			}
		}
		[SerializeField, Tooltip("ガシャ顔アイコン")]
		private UInt32 _gasha_fase;
		/// <summary>
		/// gasha_fase.
		/// </summary>
		public UInt32 gasha_fase
		{
			get
			{
				return _gasha_fase;
			}
			private set
			{
				_gasha_fase = value;
			}
		}
		[SerializeField, Tooltip("全身画像")]
		private UInt32 _full_length_Image;
		/// <summary>
		/// full_length_Image.
		/// </summary>
		public UInt32 full_length_Image
		{
			get
			{
				return _full_length_Image;
			}
			private set
			{
				_full_length_Image = value;
			}
		}
		[SerializeField, Tooltip("SDキャラのベース画像")]
		private UInt32 _sd_image;
		/// <summary>
		/// sd_image.
		/// </summary>
		public UInt32 sd_image
		{
			get
			{
				return _sd_image;
			}
			private set
			{
				_sd_image = value;
			}
		}
		[SerializeField, Tooltip("SDキャラの裏面画像")]
		private UInt32 _sd_back_image;
		/// <summary>
		/// sd_back_image.
		/// </summary>
		public UInt32 sd_back_image
		{
			get
			{
				return _sd_back_image;
			}
			private set
			{
				_sd_back_image = value;
			}
		}
		[SerializeField, Tooltip("基本の体衣装")]
		private UInt32 _default_costume_body;
		/// <summary>
		/// default_costume_body.
		/// </summary>
		public UInt32 default_costume_body
		{
			get
			{
				return _default_costume_body;
			}
			private set
			{
				_default_costume_body = value;
			}
		}
		[SerializeField, Tooltip("基本の髪衣装")]
		private UInt32 _default_costume_hair;
		/// <summary>
		/// default_costume_hair.
		/// </summary>
		public UInt32 default_costume_hair
		{
			get
			{
				return _default_costume_hair;
			}
			private set
			{
				_default_costume_hair = value;
			}
		}
		[SerializeField, Tooltip("体のオーバーライドアニメーターコントローラー")]
		private UInt32 _override_body_animator_controller;
		/// <summary>
		/// override_body_animator_controller.
		/// </summary>
		public UInt32 override_body_animator_controller
		{
			get
			{
				return _override_body_animator_controller;
			}
			private set
			{
				_override_body_animator_controller = value;
			}
		}
		[SerializeField, Tooltip("頭のオーバーライドアニメーターコントローラー")]
		private UInt32 _override_head_animator_controller;
		/// <summary>
		/// override_head_animator_controller.
		/// </summary>
		public UInt32 override_head_animator_controller
		{
			get
			{
				return _override_head_animator_controller;
			}
			private set
			{
				_override_head_animator_controller = value;
			}
		}
		[SerializeField, Tooltip("髪のオーバーライドアニメーターコントローラー")]
		private UInt32 _override_hair_animator_controller;
		/// <summary>
		/// override_hair_animator_controller.
		/// </summary>
		public UInt32 override_hair_animator_controller
		{
			get
			{
				return _override_hair_animator_controller;
			}
			private set
			{
				_override_hair_animator_controller = value;
			}
		}
		[SerializeField, Tooltip("3D会話劇用の体のオーバーライドアニメーターコントローラー")]
		private UInt32 _talk3D_body_animator_controller;
		/// <summary>
		/// talk3D_body_animator_controller.
		/// </summary>
		public UInt32 talk3D_body_animator_controller
		{
			get
			{
				return _talk3D_body_animator_controller;
			}
			private set
			{
				_talk3D_body_animator_controller = value;
			}
		}
		[SerializeField, Tooltip("3D会話劇用の頭のアニメーターコントローラー")]
		private UInt32 _talk3D_head_animator_controller;
		/// <summary>
		/// talk3D_head_animator_controller.
		/// </summary>
		public UInt32 talk3D_head_animator_controller
		{
			get
			{
				return _talk3D_head_animator_controller;
			}
			private set
			{
				_talk3D_head_animator_controller = value;
			}
		}
		[SerializeField, Tooltip("3D会話劇用の頭のオーバーライドアニメーターコントローラー")]
		private UInt32 _talk3D_hair_animator_controller;
		/// <summary>
		/// talk3D_hair_animator_controller.
		/// </summary>
		public UInt32 talk3D_hair_animator_controller
		{
			get
			{
				return _talk3D_hair_animator_controller;
			}
			private set
			{
				_talk3D_hair_animator_controller = value;
			}
		}
		[SerializeField, Tooltip("ホーム関連SD指定")]
		private UInt32 _default_home_sd_image;
		/// <summary>
		/// ホーム関連SD指定.
		/// </summary>
		public UInt32 default_home_sd_image
		{
			get
			{
				return _default_home_sd_image;
			}
			private set
			{
				_default_home_sd_image = value;
			}
		}
		[SerializeField, Tooltip("ホーム関連SD笑い指定")]
		private UInt32 _home_sd_laugh_image;
		/// <summary>
		/// ホーム関連SD笑い指定.
		/// </summary>
		public UInt32 home_sd_laugh_image
		{
			get
			{
				return _home_sd_laugh_image;
			}
			private set
			{
				_home_sd_laugh_image = value;
			}
		}
		[SerializeField, Tooltip("ホーム関連SD苦笑い指定")]
		private UInt32 _home_sd_bitter_smile_image;
		/// <summary>
		/// ホーム関連SD苦笑い指定.
		/// </summary>
		public UInt32 home_sd_bitter_smile_image
		{
			get
			{
				return _home_sd_bitter_smile_image;
			}
			private set
			{
				_home_sd_bitter_smile_image = value;
			}
		}
		/// <summary>
		/// A 4-byte IEEE 754 float read with ReadSingle, unlike the surrounding integer fields.
		/// </summary>
		[SerializeField, Tooltip("ワールドマップでの吹き出し用SDオフセット(x座標)")]
		private float _worldMap_offset_x;
		/// <summary>
		/// ワールドマップでの吹き出し用SDオフセット(x座標).
		/// </summary>
		public float worldMap_offset_x
		{
			get
			{
				return _worldMap_offset_x;
			}
			private set
			{
				_worldMap_offset_x = value;
			}
		}
		[SerializeField, Tooltip("ワールドマップでの吹き出し用SDオフセット(ｙ座標)")]
		private float _worldMap_offset_y;
		/// <summary>
		/// ワールドマップでの吹き出し用SDオフセット(ｙ座標).
		/// </summary>
		public float worldMap_offset_y
		{
			get
			{
				return _worldMap_offset_y;
			}
			private set
			{
				_worldMap_offset_y = value;
			}
		}
		[SerializeField, MarshalAs(UnmanagedType.ByValArray, SizeConst = HOME_TALK_NUMBER), Tooltip("ホーム用の吹き出し会話の指定")]
		private UInt32[] _home_talk;
		/// <summary>
		/// ホーム用の吹き出し会話の指定.
		/// </summary>
		public UInt32[] home_talk
		{
			get
			{
				return _home_talk;
			}
			private set
			{
				_home_talk = value;
			}
		}
		[SerializeField, MarshalAs(UnmanagedType.ByValArray, SizeConst = HOME_3D_TALK_NUMBER), Tooltip("3D会話の指定")]
		private UInt32[] _home_3d_talk;
		/// <summary>
		/// 3D会話の指定.
		/// </summary>
		public UInt32[] home_3d_talk
		{
			get
			{
				return _home_3d_talk;
			}
			private set
			{
				_home_3d_talk = value;
			}
		}
		[SerializeField, MarshalAs(UnmanagedType.ByValArray, SizeConst = HOME_SEASON_3D_TALK_NUMBER), Tooltip("3D会話の時節挨拶")]
		private UInt32[] _home_season_3d_talk;
		/// <summary>
		/// 3D会話の時節挨拶.
		/// </summary>
		public UInt32[] home_season_3d_talk
		{
			get
			{
				return _home_season_3d_talk;
			}
			private set
			{
				_home_season_3d_talk = value;
			}
		}
		[SerializeField, MarshalAs(UnmanagedType.ByValArray, SizeConst = TOUCH_REACTION_NUMBER), Tooltip("タッチした時の反応")]
		private UInt32[] _touch_reaction;
		/// <summary>
		/// タッチした時の反応.
		/// </summary>
		public UInt32[] touch_reaction
		{
			get
			{
				return _touch_reaction;
			}
			private set
			{
				_touch_reaction = value;
			}
		}
		[SerializeField, Tooltip("お出かけ出発リアクション")]
		private UInt32 _goout_go;
		/// <summary>
		/// goout_go.
		/// </summary>
		public UInt32 goout_go
		{
			get
			{
				return _goout_go;
			}
			private set
			{
				_goout_go = value;
			}
		}
		[SerializeField, Tooltip("お出かけ帰還リアクション")]
		private UInt32 _goout_return;
		/// <summary>
		/// goout_return.
		/// </summary>
		public UInt32 goout_return
		{
			get
			{
				return _goout_return;
			}
			private set
			{
				_goout_return = value;
			}
		}
		[SerializeField, Tooltip("リザルト３D演出時のカメラ用コントローラー【勝利用】")]
		private UInt32 _result_cameraOC_win;
		/// <summary>
		/// リザルト３D演出時のカメラ用コントローラー【勝利用】.
		/// </summary>
		public UInt32 result_cameraOC_win
		{
			get
			{
				return _result_cameraOC_win;
			}
			private set
			{
				_result_cameraOC_win = value;
			}
		}
		[SerializeField, Tooltip("リザルト３D演出時のカメラ用コントローラー【敗北用】")]
		private UInt32 _result_cameraOC_lose;
		/// <summary>
		/// リザルト３D演出時のカメラ用コントローラー【敗北用】.
		/// </summary>
		public UInt32 result_cameraOC_lose
		{
			get
			{
				return _result_cameraOC_lose;
			}
			private set
			{
				_result_cameraOC_lose = value;
			}
		}
		[SerializeField, MarshalAs(UnmanagedType.ByValArray, SizeConst = UNLOCKREWARD_NUMBER)]
		private UInt32[] _UnlockReward;
		/// <summary>
		/// UnlockReward.
		/// </summary>
		public UInt32[] UnlockReward
		{
			get
			{
				return _UnlockReward;
			}
			private set
			{
				_UnlockReward = value;
			}
		}
		/// <summary>
		/// Signed, unlike the neighbouring fields, so the stored bonus may be negative.
		/// </summary>
		[SerializeField, Tooltip("おでかけ報酬ボーナス")]
		private Int32 _travelBonus;
		/// <summary>
		/// おでかけ報酬ボーナス.
		/// </summary>
		public Int32 travelBonus
		{
			get
			{
				return _travelBonus;
			}
			private set
			{
				_travelBonus = value;
			}
		}
		[SerializeField, Tooltip("おでかけ抽選加算値")]
		private UInt32 _travelBonusVal;
		/// <summary>
		/// おでかけ抽選加算値.
		/// </summary>
		public UInt32 travelBonusVal
		{
			get
			{
				return _travelBonusVal;
			}
			private set
			{
				_travelBonusVal = value;
			}
		}
		[SerializeField, Tooltip("掛け合い用UID")]
		private UInt32 _battleTalkUid;
		/// <summary>
		/// 掛け合い用UID.
		/// </summary>
		public UInt32 battleTalkUid
		{
			get
			{
				return _battleTalkUid;
			}
			private set
			{
				_battleTalkUid = value;
			}
		}
		[SerializeField]
		private UInt32 _card_uid;
		/// <summary>
		/// card_uid.
		/// </summary>
		public UInt32 card_uid
		{
			get
			{
				return _card_uid;
			}
			private set
			{
				_card_uid = value;
			}
		}
		/// <summary>
		/// Each element is resolved from a stored Int32 by GetStringUTF8, so the array holds text
		/// rather than the raw numbers.
		/// </summary>
		[SerializeField, MarshalAs(UnmanagedType.ByValArray, SizeConst = PHOTOGRAPHY_ACTION_NUMBER), Tooltip("撮影用アクション")]
		private String[] _photography_action;
		/// <summary>
		/// 撮影用アクション.
		/// </summary>
		public String[] photography_action
		{
			get
			{
				return _photography_action;
			}
			private set
			{
				_photography_action = value;
			}
		}
		[SerializeField, Tooltip("あだ名")]
		private UInt16 _nickname;
		/// <summary>
		/// あだ名.
		/// </summary>
		public UInt16 nickname
		{
			get
			{
				return _nickname;
			}
			private set
			{
				_nickname = value;
			}
		}
		[SerializeField, Tooltip("声優")]
		private UInt16 _cv_name;
		/// <summary>
		/// 声優.
		/// </summary>
		public UInt16 cv_name
		{
			get
			{
				return _cv_name;
			}
			private set
			{
				_cv_name = value;
			}
		}
		[SerializeField, Tooltip("原作搭乗戦車")]
		private UInt16 _original_tank;
		/// <summary>
		/// 原作搭乗戦車.
		/// </summary>
		public UInt16 original_tank
		{
			get
			{
				return _original_tank;
			}
			private set
			{
				_original_tank = value;
			}
		}
		[SerializeField, Tooltip("リスト表示有効設定")]
		private byte _list_display;
		/// <summary>
		/// リスト表示有効設定.
		/// </summary>
		public byte list_display
		{
			get
			{
				return _list_display;
			}
			private set
			{
				_list_display = value;
			}
		}
		[SerializeField, Tooltip("学校")]
		private byte _school;
		/// <summary>
		/// 学校.
		/// </summary>
		public byte school
		{
			get
			{
				return _school;
			}
			private set
			{
				_school = value;
			}
		}
		[SerializeField, Tooltip("原作所属チーム")]
		private byte _original_team;
		/// <summary>
		/// 原作所属チーム.
		/// </summary>
		public byte original_team
		{
			get
			{
				return _original_team;
			}
			private set
			{
				_original_team = value;
			}
		}
		[SerializeField, Tooltip("原作の役割")]
		private byte _original_position;
		/// <summary>
		/// 原作の役割.
		/// </summary>
		public byte original_position
		{
			get
			{
				return _original_position;
			}
			private set
			{
				_original_position = value;
			}
		}
		[SerializeField, Tooltip("モデルサイズ指定 SS:0 S:1 M:2 L:3")]
		private byte _model_size;
		/// <summary>
		/// モデルサイズ指定 SS:0 S:1 M:2 L:3.
		/// </summary>
		public byte model_size
		{
			get
			{
				return _model_size;
			}
			private set
			{
				_model_size = value;
			}
		}
		/// <summary>
		/// These counts set both the array lengths allocated in AttachData and how many values it
		/// reads per array. Changing one without the binary layout shifts every later field.
		/// </summary>
		public const int HOME_TALK_NUMBER = 8;
		public const int HOME_3D_TALK_NUMBER = 3;
		public const int HOME_SEASON_3D_TALK_NUMBER = 3;
		public const int TOUCH_REACTION_NUMBER = 3;
		public const int UNLOCKREWARD_NUMBER = 21;
		public const int PHOTOGRAPHY_ACTION_NUMBER = 3;
		/// <summary>
		/// uid:_miho.
		/// </summary>
		public const UInt32 MIHO = 1;
		public const int RECORD_SIZE = 0;
		/// <summary>
		/// Consumes 308 bytes per record: 23 UInt32 values (92), 2 floats (100), the 8+3+3+3 talk
		/// and reaction entries (168), 4 UInt32 values (184), 21 unlock rewards (268), 4 more
		/// UInt32 values (284), 3 string offsets (296), 3 UInt16 values (302), 5 bytes (307) and 1
		/// padding byte (308). Fields must be read in exactly this order to match the layout.
		/// </summary>
		public void AttachData(Stream stream,AccessorBase<CHARACTERINFO> accessor)
		{
			BinaryReader reader;
			reader=new BinaryReader(stream);
			_uid=reader.ReadUInt32();
			_name=reader.ReadUInt32();
			_text_height=reader.ReadUInt32();
			_text_bloodType=reader.ReadUInt32();
			_text_birtday=reader.ReadUInt32();
			_text_fvorite_tank=reader.ReadUInt32();
			_commentary=reader.ReadUInt32();
			_icon=reader.ReadUInt32();
			_gasha_fase=reader.ReadUInt32();
			_full_length_Image=reader.ReadUInt32();
			_sd_image=reader.ReadUInt32();
			_sd_back_image=reader.ReadUInt32();
			_default_costume_body=reader.ReadUInt32();
			_default_costume_hair=reader.ReadUInt32();
			_override_body_animator_controller=reader.ReadUInt32();
			_override_head_animator_controller=reader.ReadUInt32();
			_override_hair_animator_controller=reader.ReadUInt32();
			_talk3D_body_animator_controller=reader.ReadUInt32();
			_talk3D_head_animator_controller=reader.ReadUInt32();
			_talk3D_hair_animator_controller=reader.ReadUInt32();
			_default_home_sd_image=reader.ReadUInt32();
			_home_sd_laugh_image=reader.ReadUInt32();
			_home_sd_bitter_smile_image=reader.ReadUInt32();
			// ReadSingle takes the next 4 bytes as a little-endian float. A reordered layout would
			// reinterpret integer bytes as floats without any error.
			_worldMap_offset_x=reader.ReadSingle();
			_worldMap_offset_y=reader.ReadSingle();
			// Each array is allocated with its declared count before filling, so its length always
			// matches the constant, whatever the serialized Unity value was.
			_home_talk=new UInt32[HOME_TALK_NUMBER];
			for(int __idx=0;__idx<HOME_TALK_NUMBER;++__idx)
				_home_talk[__idx]=reader.ReadUInt32();
			_home_3d_talk=new UInt32[HOME_3D_TALK_NUMBER];
			for(int __idx=0;__idx<HOME_3D_TALK_NUMBER;++__idx)
				_home_3d_talk[__idx]=reader.ReadUInt32();
			_home_season_3d_talk=new UInt32[HOME_SEASON_3D_TALK_NUMBER];
			for(int __idx=0;__idx<HOME_SEASON_3D_TALK_NUMBER;++__idx)
				_home_season_3d_talk[__idx]=reader.ReadUInt32();
			_touch_reaction=new UInt32[TOUCH_REACTION_NUMBER];
			for(int __idx=0;__idx<TOUCH_REACTION_NUMBER;++__idx)
				_touch_reaction[__idx]=reader.ReadUInt32();
			_goout_go=reader.ReadUInt32();
			_goout_return=reader.ReadUInt32();
			_result_cameraOC_win=reader.ReadUInt32();
			_result_cameraOC_lose=reader.ReadUInt32();
			_UnlockReward=new UInt32[UNLOCKREWARD_NUMBER];
			for(int __idx=0;__idx<UNLOCKREWARD_NUMBER;++__idx)
				_UnlockReward[__idx]=reader.ReadUInt32();
			// Read with ReadInt32 to keep the sign of travelBonus.
			_travelBonus=reader.ReadInt32();
			_travelBonusVal=reader.ReadUInt32();
			_battleTalkUid=reader.ReadUInt32();
			_card_uid=reader.ReadUInt32();
			_photography_action=new String[PHOTOGRAPHY_ACTION_NUMBER];
			// Three Int32 values are read and each is resolved right away by
			// accessor.GetStringUTF8. The accessor passed in must therefore already have its
			// string data available when AttachData runs.
			for(int __idx=0;__idx<PHOTOGRAPHY_ACTION_NUMBER;++__idx)
				_photography_action[__idx]=accessor.GetStringUTF8(reader.ReadInt32());
			// Three 2-byte unsigned values follow the strings. They come after all 4-byte fields,
			// so the record shifts from 4-byte to 2-byte and then 1-byte fields.
			_nickname=reader.ReadUInt16();
			_cv_name=reader.ReadUInt16();
			_original_tank=reader.ReadUInt16();
			_list_display=reader.ReadByte();
			_school=reader.ReadByte();
			_original_team=reader.ReadByte();
			_original_position=reader.ReadByte();
			// No range check is applied, so any byte value 0 to 255 is stored as read.
			_model_size=reader.ReadByte();
			// One padding byte brings the record from 307 to 308 bytes, a multiple of 4.
			reader.ReadByte(); //padding
		}
	}
	/// <summary>
	/// CHARACTERINTRODUCTION_INFO.
	/// </summary>
	[System.Serializable]
	public struct CHARACTERINTRODUCTIONINFO
	{
		/// <summary>
		/// All four fields of this record are UInt32 values stored as read. None is resolved to
		/// text here, and the record has no uid field.
		/// </summary>
		[SerializeField, Tooltip("キャラ名")]
		private UInt32 _name;
		/// <summary>
		/// キャラ名.
		/// </summary>
		public UInt32 name
		{
			get
			{
				return _name;
			}
			private set
			{
				_name = value;
			}
		}
		[SerializeField, Tooltip("担当声優")]
		private UInt32 _CV;
		/// <summary>
		/// 担当声優.
		/// </summary>
		public UInt32 CV
		{
			get
			{
				return _CV;
			}
			private set
			{
				_CV = value;
			}
		}
		[SerializeField, Tooltip("キャラ説明")]
		private UInt32 _detail;
		/// <summary>
		/// キャラ説明.
		/// </summary>
		public UInt32 detail
		{
			get
			{
				return _detail;
			}
			private set
			{
				_detail = value;
			}
		}
		[SerializeField, Tooltip("キャラクター紹介画像")]
		private UInt32 _image;
		/// <summary>
		/// キャラクター紹介画像.
		/// </summary>
		public UInt32 image
		{
			get
			{
				return _image;
			}
			private set
			{
				_image = value;
			}
		}
		public const int RECORD_SIZE = 0;
		/// <summary>
		/// Reads 16 bytes: name, CV, detail and image, each a 4-byte unsigned value in that order.
		/// The accessor argument is not used because no field is a string.
		/// </summary>
		public void AttachData(Stream stream,AccessorBase<CHARACTERINTRODUCTIONINFO> accessor)
		{
			BinaryReader reader;
			reader=new BinaryReader(stream);
			_name=reader.ReadUInt32();
			_CV=reader.ReadUInt32();
			_detail=reader.ReadUInt32();
			_image=reader.ReadUInt32();
		}
	}
}
