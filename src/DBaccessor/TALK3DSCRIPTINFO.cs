/*
 * Declares the record layout of a talk-script table and reads it from a binary stream.
 * TALK3DSCRIPTINFO.AttachData reads its scalar fields in file order and hands the same
 * BinaryReader to three TALK3DSCRIPTINFO_SE and four TALK3DSCRIPTINFO_CHARAMODEL elements, which
 * read their parts inline, so the sequence of reads across the three structs is the binary layout.
 * Character-model strings are stored as 32-bit offsets and resolved through the accessor's
 * GetStringUTF8, so the accessor must already hold the raw bytes when records are read. The
 * MarshalAs array attributes use the same length constants as the read loops.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;


namespace DBaccessor
{
	/// <summary>
	/// One sound-effect slot, 12 bytes on disk: id, wait as a 32-bit float, the Continue byte and
	/// three padding bytes.
	/// </summary>
	[Serializable]
	public struct TALK3DSCRIPTINFO_SE
	{
		/// <summary>
		/// SE指定
		/// </summary>
		[SerializeField]
		[Tooltip("SE指定")]
		public UInt32 id;

		/// <summary>
		/// 開始待機時間
		/// </summary>
		[SerializeField]
		[Tooltip("開始待機時間")]
		public float wait;

		/// <summary>
		/// ループの場合停止するまで続行
		/// </summary>
		[SerializeField]
		[Tooltip("ループの場合停止するまで続行")]
		public Byte Continue;


		/// <summary>
		/// データ展開
		/// 
		/// </summary>
		/// <param name="bin">リーダー</param>
		/// <param name="accessor"> 展開元テーブル参照用アクセサ</param>
		public void AttachData(System.IO.BinaryReader bin, AccessorBase<TALK3DSCRIPTINFO> accessor)
		{
			// 自動生成に付きスルーパス
			id = bin.ReadUInt32();
			// ReadSingle takes 4 bytes as a little-endian IEEE float.
			wait = bin.ReadSingle();
			// Continue is one byte; the three padding reads that follow keep the next slot at a
			// 12-byte step.
			Continue = bin.ReadByte();
			// padding (1byte)
			bin.ReadByte();
			// padding (1byte)
			bin.ReadByte();
			// padding (1byte)
			bin.ReadByte();
		}
	}
	/// <summary>
	/// One character slot of 80 bytes: three uints, then 17 four-byte values of which 13 are string
	/// offsets and 4 are floats, with no padding.
	/// </summary>
	[Serializable]
	public struct TALK3DSCRIPTINFO_CHARAMODEL
	{
		/// <summary>
		/// 1体目
		/// </summary>
		[SerializeField]
		[Tooltip("1体目")]
		public UInt32 charaId;

		/// <summary>
		/// 体コスチューム
		/// </summary>
		[SerializeField]
		[Tooltip("体コスチューム")]
		public UInt32 body;

		/// <summary>
		/// 髪コスチューム
		/// </summary>
		[SerializeField]
		[Tooltip("髪コスチューム")]
		public UInt32 hair;

		/// <summary>
		/// 初期アクショントリガー
		/// </summary>
		[SerializeField]
		[Tooltip("初期アクショントリガー")]
		public string startTrigger;

		/// <summary>
		/// 開始（秒）
		/// </summary>
		[SerializeField]
		[Tooltip("開始（秒）")]
		public float firstLineStartTtime;

		/// <summary>
		/// アクショントリガー(からだ)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(からだ)")]
		public string firstLineStartTrigger_Boby;

		/// <summary>
		/// アクショントリガー(あたま)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(あたま)")]
		public string firstLineStartTrigger_Head;

		/// <summary>
		/// アクショントリガー(かみ)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(かみ)")]
		public string firstLineStartTrigger_Hair;

		/// <summary>
		/// 開始（秒）
		/// </summary>
		[SerializeField]
		[Tooltip("開始（秒）")]
		public float firstLineMiddleTtime;

		/// <summary>
		/// アクショントリガー(からだ)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(からだ)")]
		public string firstLineMiddleTrigger_Boby;

		/// <summary>
		/// アクショントリガー(あたま)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(あたま)")]
		public string firstLineMiddleTrigger_Head;

		/// <summary>
		/// アクショントリガー(かみ)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(かみ)")]
		public string firstLineMiddleTrigger_Hair;

		/// <summary>
		/// 開始（秒）
		/// </summary>
		[SerializeField]
		[Tooltip("開始（秒）")]
		public float secondLineStartTtime;

		/// <summary>
		/// アクショントリガー(からだ)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(からだ)")]
		public string secondLineStartTrigger_Boby;

		/// <summary>
		/// アクショントリガー(あたま)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(あたま)")]
		public string secondLineStartTrigger_Head;

		/// <summary>
		/// アクショントリガー(かみ)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(かみ)")]
		public string secondLineStartTrigger_Hair;

		/// <summary>
		/// 開始（秒）
		/// </summary>
		[SerializeField]
		[Tooltip("開始（秒）")]
		public float secondLineMiddleTtime;

		/// <summary>
		/// アクショントリガー(からだ)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(からだ)")]
		public string secondLineMiddleTrigger_Boby;

		/// <summary>
		/// アクショントリガー(あたま)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(あたま)")]
		public string secondLineMiddleTrigger_Head;

		/// <summary>
		/// アクショントリガー(かみ)
		/// </summary>
		[SerializeField]
		[Tooltip("アクショントリガー(かみ)")]
		public string secondLineMiddleTrigger_Hair;


		/// <summary>
		/// データ展開
		/// 
		/// </summary>
		/// <param name="bin">リーダー</param>
		/// <param name="accessor"> 展開元テーブル参照用アクセサ</param>
		public void AttachData(System.IO.BinaryReader bin, AccessorBase<TALK3DSCRIPTINFO> accessor)
		{
			// 自動生成に付きスルーパス
			charaId = bin.ReadUInt32();
			body = bin.ReadUInt32();
			hair = bin.ReadUInt32();
			// Each string is read as an Int32 offset and decoded at once: 0 gives an empty string,
			// other values index the accessor's raw bytes up to a zero byte, and malformed UTF-8
			// throws.
			startTrigger = accessor.GetStringUTF8(bin.ReadInt32());
			// Each group is a start time followed by body, head and hair trigger strings; the
			// first line's start and middle groups and the second line's two groups repeat this
			// pattern.
			firstLineStartTtime = bin.ReadSingle();
			firstLineStartTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32());
			firstLineStartTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32());
			firstLineStartTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32());
			firstLineMiddleTtime = bin.ReadSingle();
			firstLineMiddleTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32());
			firstLineMiddleTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32());
			firstLineMiddleTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32());
			secondLineStartTtime = bin.ReadSingle();
			secondLineStartTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32());
			secondLineStartTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32());
			secondLineStartTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32());
			secondLineMiddleTtime = bin.ReadSingle();
			secondLineMiddleTrigger_Boby = accessor.GetStringUTF8(bin.ReadInt32());
			secondLineMiddleTrigger_Head = accessor.GetStringUTF8(bin.ReadInt32());
			secondLineMiddleTrigger_Hair = accessor.GetStringUTF8(bin.ReadInt32());
		}
	}

	/// <summary>
	/// One talk-script line; its on-disk size works out to 452 bytes: 48 for the twelve leading
	/// fields, 36 for three SE slots, 12 for StopSE, 32 for fade, shake and move values, 320 for
	/// four character slots, then batchDisplay and three padding bytes.
	/// </summary>
	[Serializable]
	public struct TALK3DSCRIPTINFO
	{
		/// <summary>
		/// ユニークID
		/// 
		/// 変更不可
		/// </summary>
		[SerializeField]
		[Tooltip("変更不可")]
		private UInt32 _uid;

		/// <summary>
		/// 次の行指定
		/// </summary>
		[SerializeField]
		[Tooltip("次の行指定")]
		private UInt32 _NextId;

		/// <summary>
		/// 喋っているキャラの指定
		/// (名前の指定がない場合はここから名前を設定)
		/// </summary>
		[SerializeField]
		[Tooltip("喋っているキャラの指定(名前の指定がない場合はここから名前を設定)")]
		private UInt32 _SelectCharaId;

		/// <summary>
		/// 名前のテキスト指定
		/// </summary>
		[SerializeField]
		[Tooltip("名前のテキスト指定")]
		private UInt32 _Name;

		/// <summary>
		/// 表示セリフの指定
		/// </summary>
		[SerializeField]
		[Tooltip("表示セリフの指定")]
		private UInt32 _Text;

		/// <summary>
		/// ボイス指定
		/// </summary>
		[SerializeField]
		[Tooltip("ボイス指定")]
		private UInt32 _voice;

		/// <summary>
		/// ボイスの再生待ち時間
		/// </summary>
		[SerializeField]
		[Tooltip("ボイスの再生待ち時間")]
		private float _voiceWait;

		/// <summary>
		/// テキストウインドウの開き直し
		/// </summary>
		[SerializeField]
		[Tooltip("テキストウインドウの開き直し")]
		private UInt32 _TextWindow;

		/// <summary>
		/// ページ送りの設定
		/// </summary>
		[SerializeField]
		[Tooltip("ページ送りの設定")]
		private UInt32 _PageFeed;

		/// <summary>
		/// 黒板に張られている画像設定
		/// </summary>
		[SerializeField]
		[Tooltip("黒板に張られている画像設定")]
		private UInt32 _BGResId;

		/// <summary>
		/// BGM指定
		/// （再生中のＢＧＭを再指定すると再生を停止します）
		/// </summary>
		[SerializeField]
		[Tooltip("BGM指定（再生中のＢＧＭを再指定すると再生を停止します）")]
		private UInt32 _bgmId;

		/// <summary>
		/// BGM開始の待機時間
		/// </summary>
		[SerializeField]
		[Tooltip("BGM開始の待機時間")]
		private float _bgmWait;


		/// <summary>
		/// 効果音
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = SE_NUMBER)]
		[SerializeField]
		[Tooltip("効果音")]
		private TALK3DSCRIPTINFO_SE[] _se;

		/// <summary>
		/// 効果音停止
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = STOPSE_NUMBER)]
		[SerializeField]
		[Tooltip("効果音停止")]
		private UInt32[] _StopSE;

		/// <summary>
		/// フェード色（赤）
		/// </summary>
		[SerializeField]
		[Tooltip("フェード色（赤）")]
		private float _FadeColor_R;

		/// <summary>
		/// フェード色（緑）
		/// </summary>
		[SerializeField]
		[Tooltip("フェード色（緑）")]
		private float _FadeColor_G;

		/// <summary>
		/// フェード色（青）
		/// </summary>
		[SerializeField]
		[Tooltip("フェード色（青）")]
		private float _FadeColor_B;

		/// <summary>
		/// フェード色（α）
		/// </summary>
		[SerializeField]
		[Tooltip("フェード色（α）")]
		private float _FadeColor_A;

		/// <summary>
		/// フェード時間
		/// </summary>
		[SerializeField]
		[Tooltip("フェード時間")]
		private float _FadeTime;

		/// <summary>
		/// 画面揺らし
		/// </summary>
		[SerializeField]
		[Tooltip("画面揺らし")]
		private Int32 _shakeId;

		/// <summary>
		/// 画面揺らし開始待ち
		/// </summary>
		[SerializeField]
		[Tooltip("画面揺らし開始待ち(秒)")]
		private float _shakeWait;

		/// <summary>
		/// キャラ移動待ち時間（秒）
		/// 設定が0秒以下の場合移動終了待ちをしてからメッセージ再生
		/// </summary>
		[SerializeField]
		[Tooltip("キャラ移動待ち時間（秒）設定が0秒以下の場合移動終了待ちしてからメッセージ再生")]
		private float _charaMoveWait;

		/// <summary>
		/// キャラ情報＆モーション情報
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = CHARAMODEL_NUMBER)]
		[SerializeField]
		private TALK3DSCRIPTINFO_CHARAMODEL[] _CharaModel;

		/// <summary>
		/// 一括表示設定
		/// </summary>
		[SerializeField]
		[Tooltip("一括表示設定")]
		private Byte _batchDisplay;


		/// <summary>
		/// These counts set both the MarshalAs SizeConst values and the read loops in AttachData,
		/// so changing one changes the record size for both; SE_NUMBER 3 means 36 bytes,
		/// CHARAMODEL_NUMBER 4 means 320.
		/// </summary>
		public const Int32 SE_NUMBER = 3;
		public const Int32 STOPSE_NUMBER = 3;
		public const Int32 CHARAMODEL_NUMBER = 4;


		public const Int32 RECORD_SIZE = 0;

		/// <summary>
		/// Setters are private; values are only set by AttachData.
		/// </summary>
		public UInt32 uid { get { return (_uid); } private set { _uid = value; } }
		public UInt32 NextId { get { return (_NextId); } private set { _NextId = value; } }
		public UInt32 SelectCharaId { get { return (_SelectCharaId); } private set { _SelectCharaId = value; } }
		public UInt32 Name { get { return (_Name); } private set { _Name = value; } }
		public UInt32 Text { get { return (_Text); } private set { _Text = value; } }
		public UInt32 voice { get { return (_voice); } private set { _voice = value; } }
		public float voiceWait { get { return (_voiceWait); } private set { _voiceWait = value; } }
		public UInt32 TextWindow { get { return (_TextWindow); } private set { _TextWindow = value; } }
		public UInt32 PageFeed { get { return (_PageFeed); } private set { _PageFeed = value; } }
		public UInt32 BGResId { get { return (_BGResId); } private set { _BGResId = value; } }
		public UInt32 bgmId { get { return (_bgmId); } private set { _bgmId = value; } }
		public float bgmWait { get { return (_bgmWait); } private set { _bgmWait = value; } }
		/// <summary>
		/// The private setters do not protect the arrays: the getters return the arrays themselves,
		/// so a caller can change their elements.
		/// </summary>
		public TALK3DSCRIPTINFO_SE[] se { get { return (_se); } private set { _se = value; } }
		public UInt32[] StopSE { get { return (_StopSE); } private set { _StopSE = value; } }
		public float FadeColor_R { get { return (_FadeColor_R); } private set { _FadeColor_R = value; } }
		public float FadeColor_G { get { return (_FadeColor_G); } private set { _FadeColor_G = value; } }
		public float FadeColor_B { get { return (_FadeColor_B); } private set { _FadeColor_B = value; } }
		public float FadeColor_A { get { return (_FadeColor_A); } private set { _FadeColor_A = value; } }
		public float FadeTime { get { return (_FadeTime); } private set { _FadeTime = value; } }
		public Int32 shakeId { get { return (_shakeId); } private set { _shakeId = value; } }
		public float shakeWait { get { return (_shakeWait); } private set { _shakeWait = value; } }
		public float charaMoveWait { get { return (_charaMoveWait); } private set { _charaMoveWait = value; } }
		/// <summary>
		/// After AttachData the character slots hold decoded strings, not offsets.
		/// </summary>
		public TALK3DSCRIPTINFO_CHARAMODEL[] CharaModel { get { return (_CharaModel); } private set { _CharaModel = value; } }
		public Byte batchDisplay { get { return (_batchDisplay); } private set { _batchDisplay = value; } }


		/// <summary>
		/// データ展開
		/// 
		/// </summary>
		/// <param name="stream">ストリーム</param>
		/// <param name="accessor"> 展開元テーブル参照用アクセサ</param>
		public void AttachData(System.IO.Stream stream, AccessorBase<TALK3DSCRIPTINFO> accessor)
		{
			// 自動生成に付きスルーパス
			BinaryReader bin = new BinaryReader(stream);
			// Reads run in field order from the stream's current position; the accessor is only
			// passed on for string lookups in the character slots.
			_uid = bin.ReadUInt32();
			_NextId = bin.ReadUInt32();
			_SelectCharaId = bin.ReadUInt32();
			_Name = bin.ReadUInt32();
			_Text = bin.ReadUInt32();
			_voice = bin.ReadUInt32();
			// voiceWait is the first float in the record, at byte 24.
			_voiceWait = bin.ReadSingle();
			_TextWindow = bin.ReadUInt32();
			_PageFeed = bin.ReadUInt32();
			_BGResId = bin.ReadUInt32();
			_bgmId = bin.ReadUInt32();
			// bgmWait ends the leading block at byte 48, where the first SE slot begins.
			_bgmWait = bin.ReadSingle();

			// array
			_se = new TALK3DSCRIPTINFO_SE[SE_NUMBER];
			// A new array is created each call and each element is filled in place through _se[i],
			// which works on the array slot itself; copying an element to a local first would
			// discard what it read.
			for(int i=0; i<SE_NUMBER; i++)
			{
				_se[i].AttachData(bin, accessor);
			}

			// array
			_StopSE = new UInt32[STOPSE_NUMBER];
			// StopSE holds three plain uints, 12 bytes.
			for(int i=0; i<STOPSE_NUMBER; i++)
			{
				_StopSE[i] = bin.ReadUInt32();
			}
			// The fade colour starts at byte 96, after 36 bytes of SE and 12 of StopSE.
			_FadeColor_R = bin.ReadSingle();
			_FadeColor_G = bin.ReadSingle();
			_FadeColor_B = bin.ReadSingle();
			_FadeColor_A = bin.ReadSingle();
			_FadeTime = bin.ReadSingle();
			_shakeId = bin.ReadInt32();
			_shakeWait = bin.ReadSingle();
			// charaMoveWait ends at byte 128, where the four character slots begin.
			_charaMoveWait = bin.ReadSingle();

			// array
			_CharaModel = new TALK3DSCRIPTINFO_CHARAMODEL[CHARAMODEL_NUMBER];
			for(int i=0; i<CHARAMODEL_NUMBER; i++)
			{
				// Same in-place fill as the SE slots; each slot consumes 80 bytes and looks up its
				// 13 strings while reading.
				_CharaModel[i].AttachData(bin, accessor);
			}
			// batchDisplay plus three padding bytes rounds the record to a multiple of four.
			_batchDisplay = bin.ReadByte();
			// padding (1byte)
			bin.ReadByte();
			// padding (1byte)
			bin.ReadByte();
			// padding (1byte)
			bin.ReadByte();
		}
	}
}
