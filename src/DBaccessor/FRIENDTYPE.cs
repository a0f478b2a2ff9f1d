/*
 * Holds one record of the FRIENDTYPE table: a user ID and an icon value.
 * FriendType_accessor.attach seeks to each record and calls AttachData, which reads both values as
 * little-endian 32-bit unsigned integers, 8 bytes in all.
 */
using System;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
[System.Serializable]
public struct FRIENDTYPE
{

    // ユーザID
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("変更不可")]/**/uint _uid;

    // アイコン
    [UnityEngine.SerializeField]/**/uint _icon;
    [NonSerialized]
    public const uint FRIENDLY_TROOPS_TYPE_GUILD = 1;	// ギルド
    [NonSerialized]
    public const uint FRIENDLY_TROOPS_TYPE_FOLLOW = 2;	// フォロー
    [NonSerialized]
    public const uint FRIENDLY_TROOPS_TYPE_RECOMMENDED = 3;	// おすすめ

    public const int RECORD_SIZE = 0;

	public uint uid {
		get { return _uid; }
		private set { _uid = value; }
	}
    public uint icon {
        get { return _icon; }
        private set { _icon = value; }
    }

    /// <summary>
    /// The accessor argument is not read here. The BinaryReader is left undisposed, because
    /// disposing it would also close the stream that attach goes on seeking in.
    /// </summary>
    public void AttachData(Stream stream , AccessorBase<FRIENDTYPE> accessor )
    {
        BinaryReader binaryReader = new BinaryReader(stream);

        // ユーザID
        _uid = binaryReader.ReadUInt32();
        // アイコン
        _icon = binaryReader.ReadUInt32();
    }
}
}
