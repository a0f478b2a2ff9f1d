/*
 * A list cell that shows a ShopCategory's name and gives the category back through Data when it is
 * selected.
 */
namespace Tiger.OutGame.Shop
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// ショップカテゴリのアイコンを管理する、クラスです。
    /// </summary>
    public class ShopCategoryIcon : MonoBehaviour, IDataHandler<ShopCategory>
    {
        [SerializeField]
        Text _text;

        ShopCategory _data;

        /// <summary>
        /// アイコンの設定
        /// </summary>
        /// <param name="data"></param>
        public void SetData(ShopCategory data)
        {
            // The reference is stored even when it is null, so Data always reflects the last call.
            // On null, the label keeps its old text.
            _data = data;
            if (data == null) { return; }

            _text.text = _data.Name;
        }

        /// <summary>
        /// アイコンの持っているデータを取得
        /// </summary>
        public ShopCategory Data { get { return _data; } }
    }
}
