/*
 * Loads GASHATABPARAM records from a byte array and serves them by uid. attach passes itself to
 * each record's AttachData, which is how a tab name is fetched through GetStringUTF8 while records
 * are read. Records sit in _table in load order, and _uidtable maps each uid to its index there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
namespace DBaccessor
{
[System.Serializable]
public class GashaTabParam_accessor : AccessorBase<GASHATABPARAM>
{
	Dictionary<uint,int> _uidtable;

	public GashaTabParam_accessor():base(){}

    public GashaTabParam_accessor(byte[] tableheader):base()
        {
            attach(tableheader);
        }

    public override int attach(byte[] tableheader)
    {
        int base_offset = -1;
        // A negative result from the base header check is returned as is. On that path this method
        // leaves _table and _uidtable as they were.
        base_offset = _attach_header(tableheader, "GashaTabParam_accessor", 0);
        if(base_offset < 0){
            return base_offset;
        }

        using (MemoryStream tabledata = new MemoryStream(tableheader))
        {
            int position = GetTableDataOffset();
            int table_size = GetTableSize();
            _table = new List<GASHATABPARAM>();
            _uidtable = new Dictionary<uint,int>();
            for (int index = 0; index < GetSize(); index++)
            {
                GASHATABPARAM item = new GASHATABPARAM();
                tabledata.Seek(position, SeekOrigin.Begin);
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

	public GASHATABPARAM this[uint uid] {
		get{
			try {
			return _table [_uidtable [uid]];
			} catch (Exception e) {
				Console.WriteLine (e); 
				return new GASHATABPARAM();
			}
		}
	}

    /// <summary>
    /// Each get_ method indexes _uidtable directly. An unknown uid therefore throws
    /// KeyNotFoundException instead of falling back to a zeroed record as the indexer does.
    /// </summary>
    public uint get_uid(uint uid){
        return _table [_uidtable [uid]].uid;
    }
    public string get_tab_name(uint uid){
        return _table [_uidtable [uid]].tab_name;
    }
    public int get_priority(uint uid){
        return _table [_uidtable [uid]].priority;
    }	
}
}
