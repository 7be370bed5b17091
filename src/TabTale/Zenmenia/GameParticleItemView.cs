/*
 * Destroys its own object once the attached ParticleSystem is no longer alive, and does nothing
 * without one.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class GameParticleItemView : MonoBehaviour {


		void Update()
		{
			if(gameObject.GetComponent<ParticleSystem>() == null)
			{
				return;
			}
			if(!gameObject.GetComponent<ParticleSystem>().IsAlive())
			{
				Destroy(gameObject);
			}
		}
	}
}
