using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
	public interface IBackButtonListener
	{
		void SubscribeToBackButtonEvent();
		void UnSubscribeFromBackButtonEvent();
		bool HandleBackButtonPress();
	}

	public interface IBackButtonService
	{
		void AddListener(IBackButtonListener listener);
		void RemoveListener(IBackButtonListener listener);
	}

	/// <summary>
	/// Hands the device back key (Escape) to the listener added last; a listener returning false
	/// passes it on to the one below.
	/// </summary>
	public class BackButtonService : MonoBehaviour, IBackButtonService
	{
		private List<IBackButtonListener> mListeners = new List<IBackButtonListener>();

		public void AddListener(IBackButtonListener listener)
		{
			mListeners.Remove(listener);
			mListeners.Add(listener);
		}

		public void RemoveListener(IBackButtonListener listener)
		{
			mListeners.Remove(listener);
		}

		void Update()
		{
			if (!Input.GetKeyDown(KeyCode.Escape))
				return;
			// A copy, since a handler may subscribe or unsubscribe while the key is handled.
			List<IBackButtonListener> listeners = new List<IBackButtonListener>(mListeners);
			for (int i = listeners.Count - 1; i >= 0; i--)
			{
				if (!mListeners.Contains(listeners[i]))
					continue;
				if (listeners[i].HandleBackButtonPress())
					return;
			}
		}
	}
}
