/*
 * Describes a home-screen 3D talk record and decodes it from one binary stream. The outer struct's
 * AttachData creates a BinaryReader and reads seven 4-byte header values. It then hands the same
 * reader to two character-model entries and two time entries in turn, so every nested read
 * continues exactly where the previous one stopped. Strings are stored as 32-bit integers and
 * become text through the accessor's GetStringUTF8. Field order in each AttachData is the byte
 * layout: a 28-byte header, two 68-byte model blocks and two 6-byte time blocks, 176 bytes per
 * record.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace DBaccessor
{
	/// <summary>
	/// One character model's settings inside a record: charaId, then four timed points, each a
	/// float time in seconds followed by three trigger strings, in the same order AttachData reads
	/// them.
	/// </summary>
	[System.Serializable]
	public struct TALKHOME3DINFO_CHARAMODEL
	{
		[UnityEngine.SerializeField, UnityEngine.Tooltip("1体目")]
		public uint charaId;													//!< 参照キャラモデル
		[UnityEngine.SerializeField, UnityEngine.Tooltip("開始（秒）")]
		public float firstLineStartTtime;										//!< アニメーション終了「05第一会話シーンテキスト」第一フキダシテキスト表示開始後（秒、下限値設定）
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(からだ)")]
		public string firstLineStartTrigger_Boby;								//!< 「05第一会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(からだ)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(あたま)")]
		public string firstLineStartTrigger_Head;								//!< 「05第一会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(あたま)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(かみ)")]
		public string firstLineStartTrigger_Hair;								//!< 「05第一会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(かみ)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("開始（秒）")]
		public float firstLineMiddleTtime;										//!< アニメーション終了「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後（秒、下限値設定）
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(からだ)")]
		public string firstLineMiddleTrigger_Boby;								//!< 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(からだ)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(あたま)")]
		public string firstLineMiddleTrigger_Head;								//!< 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(あたま)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(かみ)")]
		public string firstLineMiddleTrigger_Hair;								//!< 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(かみ)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("開始（秒）")]
		public float secondLineStartTtime;										//!< アニメーション終了「60第二会話シーンテキスト」第一フキダシテキスト表示開始後（秒、下限値設定）
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(からだ)")]
		public string secondLineStartTrigger_Boby;								//!< 「60第二会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(からだ)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(あたま)")]
		public string secondLineStartTrigger_Head;								//!< 「60第二会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(あたま)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(かみ)")]
		public string secondLineStartTrigger_Hair;								//!< 「60第二会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(かみ)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("開始（秒）")]
		public float secondLineMiddleTtime;										//!< アニメーション終了「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後（秒、下限値設定）
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(からだ)")]
		public string secondLineMiddleTrigger_Boby;								//!< 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(からだ)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(あたま)")]
		public string secondLineMiddleTrigger_Head;								//!< 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(あたま)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("アクショントリガー(かみ)")]
		public string secondLineMiddleTrigger_Hair;								//!< 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(かみ)


		/// <summary>
		/// Consumes 68 bytes from the shared reader: one uint32 (4), four floats (16) and twelve
		/// string references (48). The caller positions the reader and nothing here seeks, so the
		/// order of these reads is the order of the bytes, and changing one shifts all the rest.
		/// </summary>
		public void AttachData(BinaryReader bin, AccessorBase<TALKHOME3DINFO> accessor)
		{
			this.charaId = bin.ReadUInt32();									//!< 参照キャラモデル
			this.firstLineStartTtime = bin.ReadSingle();						//!< アニメーション終了「05第一会話シーンテキスト」第一フキダシテキスト表示開始後（秒、下限値設定）
			// Each trigger is stored as an int32 that GetStringUTF8 on the owning accessor turns
			// into the string kept here.
			this.firstLineStartTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「05第一会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(からだ)
			this.firstLineStartTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「05第一会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(あたま)
			this.firstLineStartTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「05第一会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(かみ)
			this.firstLineMiddleTtime = bin.ReadSingle();						//!< アニメーション終了「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後（秒、下限値設定）
			this.firstLineMiddleTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(からだ)
			this.firstLineMiddleTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(あたま)
			this.firstLineMiddleTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「05第一会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(かみ)
			this.secondLineStartTtime = bin.ReadSingle();						//!< アニメーション終了「60第二会話シーンテキスト」第一フキダシテキスト表示開始後（秒、下限値設定）
			this.secondLineStartTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「60第二会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(からだ)
			this.secondLineStartTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「60第二会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(あたま)
			this.secondLineStartTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「60第二会話シーンテキスト」第一フキダシテキスト表示開始後のアクショントリガー(かみ)
			this.secondLineMiddleTtime = bin.ReadSingle();						//!< アニメーション終了「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後（秒、下限値設定）
			this.secondLineMiddleTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(からだ)
			this.secondLineMiddleTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(あたま)
			this.secondLineMiddleTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32()); //!< 「60第二会話シーンテキスト」第一フキダシテキスト文字送り開始後のアクショントリガー(かみ)
		}
	}

	/// <summary>
	/// A 6-byte time entry: a 2-byte year followed by four signed single bytes, so month, day, hour
	/// and minute each hold values from -128 to 127 as read.
	/// </summary>
	[System.Serializable]
	public struct TALKHOME3DINFO_TIMEDATA
	{
		[UnityEngine.SerializeField, UnityEngine.Tooltip("年")]
		public short year;														//!< 年
		[UnityEngine.SerializeField, UnityEngine.Tooltip("月")]
		public sbyte month;														//!< 月
		[UnityEngine.SerializeField, UnityEngine.Tooltip("日")]
		public sbyte day;														//!< 日
		[UnityEngine.SerializeField, UnityEngine.Tooltip("時")]
		public sbyte hour;														//!< 時
		[UnityEngine.SerializeField, UnityEngine.Tooltip("分")]
		public sbyte minute;													//!< 分


		/// <summary>
		/// Continues reading from the reader passed in by the outer record. It runs after both
		/// character-model blocks, so its bytes start 164 bytes into the record for the first entry
		/// and 170 for the second.
		/// </summary>
		public void AttachData(BinaryReader bin, AccessorBase<TALKHOME3DINFO> accessor)
		{
			this.year = bin.ReadInt16();										//!< 年
			this.month = bin.ReadSByte();										//!< 月
			this.day = bin.ReadSByte();											//!< 日
			this.hour = bin.ReadSByte();										//!< 時
			this.minute = bin.ReadSByte();										//!< 分
		}
	}

	/// <summary>
	/// The record type held by TalkHome3DInfo_accessor; its uid is the key that accessor indexes
	/// records by.
	/// </summary>
	[System.Serializable]
	public struct TALKHOME3DINFO
	{
		[UnityEngine.SerializeField, UnityEngine.Tooltip("変更不可")]
		private uint _uid;														//!< 管理番号
		[UnityEngine.SerializeField]
		private uint _next;														//!< 次の管理番号（無い場合は終了）
		[UnityEngine.SerializeField]
		private uint _chara;													//!< キャラクターID
		[UnityEngine.SerializeField]
		private uint _name;														//!< 話者のキャラクター名
		[UnityEngine.SerializeField]
		private uint _text;														//!< 表示文
		[UnityEngine.SerializeField]
		private int _voice;														//!< ボイスのbuidParamID
		[UnityEngine.SerializeField]
		private uint _lipSync;													//!< リップシンクのbuidParamID
		/// <summary>
		/// MarshalAs with ByValArray marks these arrays as fixed-length inline arrays for interop
		/// marshalling. Their lengths come from the same constants AttachData uses to allocate and
		/// fill them.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = CHARAMODEL_NUMBER)]
		[UnityEngine.SerializeField]
		private TALKHOME3DINFO_CHARAMODEL[] _CharaModel;						//!< 参照キャラモデル
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = TIMEDATA_NUMBER)]
		[UnityEngine.SerializeField]
		private TALKHOME3DINFO_TIMEDATA[] _TimeData;							//!< どの日付　不要になったので非表示


		/// <summary>
		/// These counts decide how many nested blocks AttachData reads. Raising CHARAMODEL_NUMBER
		/// from 2 to 3 would make each record consume 244 bytes instead of 176, and the stored data
		/// would have to match.
		/// </summary>
		public const int CHARAMODEL_NUMBER = 2;
		public const int TIMEDATA_NUMBER = 2;
		public const int RECORD_SIZE = 0;
		/// <summary>
		/// 管理番号
		/// </summary>
		public uint uid { get { return this._uid; } private set { this._uid = value; } }
		/// <summary>
		/// 次の管理番号（無い場合は終了）
		/// </summary>
		public uint next { get { return this._next; } private set { this._next = value; } }
		/// <summary>
		/// キャラクターID
		/// </summary>
		public uint chara { get { return this._chara; } private set { this._chara = value; } }
		/// <summary>
		/// 話者のキャラクター名
		/// </summary>
		public uint name { get { return this._name; } private set { this._name = value; } }
		/// <summary>
		/// 表示文
		/// </summary>
		public uint text { get { return this._text; } private set { this._text = value; } }
		/// <summary>
		/// ボイスのbuidParamID
		/// </summary>
		public int voice { get { return this._voice; } private set { this._voice = value; } }
		/// <summary>
		/// リップシンクのbuidParamID
		/// </summary>
		public uint lipSync { get { return this._lipSync; } private set { this._lipSync = value; } }
		/// <summary>
		/// 参照キャラモデル
		/// </summary>
		public TALKHOME3DINFO_CHARAMODEL[] CharaModel { get { return this._CharaModel; } private set { this._CharaModel = value; } }
		/// <summary>
		/// どの日付　不要になったので非表示
		/// </summary>
		public TALKHOME3DINFO_TIMEDATA[] TimeData { get { return this._TimeData; } private set { this._TimeData = value; } }

		/// <summary>
		/// Reads the fixed header first, then allocates both arrays fresh on each call, so a record
		/// never keeps entries from an earlier attach. A default-constructed record has both arrays
		/// null until this runs.
		/// </summary>
		public void AttachData(Stream stream, AccessorBase<TALKHOME3DINFO> accessor)
		{
			BinaryReader bin = new BinaryReader(stream);
			this._uid = bin.ReadUInt32();										//!< 管理番号
			this._next = bin.ReadUInt32();										//!< 次の管理番号（無い場合は終了）
			this._chara = bin.ReadUInt32();										//!< キャラクターID
			this._name = bin.ReadUInt32();										//!< 話者のキャラクター名
			this._text = bin.ReadUInt32();										//!< 表示文
			// voice is read as a signed int32, unlike the neighbouring unsigned fields, so stored
			// values above 2147483647 come back negative.
			this._voice = bin.ReadInt32();										//!< ボイスのbuidParamID
			this._lipSync = bin.ReadUInt32();									//!< リップシンクのbuidParamID
			this._CharaModel = new TALKHOME3DINFO_CHARAMODEL[CHARAMODEL_NUMBER];
			for (int _i_ = 0; _i_ < CHARAMODEL_NUMBER; ++_i_)
			{
				// Array elements are structs, so calling AttachData on _CharaModel[_i_] fills the
				// element in place rather than a copy.
				this._CharaModel[_i_].AttachData(bin, accessor);				//!< 参照キャラモデル
			}
			this._TimeData = new TALKHOME3DINFO_TIMEDATA[TIMEDATA_NUMBER];
			for (int _i_ = 0; _i_ < TIMEDATA_NUMBER; ++_i_)
			{
				this._TimeData[_i_].AttachData(bin, accessor);					//!< どの日付　不要になったので非表示
			}
		}
	}
} // namespace DBaccessor
