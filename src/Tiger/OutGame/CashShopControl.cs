using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame
{
	/// <summary>
	/// The cash shop layer: the categories the server lists and the products of the chosen one.
	/// </summary>
	public class CashShopControl : MonoBehaviour
	{
		public Text categoryText;
		public Text itemText;
		public GiftDetailControl giftDetail;
		// One button a product of the chosen category, in the category's order.
		public ButtonAdapter[] productButtons;

		List<CashShop> shops = new List<CashShop>();
		CashShop current;
		CashShopItem chosen;

		void Start()
		{
			// The detail's OK buys the product through the store, which first asks the server.
			giftDetail.Dialog.OnNext(() => StartCoroutine(Tiger.Common.StoreManager.Instance.Purchase(chosen.ProductId, _ => StartCoroutine(Show(true)))));
		}

		// A product chosen: its detail, with the price the store gives.
		public void OnProduct(CashShopItem item)
		{
			chosen = item;
			giftDetail.Show(item);
		}

		public IEnumerator Show(bool isCoin)
		{
			GameControl.SetBlockObject(null);
			shops.Clear();
			yield return ApiControl.CashpointShoplist(res =>
			{
				if (res.response.replace == null || res.response.replace.cash_point_shop_list == null) return;
				shops = res.response.replace.cash_point_shop_list.Select(a => new CashShop(a, this)).ToList();
			});
			if (shops.Count > 0) SetCashShop(shops[0]);
		}

		public void SetCashShop(CashShop shop)
		{
			current = shop;
			if (categoryText != null) categoryText.text = shop.ToString();
			if (itemText != null) itemText.text = string.Join("\n", shop.ItemList.Select(a => a.data.product_name).ToArray());
			var ids = shop.GetProductId();
			for (int i = 0; i < productButtons.Length; i++)
			{
				productButtons[i].gameObject.SetActive(i < ids.Count);
				productButtons[i].onClick.RemoveAllListeners();
				if (i >= ids.Count) continue;
				string id = ids[i];
				productButtons[i].onClick.AddListener(() => OnProduct(current.FindProduct(id)));
			}
		}
	}
}
