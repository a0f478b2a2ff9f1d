using System.Collections.Generic;
using UnityEngine;

namespace Tiger.OutGame
{
	/// <summary>
	/// A dropdown list entry that opens into child entries (GenericDropdownControl's parent icon).
	/// </summary>
	public interface IDataDropdown<T>
	{
		RectTransform Rect { get; }
		LinkedListNode<RectTransform> Node { get; set; }
		List<LinkedListNode<RectTransform>> ChildrenIcon { get; }
		List<T> GetChildren();
	}
}
