using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// A web page to show or open: its title and URL.
	/// </summary>
	public class Bookmark
	{
		public string title;

		public string url;

		public Bookmark(string title, string url)
		{
			this.title = title;
			this.url = url;
		}

		public void OpenURL()
		{
			Application.OpenURL(url);
		}
	}
}
