// Stand-in for the event data of UnityEngine.EventSystems: BaseEventData, PointerEventData, RaycastResult.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		/// <summary>
		/// The event system is dropped; Unity keeps it for the selection and input module.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public bool eligibleForClick { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject rawPointerPress { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		internal int depth;
	}
}
