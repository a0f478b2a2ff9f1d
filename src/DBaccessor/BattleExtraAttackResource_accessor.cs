/*
 * Loads a table whose records each hold a uid, cutscene, enemy cutscene and cut-in values, a
 * signed voice group id, two UI resource values and a 16-bit flag, and indexes them by uid. attach
 * checks the header through the base class. For each of GetSize records it then seeks to
 * GetTableDataOffset plus the index times GetTableSize, decodes the record with AttachData, and
 * fills _table and the uid-to-position map _uidtable. The indexer and the get_ helpers depend on
 * attach having succeeded.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace DBaccessor
{
    [System.Serializable]
    public struct BATTLEEXTRAATTACKRESOURCE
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
        [UnityEngine.TooltipAttribute("BattleActionParam.xlsx に対応するuid")]
        private uint _uid;

        public uint cutsceneID
        {
            get
            {
                return _cutsceneID;
            }
            private set
            {
                _cutsceneID = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("cutsceneのresourceID")]
        private uint _cutsceneID;

        public uint enemyCutsceneID
        {
            get
            {
                return _enemyCutsceneID;
            }
            private set
            {
                _enemyCutsceneID = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("敵用cutsceneのresourceID")]
        private uint _enemyCutsceneID;

        public uint cutinID
        {
            get
            {
                return _cutinID;
            }
            private set
            {
                _cutinID = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("cutinのresourceID")]
        private uint _cutinID;

        /// <summary>
        /// This is the only signed field, read with ReadInt32, so negative values keep their sign.
        /// </summary>
        public int voiceGroupId
        {
            get
            {
                return _voiceGroupId;
            }
            private set
            {
                _voiceGroupId = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("voice使用の場合にID指定")]
        private int _voiceGroupId;

        public uint uiWordResUid
        {
            get
            {
                return _uiWordResUid;
            }
            private set
            {
                _uiWordResUid = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("仮対応")]
        private uint _uiWordResUid;

        public uint uiBgResUid
        {
            get
            {
                return _uiBgResUid;
            }
            private set
            {
                _uiBgResUid = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("仮対応")]
        private uint _uiBgResUid;

        public ushort isSimpleField
        {
            get
            {
                return _isSimpleField;
            }
            private set
            {
                _isSimpleField = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("簡易地形の使用フラグ（0=未使用）")]
        private ushort _isSimpleField;

        public const int RECORD_SIZE = 0;

        /// <summary>
        /// Reads 32 bytes in this order: uid, cutsceneID, enemyCutsceneID, cutinID, voiceGroupId,
        /// uiWordResUid and uiBgResUid (7 × 4 = 28), then isSimpleField (2) and 2 discarded bytes.
        /// The get_ helpers below list fields in a different order, so any change to the format
        /// must follow this read sequence.
        /// </summary>
        public void AttachData(System.IO.Stream stream, AccessorBase<BATTLEEXTRAATTACKRESOURCE> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
            _cutsceneID = bin.ReadUInt32();
            _enemyCutsceneID = bin.ReadUInt32();
            _cutinID = bin.ReadUInt32();
            _voiceGroupId = bin.ReadInt32();
            _uiWordResUid = bin.ReadUInt32();
            _uiBgResUid = bin.ReadUInt32();
            _isSimpleField = bin.ReadUInt16();
            // These two reads only consume padding after the 16-bit field. The next record is
            // reached by attach's seek, not by this position.
            bin.ReadByte();
            bin.ReadByte();
        }
    }

    [System.Serializable]
    public class BattleExtraAttackResource_accessor : AccessorBase<BATTLEEXTRAATTACKRESOURCE>
    {
        public BattleExtraAttackResource_accessor()
        {
        }

        public BattleExtraAttackResource_accessor(byte[] tableheader)
        {
            attach(tableheader);
        }

        /// <summary>
        /// Returns a negative header code unchanged, otherwise 0. A repeated uid throws from
        /// Dictionary.Add after the record has been appended to _table.
        /// </summary>
        public override int attach(byte[] tableheader)
        {
            int ret = _attach_header(tableheader, "BattleExtraAttackResource_accessor", BATTLEEXTRAATTACKRESOURCE.RECORD_SIZE);
            if (ret < 0)
            {
                return ret;
            }
            using (MemoryStream stream = new MemoryStream(tableheader))
            {
                int iter = GetTableDataOffset();
                int size = GetTableSize();
                _table = new List<BATTLEEXTRAATTACKRESOURCE>();
                _uidtable = new Dictionary<uint, int>();
                for (int i = 0; i < GetSize(); ++i)
                {
                    BATTLEEXTRAATTACKRESOURCE record = new BATTLEEXTRAATTACKRESOURCE();
                    // Example: with data at offset 8 and a 32-bit-aligned stride of 32, records
                    // begin at 8, 40 and 72.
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
        /// For an absent uid the exception is logged, and a default record is returned with every
        /// field 0.
        /// </summary>
        public BATTLEEXTRAATTACKRESOURCE this[uint uid]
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
                    return new BATTLEEXTRAATTACKRESOURCE();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        /// <summary>
        /// These throw KeyNotFoundException for an absent uid instead of returning a default. Check
        /// with HasUIDRecord first when a uid may be missing.
        /// </summary>
        public uint get_uid(uint uid) { return _table[_uidtable[uid]].uid; }
        public uint get_cutsceneID(uint uid) { return _table[_uidtable[uid]].cutsceneID; }
        public uint get_enemyCutsceneID(uint uid) { return _table[_uidtable[uid]].enemyCutsceneID; }
        public uint get_cutinID(uint uid) { return _table[_uidtable[uid]].cutinID; }
        public int get_voiceGroupId(uint uid) { return _table[_uidtable[uid]].voiceGroupId; }
        public ushort get_isSimpleField(uint uid) { return _table[_uidtable[uid]].isSimpleField; }
        public uint get_uiWordResUid(uint uid) { return _table[_uidtable[uid]].uiWordResUid; }
        public uint get_uiBgResUid(uint uid) { return _table[_uidtable[uid]].uiBgResUid; }
        private Dictionary<uint, int> _uidtable;
    }
}
