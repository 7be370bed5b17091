using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Keeps the face object that makeup and spa tools work on.
	/// </summary>
	public class GameMakeupController
	{
		[Inject]
		public GamePlayerDressController dressController { get; set; }

		private Transform mMakeupTargetTrans;

		/// <summary>
		/// The face object with its MeshCollider, made under the main character on first use.
		/// </summary>
		public Transform MakeupTargetTrans
		{
			get
			{
				if (mMakeupTargetTrans == null)
				{
					GameObject lFace = new GameObject("MakeupFace");
					lFace.AddComponent<MeshCollider>();
					mMakeupTargetTrans = lFace.transform;
					if (dressController.mCharacterTrans != null)
						mMakeupTargetTrans.SetParent(dressController.mCharacterTrans);
					mMakeupTargetTrans.localPosition = Vector3.zero;
				}
				return mMakeupTargetTrans;
			}
		}

		public void Clean()
		{
			if (mMakeupTargetTrans != null)
				Object.Destroy(mMakeupTargetTrans.gameObject);
			mMakeupTargetTrans = null;
		}
	}
}
