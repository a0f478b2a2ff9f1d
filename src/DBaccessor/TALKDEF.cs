/*
 * Holds one talk-definition record and fills it from a binary stream. AttachData reads six
 * little-endian 4-byte values in a fixed order. The second value becomes text by passing it to the
 * owning accessor's GetStringUTF8, so each record consumes 24 bytes from wherever the stream is
 * positioned.
 */
using System;
using System.IO;

namespace DBaccessor
{
	[System.Serializable]
	public struct TALKDEF
	{
		[UnityEngine.SerializeField, UnityEngine.Tooltip("変更不可")]
		private uint _uid;														//!< uid
		[UnityEngine.SerializeField]
		private string _text;													//!< テキスト
		[UnityEngine.SerializeField]
		private uint _resId;													//!< キャラリソース
		[UnityEngine.SerializeField]
		private uint _backResId;												//!< 背景リソース
		[UnityEngine.SerializeField]
		private uint _name;														//!< キャラ名
		[UnityEngine.SerializeField]
		private uint _se;														//!< se

		public const uint Change = 1006;

		public const int RECORD_SIZE = 0;

		public uint uid { get { return this._uid; } private set { this._uid = value; } }
		/// <summary>
		/// テキスト
		/// </summary>
		public string text { get { return this._text; } private set { this._text = value; } }
		/// <summary>
		/// キャラリソース
		/// </summary>
		public uint resId { get { return this._resId; } private set { this._resId = value; } }
		/// <summary>
		/// 背景リソース
		/// </summary>
		public uint backResId { get { return this._backResId; } private set { this._backResId = value; } }
		/// <summary>
		/// キャラ名
		/// </summary>
		public uint name { get { return this._name; } private set { this._name = value; } }
		/// <summary>
		/// se
		/// </summary>
		public uint se { get { return this._se; } private set { this._se = value; } }

		/// <summary>
		/// Reading starts at the stream's current position, which TalkDef_accessor.attach sets by
		/// seeking to the record's offset before each call. The read order must match the stored
		/// layout, since moving one line shifts every later field.
		/// </summary>
		public void AttachData(Stream stream, AccessorBase<TALKDEF> accessor)
		{
			BinaryReader bin = new BinaryReader(stream);
			this._uid = bin.ReadUInt32();										//!< uid
			this._text = accessor.GetStringUTF8(bin.ReadInt32());				//!< テキスト
			this._resId = bin.ReadUInt32();										//!< キャラリソース
			this._backResId = bin.ReadUInt32();									//!< 背景リソース
			this._name = bin.ReadUInt32();										//!< キャラ名
			this._se = bin.ReadUInt32();										//!< se
		}
	}
} // namespace DBaccessor
