/*
 * Backs a secondary options screen. Seven buttons either open web pages through a shared bookmark
 * dialog or show local dialogs, and three labels show the player's cash points. Start prepares the
 * legal dialog once, while the payment text is rebuilt on every open. Both texts insert the URL of
 * bookmark 6, or an empty string when BookmarkManager finds none.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Tiger.OutGame;
using Message;
using Tiger;

namespace Tiger.OutGame
{
	public class OtherOptionControl : MonoBehaviour
	{
	    [SerializeField]
	    private DialogControl _payment;
	    [SerializeField]
	    private Text _paymentText;
	    [SerializeField]
	    private DialogControl _legal;
	    [SerializeField]
	    private RegexHypertext _legalText;

		[Header("Button")]
		public ButtonAdapter termsButton;

		public ButtonAdapter privacyButton;

		public ButtonAdapter licenseButton;

		public ButtonAdapter paymentButton;
		public ButtonAdapter legalButton;

		public ButtonAdapter purchaseLimitButton;

		public ButtonAdapter checkBalanceButton;

		[Header("Dialog")]
		public DialogControl webViewDialog;

		public BookmarkControl webViewBookmark;

		public DialogControl purchaseLimitDialog;

		public DialogControl checkBalanceDialog;

		public Text paidCashPoint;

		public Text freeCashPoint;

		public Text totalCashPoint;

		private void Start()
		{
			this.termsButton.onClick.AddListener(new UnityAction(this.OnTerms));
			this.privacyButton.onClick.AddListener(new UnityAction(this.OnPrivacy));
			this.licenseButton.onClick.AddListener(new UnityAction(this.OnLicense));
			this.paymentButton.onClick.AddListener(new UnityAction(this.OnPayment));
			this.legalButton.onClick.AddListener(new UnityAction(this.OnLegal));
			this.purchaseLimitButton.onClick.AddListener(new UnityAction(this.OnPurchaseLimit));
			this.checkBalanceButton.onClick.AddListener(new UnityAction(this.OnCheckBalance));

	        string url = string.Empty;
	        Bookmark bookmark = Tiger.Common.BookmarkManager.GetBookmark(6u);
	        if (bookmark != null) url = bookmark.url;
	        this._legal.titleText.text = MessageManager.Instance.GetMessage(19944u);
	        this._legalText.text = MessageManager.Instance.GetMessage(19945u, new object[] { url });
	        // Text matching the pattern becomes clickable in blue and routes to OnLegalOperation.
	        // raycastTarget must be on for the text to receive pointer clicks.
	        this._legalText.SetClickableByRegex("こちら", Color.blue, new System.Action<string>(this.OnLegalOperation));
	        this._legalText.raycastTarget = true;

			// Formatted with thousands separators, so 1234567 becomes 1,234,567 and 0 stays 0. The
			// values are read once in Start and not refreshed afterwards.
			this.paidCashPoint.text = string.Format("{0:#,0}", PlayerStatus.current.paidCashPoint);
			this.freeCashPoint.text = string.Format("{0:#,0}", PlayerStatus.current.freeCashPoint);
			this.totalCashPoint.text = string.Format("{0:#,0}", PlayerStatus.current.totalCashPoint);
		}

		private void OnTerms()
		{
			// Terms, privacy and license reuse one web view dialog, swapping its bookmark to 3, 4
			// or 7 before showing it.
			this.webViewBookmark.SetBookmark(new Bookmark[]
			{
				Tiger.Common.BookmarkManager.GetBookmark(3u)
			});
			this.webViewDialog.Show();
		}

		private void OnPrivacy()
		{
			this.webViewBookmark.SetBookmark(new Bookmark[]
			{
				Tiger.Common.BookmarkManager.GetBookmark(4u)
			});
			this.webViewDialog.Show();
		}

		private void OnLicense()
		{
			this.webViewBookmark.SetBookmark(new Bookmark[]
			{
				Tiger.Common.BookmarkManager.GetBookmark(7u)
			});
			this.webViewDialog.Show();
		}

		private void OnPayment()
		{
	        string url = string.Empty;
	        Bookmark bookmark = Tiger.Common.BookmarkManager.GetBookmark(6u);
	        if (bookmark != null) url = bookmark.url;
	        this._payment.titleText.text = MessageManager.Instance.GetMessage(19942u);
	        this._paymentText.text = MessageManager.Instance.GetMessage(19943u, new object[] { url });
	        this._payment.Show();
	    }

		private void OnLegal()
		{
	        // Title and text were already set in Start, so opening only calls Show.
	        this._legal.Show();
	    }

	    /// <summary>
	    /// Ignores the matched text and opens bookmark 11, if it exists.
	    /// </summary>
	    private void OnLegalOperation(string text)
	    {
	        Bookmark bookmark = Tiger.Common.BookmarkManager.GetBookmark(11u);
	        if (bookmark != null) bookmark.OpenURL();
	    }

		private void OnPurchaseLimit()
		{
			this.purchaseLimitDialog.Show();
		}

		private void OnCheckBalance()
		{
			this.checkBalanceDialog.Show();
		}
	}
}
