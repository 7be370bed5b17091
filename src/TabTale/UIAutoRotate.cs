using UnityEngine;

namespace TabTale
{
	/// <summary>
	/// Turns its object around z, 90 degrees a second, while enabled.
	/// </summary>
	public class UIAutoRotate : MonoBehaviour
	{
		private const float RotateSpeed = 90f;

		void Update()
		{
			transform.Rotate(0f, 0f, RotateSpeed * Time.deltaTime);
		}
	}
}
