/*
 * Loads ITEMNAVI records from a byte array and serves them by uid. attach reads each record at its
 * seeked position, keeps it in _table and maps its uid to that index in _uidtable. The indexer,
 * HasUIDRecord and the get_ methods all go through the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace DBaccessor
{
[System.Serializable]
public class ItemNavi_accessor : AccessorBase<ITEMNAVI>
{
	Dictionary<uint,int> _uidtable;

	public ItemNavi_accessor():base(){}

    public ItemNavi_accessor(byte[] tableheader):base()
        {
            attach(tableheader);
        }

    public override int attach(byte[] tableheader)
    {
        int base_offset = -1;
        base_offset = _attach_header(tableheader, "ItemNavi_accessor", 0);
        if(base_offset < 0){
            return base_offset;
        }

        using (MemoryStream tabledata = new MemoryStream(tableheader))
        {
            int position = GetTableDataOffset();
            int table_size = GetTableSize();
            _table = new List<ITEMNAVI>();
            _uidtable = new Dictionary<uint,int>();
            for (int index = 0; index < GetSize(); index++)
            {
                ITEMNAVI item = new ITEMNAVI();
                tabledata.Seek(position, SeekOrigin.Begin);
                item.AttachData(tabledata, this);
                _table.Add(item);
            _uidtable.Add(item.uid, index);
                position += table_size;
            }
        }

        return 0;
    }
    /// <summary>
    /// foreach over the accessor works through this public method. It yields each uid in the
    /// dictionary's enumeration order, which is not guaranteed to match load order.
    /// </summary>
    public IEnumerator<uint> GetEnumerator()
    {
        foreach (var pair in _uidtable)
        {
            yield return pair.Key;
        }
    }

	public ITEMNAVI this[uint uid] {
		get{
			try {
			return _table [_uidtable [uid]];
			} catch (Exception e) {
				Console.WriteLine (e); 
				return new ITEMNAVI();
			}
		}
	}

    /// <summary>
    /// Checking here first lets callers tell an absent uid from a stored all-zero record, which the
    /// indexer cannot do.
    /// </summary>
    public bool HasUIDRecord(uint uid)
    {
        return _uidtable.ContainsKey(uid);
    }
    public uint get_uid(uint uid){
        return _table [_uidtable [uid]].uid;
    }
    public uint get_buttonLabel(uint uid){
        return _table [_uidtable [uid]].buttonLabel;
    }	
}
}
