using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// A panel showing web pages (bookmarks) in the game's web view, inside the dialog that holds it.
	/// </summary>
	public class BookmarkControl : MonoBehaviour
	{
		static int openCount;

		// True while any bookmark panel is shown.
		public static bool IsOpen
		{
			get { return openCount > 0; }
		}

		public Text titleText;
		public WebViewControl webView;
		public DialogControl dialog;

		Bookmark[] bookmarks = new Bookmark[0];

		// Pages the master data does not know come as null and are left out.
		public void SetBookmark(params Bookmark[] bookmarks)
		{
			this.bookmarks = bookmarks.Where(a => a != null).ToArray();
			if (this.bookmarks.Length == 0) return;
			if (titleText != null) titleText.text = this.bookmarks[0].title;
			// A web view not started yet (its dialog still closed) opens its url as it starts.
			if (webView != null) webView.url = this.bookmarks[0].url;
			if (webView != null) webView.OpenURL(this.bookmarks[0].url);
		}

		public void ShowDialog()
		{
			if (dialog == null) dialog = GetComponentInParent<DialogControl>();
			if (dialog != null)
			{
				dialog.Show();
			}
			else
			{
				gameObject.SetActive(true);
			}
		}

		void OnEnable()
		{
			openCount++;
		}

		void OnDisable()
		{
			openCount--;
		}
	}
}
