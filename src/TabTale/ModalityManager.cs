using UnityEngine;

namespace TabTale
{
	public enum IModalMaskType
	{
		NonMasked
	}

	public interface IModalHandle
	{
		GameObject Parent { get; }
	}

	public interface IModalityManager
	{
		IModalHandle Add(IModalHandle handle, bool isOverriding);
	}

	/// <summary>
	/// A modal prefab kept under Resources; Parent is the object the modal is shown under.
	/// </summary>
	public class AppModalHandle : IModalHandle
	{
		public string prefabPath;

		// Every modal opens unmasked, so the mask type is not kept.
		public AppModalHandle(string prefabPath, IModalMaskType maskType)
		{
			this.prefabPath = prefabPath;
		}

		public GameObject Parent { get; set; }
	}

	/// <summary>
	/// Shows each added modal at once, over whatever is already open.
	/// </summary>
	public class ModalityManager : IModalityManager
	{
		public IModalHandle Add(IModalHandle handle, bool isOverriding)
		{
			AppModalHandle appHandle = (AppModalHandle)handle;
			GameObject prefab = Resources.Load(appHandle.prefabPath, typeof(GameObject)) as GameObject;
			if (prefab == null)
			{
				Debug.LogError("ModalityManager: no modal prefab at " + appHandle.prefabPath);
				return handle;
			}
			GameObject parent = new GameObject(appHandle.prefabPath);
			GameObject modal = GameObject.Instantiate(prefab);
			modal.transform.SetParent(parent.transform);
			if (modal.GetComponent<AppModalView>() == null)
				modal.AddComponent<AppModalView>();
			appHandle.Parent = parent;
			return handle;
		}
	}
}
