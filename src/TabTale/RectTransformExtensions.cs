/*
 * Extension methods that read or set a RectTransform's width and height through sizeDelta, keeping
 * the other axis. sizeDelta equals the shown size only when the anchors coincide.
 */
using UnityEngine;

namespace TabTale
{
	public static class RectTransformExtensions
	{
		public static float GetWidth(this RectTransform trans)
		{
			return trans.sizeDelta.x;
		}

		public static void SetWidth(this RectTransform trans, float newSize)
		{
			trans.sizeDelta = new Vector2(newSize, trans.sizeDelta.y);
		}

		public static void SetHeight(this RectTransform trans, float newSize)
		{
			trans.sizeDelta = new Vector2(trans.sizeDelta.x, newSize);
		}

		public static void SetSize(this RectTransform trans, Vector2 newSize)
		{
			trans.sizeDelta = newSize;
		}
	}
}
