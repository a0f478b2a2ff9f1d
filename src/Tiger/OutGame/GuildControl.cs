/*
 * Runs the club screen. At start it logs in if needed and waits for player data. It then loads the
 * player's club, members, notifications, approval requests, invitations and invited users through
 * a fixed chain of API coroutines. These update PlayerStatus.current.club and this component's
 * lists, and Refresh rebuilds the footer buttons, badges, the master's tank and the placed member
 * characters from that state. Dismissed notifications leave the local list at once, and their ids
 * are sent to the server later in one call when a dialog closes. Update shows pending one-shot
 * messages one at a time, and a coroutine routes incoming chat messages to character balloons and
 * the chat badge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Message;
using Caltenex.WebNetwork;
using Tiger.Common;
using Tiger.EvdevanJackpot;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// Start adds listeners to the button and dialog fields below without null checks, so all of
	/// them must be assigned in the Inspector.
	/// </summary>
	public class GuildControl : MonoBehaviour
	{
		/// <summary>
		/// Invoked once at the very end of LoadData, after every load step. It is also handed to
		/// bannerHolder.LoadData.
		/// </summary>
		public UnityEvent onLoaded = new UnityEvent();

		[Header("Message Dialog")]
		public DialogControl messageDialog;

		[Header("Confirm Dialog")]
		public DialogControl confirmDialog;

		[Header("Footer Button")]
		public ButtonAdapter myClubButton;

		public ButtonAdapter makeClubButton;

		public ButtonAdapter searchClubButton;

		public ButtonAdapter inviteClubButton;

		public ButtonAdapter chatButton;

		public Text inviteClubNotificationText;

		[Header("My Club")]
		public DialogControl myClubDialog;

		public MyClubControl myClubControl;

		[Header("Make Club")]
		public DialogControl makeClubDialog;

		public MakeClubControl makeClubControl;

		[Header("Search Club")]
		public DialogControl searchClubDialog;

		public SearchClubControl searchClubControl;

		[Header("Invite Info")]
		public DialogControl invitationInfoDialog;

		public InvitationInfoControl invitationInfoControl;

		[Header("Guild Chat")]
		public DialogControl chatAgreementDialog;

		public Text chatAgreementText;

		public GuildChatControl guildChatControl;

		public Text chatRoomName;

		public GameObject chatBaloon;

		public Text chatMessageNum;

		/// <summary>
		/// Messages waiting to appear as balloons over member characters. Only chatMessageControl
		/// fills and drains it.
		/// </summary>
		public Queue<ChatMessage> sdChatMessage = new Queue<ChatMessage>();

		public Queue<ChatMessage> screenChatMessage = new Queue<ChatMessage>();

		/// <summary>
		/// Messages whose ids were not in chatDialogIds when they arrived. Update shows its count
		/// on the chat balloon, capped at 99.
		/// </summary>
		public Queue<ChatMessage> chatDialogMessage = new Queue<ChatMessage>();

		/// <summary>
		/// Checked before a message is queued into chatDialogMessage, so a listed id is not queued
		/// there again.
		/// </summary>
		public List<long> chatDialogIds = new List<long>();

		/// <summary>
		/// Public request flag. Update shows the no-invitation message once when the screen is
		/// unblocked, then clears it.
		/// </summary>
		[Header("No Invitation Dialog")]
		public bool isReqNoInvitationDialog;

		[Header("Applying Dialog")]
		public ApplyingDialogControl applyingDialogControl;

		[Header("Player Detail Dialog")]
		public DialogControl playerDetailDialog;

		public PlayerDetailControl playerDetailControl;

		[Header("Tank Model")]
		public OutGameTankModelControl outGameTankModelControl;

		[Header("Banner")]
		public HomeBannerHolder bannerHolder;

		public ClubSDCharaControl clubSDCharaControl;

		/// <summary>
		/// Every ClubSDChara found in the scene at Start. applyClubMemberListSDChara activates
		/// characters from this pool and assigns members to them.
		/// </summary>
		public ClubSDChara[] clubSdCharaList;

		public bool chatDialogDispReq;

		public const int kClubMemberMax = 30;

		public FooterMenuControl footerMenuControl;

		public List<Clubmark> clubmarkList;

		public List<Club> inviberList;

		public List<ClubMember> clubMemberList;

		public List<ClubMember> approveList;

		public List<long> invitedList;

		public List<long> blockUserList;

		/// <summary>
		/// Club name for the approval message. LoadData sets it and Update clears it after showing.
		/// </summary>
		private string clubApproved;

		/// <summary>
		/// Club name for the denial message. The ClubDenyed callback fills it, possibly after
		/// LoadData has finished, and Update shows it whenever it appears.
		/// </summary>
		private string clubDenyed;

		/// <summary>
		/// Request flags that Update handles one per frame, and only when no block object is
		/// present.
		/// </summary>
		public bool isReqClubReload;

		public bool isReqMyClubOpen;

		/// <summary>
		/// Set in LoadData when a type 7 notification exists and the player is an assigned club
		/// master.
		/// </summary>
		private bool isReqDispTransferedMaster;

		/// <summary>
		/// Makes the maintenance alert in Update fire only once per screen.
		/// </summary>
		private bool isChatMaintenance;

		/// <summary>
		/// Ids already removed locally but not yet reported to the server. LoadNotificationList
		/// filters them out so a reload does not bring them back.
		/// </summary>
		private List<long> removedNotificationList = new List<long>();

		private void Start()
		{
			// メンテナンス後の場合はWebSocket通信をリセットする。
			if (ChatManager.Instance.IsMaintenance())
			{
				ChatManager.Instance.RequestReconnect();
			}
			myClubButton.onClick.AddListener(OnMyClub);
			makeClubButton.onClick.AddListener(OnMakeClub);
			searchClubButton.onClick.AddListener(OnSearchClub);
			inviteClubButton.onClick.AddListener(OnInviteClub);
			chatButton.onClick.AddListener(OnChatOpen);
			myClubDialog.onClose.AddListener(OnMyClubClose);
			makeClubDialog.onClose.AddListener(OnMakeClubClose);
			invitationInfoDialog.onClose.AddListener(OnInviteClubClose);
			clubSdCharaList = UnityEngine.Object.FindObjectsOfType<ClubSDChara>().ToArray();
			// Each click handler reads _.clubMember at click time, so the detail dialog shows
			// whichever member is assigned to that character then. All characters start hidden
			// until members are placed.
			clubSdCharaList.ForEach(delegate(ClubSDChara _)
			{
				_.GetComponent<ButtonAdapter>().onClick.AddListener(delegate
				{
					playerDetailControl.Init(_.clubMember);
					playerDetailDialog.Show();
				});
				_.gameObject.SetActive(false);
			});
			StartCoroutine(LoadData());
		}

		/// <summary>
		/// Removes matching notifications from the local list before telling the server, so
		/// RefreshBadgeIcon afterwards counts only the remaining ones. If no notification matches,
		/// no request is made and the badges are left untouched.
		/// </summary>
		public IEnumerator DoneNotificationTypeList(List<int> notificationTypeList)
		{
			List<long> _list = (from a in PlayerStatus.current.club.clubnotificationList
				where notificationTypeList.Contains((int)a.notification_type)
				select a.id).ToList();
			if (_list.Count != 0)
			{
				PlayerStatus.current.club.clubnotificationList = (from a in PlayerStatus.current.club.clubnotificationList
					where !notificationTypeList.Contains((int)a.notification_type)
					select a).ToList();
				yield return ApiControl.ClubDonenotificationlist(_list);
				RefreshBadgeIcon();
			}
		}

		/// <summary>
		/// Skips the request entirely for an empty list.
		/// </summary>
		public static IEnumerator DoneNotificationIdList(List<long> notificationIdList)
		{
			if (notificationIdList.Count != 0)
			{
				yield return ApiControl.ClubDonenotificationlist(notificationIdList);
			}
		}

		private void RefreshTank()
		{
			if (PlayerStatus.current.club.isAssigned && PlayerStatus.current.club.clubMember != null)
			{
				// The tank shown belongs to the member whose friendId equals the club master's. If
				// the master is not in the loaded member list, the model is hidden.
				ClubMember clubMember = PlayerStatus.current.club.clubMember.Find((ClubMember a) => a.friend_team.player.friendId == PlayerStatus.current.club.club.master.friendId);
				if (clubMember != null)
				{
					outGameTankModelControl.gameObject.SetActive(value: true);
					outGameTankModelControl.SetTank(clubMember.friend_team.team.tank);
				}
				else
				{
					outGameTankModelControl.gameObject.SetActive(value: false);
				}
			}
			else
			{
				outGameTankModelControl.gameObject.SetActive(value: false);
			}
		}

		private IEnumerator LoadData()
		{
			if (!PlayerStatus.current.isLogined)
			{
				Debug.LogWarning("ログイン処理を行います.");
				yield return ApiControl.ApiInit(null);
				// Prelogin and Login run only when local save data loads and holds a token.
				// Otherwise an error is logged and the wait below continues.
				if (LocalSaveData.Load() && !string.IsNullOrEmpty(Data.Instance.local_save.token_key))
				{
					yield return ApiControl.Prelogin();
					yield return ApiControl.Login();
				}
				else
				{
					Debug.LogError("ユーザーデータが作成されていません。タイトル画面で作成してください。");
				}
			}
			// Polls once per frame until player data is marked loaded.
			while (!PlayerStatus.current.isLoadData)
			{
				yield return null;
			}
			StartCoroutine(FeatureTutorialControl.PlayTutorial(400u, base.gameObject));
			yield return LoadClubInfo();
			// Notification types 5, 6 and 7 are read here before DoneNotificationTypeList removes
			// them below. Reversing the order would lose the approval, denial and transfer
			// messages.
			if (PlayerStatus.current.club.clubnotificationList.Where((Clubnotification a) => a.notification_type == 7).Any() && PlayerStatus.current.club.isAssigned && PlayerStatus.current.club.isClubMaster)
			{
				isReqDispTransferedMaster = true;
			}
			PlayerStatus.current.club.clubnotificationList.ForEach(delegate(Clubnotification a)
			{
				if (a.notification_type == 5 && PlayerStatus.current.club.isAssigned)
				{
					clubApproved = PlayerStatus.current.club.club.name;
					PlayerStatus.current.club.clubApplying = null;
				}
				if (a.notification_type == 6)
				{
					// Started without waiting; the denied club's name is fetched in the background
					// and shown by Update when it arrives.
					StartCoroutine(ClubDenyed(a.club_id));
					PlayerStatus.current.club.clubApplying = null;
				}
			});
			List<int> list = new List<int>();
			list.Add(5);
			list.Add(6);
			list.Add(7);
			yield return DoneNotificationTypeList(list);
			Refresh();
			clubmarkList = new List<Clubmark>();
			// Entry 0 of ClubMarkInfo is skipped. With GetSize() of 5, marks 1 to 4 are added.
			for (int i = 1; i < DBaccessor.DB.Instance.ClubMarkInfo.GetSize(); i++)
			{
				clubmarkList.Add(new Clubmark(DBaccessor.DB.Instance.ClubMarkInfo[(uint)i]));
			}
			// The chat loop and mission popup start only after the banners have loaded.
			yield return bannerHolder.LoadData(onLoaded);
			StartCoroutine(chatMessageControl());
			HeaderControl.StartMissionPopup();
			onLoaded.Invoke();
		}

		private IEnumerator ClubDenyed(long clubId)
		{
			List<long> list = new List<long>();
			list.Add(clubId);
			// Requests just this one club id and takes the name of the first club in the returned
			// list.
			yield return ApiControl.ClubClublist(list, delegate
			{
				clubDenyed = PlayerStatus.current.club.clubList[0].name;
			});
		}

		private void applyClubMemberListSDChara()
		{
			Debug.Log("■■■クラブ員をＳＤキャラに反映。clubMemberList.Count = " + clubMemberList.Count);
			// First pass: hides active characters whose member has left. This relies on every
			// active character having a clubMember, which holds because only the placement below
			// activates them.
			clubSdCharaList.Where((ClubSDChara a) => a.gameObject.activeSelf).ToList().ForEach(delegate(ClubSDChara f)
			{
				if (clubMemberList.Find((ClubMember c) => c.friend_team.player.friendId == f.clubMember.friend_team.player.friendId) == null)
				{
					Debug.Log("クラブ員を消します");
					f.isUse = false;
					f.gameObject.SetActive(value: false);
				}
			});
			// Number still to place: with 12 members and 9 characters in use, remainCount is 3, and
			// it falls by one for each character placed.
			int remainCount = clubMemberList.Count - clubSdCharaList.Count((ClubSDChara a) => a.isUse);
			Debug.Log(string.Concat("□□クラブ員の数 = ", clubMemberList.Count, ", 場に出ているクラブ員の数 = ", clubSdCharaList.Count((ClubSDChara a) => a.isUse), ", これから配置する人数 = ", remainCount));
			clubMemberList.ForEach(delegate(ClubMember c)
			{
				// A member gets a character only if no active character already shows them.
				// Members who are already placed keep their position.
				if (clubSdCharaList.Find((ClubSDChara f) => f.gameObject.activeSelf && f.clubMember.friend_team.player.friendId == c.friend_team.player.friendId) == null)
				{
					// getSDCharaPos receives how many members are still to be placed. A null
					// result leaves that member without a character and does not lower
					// remainCount.
					ClubSDChara sDCharaPos = clubSDCharaControl.getSDCharaPos(remainCount);
					if (sDCharaPos != null)
					{
						Debug.Log("□クラブ員を足します");
						sDCharaPos.isUse = true;
						sDCharaPos.gameObject.SetActive(value: true);
						sDCharaPos.SetChara(c.friend_team.team.card[0].CharacterType);
						sDCharaPos.clubMember = c;
						sDCharaPos.playerName.text = c.friend_team.player.playerName;
						remainCount--;
					}
					else
					{
						Debug.Log("見つからない：clubSDCharaControl.getSDCharaPos(remainCou)");
					}
				}
			});
		}

		/// <summary>
		/// Each step waits for the one before it. Later steps branch on isAssigned, isClubMaster
		/// and clubId as they stand after the earlier requests.
		/// </summary>
		private IEnumerator LoadClubInfo()
		{
			yield return StartCoroutine(LoadClubJoined());
			yield return StartCoroutine(LoadFriendList());
			yield return StartCoroutine(LoadClubApplying());
			yield return StartCoroutine(LoadClubMemberList());
			yield return StartCoroutine(LoadNotificationList());
			yield return StartCoroutine(LoadApprovalList());
			yield return StartCoroutine(LoadInviterList());
			yield return StartCoroutine(LoadInvited());
		}

		public void Refresh()
		{
			applyingDialogControl.Init();
			footerMenuControl.Refresh();
			RefreshBadgeIcon();
			// An assigned player sees only the my-club button. An unassigned player sees the make,
			// search and invite buttons instead.
			bool isAssigned = PlayerStatus.current.club.isAssigned;
			myClubButton.gameObject.SetActive(isAssigned);
			makeClubButton.gameObject.SetActive(!isAssigned);
			searchClubButton.gameObject.SetActive(!isAssigned);
			inviteClubButton.gameObject.SetActive(!isAssigned);
			myClubControl.RefreshToggle();
			RefreshTank();
			applyClubMemberListSDChara();
		}

		private void RefreshBadgeIcon()
		{
			// The my-club badge lights for type 1 or type 2 notifications. The invite badge and
			// its count use type 2 only.
			myClubButton.isSelected.Value = PlayerStatus.current.club.clubnotificationList.Where((Clubnotification x) => x.notification_type == 1 || x.notification_type == 2).Any();
			inviteClubButton.isSelected.Value = PlayerStatus.current.club.clubnotificationList.Where((Clubnotification x) => x.notification_type == 2).Any();
			inviteClubNotificationText.text = PlayerStatus.current.club.clubnotificationList.Where((Clubnotification x) => x.notification_type == 2).Count().ToString();
			myClubControl.RefreshBadgeIcon();
		}

		private void Update()
		{
			// Once chat maintenance is detected, the screen is blocked and the alert's button
			// leads to the Title scene. The method returns before any other work in that frame.
			if (!isChatMaintenance && ChatManager.Instance.IsMaintenance())
			{
				isChatMaintenance = true;
				GameControl.SetBlockObject();
				HeaderControl.ShowAlertDialog(MessageManager.Instance.GetMessage(19932), MessageManager.Instance.GetMessage(19933), MessageManager.Instance.GetMessage(9728), delegate
				{
					GameControl.GotoScene("Title");
				});
				return;
			}
			// At most one pending item is shown per frame, in this priority order. MessageDialog
			// sets a block object, so the next item waits until blockObject is null again.
			if (GameControl.current.blockObject == null)
			{
				if (isReqDispTransferedMaster)
				{
					isReqDispTransferedMaster = false;
					MessageDialog(MessageManager.Instance.GetMessage(19935), MessageManager.Instance.GetMessage(19934));
				}
				else if (isReqNoInvitationDialog)
				{
					isReqNoInvitationDialog = false;
					MessageDialog(GetMessage(13018u), GetMessage(13019u));
				}
				else if (clubApproved != null)
				{
					MessageDialog(GetMessage(13013u), GetMessage(13014u, clubApproved));
					clubApproved = null;
				}
				else if (clubDenyed != null)
				{
					MessageDialog(GetMessage(13013u), GetMessage(13015u, clubDenyed));
					clubDenyed = null;
				}
				else if (isReqClubReload)
				{
					isReqClubReload = false;
					ReloadClubInfo();
				}
				else if (isReqMyClubOpen)
				{
					isReqMyClubOpen = false;
					OnMyClub();
				}
			}
			makeClubButton.interactable = !PlayerStatus.current.club.isRestrictingToRegisteClub;
			// The balloon is toggled only when its visibility should change, not every frame.
			if (chatBaloon.GetActive() != (chatDialogMessage.Count != 0))
			{
				chatBaloon.SetActive(chatDialogMessage.Count != 0);
			}
			if (chatBaloon.GetActive())
			{
				int badgeCount = chatDialogMessage.Count;
				// Caps the badge text: 150 queued messages show as "99".
				if (badgeCount > 99)
				{
					badgeCount = 99;
				}
				chatMessageNum.text = badgeCount.ToString();
			}
		}

		/// <summary>
		/// Removes every notification of one type locally and queues its ids for the next
		/// RemoveClubNotification. Here only badges are refreshed, not the whole screen.
		/// </summary>
		public void RemoveClubNotificationRequestType(uint type)
		{
			List<long> _list = (from a in PlayerStatus.current.club.clubnotificationList
				where a.notification_type == type
				select a.id).ToList();
			if (_list.Count != 0)
			{
				removedNotificationList.AddRange(_list);
				PlayerStatus.current.club.clubnotificationList.RemoveAll((Clubnotification a) => _list.Contains(a.id));
				myClubControl.RefreshBadgeIcon();
				RefreshBadgeIcon();
			}
		}

		/// <summary>
		/// Same local removal for explicit ids, followed by a full Refresh. An empty list does
		/// nothing.
		/// </summary>
		public void RemoveClubNotificationRequest(List<long> idList)
		{
			if (idList.Count != 0)
			{
				removedNotificationList.AddRange(idList);
				PlayerStatus.current.club.clubnotificationList.RemoveAll((Clubnotification a) => idList.Contains(a.id));
				myClubControl.RefreshBadgeIcon();
				Refresh();
			}
		}

		private void RemoveClubNotification()
		{
			if (removedNotificationList.Count != 0)
			{
				StartCoroutine(DoneNotificationIdList(removedNotificationList));
				// A new list is assigned instead of clearing the old one, so the list handed to
				// the coroutine keeps its ids.
				removedNotificationList = new List<long>();
			}
		}

		private IEnumerator chatMessageControl()
		{
			while (true)
			{
				// Drains every new message from ChatManager before any balloon is played. The
				// continue skips the yield, so a burst is handled within one frame.
				ChatMessage newMessage = ChatManager.Instance.Dequeue();
				if (newMessage != null)
				{
					// While ChatManager reports isProcessMessage, new messages skip the balloon
					// queue but can still reach the chat badge.
					if (!ChatManager.Instance.isProcessMessage)
					{
						sdChatMessage.Enqueue(newMessage);
					}
					if (!chatDialogIds.Contains(newMessage.id))
					{
						chatDialogMessage.Enqueue(newMessage);
						chatDialogDispReq = true;
					}
					continue;
				}
				// Balloon messages are also consumed without yielding. The loop yields a frame
				// only when both queues are empty.
				ChatMessage m = ((sdChatMessage.Count != 0) ? sdChatMessage.Dequeue() : null);
				if (m != null)
				{
					foreach (ClubSDChara clubSDChara in clubSdCharaList)
					{
						// Every active character showing the sender plays the balloon; a sender
						// with no placed character gets none. A nonzero stampId plays a stamp,
						// otherwise the text.
						if (clubSDChara.gameObject.activeSelf && clubSDChara.clubMember.friend_team.player.friendId == m.playerId)
						{
							if (m.stampId != 0)
							{
								clubSDChara.PlayBalloonStamp(m.dateTime, 10f, DBaccessor.DB.Instance.StampInfo.get_res(m.stampId));
							}
							else
							{
								clubSDChara.PlayBalloonTalk(m.dateTime, 10f, m.message);
							}
						}
					}
				}
				else
				{
					yield return null;
				}
			}
		}

		public void ReloadClubInfo()
		{
			StartCoroutine(_JoinMember());
		}

		private IEnumerator _JoinMember()
		{
			yield return StartCoroutine(LoadClubInfo());
			// The my-club dialog is updated only if it is open. It is closed if the reload shows
			// the player is no longer assigned.
			if (myClubControl.isActiveAndEnabled)
			{
				if (PlayerStatus.current.club.isAssigned)
				{
					myClubControl.Refresh(clubMemberList, approveList, PlayerStatus.current.expandFriendList);
				}
				else
				{
					myClubControl.GetComponent<DialogControl>().Close();
				}
			}
			Refresh();
		}

		private void OnMyClub()
		{
			// The button stays disabled until _OnMyClub finishes, so repeated taps cannot start
			// overlapping loads.
			myClubButton.targetButton.interactable = false;
			StartCoroutine(_OnMyClub());
		}

		private IEnumerator _OnMyClub()
		{
			if (PlayerStatus.current.club.isAssigned)
			{
				yield return StartCoroutine(LoadClubInfo());
				Refresh();
				// isAssigned is checked again because the reload may have changed it. In that case
				// the dialog is not shown.
				if (PlayerStatus.current.club.isAssigned)
				{
					myClubDialog.Show();
					myClubControl.gameObject.SetActive(value: true);
					myClubControl.Init(clubMemberList, approveList, PlayerStatus.current.expandFriendList);
				}
			}
			myClubButton.targetButton.interactable = true;
		}

		private void OnMyClubClose(DialogControl dlg)
		{
			RemoveClubNotification();
			Refresh();
		}

		private void OnMakeClub()
		{
			if (PlayerStatus.current.club.isAssigned)
			{
				// An already assigned player gets a message instead of the make-club dialog. Its
				// wording depends on whether isClubMaster() is true.
				string text = (isClubMaster() ? GetMessage(13000u) : GetMessage(13001u));
				MessageDialog(GetMessage(13016u), GetMessage(13017u, text));
			}
			else
			{
				makeClubDialog.Show();
				makeClubControl.Init();
			}
		}

		private void OnMakeClubClose(DialogControl dlg)
		{
			makeClubControl.Reset();
		}

		public void OnSearchClub()
		{
			StartCoroutine(_openSearchClub());
		}

		private IEnumerator _openSearchClub()
		{
			yield return ApiControl.ClubSearch(0, 0u, 0u, 0u, null, 5u, delegate
			{
				List<Club> list = PlayerStatus.current.club.clubList;
				// The player's own club is removed from the results before the search dialog
				// opens.
				list = list.Where((Club a) => PlayerStatus.current.club.clubId != a.id).ToList();
				Debug.Log("クラブを検索しました。件数 = " + list.Count);
				searchClubControl.Open(list);
			});
		}

		public void OnInviteClub()
		{
			// With no inviting clubs, the no-invitation message is shown instead of the dialog.
			if (inviberList.Count == 0)
			{
				MessageDialog(GetMessage(13018u), GetMessage(13019u));
				return;
			}
			invitationInfoDialog.Show();
			invitationInfoControl.Init(inviberList);
		}

		private void OnInviteClubClose(DialogControl dlg)
		{
			// Type 2 notifications are removed locally first, so the id batch sent by
			// RemoveClubNotification includes them.
			RemoveClubNotificationRequestType(2u);
			RemoveClubNotification();
			Refresh();
		}

		/// <summary>
		/// Returns the id of the first type 2 notification for the club, or 0 when none matches.
		/// </summary>
		public long GetClubInviteNotificationId(long clubId)
		{
			foreach (Clubnotification item in PlayerStatus.current.club.clubnotificationList)
			{
				if (item.notification_type == 2 && item.club_id == clubId)
				{
					return item.id;
				}
			}
			return 0L;
		}

		public List<long> GetClubInvitationNotificationIdList()
		{
			List<long> list = new List<long>();
			foreach (Clubnotification item in PlayerStatus.current.club.clubnotificationList)
			{
				if (item.notification_type == 2)
				{
					list.Add(item.id);
				}
			}
			return list;
		}

		private void OnChatOpen()
		{
			if (!LocalSaveData.Instance.is_chat_agreement)
			{
				chatAgreementText.text = MessageManager.Instance.GetMessage(17977u);
				chatAgreementDialog.Show();
				// On Yes, the agreement is saved and OnChatOpen runs again, now taking the branch
				// that opens the chat. Any other result leaves the chat closed.
				chatAgreementDialog.OnNext(delegate
				{
					if (chatAgreementDialog.result == DialogControl.DialogResult.Yes)
					{
						LocalSaveData.Instance.is_chat_agreement = true;
						LocalSaveData.Save();
						OnChatOpen();
					}
				});
			}
			else
			{
				chatRoomName.text = PlayerStatus.current.club.club.name;
				guildChatControl.gameObject.SetActive(value: true);
				guildChatControl.Init(this);
				HeaderControl.SetActive(isActive: false);
			}
		}

		public void OnChatClose()
		{
			HeaderControl.SetActive(isActive: true);
			guildChatControl.gameObject.SetActive(value: false);
		}

		private void OnShop()
		{
			if (!GameControl.IsBlocked(base.gameObject))
			{
				GameControl.GotoScene("Shop", isResume: true, isRestart: true, isPushHome: false, HeaderControl.StaminaType.Stamina, 10003u, 15082u);
			}
		}

		private void OnMap()
		{
			if (!GameControl.IsBlocked(base.gameObject))
			{
				StartCoroutine(WorldMapControl.GoToWorldMap());
			}
		}

		private void OnReturn()
		{
		}

		private void OnMission()
		{
			HomeControl.GotoMission();
		}

		public bool isClubMaster()
		{
			// Compares the master's friendId with the player's own id, and is false when the
			// player is not assigned.
			return PlayerStatus.current.club.isAssigned && PlayerStatus.current.club.club.master.friendId == PlayerStatus.current.playerIdValue;
		}

		public static string debugPolicyString(uint uid)
		{
			// Maps ids 1001 to 1004 to fixed labels. Any other id gets the fallback label.
			return (uid == 1001) ? "初心者歓迎" : ((uid == 1002) ? "のんびり楽しく" : ((uid == 1003) ? "そこそこ頑張る" : ((uid != 1004) ? "？？？" : "目指せ最強")));
		}

		public static string debugApproveString(uint uid)
		{
			// 0 and 1 get their own messages; every other value shares a third one.
			return (uid == 0) ? GetMessage(13020u) : ((uid == 1) ? GetMessage(13021u) : GetMessage(13022u));
		}

		public void MessageDialog(string title = null, string text = null, Action okAction = null, Action cancelAction = null, Action closeAction = null, Action onDialogClose = null)
		{
			_commonDialog(messageDialog, title, text, okAction, cancelAction, closeAction, onDialogClose);
		}

		public void ConfirmDialog(string title = null, string text = null, Action okAction = null, Action cancelAction = null, Action closeAction = null, Action onDialogClose = null)
		{
			_commonDialog(confirmDialog, title, text, okAction, cancelAction, closeAction, onDialogClose);
		}

		public void _commonDialog(DialogControl dialogControl, string title = null, string text = null, Action okAction = null, Action cancelAction = null, Action closeAction = null, Action onDialogClose = null)
		{
			GameControl.SetBlockObject();
			// A null title hides the title bar and text. Nothing in this method enables them
			// again.
			if (title == null)
			{
				dialogControl.titleBar.enabled = false;
				dialogControl.titleText.enabled = false;
			}
			else
			{
				dialogControl.titleText.text = title;
			}
			dialogControl.messageText.text = text;
			// First() limits the handler to this one close of the dialog. Yes and Alert run
			// okAction, Cancel runs cancelAction, any other result runs closeAction, and
			// onDialogClose always runs last.
			dialogControl.onClose.AsObservable().First().Subscribe(delegate(DialogControl dlg)
			{
				switch (dlg.result)
				{
				case DialogControl.DialogResult.Yes:
				case DialogControl.DialogResult.Alert:
					okAction?.Invoke();
					break;
				case DialogControl.DialogResult.Cancel:
					cancelAction?.Invoke();
					break;
				default:
					closeAction?.Invoke();
					break;
				}
				onDialogClose?.Invoke();
			});
			// Shown only after subscribing, so the close cannot be missed.
			dialogControl.Show();
		}

		public IEnumerator JoinClub(Club club, Action onDialogClose)
		{
			// The current club is captured before the request, so the message can name both the
			// old and the new club.
			Club clubOld = PlayerStatus.current.club.club;
			yield return ApiControl.ClubApproverequest((int)club.id, delegate
			{
				GameControl.SetBlockObject();
				string title = "クラブ加入";
				string text = clubJoinMessage(clubOld, club, isDone: true);
				MessageDialog(title, text, null, null, null, onDialogClose);
				Refresh();
			});
		}

		public IEnumerator InviteResult(Club club, bool isOk, Action onDialogClose)
		{
			if (isOk)
			{
				yield return ApiControl.ClubAllowinvite(club.id, delegate
				{
					// Both outcomes remove this club's type 2 notifications locally and queue them
					// for the server before showing the message.
					_InviteResult_deleteNotification(club);
					GameControl.SetBlockObject();
					string title = "クラブ加入";
					string text = clubJoinMessage(null, club, isDone: true);
					MessageDialog(title, text, null, null, null, onDialogClose);
				});
			}
			else
			{
				List<long> _list = new List<long>();
				_list.Add(club.id);
				yield return ApiControl.ClubRefuseinvite(_list, delegate
				{
					_InviteResult_deleteNotification(club);
					GameControl.SetBlockObject();
					string text = MessageManager.Instance.GetMessage(13031u, club.name);
					MessageDialog(null, text, null, null, null, onDialogClose);
				});
			}
		}

		private void _InviteResult_deleteNotification(Club club)
		{
			List<long> idList = (from a in PlayerStatus.current.club.clubnotificationList
				where a.club_id == club.id && a.notification_type == 2
				select a.id).ToList();
			RemoveClubNotificationRequest(idList);
		}

		public string clubJoinMessage(Club oldClub, Club newClub, bool isDone = false)
		{
			// Picks one of four messages. isDone chooses the done or pending wording, and a
			// non-null oldClub selects the version that names both clubs. The approval line is
			// filled only when approval_type is 1; otherwise it is left empty.
			string approvalLine = ((newClub.approval_type == 1) ? GetMessage(13023u) : string.Empty);
			return (isDone ? ((oldClub != null) ? GetMessage(13026u, oldClub.name, newClub.name, approvalLine) : GetMessage(13027u, newClub.name, approvalLine)) : ((oldClub != null) ? GetMessage(13024u, oldClub.name, newClub.name, approvalLine) : GetMessage(13025u, newClub.name, approvalLine)));
		}

		public string clubApplicationCancelMessage(Club club, bool isDone = false)
		{
			return isDone ? GetMessage(13029u, club.name) : GetMessage(13028u, club.name);
		}

		/// <summary>
		/// Unlike _commonDialog, this subscription stays for every close with the given result.
		/// Handlers with a larger priority run that many frames later.
		/// </summary>
		public static void OnResult(DialogControl dialogControl, DialogControl.DialogResult result, Action<DialogControl> action, int priority = 0)
		{
			dialogControl.onClose.AsObservable().Where((DialogControl dlg) => dlg.result == result).DelayFrame(priority)
				.Subscribe(action);
		}

		public static void OnClose(DialogControl dialogControl, Action<DialogControl> action, int delayFrame = 0)
		{
			// Also stays subscribed for every close, delayed by delayFrame frames.
			dialogControl.onClose.AsObservable().DelayFrame(delayFrame).Subscribe(action);
		}

		private IEnumerator LoadClubJoined()
		{
			yield return ApiControl.ClubInfo();
		}

		private IEnumerator LoadFriendList()
		{
			yield return ApiControl.FriendExpandfollowlist();
		}

		private IEnumerator LoadClubApplying()
		{
			yield return ApiControl.ClubApplying();
		}

		private IEnumerator LoadClubMemberList()
		{
			// Reset first, so an unassigned player ends with an empty list. After the callback,
			// clubMemberList refers to the same list object as
			// PlayerStatus.current.club.clubMember.
			clubMemberList = new List<ClubMember>();
			if (PlayerStatus.current.club.isAssigned)
			{
				yield return ApiControl.ClubMemberlist((int)PlayerStatus.current.club.clubId, delegate
				{
					clubMemberList = PlayerStatus.current.club.clubMember;
					Debug.Log("クラブのメンバーは " + clubMemberList.Count + " 名です。");
				});
			}
		}

		private IEnumerator LoadNotificationList()
		{
			PlayerStatus.current.club.clubnotificationList = new List<Clubnotification>();
			yield return StartCoroutine(ApiControl.ClubNotificationlist(delegate
			{
				PlayerStatus.current.UpdateClubBadgeIcon();
				// Ids still waiting in removedNotificationList are dropped, so dismissed
				// notifications stay hidden until the server is told.
				PlayerStatus.current.club.clubnotificationList.RemoveAll((Clubnotification a) => removedNotificationList.Contains(a.id));
				Debug.Log("クラブへの通知は " + PlayerStatus.current.club.clubnotificationList.Count + " 件です。");
			}));
		}

		private IEnumerator LoadApprovalList()
		{
			approveList = new List<ClubMember>();
			if (PlayerStatus.current.club.isClubMaster)
			{
				yield return ApiControl.ClubApproveList(delegate
				{
					approveList = PlayerStatus.current.club.clubApproveList;
					Debug.Log("加入申請は " + approveList.Count + " 名です。");
				});
			}
		}

		private IEnumerator LoadInviterList()
		{
			inviberList = new List<Club>();
			yield return ApiControl.ClubInviterlist(delegate
			{
				inviberList = PlayerStatus.current.club.clubInviterList;
			});
			// Logs after the request, so it reports zero if the callback did not run.
			Debug.Log("クラブからの招待は " + inviberList.Count + " 件です。");
		}

		private IEnumerator LoadInvited()
		{
			invitedList = new List<long>();
			// Invited users are loaded only for a master with a nonzero clubId; everyone else gets
			// an empty list.
			if (PlayerStatus.current.club.clubId != 0L && PlayerStatus.current.club.isClubMaster)
			{
				yield return ApiControl.ClubInvitedlist(delegate
				{
					invitedList = PlayerStatus.current.club.invitedList;
					Debug.Log("招待したユーザーは " + invitedList.Count + " 件です。");
				});
			}
		}

		public void clubClear()
		{
			PlayerStatus.current.club.club = null;
			PlayerStatus.current.club.clubId = 0L;
			PlayerStatus.current.guildName.Value = MessageBuilder.GetMessage(9871u);
			// The lists are cleared in place. Where a list shares its object with PlayerStatus, as
			// clubMemberList does after loading, that list is emptied too.
			inviberList.Clear();
			clubMemberList.Clear();
			approveList.Clear();
			invitedList.Clear();
			Refresh();
		}

		public ClubMember getFriendTeamFromSDChara(long playerId)
		{
			// Searches every character, hidden ones included, and tolerates missing links in the
			// chain. Returns null when none matches.
			ClubSDChara clubSDChara = clubSdCharaList.FirstOrDefault((ClubSDChara a) => a.clubMember != null && a.clubMember.friend_team != null && a.clubMember.friend_team.player != null && a.clubMember.friend_team.player.friendId == playerId);
			return (clubSDChara != null) ? clubSDChara.clubMember : null;
		}

		private static string GetMessage(uint msgId, params object[] args)
		{
			// Returns string.Empty without a lookup while the OutGameText message group is not
			// ready.
			if (!MessageManager.Instance.IsReadyGroup(DBaccessor.MESSAGEGROUP.Defs.OutGameText))
			{
				return string.Empty;
			}
			return MessageManager.Instance.GetMessage(msgId, args);
		}
	}
}
