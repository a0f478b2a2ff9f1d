/*
 * Loads a table whose records hold only a uid and indexes them by that uid. attach checks the
 * header through the base class, then walks GetSize records. For each one it seeks to a fixed
 * stride of GetTableSize bytes past GetTableDataOffset, decodes the record with the struct's
 * AttachData, appends it to _table and maps its uid to that list position in _uidtable. Every
 * lookup member depends on attach having succeeded first, because _uidtable stays null until then.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor
{
    [System.Serializable]
    public struct BATTLECHARTALKCATEGORYTYPE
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
        public const uint ResetNone = 0;
        public const uint ResetWave = 1;

        public const int RECORD_SIZE = 0;

        /// <summary>
        /// Reads one 4-byte little-endian uid at the current position and ignores the accessor.
        /// </summary>
        public void AttachData(System.IO.Stream stream, AccessorBase<BATTLECHARTALKCATEGORYTYPE> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
        }
    }

    [System.Serializable]
    public class BattleCharTalkCategoryType_accessor : AccessorBase<BATTLECHARTALKCATEGORYTYPE>
    {
        public BattleCharTalkCategoryType_accessor()
        {
        }

        public BattleCharTalkCategoryType_accessor(byte[] tableheader)
        {
            attach(tableheader);
        }

        /// <summary>
        /// Returns the header check's negative code unchanged, or 0 on success. RECORD_SIZE is 0,
        /// so the stride between records comes from GetTableSize, not from this struct. A repeated
        /// uid makes Dictionary.Add throw out of attach after that record has already been appended
        /// to _table.
        /// </summary>
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "BattleCharTalkCategoryType_accessor", BATTLECHARTALKCATEGORYTYPE.RECORD_SIZE);
            if (ret < 0)
            {
                return ret;
            }
            using (MemoryStream stream = new MemoryStream(tableheader))
            {
                int iter = GetTableDataOffset();
                int size = GetTableSize();
                _table = new List<BATTLECHARTALKCATEGORYTYPE>();
                _uidtable = new Dictionary<uint, int>();
                for (int i = 0; i < GetSize(); ++i)
                {
                    BATTLECHARTALKCATEGORYTYPE record = new BATTLECHARTALKCATEGORYTYPE();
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
        /// An absent uid, or a lookup before attach, is caught and written to the console, and a
        /// default record with uid 0 is returned.
        /// </summary>
        public BATTLECHARTALKCATEGORYTYPE this[uint uid]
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
                    return new BATTLECHARTALKCATEGORYTYPE();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
        private Dictionary<uint, int> _uidtable;
    }
}
