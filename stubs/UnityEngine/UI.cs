// Stand-in for the Unity engine's UI (UnityEngine.UI) and event-system interfaces (UnityEngine.EventSystems); the host calls the handlers as the EventSystem would.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;

		// The size of the sprite's rect in pixels.
		public void SetNativeSize()
		{
			// Unlike Unity, which scales by sprite pixels per unit against the canvas reference
			// and pins anchorMax to anchorMin, this stub uses raw pixels and leaves anchors
			// unchanged.
			if (sprite != null) ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
	}

	public class GridLayoutGroup : Behaviour
	{
	}

	public class CanvasScaler : Behaviour
	{
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}

	public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
