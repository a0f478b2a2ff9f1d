using System.Collections.Generic;
using Caltenex.WebNetwork;
using Tiger.OutGame;

namespace Tiger.Common
{
	/// <summary>
	/// Bookmark ids the BOOKMARK table constants leave unnamed.
	/// </summary>
	public enum BookmarkType : uint
	{
		Scout = 5,
		ScoutPromotion = 8,
	}

	/// <summary>
	/// The bookmarks the server sends in its transition URL list, by uid.
	/// </summary>
	public static class BookmarkManager
	{
		static Dictionary<uint, Bookmark> bookmarks = new Dictionary<uint, Bookmark>();

		public static void SetNwoBookmark(List<NwoBookmark> list)
		{
			bookmarks.Clear();
			foreach (var data in list)
			{
				bookmarks[data.uid] = new Bookmark(data.title, data.url);
			}
		}

		/// <summary>
		/// Null when the server sent no bookmark with this id.
		/// </summary>
		public static Bookmark GetBookmark(uint id)
		{
			Bookmark bookmark;
			return bookmarks.TryGetValue(id, out bookmark) ? bookmark : null;
		}
	}
}
