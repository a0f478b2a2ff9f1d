/*
 * Loads a table whose records each hold a uid, a category id, a message id and a voice string, and
 * indexes them by uid. attach checks the header via the base class, then visits GetSize records at
 * a stride of GetTableSize from GetTableDataOffset and decodes each with AttachData. The voice
 * string is not read from the record bytes directly. Instead a 32-bit value from the record is
 * passed to the accessor's GetStringUTF8, which is why AttachData receives the accessor. Lookups
 * go through _uidtable into _table and require a successful attach.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor
{
    [System.Serializable]
    public struct BATTLECHARTALKDATA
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
        [UnityEngine.TooltipAttribute("上4桁（CharacterType）")]
        private uint _uid;

        public uint categoryId
        {
            get
            {
                return _categoryId;
            }
            private set
            {
                _categoryId = value;
            }
        }

        [UnityEngine.SerializeField]
        private uint _categoryId;

        public uint messageId
        {
            get
            {
                return _messageId;
            }
            private set
            {
                _messageId = value;
            }
        }

        [UnityEngine.SerializeField]
        private uint _messageId;

        public string voiceId
        {
            get
            {
                return _voiceId;
            }
            private set
            {
                _voiceId = value;
            }
        }

        [UnityEngine.SerializeField]
        private string _voiceId;

        public const int RECORD_SIZE = 0;

        /// <summary>
        /// Reads 16 bytes: three unsigned 32-bit ids, then a signed 32-bit value handed to
        /// GetStringUTF8. The string is resolved during attach, so the stored record keeps the
        /// string and not that value.
        /// </summary>
        public void AttachData(System.IO.Stream stream, AccessorBase<BATTLECHARTALKDATA> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
            _categoryId = bin.ReadUInt32();
            _messageId = bin.ReadUInt32();
            _voiceId = accessor.GetStringUTF8(bin.ReadInt32());
        }
    }

    [System.Serializable]
    public class BattleCharTalkData_accessor : AccessorBase<BATTLECHARTALKDATA>
    {
        public BattleCharTalkData_accessor()
        {
        }

        public BattleCharTalkData_accessor(byte[] tableheader)
        {
            attach(tableheader);
        }

        /// <summary>
        /// Returns the header check's negative code unchanged, or 0. A repeated uid makes
        /// Dictionary.Add throw after the record has been added to _table.
        /// </summary>
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "BattleCharTalkData_accessor", BATTLECHARTALKDATA.RECORD_SIZE);
            if (ret < 0)
            {
                return ret;
            }
            using (MemoryStream stream = new MemoryStream(tableheader))
            {
                int iter = GetTableDataOffset();
                int size = GetTableSize();
                _table = new List<BATTLECHARTALKDATA>();
                _uidtable = new Dictionary<uint, int>();
                for (int i = 0; i < GetSize(); ++i)
                {
                    BATTLECHARTALKDATA record = new BATTLECHARTALKDATA();
                    // The absolute seek places each record one GetTableSize stride after the last,
                    // independent of the 16 bytes AttachData reads.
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
        /// A missing uid is logged to the console, and a default record with uid 0 and a null
        /// voiceId is returned.
        /// </summary>
        public BATTLECHARTALKDATA this[uint uid]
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
                    return new BATTLECHARTALKDATA();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        /// <summary>
        /// These throw KeyNotFoundException for an absent uid instead of returning a default
        /// record.
        /// </summary>
        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
        public uint get_categoryId(uint uid) { return _table[_uidtable[uid]].categoryId; }
        public uint get_messageId(uint uid) { return _table[_uidtable[uid]].messageId; }
        public string get_voiceId(uint uid) { return _table[_uidtable[uid]].voiceId; }
        private Dictionary<uint, int> _uidtable;
    }
}
