// Stand-in for UnityEngine.UI.Selectable: the interactable state, honouring the CanvasGroups above it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		public Graphic targetGraphic { get; set; }

		// False when a CanvasGroup on it or above turns interaction off.
		public virtual bool IsInteractable()
		{
			if (!interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group == null || !group.enabled)
					continue;
				if (!group.interactable)
					return false;
			}
			return true;
		}
	}
}
