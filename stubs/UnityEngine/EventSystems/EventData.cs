// Stand-in for the event data of UnityEngine.EventSystems: BaseEventData, PointerEventData, RaycastResult.
namespace UnityEngine.EventSystems
{
	public abstract class AbstractEventData
	{
		public bool used { get; private set; }

		public void Use()
		{
			used = true;
		}
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		public EventSystem eventSystem { get; private set; }

		public GameObject selectedObject
		{
			get { return eventSystem != null ? eventSystem.currentSelectedGameObject : null; }
			set { if (eventSystem != null) eventSystem.SetSelectedGameObject(value); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			eligibleForClick = false;
		}

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public int pointerId { get; set; }
		public int clickCount { get; set; }
		public bool eligibleForClick { get; set; }
		public bool dragging { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public BaseRaycaster module;
		public float distance;
		public int depth;
		public Vector2 screenPosition;
	}
}
