/*
 * Numeric codes shared by the Photon layer: event codes for raised events, lobby and room event
 * tags, kick reasons, battle command codes and the byte keys of a client command. The battle code
 * sends client commands on SEND_CLIENT_RPC, and the offline server raises its numbered frames on
 * SEND_SERVER_RPC.
 */
namespace Tiger.Photon
{
    public class RaiseEventCode
    {
        public const byte SEND_CLIENT = 122;
        public const byte SEND_SERVER = 123;
        public const byte SEND_CLIENT_RPC = 124;
        public const byte SEND_SERVER_RPC = 125;
    }


    public class QueueCustomEventTag
    {
        public const int EVCODE_CREATEROOM = 100;
        public const int EVCODE_USERCHECK = 200;
        public const int EVCODE_JOINCHECK = 300;
        public const int EVCODE_READY = 400;
        public const int EVCODE_HOSTKICK = 500;
        public const int EVCODE_UPDATEROOM_INFO = 600;
        public const int EVCODE_UPDATEROOM_SPEED = 700;
    }

    public class QueueFromServerEventTag
    {
        public const int EVCODE_PERSONALDATA = 1010;
        public const int EVCODE_USERINFO = 1020;
        public const int EVCODE_CREATEROOM = 1030;
        public const int EVCODE_JOINCHECK = 1040;
        public const int EVCODE_READY = 1050;
        public const int EVCODE_DECKINDEX = 1060;
        public const int EVCODE_ROOMINFO = 1070;
        public const int EVCODE_ROOMSPEED = 1080;

        /// <summary>
        ///    バトル準備OKを全員に通達する(RaiseEvent)
        /// </summary>
        public const int EVCODE_LOAD_START = 2100;
        public const int EVCODE_PLAYER_LEAVE = 3010;
        public const int EVCODE_KICK_REASON = 3020;

    }

    public class KickResultCode
    {
        public const int NONE = 0;
        public const int ROOM_FULL = 20;        // ルームフル
        public const int DISABLE_ROOM = 5011;    // 系RoomState異常
        public const int DISABLE_JOIN = 5012;    // ルーム未作成
        public const int HOST_DISCONNECT = 5013;    // ホストを含む突然離脱
        public const int ROOM_DISABLE = 5014; // 想定外のRoomState状態
        public const int USERCHECK_DISABLE = 5015; // UserState状態でリトライ回数が指定回数以上になった
        public const int KICK_FROM_HOST = 5016; // ホストからのキック指定
        public const int SYNC_TIMEOUT = 5017; // 時刻同期タイムアウトによりキック
        public const int UNKNOWN = 5999; // 不明な理由
    }//

    /// <summary>
    /// Codes below 1000 travel inside server frames; the offline server raises TURN_END,
    /// WAVE_START, BATTLE_END and LOAD_END in answer to the client signals 1001, 1002, 1003 and
    /// 1016.
    /// </summary>
    public class RPCCommandCode
    {
        public const int PLAYER_LEAVE = 0;
        public const int KEEP_ALIVE = 1;
        public const int TURN_END = 3;
        public const int WAVE_START = 4;
        public const int BATTLE_END = 5;

        public const int CHANGE_AI = 7;
        public const int LOAD_END = 8;

        /// <summary>
        /// The three turn-tagged client signals carry the turn as a long in parameter 0, and the
        /// offline server keeps signals for future turns queued.
        /// </summary>
        public const int CLIENT_TURN_END = 1001;
        public const int CLIENT_WAVE_START = 1002;
        public const int CLIENT_BATTLE_END = 1003;
        public const int CLIENT_CHAT_STAMP = 1004;
        public const int SET_PLAYER_SKILL = 1006;
        public const int SET_PLAYER_SPECIAL = 1007;
        public const int SET_PLAYER_TARGET = 1008;
        public const int SET_CLEAR_TARGET = 1009;
        public const int SET_INPUT_AUTOMODE = 1010;
        public const int SET_HOST_CONTINUE = 1011;
        public const int SET_HOST_SPSKIP = 1012;
        public const int SET_SWITCH_AI = 1013;
        public const int SET_CHANGE_SUB = 1014;
        public const int CLIENT_LOAD_PROGRESS = 1015;

        /// <summary>
        ///    バトル準備OKを送信する
        /// </summary>
        public const int CLIENT_LOAD_END = 1016;
    }

    /// <summary>
    /// Keys of the dictionary that a client command carries online; SendRpcCommand sets
    /// COMMAND_INDEX and PARAMETERS but not PLAYER_INDEX. The values 0, 1 and 2 are also the
    /// positions of code, sender and parameters in an encoded command array.
    /// </summary>
    public class RPCProtocol
    {
        public const byte COMMAND_INDEX = 0;
        public const byte PLAYER_INDEX = 1;
        public const byte PARAMETERS = 2;
    }
}
