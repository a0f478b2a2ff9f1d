/*
 * A category table that turns network category records into ShopCategory objects and keeps them in
 * dataList, sorted by descending priority.
 */
namespace Tiger.OutGame.Shop
{
    using Caltenex.WebNetwork;
    using System.Collections.Generic;

    /// <summary>
    /// ショップカテゴリのテーブル
    /// </summary>
    public class ShopCategoryTable : GenericTableControl<ShopCategoryIcon, ShopCategory>
    {
        /// <summary>
        /// テーブルにデータをセットします。
        /// </summary>
        /// <param name="list"></param>
        public void SetNwoList(List<NwoShopcategory> list)
        {
            // The list is replaced, not appended to. The display is not refreshed here; the caller
            // sets up scrolling and calls Refresh.
            dataList = new List<ShopCategory>();
            for (int i = 0; i < list.Count; ++i)
            {
                NwoShopcategory nwo = list[i];
                ShopCategory item = new ShopCategory(nwo);
                dataList.Add(item);
            }

            dataList.Sort(ShopCategory.ComparePriority);
        }
    }
}
