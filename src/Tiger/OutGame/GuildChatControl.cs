/*
 * Runs the club chat panel. Start wires the send and close buttons, hides the two message
 * templates and prepares the input field. Each frame, Update drains the message queue that
 * GuildControl holds (chatDialogMessage, chatDialogIds, chatDialogDispReq) through
 * CheckChatMessage, cloning a template for each newer message. Update then refreshes input
 * availability and the placeholder text. Init must be called with the owning GuildControl, because
 * every read of the shared queue and every close action goes through that reference. OnSend hands
 * text to ChatManager, and an NG-word reply sets a flag that Update shows until the user types
 * again.
 */
using System.Collections.Generic;
using System.Linq;
using Tiger.EvdevanJackpot;
using Tiger.Photon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Message;
using DBaccessor;

namespace Tiger.OutGame
{
	public class GuildChatControl : MonoBehaviour
	{
	    [Header("Content")]
	    public RectTransform clubContent;	// Club Chat window Content.
	    [Header("Scroll Rect")]
	    public ScrollRect clubScrollRect;	// Club Chat window BackGround.
	    [Header("Input")]
	    public InputField inputButton;
	    public ButtonAdapter sendButton;
	    public Text placeHolder;
	    [Header("Message Template")]
	    public RectTransform templateSpeak;
	    public RectTransform templateStamp;
	    [Header("Club Name")]
	    public Text clubName;
	    [Header("Close Button")]
	    public ButtonAdapter closeButton;
	    [Space]
	    public GuildControl guildControl;

	    /// <summary>
	    /// ScrollRect to snap to the bottom when scrollUpdateWait counts down to zero.
	    /// </summary>
	    private ScrollRect scrollRectUpdate;
	    /// <summary>
	    /// Frames left before that snap; zero means no snap is pending.
	    /// </summary>
	    private int scrollUpdateWait;
	    private bool isCheckPlaceholder;
	    /// <summary>
	    /// Default placeholder, restored whenever none of Update's error states apply.
	    /// </summary>
	    private string placeholderStringOriginal;
	    /// <summary>
	    /// Set from the send callback when the server reports an NG word, and cleared in Update
	    /// once the input is no longer empty.
	    /// </summary>
	    private bool isNgWord;

		private void Awake()
		{
			// Awake runs before any Update overwrites placeHolder.text, so the Inspector text is
			// kept here.
			placeholderStringOriginal = placeHolder.text;
		}
	    
		// Use this for initialization
		void Start () {
	        sendButton.onClick.AddListener(OnSend);
			closeButton.onClick.AddListener(() => { guildControl.OnChatClose(); });
	        
	        // テンプレートは非表示にしておく。
	        templateSpeak.gameObject.SetActive(false);
	        templateStamp.gameObject.SetActive(false);
	        
	        // コンテンツ内にあるテストメッセージを削除。
	        clubContent.GetChildren().ForEach(a => Destroy(a));

			this.inputButton.text = string.Empty;
			// The maximum input length comes from the common key-value table under
			// ChatStringNumLimit.
			this.inputButton.characterLimit = DBaccessor.DB.Instance.CommonKeyValue.IntValue((uint)CommonKeyValueDB.KeyId.ChatStringNumLimit);
			this.inputButton.onValidateInput += ValidateInputText.Validation;
	    }

		public void Init(GuildControl root)
		{
			guildControl = root;
			clubName.text = MessageManager.Instance.GetMessage(13012, PlayerStatus.current.club.club.name);
			placeHolder.text = placeholderStringOriginal;
			ChatManager.Instance.LoadLog();
		}

	    // Update is called once per frame
		void Update ()
		{
	        CheckChatMessage();

	        // CheckChatMessage runs just above, so a wait of 2 set this frame drops to 1 now and
	        // reaches 0 on the next frame, where the view snaps to the bottom (0 is bottom) after
	        // layout has had a frame.
	        if (scrollUpdateWait != 0)
	        {
		        if (--scrollUpdateWait == 0)
		        {
			        scrollRectUpdate.verticalNormalizedPosition = 0.0f;
		        }
	        }

			sendButton.targetButton.interactable = ChatManager.Instance.isAbleSendMessage;
			inputButton.interactable = ChatManager.Instance.isAbleSendMessage;

			// NGワード判定した時に、なんか文字入力してたら、画面上の「エラー＞チャットに発言できない文字列が含まれています。」の表示を消す。
			if (this.isNgWord && inputButton.text != string.Empty)
			{
				this.isNgWord = false;
			}

			// Placeholder priority: maintenance first, then the send lock, then the NG word,
			// otherwise the default text.
			if (ChatManager.Instance.IsMaintenance())
			{
				this.placeHolder.text = "<color=#FF3E63FF>（メンテナンス中です）</color>＞現在メンテナンス中により使用できません。";
			}
			else if (ChatManager.Instance.isAbleSendMessage == false)
			{
				this.placeHolder.text = "エラー＞連投防止の為、ただいまチャットは送信できません。";
			}
			else if (this.isNgWord)
			{
				this.placeHolder.text = "エラー＞チャットに発言できない文字列が含まれています。";
			}
			else
			{
				this.placeHolder.text = this.placeholderStringOriginal;
			}
		}

	    private void OnEnable()
	    {
	        HeaderControl.PushState(OnBack);
	    }

	    private void OnDisable()
	    {
	        HeaderControl.RemoveState(OnBack);
	    }

	    void OnBack()
	    {
	        guildControl.OnChatClose();
	    }

