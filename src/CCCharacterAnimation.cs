using UnityEngine;
using TabTale.Zenmenia;

/// <summary>
/// Plays the clips that CCAnimationData values name on the character's Animation.
/// </summary>
public class CCCharacterAnimation : MonoBehaviour
{
	private DressAnimationData mAnimationData;
	private Animation mAnimation;

	public void SetAnimationData(DressAnimationData pData)
	{
		mAnimationData = pData;
	}

	public void PlayAnimation(CCAnimationData pData, float pCrossFade)
	{
		if (pData == null)
			return;
		if (mAnimation == null)
			mAnimation = GetComponent<Animation>();
		mAnimation.CrossFade(pData.animationName, pCrossFade);
	}
}
