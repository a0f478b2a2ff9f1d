/*
 * Parses a binary message table and indexes its entries by message ID. The table is read as a
 * header, then an info block, then messageSize pairs of hashed ID and offset. The whole byte array
 * is kept so callers can read message text at the offsets that GetMessageOffset returns. A
 * reference counter tracks how many users share the group.
 */
using System.Collections.Generic;
using System.IO;

namespace Message
{
    //ヘッダー
    public struct Header
    {
        public char[] id;
        public uint size;
        public uint[] pad;

        //データの読み込みから設定までやらせたい
        public void Attacth(BinaryReader bin)
        {
            this.id = new char[4];
            this.pad = new uint[2];
            id[0] = bin.ReadChar();
            id[1] = bin.ReadChar();
            id[2] = bin.ReadChar();
            id[3] = bin.ReadChar();
            size = bin.ReadUInt32();
            pad[0] = bin.ReadUInt32();
            pad[1] = bin.ReadUInt32();
        }
    }

    //ヘッダー情報
    public struct Info
    {
        public ushort size;//構造体サイズ
        public ushort groupId;//メッセージグループID
        public uint messageSize;//メッセージ数

        public byte language;
        public byte encode;
        public byte endian;
        public byte pad;
        public uint[] rev;

        //データの読み込みから設定までやらせたい
        public void Attacth(BinaryReader bin)
        {
            rev = new uint[3];

            size = bin.ReadUInt16();
            groupId = bin.ReadUInt16();
            messageSize = bin.ReadUInt32();
            language = bin.ReadByte();
            encode = bin.ReadByte();
            endian = bin.ReadByte();
            pad = bin.ReadByte();
            rev[0] = bin.ReadUInt32();
            rev[1] = bin.ReadUInt32();
            rev[2] = bin.ReadUInt32();
        }
    }

    //メッセージ
    public struct MsgNode
    {
        public uint msgID;//ハッシュ化メッセージID
        public uint offset;//このオフセット値を足す位置からメッセージが開始

        /// <summary>
        /// Consumes 8 bytes, the hashed ID and then its offset.
        /// </summary>
        public MsgNode(BinaryReader bin)
        {
            msgID = bin.ReadUInt32();
            offset = bin.ReadUInt32();
        }
    }

    public class MessageGroup
    {
        private Info _msgDataInfo;//ヘッダー情報
        private Dictionary<uint, MsgNode> _msgNode;
        /// <summary>
        /// Starts at 0 after construction and is changed only by AddReference and RemoveReference.
        /// </summary>
        int _reference;
        byte[] _data;

        //データを渡すと解析を行い
        public MessageGroup(byte[] readdata)
        {
            _data = readdata;

            MemoryStream stream = new MemoryStream(_data);
            // Disposing the reader also closes the stream, but _data stays referenced, so offsets
            // can still be read from GetData.
            using (var bin = new BinaryReader(stream))
            {
                Header hDeta = new Header();
                hDeta.Attacth(bin);
                // The info block must start right where the header ends, because both read from
                // the same reader position.
                _msgDataInfo.Attacth(bin);

                _msgNode = new Dictionary<uint, MsgNode>();

                //メッセージハッシュ＆オフセット
                for (int i = 0; i < _msgDataInfo.messageSize; i++)
                {
                    MsgNode node = new MsgNode(bin);
                    // Dictionary.Add throws ArgumentException if two entries share an msgID, so
                    // the constructor fails on duplicate IDs.
                    _msgNode.Add(node.msgID, node);
                }
                _reference = 0;
            }
        }

        //メッセージが格納されてる開始位置のオフセットを取得
        public uint GetMessageOffset(uint msgId)
        {
            MsgNode node;
            if (_msgNode.TryGetValue(msgId, out node) == true)
            {
                return node.offset;
            }

            // An unknown ID also returns 0, which cannot be told apart from a real offset of 0, so
            // call CheckMsgId first when that matters.
            return 0;
        }
        public bool CheckMsgId(uint msgId)
        {
            if (_msgNode == null) return false;
            MsgNode node;
            if (_msgNode.TryGetValue(msgId, out node) == true)
            {
                return true;
            }
            return false;
        }
        //ヘッダー情報取得
        public Info GetInfo()
        {
            // The struct is returned as a copy, but the rev array inside it is the same array this
            // group holds.
            return _msgDataInfo;
        }

        //グループID取得
        public ushort GetGroupId()
        {
            return _msgDataInfo.groupId;
        }

        public void AddReference()
        {
            _reference++;
        }

        /// <summary>
        /// Returns true only when the count drops below zero. For example, after one AddReference
        /// the first call goes 1→0 and returns false, and the second goes 0→-1 and returns true.
        /// </summary>
        public bool RemoveReference()
        {
            if (--_reference < 0)
            {
                return true;
            }
            return false;
        }

        public byte[] GetData()
        {
            return _data;
        }
    }
}
