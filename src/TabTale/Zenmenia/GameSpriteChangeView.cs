/*
 * Cycles a UI Image through allSpr at framesPerSecond, wrapping back to the first sprite, and can
 * resize the image to each sprite's native size.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
public class GameSpriteChangeView : MonoBehaviour {
	public int framesPerSecond;
	public bool mSnap = true;
	Sprite mSprite;
	float mDelta;
	int mIndex;
	public Sprite[] allSpr;

	void Update()
	{
		if(allSpr.Length > 1 &&Application.isPlaying && framesPerSecond > 0)
		{
			mDelta += Time.deltaTime;
			float rate = 1f/framesPerSecond ;
			if(rate < mDelta)
			{
				// Keeps the leftover time, so at 10 fps (rate 0.1) an accumulated 0.13 leaves
				// 0.03.
				mDelta = (rate > 0f) ? mDelta - rate : 0f;
				if( ( ++mIndex ) >= allSpr.Length)
				{
					mIndex = 0;
				}
				GetComponent<UnityEngine.UI.Image>().sprite = allSpr[mIndex];
				if(mSnap)
				{
					GetComponent<UnityEngine.UI.Image>().SetNativeSize();
				}
			}
		}
	}
}
}
