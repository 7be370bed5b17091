using UnityEngine;

namespace TabTale
{
	/// <summary>
	/// Sits on a modal opened by ModalityManager; Close removes the modal with its parent object.
	/// </summary>
	public class AppModalView : MonoBehaviour
	{
		public void Close()
		{
			Destroy(transform.parent != null ? transform.parent.gameObject : gameObject);
		}
	}
}
