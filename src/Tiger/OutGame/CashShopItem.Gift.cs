using System.Collections.Generic;
using Tiger.Common;

namespace Tiger.OutGame
{
	/// <summary>
	/// What the gift detail shows of a cash shop product.
	/// </summary>
	public partial class CashShopItem
	{
		public class LoginBonusElement
		{
			public string name;
			public int count;
		}

		public uint BannerId
		{
			get { return data.banner_id; }
		}

		// The store's price for the product; the server sends none, so an unknown product shows 0.
		public string ProductCost
		{
			get { return StoreManager.Instance.GetCost(data.product_id, 0); }
		}

		// What the product's login bonus hands out, one entry per content.
		public List<LoginBonusElement> LoginBonus
		{
			get
			{
				var list = new List<LoginBonusElement>();
				if (data.loginbonus_list == null) return list;
				foreach (var content in data.loginbonus_list)
				{
					var reward = new Reward(content);
					list.Add(new LoginBonusElement { name = reward.Name, count = reward.Num });
				}
				return list;
			}
		}
	}
}
