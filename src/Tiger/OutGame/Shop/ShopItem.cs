/*
 * Turns one shop entry from the network (an NwoShop plus its NwoShopcategory) into values ready
 * for display. The constructor turns the entry's content list into Item objects. It also converts
 * the reset and end Unix times to DateTime, and builds the cost Item from the category's cost
 * group and id with the entry's own cost amount. The properties then read either the raw entry or
 * the first product in that list. They fall back to zero, empty or false when the entry or the
 * products are missing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.Shop
{
    public class ShopItem : SortHandler<ShopItem>
    {
        /// <summary>
        /// ショップ商品
        /// </summary>
        /// <param name="nwo">NWOデータ</param>
        /// <param name="category">屋号データ</param>
        public ShopItem(Caltenex.WebNetwork.NwoShop nwo
            ,Caltenex.WebNetwork.NwoShopcategory category)
        {
            _nwo = nwo;
            // With no entry the constructor stops here. _products stays the empty list from its
            // initializer, _cost stays null and both times stay at default(DateTime), so every
            // getter and GetDetail still return a value without throwing.
            if (_nwo == null)
            {
                return;
            }

            // A new list replaces the initializer's one, and each content entry becomes one Item
            // in the order received. Index 0 is therefore the product that the single-product
            // getters describe.
            _products = new List<Item>();
            foreach (var product in nwo.content_list)
            {
                var icon = new Item((uint)product.group, product.id, product.num);
                _products.Add(icon);
            }

            // Both times are converted once, here. A zero end_time is still converted, so
            // LimitTime means something only when HasLimit is true.
            _resetTime = Caltenex.WebNetwork.Utility.FromUnixTime(_nwo.next_reset_time);
            _limitTime = Caltenex.WebNetwork.Utility.FromUnixTime(_nwo.end_time);
            // The category supplies the cost group and id, so CostName and CostIcon come from it,
            // while the amount is this entry's own cost.
            _cost = new Item((uint)category.cost_group
                , category.cost_id
                , nwo.cost);
        }
        public List<Item> Products
        {
            get
            {
                return _products;
            }
        }

        /// <summary>
        /// マスタデータ上のショップID
        /// </summary>
        public uint ShopId
        {
            get
            {
                return (uint)(_nwo == null? 0: _nwo.shop_id);
            }
        }

        /// <summary>
        /// 商品名
        /// </summary>
        public string ProductName
        {
            get
            {
                // A non-empty product_name wins. Otherwise a bundle is named after its first
                // product.
                if (_nwo != null && !string.IsNullOrEmpty(_nwo.product_name))
                {
                    return _nwo.product_name;
                }
                if (_products.Count > 0)
                {
                    return _products[0].name;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 商品のアイコン
        /// </summary>
        public uint ProductIcon
        {
            get
            {
                // Same order as ProductName: a positive icon_id overrides the first product's
                // icon, and 0 means no icon was set on the entry.
                if (_nwo != null && _nwo.icon_id > 0)
                {
                    return _nwo.icon_id;
                }
                if (_products.Count > 0)
                {
                    return _products[0].icon;
                }
                return 0;
            }
        }
        /// <summary>
        /// 商品の数量
        /// </summary>
        public string ProductNumber
        {
            get
            {
                if (_products.Count > 0)
                {
                    // Only the first product's count is passed, as the single argument to message
                    // template 9777.
                    return Message.MessageManager.Instance.GetMessage(9777, _products[0].count);
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// 消費コスト
        /// </summary>
        public int Cost
        {
            get
            {
                return _nwo == null ? 0 : _nwo.cost;
            }
        }
        /// <summary>
        /// コスト名
        /// </summary>
        public string CostName
        {
            get
            {
                return _cost == null ? string.Empty:_cost.name;
            }
        }
        /// <summary>
        /// コストのアイコン
        /// </summary>
        public uint CostIcon
        {
            get
            {
                return (uint)(_cost == null? 0:_cost.mini_icon);
            }
        }
        /// <summary>
        /// あと残りの回数
        /// </summary>
        public int RemainTimes
        {
            get
            {
                return _nwo == null ? 0 : _nwo.remain_times;
            }
        }
        /// <summary>
        /// 残り回数のリセット時間
        /// </summary>
        public DateTime ResetTime
        {
            get
            {
                return _resetTime;
            }
        }
        /// <summary>
        /// 限定かどうか
        /// </summary>
        public bool HasLimit
        {
            get
            {
                // An end_time of 0 means no limit. Any other value makes the entry limited.
                return _nwo == null ? false : _nwo.end_time != 0;
            }
        }
        /// <summary>
        /// 限定である場合のリミット時間
        /// </summary>
        public DateTime LimitTime
        {
            get
            {
                return _limitTime;
            }
        }
        /// <summary>
        /// 戦車かどうか
        /// </summary>
        public bool IsTank
        {
            get
            {
                if (_products.Count == 0)
                {
                    return false;
                }
                // Only the first product's item_group is compared with 4, so a bundle is judged by
                // its first item.
                return _products[0].item_group == 4;
            }
        }
        /// <summary>
        /// アイコン画像を指定しているかどうか
        /// </summary>
        public bool IsSetIcon
        {
            get
            {
                // Mirrors the first test in ProductIcon, so true means ProductIcon returns the
                // entry's icon_id rather than a product icon.
                if (_nwo != null && _nwo.icon_id > 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 背景画像
        /// </summary>
        public uint BGImage
        {
            get
            {
                return (uint)(_nwo == null? 0 : _nwo.background_res_id);
            }
        }
        /// <summary>
        /// アイテムかどうか
        /// </summary>
        public bool IsItem
        {
            get
            {
                if (_products.Count == 0)
                {
                    return false;
                }
                // A bundle of two or more products always counts as an item, whatever its groups.
                // A single product counts only when its item_group is 1.
                if (_products.Count > 1)
                {
                    return true;
                }
                return _products[0].item_group == 1;
            }
        }
        /// <summary>
        /// 商品詳細
        /// </summary>
        /// <returns></returns>
        public string GetDetail()
        {
            // An empty product list, which includes the null-entry case, returns the literal
            // "error".
            if (_products.Count == 0)
                return "error";

            var builder = new StringBuilder();
            // A bundle gets header message 18761, then one line per product from template 18762
            // with its name and count. For example, products A×3 and B×1 give the header, a line
            // for A with 3 and a line for B with 1. A single product uses its own detailText.
            if (_products.Count > 1)
            {
                builder.Append(Message.MessageManager.Instance.GetMessage(18761));

                foreach (var product in _products)
                {
                    builder.AppendLine();
                    builder.Append(Message.MessageManager.Instance.GetMessage(18762, product.name, product.count));
                }
            }
            else
            {
                var product = _products[0];
                builder.Append(product.detailText);
            }
            return builder.ToString();
        }

        private Caltenex.WebNetwork.NwoShop _nwo;
        private DateTime _resetTime;
        private DateTime _limitTime;
        private Item _cost;
        /// <summary>
        /// The initializer keeps a countable list even when the constructor returns early on a null
        /// entry.
        /// </summary>
        private List<Item> _products = new List<Item>();
    }
}
