using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// ホームバナー・コントロール
	/// </summary>
	public class HomeBannerControl : MonoBehaviour
	{
		[SerializeField]
		private Image _image;

		[SerializeField]
		private Button _button;

		/// <summary>
		/// Read by the holder's click handler to decide which section to open; stays null until the
		/// first non-null SetBanner.
		/// </summary>
		private HomeBanner _data;

		/// <summary>
		/// Button Obj
		/// </summary>
		public Button Button { get { return _button; } }

		/// <summary>
		/// 内部データ Obj
		/// </summary>
		public HomeBanner Data { get { return _data; } }

		/// <summary>
		/// バナー・データ セット処理
		/// </summary>
		public void SetBanner(HomeBanner banner)
		{
			// A null banner keeps the previous data and image, so Data never becomes null once
			// set.
			if (banner == null)
			{
				return;
			}
			_data = banner;

			// バナー・画像 ロード処理
			ImageCache.SubscribeToImage(_image, banner.BundleName, banner.ImageName, true);
		}
	}
}
