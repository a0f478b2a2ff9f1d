/*
 * Displays one Item in a UI icon. Assigning item, directly or through SetData, copies the name,
 * detail text and count into whichever Text fields are wired, and has ImageCache fill the icon,
 * mini icon and frame images. Assigning null disables those images and clears the texts instead.
 */
using UnityEngine;
using UI = UnityEngine.UI;
using UniRx;

namespace Tiger.OutGame
{
	public class ItemIconControl : MonoBehaviour, IDataHandler<Item>
	{
		public UI.Image itemIcon;
		public UI.Image miniIcon;
		public UI.Image frameImage;
		public UI.Text itemNumber;
		public UI.Text itemName;
		public UI.Text itemNote;
		public ButtonAdapter button;
		public UI.Image	baloon;

		private Item _item;

		//	アイテム情報を外部から設定したときに呼ばれる
		public Item item{
			get{ return _item; }
			set{
				_item = value;
				// Each field is tested with Unity's implicit bool, so any reference left
				// unassigned in the inspector is skipped.
				if(_item != null){
					if(itemName)itemName.text = _item.name;
					if(itemNote)itemNote.text = _item.detailText;
					count = _item.count;
					if(itemIcon)ImageCache.SubscribeToImage(itemIcon, _item.icon);
					if(miniIcon)ImageCache.SubscribeToImage(miniIcon, _item.mini_icon);
					if(frameImage)ImageCache.SubscribeToImage(frameImage, _item.frame_id);
				}else{
					if(itemIcon)itemIcon.enabled = false;
					if(miniIcon)miniIcon.enabled = false;
					if(frameImage)frameImage.enabled = false;
					if(itemNumber)itemNumber.text = null;
					if(itemName)itemName.text = null;
					if(itemNote)itemNote.text = null;
				}
			}
		}

		//	アイテム個数を反映する
		public int count{
			set{
				// The value is formatted with thousands separators, so 12345 becomes "12,345", and
				// is then passed as the argument of message 9777.
				if(itemNumber)itemNumber.text = MessageBuilder.GetMessage(9777, value.ToString("#,0"));
			}
		}

		//	IDataHandlerインターフェイスを実装
		public void SetData( Item item ){
			this.item = item;
		}
	}
}
