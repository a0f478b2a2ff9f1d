/*
 * Decodes one table record into a struct that Unity can serialize: a uid followed by a resource
 * uid, each a little-endian unsigned 32-bit value.
 */
using System;
using System.IO;
using UnityEngine;

namespace DBaccessor
{
    [System.Serializable]
    public struct BATTLEICONRESOURCE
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
        [UnityEngine.TooltipAttribute("uid")]
        private uint _uid;

        public uint resourceUid
        {
            get
            {
                return _resourceUid;
            }
            private set
            {
                _resourceUid = value;
            }
        }

        [UnityEngine.SerializeField]
        [UnityEngine.TooltipAttribute("値")]
        private uint _resourceUid;
        public const uint Max = 33;

        public const int RECORD_SIZE = 0;

        /// <summary>
        /// Reads 8 bytes from the stream's current position, so the caller must seek to the record
        /// first. The accessor argument is not used. The reader is not disposed because disposing a
        /// BinaryReader also closes the caller's stream.
        /// </summary>
        public void AttachData(System.IO.Stream stream, AccessorBase<BATTLEICONRESOURCE> accessor)
        {
            BinaryReader bin = new BinaryReader(stream);
            _uid = bin.ReadUInt32();
            _resourceUid = bin.ReadUInt32();
        }
    }
}
