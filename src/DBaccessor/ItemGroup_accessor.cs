/*
 * Loads the ITEMGROUP table from a byte array and looks its records up by uid. attach checks the
 * header through the base class, then for each of GetSize() records seeks to GetTableDataOffset()
 * plus index times GetTableSize(). Each record reads itself, is appended to _table, and has its
 * uid mapped to that list index in _uidtable. All uid lookups resolve through this map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace DBaccessor
{
[System.Serializable]
public class ItemGroup_accessor : AccessorBase<ITEMGROUP>
{
	Dictionary<uint,int> _uidtable;

	public ItemGroup_accessor():base(){}

    public ItemGroup_accessor(byte[] tableheader):base()
        {
            attach(tableheader);
        }

    public override int attach(byte[] tableheader)
    {
        int base_offset = -1;
        base_offset = _attach_header(tableheader, "ItemGroup_accessor", 0);
        if(base_offset < 0){
            return base_offset;
        }

        // The stream covers the whole input array, so the data offset and every record position
        // count from the array's first byte. With an offset of 32 and a stride of 36, record 2 is
        // read from byte 32 + 2 times 36 = 104.
        using (MemoryStream tabledata = new MemoryStream(tableheader))
        {
            int position = GetTableDataOffset();
            int table_size = GetTableSize();
            _table = new List<ITEMGROUP>();
            _uidtable = new Dictionary<uint,int>();
            for (int index = 0; index < GetSize(); index++)
            {
                ITEMGROUP item = new ITEMGROUP();
                tabledata.Seek(position, SeekOrigin.Begin);
                // AttachData must run before Add. The record is a struct, so Add stores a copy,
                // and later changes to item would not reach the list.
                item.AttachData(tabledata, this);
                _table.Add(item);
            _uidtable.Add(item.uid, index);
                position += table_size;
            }
        }

        return 0;
    }
    public IEnumerator<uint> GetEnumerator()
    {
        foreach (var pair in _uidtable)
        {
            yield return pair.Key;
        }
    }

	public ITEMGROUP this[uint uid] {
		get{
			try {
			return _table [_uidtable [uid]];
			} catch (Exception e) {
				Console.WriteLine (e); 
				return new ITEMGROUP();
			}
		}
	}

    public bool HasUIDRecord(uint uid)
    {
        return _uidtable.ContainsKey(uid);
    }
    public uint get_uid(uint uid){
        return _table [_uidtable [uid]].uid;
    }
    public uint get_name(uint uid){
        return _table [_uidtable [uid]].name;
    }
    public uint get_name2(uint uid){
        return _table [_uidtable [uid]].name2;
    }
    public uint get_icon(uint uid){
        return _table [_uidtable [uid]].icon;
    }
    public uint get_icon_sub(uint uid){
        return _table [_uidtable [uid]].icon_sub;
    }
    public uint get_mini_icon(uint uid){
        return _table [_uidtable [uid]].mini_icon;
    }
    public uint get_MessageId(uint uid){
        return _table [_uidtable [uid]].MessageId;
    }
    public uint get_DetailText(uint uid){
        return _table [_uidtable [uid]].DetailText;
    }
    public byte get_PresentCategory(uint uid){
        return _table [_uidtable [uid]].PresentCategory;
    }	
}
}
