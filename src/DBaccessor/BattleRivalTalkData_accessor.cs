// DBaccessor.BattleRivalTalkData_accessor の実装(auto generate)

using System;
using System.IO;
using System.Collections.Generic;

namespace DBaccessor
{
    /// <summary>
    /// Loads rival talk-data records and serves them by uid. Each record carries a uid, a character
    /// image id, a message id and a voice id. The voice id is stored as a 32-bit integer that
    /// AttachData hands to the accessor's GetStringUTF8, which is why AttachData takes the accessor
    /// as an argument. attach validates the header, then seeks to each record at a fixed stride,
    /// decodes it, appends it to _table and maps its uid to that index.
    /// </summary>
    [System.Serializable]
    public struct BATTLERIVALTALKDATA{
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("ユニークID")]
        private uint   _uid;
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("キャラ絵リソースＩＤ指定")]
        private UInt32 _chraID;
        [UnityEngine.SerializeField]
        private UInt32 _messageID;
        [UnityEngine.SerializeField]
        [UnityEngine.Tooltip("ボイス指定")]
        private string _voiceId;
		public const Int32 RECORD_SIZE = 0;
        public uint uid
        {
            get { return _uid; }
            private set { _uid = value; }
        }
        public UInt32 chraID
        {
            get { return _chraID; }
            private set { _chraID = value; }
        }
        public UInt32 messageID
        {
            get { return _messageID; }
            private set { _messageID = value; }
        }
        public string voiceId
        {
            get { return _voiceId; }
            private set { _voiceId = value; }
        }

        /// <summary>
        /// Reads 16 bytes in total from the stream's current position: three unsigned ids, then the
        /// integer for the voice string.
        /// </summary>
        public void AttachData(Stream stream, AccessorBase<BATTLERIVALTALKDATA> accessor)
        {
			var reader = new BinaryReader(stream);
			this._uid = (uint)reader.ReadUInt32();
			this._chraID = (UInt32)reader.ReadUInt32();
			this._messageID = (UInt32)reader.ReadUInt32();
			// The fourth 4-byte field is not text itself. Its integer value is passed to
			// GetStringUTF8 and the result is stored, so this decoding runs during attach, on the
			// same accessor instance, after its header step.
			this._voiceId = accessor.GetStringUTF8(reader.ReadInt32());
        }
    };

    [System.Serializable]
    public class BattleRivalTalkData_accessor : AccessorBase<BATTLERIVALTALKDATA>
    {

        private Dictionary<uint, int> _uidtable;

        public BattleRivalTalkData_accessor()
        {
        }

        public BattleRivalTalkData_accessor(byte[] tableheader)
        {
            this.attach(tableheader);
        }

        public override int attach(byte[] tableheader)
        {
            var ret = this._attach_header(tableheader, "BattleRivalTalkData_accessor", 0);
            if (ret < 0) { return ret; }

            using (var s = new MemoryStream(tableheader))
            {
                int offset = this.GetTableDataOffset();
                int rsize = this.GetTableSize();

                // Fresh collections are built after each successful header check, so a second
                // attach replaces all records rather than merging with them.
                _table = new List<BATTLERIVALTALKDATA>();
                _uidtable = new Dictionary<uint, int>();
                for (int index=0; index < this.GetSize(); index++)
                {
                    var value = new BATTLERIVALTALKDATA();
                    s.Seek(offset, SeekOrigin.Begin);
                    value.AttachData(s, this);
                    _table.Add(value);
                    _uidtable.Add(value.uid, index);

                    offset += rsize; 
                }
            }
            return 0;
        }

        public System.Collections.Generic.IEnumerator<uint> GetEnumerator()
        {
            foreach (System.Collections.Generic.KeyValuePair<uint, int> pair in _uidtable)
            {
                yield return pair.Key;
            }
        }

        /// <summary>
        /// Unknown uids give a default record whose voiceId is null and whose ids are all 0.
        /// </summary>
        public BATTLERIVALTALKDATA this[uint uid]
        {
            get
            {
                try
                {
                    return _table[_uidtable[uid]];
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    return new BATTLERIVALTALKDATA();
                }
            }
        }

        public bool HasUIDRecord(uint uid)
        {
            return _uidtable.ContainsKey(uid);
        }

        #region auto generate
				/// <summary>
		/// ユニークID
		/// </summary>
		public UInt32   get_uid(UInt32 uid) {
			return _table[_uidtable[uid]].uid;
		}

		/// <summary>
		/// キャラ絵リソースＩＤ指定
		/// </summary>
		public UInt32   get_chraID(UInt32 uid) {
			return _table[_uidtable[uid]].chraID;
		}

		/// <summary>
		/// メッセージＩＤ
		/// </summary>
		public UInt32   get_messageID(UInt32 uid) {
			return _table[_uidtable[uid]].messageID;
		}

		/// <summary>
		/// ボイス指定
		/// </summary>
		public string   get_voiceId(UInt32 uid) {
			// Returns the string resolved at attach time with no further decoding; an unknown uid
			// throws KeyNotFoundException.
			return _table[_uidtable[uid]].voiceId;
		}
        #endregion
    }
}