	    void CheckChatMessage()
	    {
	        // Loops until the queue is empty, handling every pending message in one frame.
	        while(guildControl.chatDialogDispReq)
	        {
				// id is the highest message id already shown, or 0 when none are shown; only
				// messages above it are added, so older or out-of-order messages are dropped.
				long id = 0;

		        if (guildControl.chatDialogIds.Count > 0)
		        {
			        id = guildControl.chatDialogIds.Max();
		        }

		        var message = (guildControl.chatDialogMessage.Count == 0) ? null : guildControl.chatDialogMessage.Dequeue();
		        
		        if (message == null)
		        {
			        guildControl.chatDialogDispReq = false;
			        break;
		        }
		        // Taking the last queued message clears ChatManager's processing flag.
		        if (guildControl.chatDialogMessage.Count == 0)
			    {
				    ChatManager.Instance.isProcessMessage = false;
			    }

		        if (message.id > id && !guildControl.chatDialogIds.Contains(message.id))
		        {
			        guildControl.chatDialogIds.Add(message.id);

					var messageObject = Instantiate(message.stampId != 0 ? templateStamp : templateSpeak, clubContent);
			        // Naming by id (for example "Text_120") lets the trim below find a row with
			        // Find.
			        messageObject.gameObject.name = (message.stampId != 0 ? "Stamp_" : "Text_") + message.id;

			        // kQueueMax を超えている時は残量を消す
					long oldId = message.id - ChatManager.Instance.kQueueMax;
			        if (guildControl.chatDialogIds.Contains(oldId))
			        {
				        guildControl.chatDialogIds.Remove(oldId);
				        var objStamp = clubContent.Find("Stamp_" + oldId);
				        if (objStamp != null)
				        {
					        Destroy(objStamp.gameObject);
				        }
				        var objMsg= clubContent.Find("Text_" + oldId);
				        if (objMsg != null)
				        {
					        Destroy(objMsg.gameObject);
				        }
			        }

					// Stays empty, so SetMessage appends nothing to the text.
					var joinMessage = string.Empty;

			        var component = messageObject.GetComponentInChildren<GuildChatMessageControl>();

			        if (component != null)
			        {
				        // Tapping a row looks up the sender's team, and opens the detail dialog
				        // only when one is found.
				        component.button.onClick.AddListener(() =>
				        {
					        var t = guildControl.getFriendTeamFromSDChara(message.playerId);

						    if (t != null)
						    {
							    guildControl.playerDetailControl.Init(t);
							    guildControl.playerDetailDialog.Show();
						    }
				        });

				        // マルチ募集している場合はジョインボタンを表示
				        if (message.stageId != 0 && message.playerId != PlayerStatus.current.playerIdValue)
				        {
					        component.joinButton.onClick.AddListener(() => { MultiRoomJoin(message); });
				        }

						// Clones of the inactive template start inactive, so they must be turned
						// on.
						messageObject.gameObject.SetActive(true);
						component.SetMessage(message, joinMessage);
						
						// Oneself send message of Chat, without check and scroll bar of bottom 10%, It is used in the way of.
						if (message.playerId == PlayerStatus.current.playerIdValue ||				// Is it me ?
						    clubScrollRect.verticalNormalizedPosition < 0.1f)						// Scroll Bar of Bottom 10% ?
						{
							Debug.Log("clubScrollRect.verticalNormalizedPosition = " + clubScrollRect.verticalNormalizedPosition);
							scrollRectUpdate = this.clubScrollRect;
							scrollUpdateWait = 2;													// first time send first frame, Scroll Bar of Bottom 10% seems to be, waiting one frame.
						}
					}
		        }
	        }
		}

		#region ButtonAction
	    void OnSend()
	    {
		    // Empty input sends nothing. The field is cleared right after the request is issued,
		    // without waiting for the reply.
		    if (inputButton.text != string.Empty)
		    {
				// 送信.
			    ChatManager.Instance.SendChatMessage(PlayerStatus.current.playerIdValue, PlayerStatus.current.playerName.Value, inputButton.text, 0, 0,
				    (returnObj) =>
				    {
						// サーバーからNGワードにかかる文字列であることが返ってきた時は、NGワードにかかったことを表示する。
					    if(returnObj.ResultCode == Caltenex.WebNetwork.ApiChatCheckword.RESULT_CODE.ERROR_NG_WORD)
						    this.isNgWord = true;
				    }
			    );

		        inputButton.text = string.Empty;
		    }
	    }
		#endregion

		void MultiRoomJoin(ChatMessage message)
		{
			Debug.Log("MultiRoomJoin(). roomName = " + message.roomName + ", stageId = " + message.stageId);
			// The multi team is set to the deck leader before it is read for the join request.
			PlayerStatus.current.currentMultiTeam = PlayerStatus.current.currentDeck.DeckLeader;
			MultiMatchingEventRecorder.current.Initialize(MultiMatchingEventRecorder.MultiMatchingMode.Guest);

			var team = PlayerStatus.current.currentMultiTeam;

			StartCoroutine(ApiControl.MultiRoomJoin(message.roomName, team.deck_number, team.number, (res) =>
			{
				// A non-zero Result stops silently; on success the room settings are reset,
				// matching starts with the returned address and room name, and the scene changes.
				if (res.Result != 0) return;
				MultiRoomSettings.current.Reset();
				MultiRoomSettings.current.Matching(false, res.response.respace.address, res.response.respace.roomname, DBaccessor.DB.Instance.CommonKeyValue.get_value_int((uint)CommonKeyValueDB.KeyId.PresentTime));
				GameControl.GotoScene("MultiMatching", true, true, true, HeaderControl.StaminaType.Stamina, 10006, (uint)DB.HelpDB.Id.MultiMatching);
			}, (res) =>
			{
				// The failure callback only raises the Photon error count.
				PhotonManager.Instance.IncrementError();
			}));
		}
    }
}
