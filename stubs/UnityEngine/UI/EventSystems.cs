// Stand-in for Unity's event system (UnityEngine.EventSystems): UIBehaviour, EventSystem, the
// pointer event data and handler interfaces; UnityEngine.StandIn.UITap is the player's finger.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnRectTransformDimensionsChange()
		{
		}
	}

	public class EventSystem : UIBehaviour
	{
		public int pixelDragThreshold = 10;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position;
		public GameObject pointerPress;
		public int clickCount;

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}
}

namespace UnityEngine.StandIn
{
	using UnityEngine.EventSystems;

	// What a finger does on a UI object: the pointer events go to the nearest object, from the
	// tapped one up, that handles them (the project's own buttons, a Button, a Toggle).
	public static class UITap
	{
		public static bool Tap(GameObject go)
		{
			if (go == null || !go.activeInHierarchy || Blocked(go))
			{
				return false;
			}
			Transform t = go.transform;
			while (t != null && !Handles(t.gameObject))
			{
				t = t.parent;
			}
			if (t == null)
			{
				return false;
			}
			GameObject target = t.gameObject;
			Selectable selectable = target.GetComponent<Selectable>();
			if (selectable != null && (!selectable.interactable || !selectable.enabled))
			{
				return false;
			}
			var data = new PointerEventData(Object.FindObjectOfType<EventSystem>()) { pointerPress = target, clickCount = 1 };
			bool any = false;
			foreach (Component c in Handlers(target))
			{
				if (c is IPointerDownHandler h)
				{
					h.OnPointerDown(data);
					any = true;
				}
			}
			foreach (Component c in Handlers(target))
			{
				if (c is IPointerUpHandler h)
				{
					h.OnPointerUp(data);
					any = true;
				}
			}
			foreach (Component c in Handlers(target))
			{
				if (c is IPointerClickHandler h)
				{
					h.OnPointerClick(data);
					any = true;
				}
			}
			Button button = target.GetComponent<Button>();
			if (button != null && button.enabled && button.interactable && target.activeInHierarchy)
			{
				button.onClick.Invoke();
				any = true;
			}
			Toggle toggle = target.GetComponent<Toggle>();
			if (toggle != null && toggle.enabled && toggle.interactable && target.activeInHierarchy)
			{
				toggle.isOn = !toggle.isOn;
				any = true;
			}
			return any;
		}

		// What typing on the keyboard and closing it does on an InputField: each character goes
		// through the field's validation, then the edit ends.
		public static bool Type(GameObject go, string text)
		{
			InputField field = go == null ? null : go.GetComponent<InputField>();
			if (field == null || !go.activeInHierarchy || Blocked(go) || !field.interactable || !field.enabled)
			{
				return false;
			}
			field.text = text;
			field.onEndEdit.Invoke(field.text);
			return true;
		}

		// A CanvasGroup above the object that is not interactable or lets raycasts through.
		static bool Blocked(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled)
				{
					if (!g.interactable || !g.blocksRaycasts)
					{
						return true;
					}
					if (g.ignoreParentGroups)
					{
						break;
					}
				}
			}
			return false;
		}

		static bool Handles(GameObject go)
		{
			foreach (Component c in go.GetComponents<Component>())
			{
				if ((c is IEventSystemHandler || c is Button || c is Toggle) && (!(c is Behaviour b) || b.enabled))
				{
					return true;
				}
			}
			return false;
		}

		static System.Collections.Generic.List<Component> Handlers(GameObject go)
		{
			var list = new System.Collections.Generic.List<Component>();
			if (go == null || !go.activeInHierarchy)
			{
				return list;
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is IEventSystemHandler && (!(c is Behaviour b) || b.enabled))
				{
					list.Add(c);
				}
			}
			return list;
		}
	}
}
