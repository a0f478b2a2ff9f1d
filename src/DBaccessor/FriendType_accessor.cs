/*
 * Loads the FRIENDTYPE table from a byte array and looks records up by uid. attach lets the base
 * class check the header, then reads GetSize() records. The first sits at GetTableDataOffset() and
 * each next one GetTableSize() bytes later. attach keeps the records in _table in load order and
 * maps each uid to its list index in _uidtable. Every lookup goes through that map, so attach has
 * to get past the header check first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace DBaccessor
{
[System.Serializable]
public class FriendType_accessor : AccessorBase<FRIENDTYPE>
{
	Dictionary<uint,int> _uidtable;

	public FriendType_accessor():base(){}

    public FriendType_accessor(byte[] tableheader):base()
        {
            attach(tableheader);
        }

    public override int attach(byte[] tableheader)
    {
        int base_offset = -1;
        base_offset = _attach_header(tableheader, "FriendType_accessor", 0);
        if(base_offset < 0){
            return base_offset;
        }

        using (MemoryStream tabledata = new MemoryStream(tableheader))
        {
            int position = GetTableDataOffset();
            int table_size = GetTableSize();
            _table = new List<FRIENDTYPE>();
            _uidtable = new Dictionary<uint,int>();
            for (int index = 0; index < GetSize(); index++)
            {
                FRIENDTYPE item = new FRIENDTYPE();
                tabledata.Seek(position, SeekOrigin.Begin);
                item.AttachData(tabledata, this);
                _table.Add(item);
            // A uid seen twice makes Dictionary.Add throw, which ends attach partway with a partly
            // filled table.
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

	public FRIENDTYPE this[uint uid] {
		get{
			try {
			// An unknown uid, or a map that was never built, lands in the catch, which logs the
			// exception and returns an all-zero record.
			return _table [_uidtable [uid]];
			} catch (Exception e) {
				Console.WriteLine (e); 
				return new FRIENDTYPE();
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
    public uint get_icon(uint uid){
        return _table [_uidtable [uid]].icon;
    }	
}
}
