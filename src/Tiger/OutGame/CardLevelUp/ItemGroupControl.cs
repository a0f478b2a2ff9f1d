/*
 * Displays one attribute's icon, name, magnification marker and material item slots. The generic
 * table type binds it to Attribute data.
 */
using DBaccessor;
using Message;
using UnityEngine;
using UnityEngine.UI;

namespace Tiger.OutGame.CardLevelUp
{
    public class ItemGroupControl : MonoBehaviour, IDataHandler<Attribute>
    {
        public Image typeIcon;
        public Text typeName;
        public Text magnification;
        public ItemStepControl[] item;

        public void SetData(Attribute data)
        {
            // Null data leaves the display unchanged. Exactly three item slots are filled, so the
            // item array needs at least three entries, and data._items likewise.
            if (data == null) return;
            if (typeIcon)
            {
                ImageCache.SubscribeToImage(typeIcon, data._data.iconL);
            }
            if (typeName)
            {
                typeName.text = MessageManager.Instance.GetMessage(data._data.name);
            }
            for (int i = 0; i < 3; i++)
            {
                item[i].item = data._items[i];
            }
            if (magnification)
            {
                magnification.gameObject.SetActive(data._magnification);
            }
        }
    }

    public class ItemGroupTable : GenericTableControl<ItemGroupControl, Attribute>
    {
    }
}
