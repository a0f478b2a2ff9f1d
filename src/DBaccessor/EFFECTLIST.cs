/*
 * Holds one effect record decoded from a binary stream. AttachData reads two little-endian uints
 * and two single bytes, then consumes two more bytes, 12 bytes in all; the accessor parameter is
 * not used.
 */
using UnityEngine;
using System.IO;
using System;

namespace DBaccessor {
	[Serializable]
	public struct EFFECTLIST {
		
		[SerializeField] [Tooltip("変更不可")] private uint _uid;
		[SerializeField] [Tooltip("リソース")] private uint _resource;
		[SerializeField] [Tooltip("読み込みグループ")] private byte _load_group;
		[SerializeField] [Tooltip("ループ再生")] private byte _loopFlag;

		public uint uid { get => _uid; private set => _uid = value; }
		public uint resource { get => _resource; private set => _resource = value; }
		public byte load_group { get => _load_group; private set => _load_group = value; }
		public byte loopFlag { get => _loopFlag; private set => _loopFlag = value; }

		public const uint WhiteFlag = 200001;
		
		public const int RECORD_SIZE = 0;

		public void AttachData(Stream stream, AccessorBase<EFFECTLIST> accessor)
		{
			// Not disposed, so the caller's stream remains open after the read.
			BinaryReader _reader = new BinaryReader(stream);

	        _uid = _reader.ReadUInt32();
	        _resource = _reader.ReadUInt32();
	        _load_group = _reader.ReadByte();
	        _loopFlag = _reader.ReadByte();
	        // The two trailing bytes are read and dropped, so the stream ends up 12 bytes past
	        // where the record began.
	        byte __dummy_1 = _reader.ReadByte();
	        byte __dummy_2 = _reader.ReadByte();
		}
	}
}
