/*
 * Loads a table of records, each a uid and two icon resource values, and indexes them by uid.
 * attach checks the header via the base class, then reads GetSize records. It seeks to each at
 * GetTableDataOffset plus a multiple of GetTableSize and maps its uid to its position in _table.
 * The struct also names three uid constants, but nothing here checks that the table contains them.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor
{
    [System.Serializable]
    public struct BATTLEDROPTYPE
    {
        public uint uid
        {
            get
            {
                return _uid;
            }
            private set
            {
                _uid = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("ユニークID")]
        private uint _uid;
        public const uint MONEY = 0;
        public const uint NORMAL = 1;
        public const uint RARE = 2;

        public uint icon
        {
            get
            {
                return _icon;
            }
            private set
            {
                _icon = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("アイコン用リソース")]
        private uint _icon;

        public uint iconForResult
        {
            get
            {
                return _iconForResult;
            }
            private set
            {
                _iconForResult = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("アイコン用リソース(リザルト画面)")]
        private uint _iconForResult;

        public const int RECORD_SIZE = 0;

        /// <summary>
        /// Reads 12 bytes: uid, icon and iconForResult, each an unsigned little-endian 32-bit
        /// value. The reader is left undisposed so the shared stream stays open for the next
        /// record.
        /// </summary>
        public void AttachData(System.IO.Stream stream, AccessorBase<BATTLEDROPTYPE> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
            _icon = bin.ReadUInt32();
            _iconForResult = bin.ReadUInt32();
        }
    }

    [System.Serializable]
    public class BattleDropType_accessor : AccessorBase<BATTLEDROPTYPE>
    {
        public BattleDropType_accessor()
        {
        }

        public BattleDropType_accessor(byte[] tableheader)
        {
            attach(tableheader);
        }

        /// <summary>
        /// Returns the header check's negative code unchanged, or 0. A duplicate uid throws from
        /// Dictionary.Add, and that record stays in _table without an index entry.
        /// </summary>
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "BattleDropType_accessor", BATTLEDROPTYPE.RECORD_SIZE);
            if (ret < 0)
            {
                return ret;
            }
            using (MemoryStream stream = new MemoryStream(tableheader))
            {
                int iter = GetTableDataOffset();
                int size = GetTableSize();
                _table = new List<BATTLEDROPTYPE>();
                _uidtable = new Dictionary<uint, int>();
                for (int i = 0; i < GetSize(); ++i)
                {
                    BATTLEDROPTYPE record = new BATTLEDROPTYPE();
                    // The absolute seek sets each record's start from the stride, not from the 12
                    // bytes read before it.
                    stream.Seek(iter, SeekOrigin.Begin);
                    record.AttachData(stream, this);
                    _table.Add(record);
                    _uidtable.Add(record.uid, i);
                    iter += size;
                }
            }

            return 0;
        }

        public System.Collections.Generic.IEnumerator<uint> GetEnumerator()
        {
            foreach (var pair in _uidtable)
            {
                yield return pair.Key;
            }
        }

        /// <summary>
        /// An unknown uid is caught and logged, and a default record is returned whose uid, icon
        /// and iconForResult are all 0.
        /// </summary>
        public BATTLEDROPTYPE this[uint uid]
        {
            get
            {
                try
                {
                    return _table[_uidtable[uid]];
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e);
                    return new BATTLEDROPTYPE();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        /// <summary>
        /// These bypass the indexer's catch and throw KeyNotFoundException for an absent uid.
        /// </summary>
        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
        public uint get_icon(uint uid) { return _table[_uidtable[uid]].icon; }
        public uint get_iconForResult(uint uid) { return _table[_uidtable[uid]].iconForResult; }
        private Dictionary<uint, int> _uidtable;
    }
}
