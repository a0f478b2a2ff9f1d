/*
 * Loads a drop table whose records each have a uid, a blank rate, four fixed drop entries and a
 * try count, and indexes the records by uid. attach validates the header through the base class
 * and seeks to each of GetSize records at a GetTableSize stride from GetTableDataOffset. The
 * record struct then decodes itself, and it has each nested drop entry read its own bytes from the
 * same BinaryReader. Lookups resolve a uid through _uidtable to a position in _table and need a
 * successful attach first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using  System.Runtime.InteropServices;
using UnityEngine;

namespace DBaccessor
{
    [System.Serializable]
    public struct BATTLEDROPRIVALPARAM_DROPS
    {
        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("取得アイテム")]
        public uint item;

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("表示アイコン")]
        public byte type;

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("入手確率")]
        public byte rate;

        /// <summary>
        /// Reads 8 bytes: item (4), type (1), rate (1), then 2 discarded bytes so the next entry
        /// starts 8 bytes later. Without those two reads every later field of the record would be
        /// misaligned.
        /// </summary>
        public void AttachData(System.IO.BinaryReader bin, AccessorBase<BATTLEDROPRIVALPARAM> accessor)
        {
            item = bin.ReadUInt32();
            type = bin.ReadByte();
            rate = bin.ReadByte();
            bin.ReadByte();
            bin.ReadByte();
        }
    }

    [System.Serializable]
    public struct BATTLEDROPRIVALPARAM
    {
        public const int DROPS_NUMBER = 4;
        public const uint Nil = 0;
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

        public uint blankRate
        {
            get
            {
                return _blankRate;
            }
            private set
            {
                _blankRate = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("ハズレ確率")]
        private uint _blankRate;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = DROPS_NUMBER)]
        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("ドロップ設定")]
        private BATTLEDROPRIVALPARAM_DROPS[] _drops;

        public BATTLEDROPRIVALPARAM_DROPS[] drops
        {
            get
            {
                return _drops;
            }
            private set
            {
                _drops = value;
            }
        }

        public byte tryCount
        {
            get
            {
                return _tryCount;
            }
            private set
            {
                _tryCount = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("抽選回数")]
        private byte _tryCount;

        public const int RECORD_SIZE = 0;

        /// <summary>
        /// Reads 44 bytes: uid and blankRate (4 + 4), four drop entries (4 × 8 = 32), tryCount (1)
        /// and 3 discarded bytes. The entries share this reader, so each one continues where the
        /// previous one stopped.
        /// </summary>
        public void AttachData(System.IO.Stream stream, AccessorBase<BATTLEDROPRIVALPARAM> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
            _blankRate = bin.ReadUInt32();
            _drops = new BATTLEDROPRIVALPARAM_DROPS[DROPS_NUMBER];
            for (int i = 0; i < DROPS_NUMBER; i++)
            {
                // Calling AttachData on the array element itself fills the stored struct. Copying
                // the element to a local first would fill only the copy.
                _drops[i].AttachData(bin, accessor);
            }
            _tryCount = bin.ReadByte();
            bin.ReadByte();
            bin.ReadByte();
            bin.ReadByte();
        }
    }

    [System.Serializable]
    public class BattleDropRivalParam_accessor : AccessorBase<BATTLEDROPRIVALPARAM>
    {
        public BattleDropRivalParam_accessor()
        {
        }

        public BattleDropRivalParam_accessor(byte[] tableheader)
        {
            attach(tableheader);
        }

        /// <summary>
        /// Returns a negative header code unchanged, otherwise 0. A duplicate uid throws from
        /// Dictionary.Add after that record has joined _table.
        /// </summary>
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "BattleDropRivalParam_accessor", BATTLEDROPRIVALPARAM.RECORD_SIZE);
            if (ret < 0)
            {
                return ret;
            }
            using (MemoryStream stream = new MemoryStream(tableheader))
            {
                int iter = GetTableDataOffset();
                int size = GetTableSize();
                _table = new List<BATTLEDROPRIVALPARAM>();
                _uidtable = new Dictionary<uint, int>();
                for (int i = 0; i < GetSize(); ++i)
                {
                    BATTLEDROPRIVALPARAM record = new BATTLEDROPRIVALPARAM();
                    // Each record starts at an absolute offset one stride past the previous one.
                    // The 44 bytes AttachData reads do not move later records.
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
        /// For an absent uid the exception is logged, and a default record with uid 0 and null
        /// drops is returned.
        /// </summary>
        public BATTLEDROPRIVALPARAM this[uint uid]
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
                    return new BATTLEDROPRIVALPARAM();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
        public byte get_tryCount(uint uid) { return _table[_uidtable[uid]].tryCount; }
        public uint get_blankRate(uint uid) { return _table[_uidtable[uid]].blankRate; }
        /// <summary>
        /// idx must be 0 to 3. These and the other get_ helpers throw for a uid that has no record.
        /// </summary>
        public byte get_drops_type(uint uid, int idx) { return _table[_uidtable[uid]].drops[idx].type; }
        public uint get_drops_item(uint uid, int idx) { return _table[_uidtable[uid]].drops[idx].item; }
        public byte get_drops_rate(uint uid, int idx) { return _table[_uidtable[uid]].drops[idx].rate; }
        private Dictionary<uint, int> _uidtable;
    }
}
