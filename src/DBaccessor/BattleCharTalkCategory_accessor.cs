/*
 * Loads a table whose records each hold a uid, five teammate values and four 16-bit fields, and
 * indexes the records by uid. attach validates the header through the base class. It then seeks to
 * each of GetSize records in turn at a stride of GetTableSize from GetTableDataOffset, lets the
 * struct decode the bytes, appends the result to _table and maps its uid to that position in
 * _uidtable. The indexer and every get_ helper resolve a uid through _uidtable into _table, so
 * they only work after attach has succeeded.
 */
using System;
using System.IO;
using System.Collections.Generic;
using  System.Runtime.InteropServices;
using UnityEngine;

namespace DBaccessor
{
    [System.Serializable]
    public struct BATTLECHARTALKCATEGORY
    {
        /// <summary>
        /// Sets both the length of the array that AttachData allocates and the marshalled array
        /// size. Changing it changes how many bytes each record consumes.
        /// </summary>
        public const int TEAMMATE_NUMBER = 5;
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
        public const uint FirstWave = 0;
        public const uint StartWaveAdvantage = 1;
        public const uint StartWaveDisadvantage = 2;
        public const uint StartLastWave = 3;
        public const uint DyingDamage = 7;
        public const uint LongTime = 10;
        public const uint LargeDamage = 13;
        public const uint Action_SkillStart = 14;
        public const uint Action_Recovery = 15;
        public const uint ExtraAttack = 16;
        public const uint FirstCrash = 17;
        public const uint Reaction_Recovery = 18;

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = TEAMMATE_NUMBER)]
        [UnityEngine.SerializeField]
        private uint[] _Teammate;

        public uint[] Teammate
        {
            get
            {
                return _Teammate;
            }
            private set
            {
                _Teammate = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("発生フラグ")]
        private ushort _resetType;

        public ushort resetType
        {
            get
            {
                return _resetType;
            }
            private set
            {
                _resetType = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("発生確率")]
        private ushort _probability;

        public ushort probability
        {
            get
            {
                return _probability;
            }
            private set
            {
                _probability = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("優先度")]
        private ushort _priority;

        public ushort priority
        {
            get
            {
                return _priority;
            }
            private set
            {
                _priority = value;
            }
        }

        [UnityEngine.SerializeField]
        private ushort _mute;

        public ushort mute
        {
            get
            {
                return _mute;
            }
            private set
            {
                _mute = value;
            }
        }

        public const int RECORD_SIZE = 0;

        /// <summary>
        /// Reads 32 little-endian bytes in this order: uid (4), five teammate values (5 × 4 = 20),
        /// then resetType, probability, priority and mute (2 each, 8 in total). attach seeks to
        /// each record's start, so any bytes between these 32 and the stride are skipped without
        /// effect.
        /// </summary>
        public void AttachData(System.IO.Stream stream, AccessorBase<BATTLECHARTALKCATEGORY> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
            // A new array per record keeps records from sharing teammate storage.
            _Teammate = new uint[TEAMMATE_NUMBER];
            for (int i = 0; i < TEAMMATE_NUMBER; i++)
            {
                _Teammate[i] = bin.ReadUInt32();
            }
            _resetType = bin.ReadUInt16();
            _probability = bin.ReadUInt16();
            _priority = bin.ReadUInt16();
            _mute = bin.ReadUInt16();
        }
    }

    [System.Serializable]
    public class BattleCharTalkCategory_accessor : AccessorBase<BATTLECHARTALKCATEGORY>
    {
        public BattleCharTalkCategory_accessor()
        {
        }

        public BattleCharTalkCategory_accessor(byte[] tableheader)
        {
            attach(tableheader);
        }

        /// <summary>
        /// Returns a negative header code unchanged, otherwise 0. A duplicate uid throws from
        /// Dictionary.Add and leaves that record in _table without an index entry.
        /// </summary>
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "BattleCharTalkCategory_accessor", BATTLECHARTALKCATEGORY.RECORD_SIZE);
            if (ret < 0)
            {
                return ret;
            }
            using (MemoryStream stream = new MemoryStream(tableheader))
            {
                int iter = GetTableDataOffset();
                int size = GetTableSize();
                _table = new List<BATTLECHARTALKCATEGORY>();
                _uidtable = new Dictionary<uint, int>();
                for (int i = 0; i < GetSize(); ++i)
                {
                    BATTLECHARTALKCATEGORY record = new BATTLECHARTALKCATEGORY();
                    // Seeking by absolute offset makes each record start exactly one stride after
                    // the previous one, however many bytes AttachData consumed. For example, with
                    // a data offset of 64 and a stride of 32, the loop reaches record 2 at 64 + 2
                    // × 32 = 128.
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
        /// An unknown uid is caught and logged. The default record returned has uid 0 and a null
        /// Teammate array, so indexing Teammate on it throws.
        /// </summary>
        public BATTLECHARTALKCATEGORY this[uint uid]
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
                    return new BATTLECHARTALKCATEGORY();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        /// <summary>
        /// Unlike the indexer, these helpers throw KeyNotFoundException for an absent uid.
        /// </summary>
        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
        public ushort get_resetType(uint uid) { return _table[_uidtable[uid]].resetType; }
        public ushort get_probability(uint uid) { return _table[_uidtable[uid]].probability; }
        public ushort get_priority(uint uid) { return _table[_uidtable[uid]].priority; }
        public ushort get_mute(uint uid) { return _table[_uidtable[uid]].mute; }
        /// <summary>
        /// idx must be 0 to 4 (TEAMMATE_NUMBER is 5). Any other value throws
        /// IndexOutOfRangeException.
        /// </summary>
        public uint get_Teammate(uint uid, int idx) { return _table[_uidtable[uid]].Teammate[idx]; }
        private Dictionary<uint, int> _uidtable;
    }
}
