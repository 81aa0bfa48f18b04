// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events):
// images, texts and toggles hold their values; the host sends pointer events to an object, and both
// its EventTrigger entries and its pointer handlers get them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T>(T arg);

	public class UnityEvent<T>
	{
		readonly List<UnityAction<T>> listeners = new List<UnityAction<T>>();
		public void AddListener(UnityAction<T> call) => listeners.Add(call);
		public void Invoke(T arg)
		{
			foreach (UnityAction<T> call in listeners.ToArray()) call(arg);
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Image : Graphic
	{
		/// <summary>
		/// A plain field here; Unity clamps fillAmount to 0..1 when it is set.
		/// </summary>
		public float fillAmount = 1;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Toggle : Behaviour
	{
		/// <summary>
		/// A plain field: setting it fires no onValueChanged, unlike Unity's Toggle, whose isOn
		/// setter notifies its listeners and group.
		/// </summary>
		public bool isOn;
	}
}

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType { PointerDown, PointerUp, Drag }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
	}

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();
	}

	public static class EventSystem
	{
		/// <summary>Host: a pointer event at a screen point on an active object.</summary>
		public static void Send(GameObject target, EventTriggerType type, Vector2 position)
		{
			if (!target || !target.activeInHierarchy) return;
			PointerEventData data = new PointerEventData { position = position };
			foreach (Component c in target.components.ToArray())
			{
				if (c is EventTrigger trigger)
					foreach (EventTrigger.Entry e in trigger.triggers.Where(e => e.eventID == type).ToArray())
						e.callback.Invoke(data);
				if (type == EventTriggerType.PointerDown && c is IPointerDownHandler down) down.OnPointerDown(data);
				if (type == EventTriggerType.PointerUp && c is IPointerUpHandler up) up.OnPointerUp(data);
				if (type == EventTriggerType.Drag && c is IDragHandler drag) drag.OnDrag(data);
			}
		}
	}
}
