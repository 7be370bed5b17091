/*
 * Declares a strange command carrying an injected modality manager and a phone-message popup
 * prefab path, alongside two parameterless signal classes.
 */
using strange.extensions.command.impl;
using UnityEngine;

namespace TabTale {
	public class GamePhoneMessageCommand:Command {
		public override void Execute(){
		}

		#region Services

		[Inject]
		public IModalityManager modalityManager { get; set;}
		#endregion

		private string mTargetPrefabName = "PhoneMessage/PhoneMessagePopup";
	}
	public class GamePhoneMessageSignal:strange.extensions.signal.impl.Signal
	{
	}
	public class GamePhoneFisrtMessageSignal:strange.extensions.signal.impl.Signal
	{
	}
}
