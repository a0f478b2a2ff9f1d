using System;
using UnityEngine;
using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
	/// <summary>
	/// ホームバナー情報
	/// </summary>
	public class HomeBanner : IComparable<HomeBanner>
	{
		/// <summary>
		/// Passed to ImageCache.SubscribeToImage together with ImageName to load the banner sprite.
		/// </summary>
		private string _bundleName;			//バナー画像のバンドル名(パス)
		private string _imageName;			//バナー画像名
		private int    _type;				//アクション種類
		private uint   _actionUid;			//アクション対象Uid
		private int    _priority;			//優先度
		private DateTime _displayDateTime;	//表示最終日時

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HomeBanner(NwoHomeBanner data)
		{
			_bundleName = data.bundle;
			_imageName = data.image;
			_type = (int)data.event_type;
			_actionUid = data.action;
			_priority = data.priority;
			// end_datetime is a Unix time converted once here; DisplayDateTime is only read back
			// and nothing in this class filters on it.
			_displayDateTime = Utility.FromUnixTime(data.end_datetime);
		}

		#region プロパティ

		/// <summary>
		/// バナー画像のバンドル名(パス)
		/// </summary>
		public string BundleName { get { return _bundleName; } }

		/// <summary>
		/// バナー画像名
		/// </summary>
		public string ImageName { get { return _imageName; } }

		/// <summary>
		/// バナーイベント種類
		/// </summary>
		public int Type { get { return _type; } }

		/// <summary>
		/// アクション対象Uid
		/// </summary>
		public uint ActionUid { get { return _actionUid; } }

		/// <summary>
		/// 優先度
		/// </summary>
		public int Priority { get { return _priority; } }

		/// <summary>
		/// 表示最終日時
		/// </summary>
		public DateTime DisplayDateTime { get { return _displayDateTime; } }

		#endregion

		#region IComparable<HomeBanner>

		/// <summary>
		/// 比較処理
		/// </summary>
		public int CompareTo(HomeBanner other)
		{
			// Sorts by descending priority, so List.Sort puts the highest priority first. For
			// example priorities 5 and 2 give 2 - 5 = -3 for the 5, placing it ahead. The
			// subtraction can overflow for priorities near int.MinValue or int.MaxValue and flip
			// the order.
			return other.Priority - this.Priority;
		}

		#endregion
	}
}
