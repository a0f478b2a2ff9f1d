/*
 * Holds one gasha-limit record: a uid, a message ID and a text-type flag, which AttachData fills
 * from a little-endian stream. Per the tooltip, the flag is 0 for messages that contain <arg 0>
 * and 1 for messages without it.
 */
using System;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
[System.Serializable]
public struct GASHALIMITTYPE
{

    // ユニークID
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("UID")]/**/uint _uid;

    // メッセージID
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("メッセージID")]/**/uint _message_id;

    // テキスト形式切り替えフラグ
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("0 : <arg 0>を含むメッセージの時に設定してください 1 : <arg 0>がないメッセージの時に設定してください")]/**/byte _text_type;
    [NonSerialized]
    public const uint NONE = 0;	// 制限なし
    [NonSerialized]
    public const uint DAILY = 1;	// 毎日
    [NonSerialized]
    public const uint WEEKLY = 2;	// 毎週
    [NonSerialized]
    public const uint MONTHLY = 3;	// 毎月

    public const int RECORD_SIZE = 0;

	public uint uid {
		get { return _uid; }
		private set { _uid = value; }
	}
    public uint message_id {
        get { return _message_id; }
        private set { _message_id = value; }
    }
    public byte text_type {
        get { return _text_type; }
        private set { _text_type = value; }
    }

    public void AttachData(Stream stream , AccessorBase<GASHALIMITTYPE> accessor )
    {
        BinaryReader binaryReader = new BinaryReader(stream);

        // ユニークID
        _uid = binaryReader.ReadUInt32();
        // メッセージID
        _message_id = binaryReader.ReadUInt32();
        // テキスト形式切り替えフラグ
        _text_type = binaryReader.ReadByte();
        // These three reads consume the bytes after the one-byte flag, so a record spans 4 + 4 + 1
        // + 3 = 12 bytes. The accessor seeks to each record's start, so these reads don't decide
        // where the next record begins.
        binaryReader.ReadByte();
        binaryReader.ReadByte();
        binaryReader.ReadByte();
    }
}
}
