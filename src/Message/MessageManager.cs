/*
 * Loads localized message groups and expands message IDs into display strings. LoadGroup starts a
 * coroutine that waits for the DB, loads the group's asset for the current language, decrypts and
 * inflates it if needed, and caches it in _group with a reference count; UnloadGroup releases it.
 * GetMessage finds the cached group that holds an ID, then copies its bytes into a preallocated
 * 4096-byte buffer. Along the way, control codes become rich-text tags, call arguments or player
 * status values. The depth counter and _args are shared state reset on every GetMessage call, so
 * calls must not interleave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DBaccessor;
using DBaccessor.CSVTable;

namespace Message
{
    /// <summary>
    /// Only the first instance that runs Awake becomes Instance; later copies remove their own
    /// component.
    /// </summary>
    public class MessageManager : UnityEngine.MonoBehaviour
    {
        public static MessageManager Instance { get; private set; }

        /// <summary>
        /// Number of preallocated buffers and so the maximum nesting ReadBuffer allows; with 4, a
        /// fifth level returns false.
        /// </summary>
        private const int BufferDepth = 4;
        private const int BufferLength = 4096;

        /// <summary>
        /// One buffer per depth level; GetMessage decodes the level-0 buffer once ReadBuffer has
        /// restored _depth to 0.
        /// </summary>
        byte[][] _messageBuffer;

        /// <summary>
        /// Index into the DB language table, kept in range by SetLanguage; it selects which
        /// resource a group loads.
        /// </summary>
        int _language = 0;
        /// <summary>
        /// Current nesting level during ReadBuffer; InsertStringInBuffer writes into level _depth -
        /// 1, which is the buffer ReadBuffer is filling.
        /// </summary>
        int _depth = 0;
        Tiger.OutGame.Stage _argStage;

        /// <summary>
        /// Groups whose Load coroutine is running, so LoadGroup doesn't start a second load for the
        /// same ID.
        /// </summary>
        private List<MESSAGEGROUP.Defs> _loadingGroup = new List<MESSAGEGROUP.Defs>();
        private Dictionary<MESSAGEGROUP.Defs, MessageGroup> _group = new Dictionary<MESSAGEGROUP.Defs, MessageGroup>();
        /// <summary>
        /// Arguments of the current GetMessage call, read by the PARAM control codes by index.
        /// </summary>
        private List<object> _args = new List<object>();
        
        void Awake()
        {
            // A duplicate destroys only this component, not its GameObject, and skips Initialize.
            if (Instance != null)
            {
                UnityEngine.GameObject.Destroy(this);
                return;
            }

            Initialize();
            Instance = this;
        }

        void Initialize()
        {
            _messageBuffer = new byte[BufferDepth][];
            for (int i = 0; i < BufferDepth; i++)
            {
                _messageBuffer[i] = new byte[BufferLength];
            }
        }

        /// <summary>
        /// Coroutine body started by LoadGroup; the group becomes visible to IsReadyGroup and
        /// ReadBuffer only at the final Add, after every asynchronous step has finished.
        /// </summary>
        IEnumerator Load(MESSAGEGROUP.Defs group_id)
        {
            _loadingGroup.Add(group_id);

            // メッセージDBが読み込まれるまで待つ
            yield return new UnityEngine.WaitUntil(() => DB.IsReady);

            // The resource ID depends on the language, so the same group resolves to a different
            // asset after SetLanguage.
            uint res_id = DB.Instance.MessageGroup.get_res_id((uint)group_id, _language);

            var op = AssetBundles.AssetBundleManager.LoadAssetAsync(res_id, typeof(UnityEngine.TextAsset));
            yield return op;

            if( op == null ){
                yield break;
            }

            UnityEngine.TextAsset asset = op.GetAsset<UnityEngine.TextAsset>();

            byte[] buffer = asset.bytes;

            // ファイルの時点で暗号化と圧縮がされている場合に、元に戻す処理を行う
            if (AssetBundles.AssetBundleManager.IsEncrypt(res_id))
            {
                // decrypt
                byte[] encodeData = AssetBundles.AssetBundleManager.Decrypt.Transform(buffer, brivovio.TBCryptoAES.Mode.Decrypt);

                // memory stream
                MemoryStream compStream = new MemoryStream(encodeData);

                // decompress
                MemoryStream decompStream = new MemoryStream();
                using (Ionic.Zlib.DeflateStream decompressor = new Ionic.Zlib.DeflateStream(compStream, Ionic.Zlib.CompressionMode.Decompress))
                {
                    byte[] buff = new byte[1024];
                    // Inflates in 1024-byte chunks until Read returns 0, so output of any size
                    // ends up in decompStream.
                    while(true){
                        int len = decompressor.Read(buff, 0, buff.Length);
                        if (len == 0)
                        {
                            break;
                        }
                        decompStream.Write(buff, 0, len);
                    }

                    decompressor.Close();
                }
                buffer = decompStream.ToArray();
                decompStream.Close();
                compStream.Close();
            }

            // The group is built from the plain bytes, whether they came straight from the asset
            // or through decryption and inflation.
            MessageGroup group = new MessageGroup(buffer);
            _group.Add(group_id, group);

            _loadingGroup.Remove(group_id);
        }

        /// <summary>
        /// Returns the running coroutine only when a new load starts, so a caller can yield on it.
        /// It returns null when the group is already cached, after adding a reference, and also
        /// when the group is still loading.
        /// </summary>
        public UnityEngine.Coroutine LoadGroup(MESSAGEGROUP.Defs group_id)
        {
            MessageGroup group = null;
            if (_group.TryGetValue(group_id, out group))
            {
                group.AddReference();
                return null;
            }

            if (_loadingGroup.Contains(group_id))
            {
                return null;
            }

            return StartCoroutine(Load(group_id));
        }

        /// <summary>
        /// The group is dropped from the cache and its asset bundle is unloaded only when
        /// RemoveReference reports true. Unknown IDs are ignored.
        /// </summary>
        public void UnloadGroup(MESSAGEGROUP.Defs group_id)
        {
            MessageGroup group = null;
            if (_group.TryGetValue(group_id, out group))
            {
                if (group.RemoveReference())
                {
                    _group.Remove(group_id);

                    // The ID is looked up with the current _language, which must match the
                    // language the group was loaded with for the right bundle to be released.
                    uint res_id = DB.Instance.MessageGroup.get_res_id((uint)group_id, _language);
                    AssetBundles.AssetBundleManager.UnloadAssetBundle(res_id);

                }
            }
        }

        /// <summary>
        /// Empties the cache without touching reference counts or asset bundles; IsReadyGroup then
        /// returns false for every group.
        /// </summary>
        public void UnloadAll()
        {
            _group.Clear();
        }

        public bool IsReadyGroup(MESSAGEGROUP.Defs group_id)
        {
            MessageGroup group = null;
            if (_group.TryGetValue(group_id, out group))
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// ID 0 yields an empty string without any lookup. An unknown ID or a depth overflow also
        /// yields an empty string, because ReadBuffer then returns false.
        /// </summary>
        public string GetMessage(uint messageId, params object[] args)
        {
            if (messageId == 0)
            {
                return string.Empty;
            }
            // Resetting depth and arguments here makes each call start from buffer 0 with only its
            // own arguments.
            _depth = 0;
            _args.Clear();
            if (args == null)
            {
                // A null params array becomes empty so PARAM codes simply find no argument.
                args = new object[] {};
            }
            _args.AddRange(args);

            // 出力string
            string text = string.Empty;

            if (ReadBuffer(messageId))
            {
                // _messageBufferはLengthBytes分の長さがあるので余分になった文字列を削除しておく
                text = System.Text.Encoding.UTF8.GetString(_messageBuffer[_depth]).TrimEnd('\0');
            }

            return text;
        }

        /// <summary>
        /// Stores the stage in _argStage and then formats the message exactly as GetMessage does.
        /// </summary>
        public string GetStageMessage(uint messageId, Tiger.OutGame.Stage stage, params object[] args)
        {
            _argStage = stage;
            return GetMessage(messageId, args);
        }

        /// <summary>
        /// Fills the buffer for the current depth with the expanded message and returns false when
        /// no cached group contains the ID. _depth is raised while the copy runs so that
        /// InsertStringInBuffer writes into the same buffer, and is lowered again on every path
        /// that gets past the depth check.
        /// </summary>
        bool ReadBuffer(uint messageId)
        {
            // 最大深度分以上の読み込みはしない
            if (_depth >= BufferDepth)
            {
                return false;
            }

            int around_depth = _depth;
            _depth += 1;

            MessageGroup group = null;
            // The first group whose CheckMsgId accepts the ID wins; dictionary enumeration order
            // decides between groups that overlap.
            foreach (var it in _group.Values)
            {
                if(it.CheckMsgId(messageId)){
                    group = it;
                    break;
                }
            }

            if (group == null)
            {
                _depth -= 1;
                return false;
            }

            // Clearing first means bytes left over from a longer previous message cannot show up
            // after the terminator.
            Array.Clear(_messageBuffer[around_depth], 0, BufferLength);
            uint offset = group.GetMessageOffset(messageId);

            MemoryStream mem = new MemoryStream(group.GetData());
            using (BinaryReader reader = new BinaryReader(mem, System.Text.Encoding.UTF8))
            {
                // The stream is fresh at position 0, so seeking from Current lands on the absolute
                // offset of the message.
                reader.BaseStream.Seek(offset, System.IO.SeekOrigin.Current);

                // i is passed by reference because control codes insert several bytes and advance
                // i themselves; the byte returned is then stored at the advanced index.
                for (int i = 0; i < BufferLength; i++)
                {
                    byte code = GetNextCode(ref i, reader);

                    _messageBuffer[around_depth][i] = code;
                    // 終端文字でループを抜ける
                    if (_messageBuffer[around_depth][i] == CharacterSetting.NullCode)
                    {
                        break;
                    }
                }

                // setting buffer end
                _messageBuffer[around_depth][BufferLength - 1] = CharacterSetting.NullCode;
            }
            _depth -= 1;
            return true;
        }

        struct CtrlCode
        {
            public const char TagCode = '\xff';
            public const char NewLineCode = '\r';
        }

        /// <summary>
        /// Returns the next output byte and expands any run of tag codes in between. '\r' is
        /// translated to 0x0A. At the end of the stream src stays zero rather than throwing,
        /// because the data has no terminator there.
        /// </summary>
        byte GetNextCode(ref int buffer_index, BinaryReader bin)
        {
            while (true)
            {
                var src = (byte)0;
                // ストリーム長
                // 終端は\0じゃないのでSEEKで見る
                if (bin.BaseStream.Position < bin.BaseStream.Length)
                {
                    src = bin.ReadByte();
                }

                // 制御文字の場合はバッファを加算して、続きの文字列を取得する。
                if (src == (byte)CtrlCode.TagCode)
                {
                    ControlCode(ref buffer_index, bin);
                }
                else if (src == (byte)CtrlCode.NewLineCode)
                {
                    // 改行文字
                    return 0x0A;
                }
                else if (src == CharacterSetting.NullCode)
                {
                    // 終端文字
                    return CharacterSetting.NullCode;
                }
                else
                {
                    return src;
                }
            }
        }

        /// <summary>
        /// Reads the code byte after a tag marker and its operands, then writes the expansion at
        /// buffer_index. Unknown codes consume only that one byte and insert nothing.
        /// </summary>
        void ControlCode(ref int buffer_index, BinaryReader bin)
        {
            ushort src = bin.ReadByte();
            switch (src)
            {
                case (ushort)MESSAGETEXTCODE.Defs.SIZE:
                {
                    // For example, operand 32 produces "<size=32>".
                    ushort value = bin.ReadUInt16();
                    // mesh proの使用文字使用
                    string size = new StringBuilder().Append("<size=")
                        .Append(value)
                        .Append(">")
                        .ToString();

                    InsertStringInBuffer(ref buffer_index, size);
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.SIZE_RETURN:
                {
                    // mesh proの使用文字使用
                    InsertStringInBuffer(ref buffer_index, CharacterSetting.TxtEndSize);
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.COLOR:
                {
                    // The 32-bit value is written as eight hex digits, so 0xFF0000FF becomes
                    // "<color=#FF0000FF>".
                    uint value = bin.ReadUInt32();

                    // mesh proの使用文字使用
                    string color = new StringBuilder()
                        .Append("<color=#")
                        .Append(value.ToString("X8"))
                        .Append(">")
                        .ToString();

                    InsertStringInBuffer(ref buffer_index, color);

                    break;
                }

                case (ushort)MESSAGETEXTCODE.Defs.COLOR_RETURN:
                {
                    // mesh proの使用文字使用

                    InsertStringInBuffer(ref buffer_index, CharacterSetting.TxtEndColor);
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.PARAM:
                {
                    ushort arg_index = bin.ReadUInt16();

                    // An out-of-range index inserts nothing, and a null argument inserts the text
                    // "null".
                    if (arg_index < _args.Count)
                    {
                        InsertStringInBuffer(ref buffer_index, (_args[arg_index] != null) ? _args[arg_index].ToString() : "null");
                    }

                    break;
                }

                case (ushort)MESSAGETEXTCODE.Defs.PARAM_THOUSAND_SEP:
                {
                    ushort arg_index = bin.ReadUInt16();

                    if (arg_index < _args.Count)
                    {
                        // "#,0" groups thousands with separators, so 1234567 becomes "1,234,567".
                        // The argument must implement IFormattable or the cast throws.
                        InsertStringInBuffer(ref buffer_index, (_args[arg_index] != null) ? (((IFormattable)_args[arg_index]).ToString("#,0", null)) : "null");
                    }
                    break;
                }

                case (ushort)MESSAGETEXTCODE.Defs.PLAYER_NICKNAME:
                {
                    InsertStringInBuffer(ref buffer_index, Tiger.OutGame.PlayerStatus.current.playerName.Value);
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.PLAYER_GUILD:
                {
                    InsertStringInBuffer(ref buffer_index, Tiger.OutGame.PlayerStatus.current.guildName.Value);
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.CASH_TOTAL:
                {
                    InsertStringInBuffer(ref buffer_index, Tiger.OutGame.PlayerStatus.current.totalCashPoint.ToString());
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.CASH_FREE:
                {
                    InsertStringInBuffer(ref buffer_index, Tiger.OutGame.PlayerStatus.current.freeCashPoint.ToString());
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.CASH_PAID:
                {
                    InsertStringInBuffer(ref buffer_index, Tiger.OutGame.PlayerStatus.current.paidCashPoint.ToString());
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.COIN:
                {
                    InsertStringInBuffer(ref buffer_index, Tiger.OutGame.PlayerStatus.current.coin.Value.ToString());
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.POISON_GRASS:
                {
                    InsertStringInBuffer(ref buffer_index, Tiger.OutGame.PlayerStatus.current.tankCoin.Value.ToString());
                    break;
                }
                case (ushort)MESSAGETEXTCODE.Defs.YRUPEE:
                {
                    InsertStringInBuffer(ref buffer_index, Tiger.OutGame.PlayerStatus.current.stamina.Value.ToString());
                    break;
                }
                default:
                    break;
            }
        }

        /// <summary>
        /// Encodes as UTF-8 so the inserted bytes match the encoding that GetMessage decodes with.
        /// </summary>
        private void InsertStringInBuffer(ref int bufferIndex, string insertStr)
        {
            byte[] insertByte = Encoding.UTF8.GetBytes(insertStr);
            InsertStringInBuffer(ref bufferIndex, insertByte);
        }

        /// <summary>
        /// Copies as many bytes as fit before BufferLength and silently drops the rest; bufferIndex
        /// advances by the number of bytes actually copied.
        /// </summary>
        private void InsertStringInBuffer(ref int bufferIndex, byte[] data)
        {
            int index = 0;
            for (; (index < data.Length) && (bufferIndex + index < BufferLength); index++)
            {
                _messageBuffer[_depth - 1][bufferIndex + index] = data[index];
            }
            bufferIndex += index;
        }

        /// <summary>
        /// IDs below 0 or at or above CountLimit are ignored. A valid ID reloads every cached group
        /// in the new language.
        /// </summary>
        public void SetLanguage(int language_id){
            if (language_id >= (int)DB.eLANGUAGE.CountLimit ||
                language_id < 0)
            {
                return;
            }
            _language = language_id;

            // リロード処理を行う
            if( _group.Count > 0 )
            {
                // Keys are copied first because UnloadGroup removes entries from _group, which
                // would break enumeration of the dictionary itself.
                List<MESSAGEGROUP.Defs> reload_list = new List<MESSAGEGROUP.Defs>(_group.Keys);
                for (int i = 0; i < reload_list.Count; i++)
                {
                    UnloadGroup(reload_list[i]);
                    LoadGroup(reload_list[i]);
                }
            }
        }

        public int GetLanguage()
        {
            return _language;
        }
    }
}
