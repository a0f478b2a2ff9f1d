/*
 * Wraps one shop category received from the network. Each entry in its shop list becomes a
 * ShopItem, and the category exposes its id and name with defaults for missing data. It finds the
 * item or currency that pays for its goods and provides a priority comparison for sorting.
 */
namespace Tiger.OutGame.Shop
{
    using Caltenex.WebNetwork;
    using System.Collections.Generic;

    public class ShopCategory : SortHandler<ShopCategory>
    {
        NwoShopcategory _nwo = null;
        List<ShopItem> _itemList = new List<ShopItem>();

        public ShopCategory(NwoShopcategory nwo)
        {
            // A null source is kept: Id then returns 0, Name returns an empty string, the item
            // list stays empty, and GetCostItem returns null.
            _nwo = nwo;
            if (_nwo == null) { return; }

            _itemList = new List<ShopItem>();
            foreach (var nwoShopItem in nwo.shop_list)
            {
                ShopItem item = new ShopItem(nwoShopItem, nwo);
                _itemList.Add(item);
            }
        }

        public uint Id { get { return (uint)(_nwo == null ? 0 : _nwo.category_id); } }
        public List<ShopItem> ItemList { get { return _itemList; } }
        public string Name { get { return _nwo == null ? string.Empty : _nwo.category_name; } }

        public Item GetCostItem()
        {
            if (_nwo == null) { return null; }

            switch (_nwo.cost_group)
            {
                case Item.GROUP_CONSUMABLE:
                    return PlayerStatus.current.FindItem(_nwo.cost_id);
                case Item.GROUP_CASH:
                    // For cash, cost_id 1 selects the paid balance and any other value selects the
                    // total. The result is a new Item built from the player's balance, not an
                    // inventory entry.
                    int count = (_nwo.cost_id == 1) ? PlayerStatus.current.paidCashPoint : PlayerStatus.current.totalCashPoint;
                    return new Item((uint)_nwo.cost_group, (uint)_nwo.cost_id, count);
                default:
                    break;
            }

            return null;
        }

        public static int ComparePriority(ShopCategory a, ShopCategory b)
        {
            // Sorts in descending priority. Example: a = 1 and b = 5 give 4, which is positive, so
            // b is placed first.
            return b._nwo.priority - a._nwo.priority;
        }
    }
}
