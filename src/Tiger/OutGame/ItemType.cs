/*
 * Item category identified by an ItemUI index. Its display name is looked up lazily from the
 * ItemListUI table's message id and cached, but only once the result is non-empty.
 */
using UnityEngine;
using Msg = Message;

namespace Tiger.OutGame
{
	public class ItemType : SortHandler<ItemType>
	{
		int		_itemUI;
		string	_name;

		public ItemType(int itemUI)
		{
			_itemUI = itemUI;
		}

		public string Name
		{
			get
			{
				if(_name.IsNullOrEmpty())
				{
					var msgID = DBaccessor.DB.Instance.ItemListUI.get_name(_itemUI);
					_name = Msg.MessageManager.Instance.GetMessage(msgID);
				}
				return _name;
			}
		}

		public int ItemUI{ get{ return _itemUI; } }
	}
}
