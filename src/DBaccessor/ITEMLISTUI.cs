/*
 * Holds one item-list-UI record: a single little-endian 32-bit name value that AttachData reads, 4
 * bytes of fields. ItemListUI_accessor keeps these records by record number, not by uid.
 */
using System;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
[System.Serializable]
public struct ITEMLISTUI
{

    // 表示名
	[UnityEngine.SerializeField/**/][UnityEngine.Tooltip("表示名")]/**/uint _name;
    [NonSerialized]
    public const int NONE = 0;	//未指定
    [NonSerialized]
    public const int Start = 1;

    public const int RECORD_SIZE = 0;

	public uint name {
		get { return _name; }
		private set { _name = value; }
	}

    public void AttachData(Stream stream , AccessorBase<ITEMLISTUI> accessor )
    {
        BinaryReader binaryReader = new BinaryReader(stream);

        // 表示名
        _name = binaryReader.ReadUInt32();
    }
}
}
