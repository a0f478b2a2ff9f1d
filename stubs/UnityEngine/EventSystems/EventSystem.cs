// Stand-in for UnityEngine.EventSystems.EventSystem and BaseRaycaster: the current event system,
// the selected object, and raycasts through every enabled raycaster.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();

		public static EventSystem current
		{
			get
			{
				systems.RemoveAll(s => s == null);
				return systems.Count > 0 ? systems[0] : null;
			}
		}

		// Selection follows the pointer, and no pointer input reaches the engine.
		public GameObject currentSelectedGameObject
		{
			get { return null; }
		}

		protected override void OnEnable()
		{
			systems.Add(this);
		}

		protected override void OnDisable()
		{
			systems.Remove(this);
		}

		// Hits of every enabled raycaster, the topmost first.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			foreach (BaseRaycaster module in BaseRaycaster.Enabled())
				module.Raycast(eventData, raycastResults);
			raycastResults.Sort((a, b) => b.depth.CompareTo(a.depth));
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		static readonly List<BaseRaycaster> raycasters = new List<BaseRaycaster>();

		internal static BaseRaycaster[] Enabled()
		{
			raycasters.RemoveAll(r => r == null);
			return raycasters.ToArray();
		}

		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		protected override void OnEnable()
		{
			raycasters.Add(this);
		}

		protected override void OnDisable()
		{
			raycasters.Remove(this);
		}
	}
}
