/*
 * Holds one home-screen talk record and fills it from a binary stream. AttachData reads seven
 * 4-byte values in a fixed order, one float time and six unsigned integers, so each record
 * consumes 28 bytes from the stream's current position.
 */
using System;
using System.IO;

namespace DBaccessor
{
	[System.Serializable]
	public struct TALKHOMEINFO
	{
		[UnityEngine.SerializeField, UnityEngine.Tooltip("変更不可")]
		private uint _uid;														//!< 管理番号
		[UnityEngine.SerializeField, UnityEngine.Tooltip("時間設定(秒)")]
		private float _time;													//!< 時間設定(秒)
		[UnityEngine.SerializeField, UnityEngine.Tooltip("次の移行先（無い場合終了）")]
		private uint _next;														//!< 次の移行先（無い場合終了）
		[UnityEngine.SerializeField, UnityEngine.Tooltip("喋るキャラ指定")]
		private uint _chara;													//!< 喋るキャラ指定
		[UnityEngine.SerializeField, UnityEngine.Tooltip("表示文")]
		private uint _text;														//!< 表示文
		[UnityEngine.SerializeField, UnityEngine.Tooltip("SDキャラのモーション")]
		private uint _sdMotion;													//!< SDキャラのモーション
		[UnityEngine.SerializeField, UnityEngine.Tooltip("SDキャラのリソース")]
		private uint _sdImageResId;												//!< SDキャラのリソース

		public const int RECORD_SIZE = 0;

		/// <summary>
		/// 管理番号
		/// </summary>
		public uint uid { get { return this._uid; } private set { this._uid = value; } }
		/// <summary>
		/// 時間設定(秒)
		/// </summary>
		public float time { get { return this._time; } private set { this._time = value; } }
		/// <summary>
		/// 次の移行先（無い場合終了）
		/// </summary>
		public uint next { get { return this._next; } private set { this._next = value; } }
		/// <summary>
		/// 喋るキャラ指定
		/// </summary>
		public uint chara { get { return this._chara; } private set { this._chara = value; } }
		/// <summary>
		/// 表示文
		/// </summary>
		public uint text { get { return this._text; } private set { this._text = value; } }
		/// <summary>
		/// SDキャラのモーション
		/// </summary>
		public uint sdMotion { get { return this._sdMotion; } private set { this._sdMotion = value; } }
		/// <summary>
		/// SDキャラのリソース
		/// </summary>
		public uint sdImageResId { get { return this._sdImageResId; } private set { this._sdImageResId = value; } }

		/// <summary>
		/// TalkHomeInfo_accessor.attach seeks the stream to each record's offset before calling
		/// this. The reader itself never seeks, so reordering these reads would misassign every
		/// field after the change.
		/// </summary>
		public void AttachData(Stream stream, AccessorBase<TALKHOMEINFO> accessor)
		{
			BinaryReader bin = new BinaryReader(stream);
			this._uid = bin.ReadUInt32();										//!< 管理番号
			// The float occupies the second 4-byte slot, bytes 4 to 7 of the record, read as IEEE
			// single precision.
			this._time = bin.ReadSingle();										//!< 時間設定(秒)
			this._next = bin.ReadUInt32();										//!< 次の移行先（無い場合終了）
			this._chara = bin.ReadUInt32();										//!< 喋るキャラ指定
			this._text = bin.ReadUInt32();										//!< 表示文
			this._sdMotion = bin.ReadUInt32();									//!< SDキャラのモーション
			this._sdImageResId = bin.ReadUInt32();								//!< SDキャラのリソース
		}
	}
} // namespace DBaccessor
