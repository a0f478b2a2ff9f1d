// Stand-in for UnityEngine.EventSystems.ExecuteEvents: sends an event to the handlers on a GameObject.
namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } =
			(handler, eventData) => handler.OnPointerUp((PointerEventData)eventData);

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null)
				return false;
			bool sent = false;
			foreach (Component component in target.GetComponents<Component>())
			{
				if (!(component is T))
					continue;
				Behaviour behaviour = component as Behaviour;
				if (behaviour != null && !behaviour.isActiveAndEnabled)
					continue;
				// An exception from a handler propagates out of this call; Unity catches it, logs
				// it and goes on to the next handler.
				functor((T)(object)component, eventData);
				sent = true;
			}
			return sent;
		}
	}
}
