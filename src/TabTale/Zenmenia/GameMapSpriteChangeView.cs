/*
 * A frame animation on a UI Image. It loads the sprites named mPrefix plus a number, from
 * initIndex to maxIndex, from Resources and cycles them at framesPerSecond. Each frame advance
 * starts a coroutine that plays ani after time seconds, but only the first one to finish plays it,
 * because isStart is never reset. Start and OnEnable both reload the list, destroying the
 * previously instantiated copies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
	public class GameMapSpriteChangeView : MonoBehaviour 
	{
		public int initIndex;
		public int maxIndex;
		public string mPrefix = string.Empty;
		public bool mSnap = true;
		public int framesPerSecond;
		public Animation ani;

		ArrayList mList = new ArrayList();
		int mIndex = 4;
		Sprite mSprite;

		protected float mDelta = 0f;

		public float time = 0f;
		private bool isStart = false;

		void Start ()
		{
			ResetList();
		}

		void Update ()
		{
			// At least two frames are needed; a framesPerSecond of zero or less stops the cycling.
			if (mList.Count > 1 && Application.isPlaying && framesPerSecond > 0)
			{
				mDelta += Time.deltaTime;
				
				float rate = 1f / framesPerSecond;

				if (rate < mDelta)
				{
					StartCoroutine("PlayAnimation");

					// Carries the remainder forward instead of zeroing it. For example, at 10 fps
					// the rate is 0.1, so an mDelta of 0.13 becomes 0.03.
					mDelta = (rate > 0f) ? mDelta - rate : 0f;

					// Wraps to frame 0 after the last entry; null entries for missing frames are
					// assigned as they are.
					if (++mIndex >= mList.Count)
					{ 
						mIndex = 0;
					}
					GetComponent<UnityEngine.UI.Image>().sprite = (Sprite)mList[mIndex];

					if (mSnap)
					{
						GetComponent<UnityEngine.UI.Image>().SetNativeSize();
					}
				}
			}
		}
		IEnumerator PlayAnimation()
		{
			yield return new WaitForSeconds(time);
			if(!isStart)
			{
				isStart = true;
				ani.Play();
			}
		}
		void OnEnable () 
		{ 
			ResetList();
		}
		void ResetList () 
		{
			if (mSprite == null) 
				mSprite = GetComponent<UnityEngine.UI.Image>().sprite; 

			mIndex = 0;
			// The list holds instantiated copies, so these are destroyed before reloading.
			foreach (Sprite lOld in mList)
				Destroy(lOld);
			mList.Clear(); 
			// Shows the sprite numbered 1 right away, whatever initIndex is, because mIndex was
			// just set to 0.
			GetComponent<UnityEngine.UI.Image>().sprite= Instantiate(Resources.Load(mPrefix + (mIndex+1).ToString(), typeof(Sprite))) as Sprite;
			
			for(int i = initIndex; i <= maxIndex; ++i)
			{
				Object lFrame = Resources.Load(mPrefix + i.ToString(), typeof(Sprite));
				// A missing frame is stored as null so that the list position still matches its
				// number minus initIndex.
				mList.Add(lFrame != null ? Instantiate(lFrame) as Sprite : null);
			}
		}
	}
}
