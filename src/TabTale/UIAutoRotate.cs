using UnityEngine;

namespace TabTale
{
	/// <summary>
	/// Turns its object around z, speed degrees a second, while enabled.
	/// </summary>
	public class UIAutoRotate : MonoBehaviour
	{
		public float speed = 90f;

		void Update()
		{
			transform.Rotate(0f, 0f, speed * Time.deltaTime);
		}
	}
}
