/*
 * Wraps one cash-shop category from the network response. It builds a CashShopItem for each entry
 * in shop_list and passes itself to CashShopControl when chosen. ToString returns the category
 * name.
 */
using System.Collections.Generic;
using System.Linq;

using Caltenex.WebNetwork;

namespace Tiger.OutGame
{
    /// <summary>
    /// ショップ
    /// </summary>
    public class CashShop
    {
        private NwoCashpointshopcategory _nwo = null;

        private CashShopControl _control = null;

        private List<CashShopItem> _itemList = new List<CashShopItem>();

        public CashShop
        (
            NwoCashpointshopcategory nwo,
            CashShopControl control
        )
        {
            _nwo = nwo;
            _control = control;

            _itemList = new List<CashShopItem>();
            foreach (var item in nwo.shop_list)
            {
                var shopItem = new CashShopItem(item);
                _itemList.Add(shopItem);
            }            
        }

        public CashShopItem FindProduct(string product_id)
        {
            // Matches by substring and returns the first item whose ProductId contains the
            // argument, so "gem" would match "gem_100".
            return _itemList.Find(a => a.ProductId.Contains(product_id));
        }

        public List<string> GetProductId()
        {
            return _itemList.Select(a => a.ProductId).ToList();
        }

        public List<CashShopItem> ItemList { get => _itemList; }

        /// <summary>
        /// A false value is ignored, so only a change to true updates the control.
        /// </summary>
        public void OnValueChanged(bool value)
        {
            if (value == false) return;

            _control.SetCashShop(this);
        }

        public override string ToString()
        {
            return _nwo.category_name;
        }
    }
}
