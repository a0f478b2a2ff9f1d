// Stand-in for UnityEngine.UI.Selectable: the interactable state and the graphic that shows it.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		public Graphic targetGraphic { get; set; }

		public bool IsInteractable()
		{
			return interactable;
		}
	}
}
