/*
 * Shows an ItemType's name in an optional text. Null data is ignored, which keeps the previous
 * data and text.
 */
using UnityEngine;
using UI = UnityEngine.UI;

namespace Tiger.OutGame
{
	public class ItemTypeIconControl : MonoBehaviour, IDataHandler<ItemType>
	{
		[SerializeField] UI.Text	_name;

		ItemType	_data;

		public void SetData(ItemType data)
		{
			if(data == null)
				return;

			_data = data;

			if(_name)
			{
				_name.text = data.Name;
			}
		}

		public ItemType Data{ get{ return _data; } }

	}
}
