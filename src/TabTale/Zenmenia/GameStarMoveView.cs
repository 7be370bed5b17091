/*
 * Each frame copies the target's local x and y onto this object, with z kept at zero.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class GameStarMoveView : MonoBehaviour
	{
		public Transform targetTrans;
		void Update()
		{
			if(targetTrans!=null)
			{
				transform.localPosition = new Vector3(targetTrans.localPosition.x,targetTrans.localPosition.y,0f);
			}
		}
	
	}
}
