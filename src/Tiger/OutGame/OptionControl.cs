/*
 * Drives the options menu. Start refreshes badges, binds the friend, album and info badges to
 * their buttons, wires all fifteen buttons, then loads player data. Most buttons check
 * GameControl.IsBlocked, push OnBack onto the header state and change scene; Exit goes to Title
 * without a back entry. Info and Help show a bookmark dialog, and Contact, Terms and Privacy ask
 * for confirmation before opening a bookmark's URL.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Message;
using UniRx;
using Tiger.OutGame;
using Tiger;

namespace Tiger.OutGame
{
	public class OptionControl : MonoBehaviour
	{
		[Header("Menu")]
		[SerializeField]
		private CompositeAnimatorGroup menuPanel;

		[SerializeField]
		private BookmarkControl bookmark;

		[SerializeField]
		private DataLinkageSendControl dataLinkageSendControl;

		[Space]
		[SerializeField]
		private ButtonAdapter profileButton;

		[SerializeField]
		private ButtonAdapter friendButton;

		[SerializeField]
		private ButtonAdapter itemButton;

		[Space]
		[SerializeField]
		private ButtonAdapter albumButton;

		[SerializeField]
		private ButtonAdapter degreeButton;

		[SerializeField]
		private ButtonAdapter infoButton;

		[Space]
		[SerializeField]
		private ButtonAdapter helpButton;

		[SerializeField]
		private ButtonAdapter configButton;

		[SerializeField]
		private ButtonAdapter contactButton;

		[Space]
		[SerializeField]
		private ButtonAdapter linkButton;

		[SerializeField]
		private ButtonAdapter otherButton;

		[SerializeField]
		private ButtonAdapter exitButton;

		[Header("Other")]
		[SerializeField]
		private ButtonAdapter termsButton;

		[SerializeField]
		private ButtonAdapter privacyButton;

		[SerializeField]
		private ButtonAdapter shopButton;

		private void Start()
		{
			PlayerStatus.current.UpdateBadge();
			// AddTo ties each subscription to this component, so it is disposed when the component
			// is destroyed.
			PlayerStatus.current.friendBadge.SubscribeToSelect(this.friendButton).AddTo(this);
			PlayerStatus.current.albumBadge.SubscribeToSelect(this.albumButton).AddTo(this);
			PlayerStatus.current.infoBadge.SubscribeToSelect(this.infoButton).AddTo(this);
			this.profileButton.onClick.AddListener(new UnityAction(this.OnProfile));
			this.friendButton.onClick.AddListener(new UnityAction(this.OnFriend));
			this.itemButton.onClick.AddListener(new UnityAction(this.OnItemList));
			this.albumButton.onClick.AddListener(new UnityAction(this.OnAlbum));
			this.degreeButton.onClick.AddListener(new UnityAction(this.OnDegree));
			this.infoButton.onClick.AddListener(new UnityAction(this.OnInfo));
			this.helpButton.onClick.AddListener(new UnityAction(this.OnHelp));
			this.configButton.onClick.AddListener(new UnityAction(this.OnConfig));
			this.contactButton.onClick.AddListener(new UnityAction(this.OnContact));
			// Link opens dataLinkageSendControl directly, with no IsBlocked check.
			this.linkButton.onClick.AddListener(new UnityAction(this.dataLinkageSendControl.Open));
			this.otherButton.onClick.AddListener(new UnityAction(this.OnOther));
			this.exitButton.onClick.AddListener(new UnityAction(this.OnExit));
			this.termsButton.onClick.AddListener(new UnityAction(this.OnTerms));
			this.privacyButton.onClick.AddListener(new UnityAction(this.OnPrivacy));
	        this.shopButton.onClick.AddListener(new UnityAction(this.OnShop));
			// Starts after every listener is in place.
			base.StartCoroutine(this.LoadData());
		}

		private IEnumerator LoadData()
		{
			yield return PlayerStatus.current.LoadData();
			yield break;
		}

		/// <summary>
		/// Back action pushed by each navigation handler. It sets GameControl's own object as the
		/// block object before loading the Option scene again.
		/// </summary>
		private static void OnBack()
		{
			Debug.Log("オプションに戻る");
			GameControl.SetBlockObject(GameControl.current.gameObject);
			GameControl.GotoScene("Option", true, true, false, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
		}

		private void OnProfile()
		{
			// Returns without effect while GameControl reports this object blocked; the other
			// scene handlers share this guard.
			if (GameControl.IsBlocked(base.gameObject))
			{
				return;
			}
			// OnBack is pushed before GotoScene, so the header's back action is registered before
			// Profile loads.
			HeaderControl.PushState(new System.Action(OptionControl.OnBack));
			GameControl.GotoScene("Profile", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
		}

		private void OnExit()
		{
			if (GameControl.IsBlocked(base.gameObject))
			{
				return;
			}
			// No back state is pushed here. logoSkip is a static flag on TitleControl, set before
			// the Title scene loads.
			TitleControl.logoSkip = true;
			GameControl.GotoScene("Title", false, false, false, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
		}

		private void OnOther()
		{
			if (GameControl.IsBlocked(base.gameObject))
			{
				return;
			}
			HeaderControl.PushState(new System.Action(OptionControl.OnBack));
			GameControl.GotoScene("OtherOption", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
		}

		private void OnItemList()
		{
			if (GameControl.IsBlocked(base.gameObject))
			{
				return;
			}
			HeaderControl.PushState(new System.Action(OptionControl.OnBack));
			GameControl.GotoScene("ItemList", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
		}

		private void OnAlbum()
		{
			if (GameControl.IsBlocked(base.gameObject))
			{
				return;
			}
			HeaderControl.PushState(new System.Action(OptionControl.OnBack));
			// Resets the shared list mode to CardAlbum and clears targetCard before the scene
			// changes, since both live outside this component.
			Tiger.Common.LocalSaveData.Instance.listMode = ListControl.ListMode.CardAlbum;
			PlayerStatus.current.targetCard = null;
			GameControl.GotoScene("CardAlbum", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
		}

	    private void OnShop()
	    {
	        if (GameControl.IsBlocked(base.gameObject))
	        {
	            return;
	        }
	        // Uses the same scene arguments as the shop jump in NaviDialogControl, but pushes a
	        // back state. Its fourth argument is false, unlike the other entries here.
	        HeaderControl.PushState(new System.Action(OptionControl.OnBack));
	        GameControl.GotoScene("Shop", true, true, false, HeaderControl.StaminaType.Stamina, 10003u, 15082u, true, 15f, 100f, null);
	    }

		private void OnConfig()
		{
			if (GameControl.IsBlocked(base.gameObject))
			{
				return;
			}
			HeaderControl.PushState(new System.Action(OptionControl.OnBack));
			GameControl.GotoScene("Configuration", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
		}

		private void OnFriend()
		{
			if (GameControl.IsBlocked(base.gameObject))
			{
				return;
			}
			HeaderControl.PushState(new System.Action(OptionControl.OnBack));
			GameControl.GotoScene("FriendList", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
		}

		private void OnDegree()
		{
			if (GameControl.IsBlocked(base.gameObject))
			{
				return;
			}
			HeaderControl.PushState(new System.Action(OptionControl.OnBack));
			GameControl.GotoScene("DegreeList", true, true, true, HeaderControl.StaminaType.Stamina, 1u, 0u, true, 15f, 100f, null);
		}

		private void OnInfo()
		{
			// Info and Help skip the IsBlocked guard and stay in this scene, showing the bookmark
			// dialog with a single entry.
			this.bookmark.SetBookmark(new Bookmark[]
			{
				Tiger.Common.BookmarkManager.GetBookmark(10u)
			});
			this.bookmark.ShowDialog();
		}

		private void OnHelp()
		{
			this.bookmark.SetBookmark(new Bookmark[]
			{
				Tiger.Common.BookmarkManager.GetBookmark(9u)
			});
			this.bookmark.ShowDialog();
		}

		private void OnContact()
		{
			string message = MessageManager.Instance.GetMessage(10070u);
			string message2 = MessageManager.Instance.GetMessage(10071u);
			string message3 = MessageManager.Instance.GetMessage(10072u);
			// The confirm delegate opens bookmark 1's URL only if BookmarkManager returns it; a
			// missing bookmark means confirming does nothing.
			HeaderControl.ShowConfirmDialog(message, message2, message3, "キャンセル", delegate
			{
				Bookmark bookmark = Tiger.Common.BookmarkManager.GetBookmark(1u);
				if (bookmark != null)
				{
					bookmark.OpenURL();
				}
			}, null, false);
		}

		private void OnTerms()
		{
			string message = MessageManager.Instance.GetMessage(10073u);
			string message2 = MessageManager.Instance.GetMessage(10074u);
			string message3 = MessageManager.Instance.GetMessage(10075u);
			// Same pattern with bookmark 3, the id OtherOptionControl also uses for its terms
			// page.
			HeaderControl.ShowConfirmDialog(message, message2, message3, "キャンセル", delegate
			{
				Bookmark bookmark = Tiger.Common.BookmarkManager.GetBookmark(3u);
				if (bookmark != null)
				{
					bookmark.OpenURL();
				}
			}, null, false);
		}

		private void OnPrivacy()
		{
			string message = MessageManager.Instance.GetMessage(10076u);
			string message2 = MessageManager.Instance.GetMessage(10077u);
			string message3 = MessageManager.Instance.GetMessage(10078u);
			// Same pattern with bookmark 4, shared with OtherOptionControl's privacy button.
			HeaderControl.ShowConfirmDialog(message, message2, message3, "キャンセル", delegate
			{
				Bookmark bookmark = Tiger.Common.BookmarkManager.GetBookmark(4u);
				if (bookmark != null)
				{
					bookmark.OpenURL();
				}
			}, null, false);
		}
	}
}
