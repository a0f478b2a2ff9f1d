// Stand-in for UnityEngine.EventSystems.EventSystem and BaseRaycaster: the current event system,
// the selected object (following a touch's press), and raycasts through every enabled raycaster.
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

		int pressFrame = -1;
		GameObject selected;

		// Selection follows the pointer: a touch's first frame presses the topmost object under it,
		// whose interactable selectable (it or one above it) is selected, else nothing. The event
		// system updates before the scripts that read it, so a frame's press is taken when first asked.
		public GameObject currentSelectedGameObject
		{
			get
			{
				TakePress();
				return selected;
			}
		}

		void Update()
		{
			TakePress();
		}

		void TakePress()
		{
			if (pressFrame == Time.frameCount || Input.touchCount == 0 || Input.touches[0].phase != TouchPhase.Began)
				return;
			pressFrame = Time.frameCount;
			var hits = new List<RaycastResult>();
			RaycastAll(new PointerEventData(this) { position = Input.touches[0].position }, hits);
			UI.Selectable pressed = hits.Count > 0 ? hits[0].gameObject.GetComponentInParent<UI.Selectable>() : null;
			selected = pressed != null && pressed.IsInteractable() ? pressed.gameObject : null;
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
