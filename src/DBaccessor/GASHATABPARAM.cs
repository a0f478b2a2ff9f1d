/*
 * Holds one gasha-tab record: a uid, a tab name and a display priority. AttachData reads 12 bytes,
 * little-endian. Unlike the other record types here, it uses its accessor argument to turn a
 * stored integer into text.
 */
using System;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
[System.Serializable]
public struct GASHATABPARAM
{

    // ユニークID
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("UID")]/**/uint _uid;

    // ガシャ名
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("タブ名")]/**/string _tab_name;

    // 優先順位
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("表示優先順")]/**/int _priority;
    [NonSerialized]
    public const uint NormalGasha = 1;	// 通常ガシャ
    [NonSerialized]
    public const uint RareGasha = 2;	// レアガシャ
    [NonSerialized]
    public const uint PickupGasha = 3;	// ピックアップガシャ
    [NonSerialized]
    public const uint SpecialGasha = 4;	// 特別ガシャ

    public const int RECORD_SIZE = 0;

	public uint uid {
		get { return _uid; }
		private set { _uid = value; }
	}
    public string tab_name {
        get { return _tab_name; }
        private set { _tab_name = value; }
    }
    public int priority {
        get { return _priority; }
        private set { _priority = value; }
    }

    /// <summary>
    /// The middle int goes to accessor.GetStringUTF8, and the string it returns becomes _tab_name,
    /// so the record holds only that int. attach passes the loading GashaTabParam_accessor itself
    /// as the accessor.
    /// </summary>
    public void AttachData(Stream stream , AccessorBase<GASHATABPARAM> accessor )
    {
        BinaryReader binaryReader = new BinaryReader(stream);

        // 識別子
        _uid = binaryReader.ReadUInt32();
        // ガシャ名
        _tab_name = accessor.GetStringUTF8(binaryReader.ReadInt32());
        // 優先順位
        _priority = binaryReader.ReadInt32();
    }
}
}
