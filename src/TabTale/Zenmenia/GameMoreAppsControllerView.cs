/*
 * Button that slides in for the more-apps location. It starts at hidePosVec, and while showing is
 * wanted Update asks the location manager about once per second whether the location is ready,
 * tweening to showPosVec once it is. The show-or-hide signal either re-arms that polling or slides
 * the button back down. A click plays a sound and requests the app shelf, and pointer down and up
 * switch the scale.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
#pragma warning disable 618

using UnityEngine.EventSystems;
#pragma warning restore 618

using TabTale.Publishing;

namespace TabTale.Zenmenia
{
public class GameMoreAppsControllerView : GameView,IPointerDownHandler,IPointerUpHandler
{
	[Inject]
	public ShowOrHideMoreAppsSignal moreAppsSignal{ get; set; }
	[Inject]
	public RequestAppShelfSignal requestAppShelfSignal{ get; set; }
	[Inject]
	public SoundManager soundManager {get; set;}
	[Inject]
	public ILocationManager locationManager { get; set; }
	[Inject]
	public NetworkCheck networkCheck { get; set; }


	float checkTime;
    public Transform mTargetTransform;
	public Vector3 showPosVec = new Vector3(-61f,50f,0f);
	public Vector3 hidePosVec = new Vector3(-61f,-110f,0f);
    public bool hideIfNotReady = true;

    /// <summary>
    /// Together with hideIfNotReady this gates polling in Update, and both start true so polling
    /// begins at once.
    /// </summary>
    bool mIsNeedShow = true;
    public bool useScale = true;
    public Vector3 toScale = Vector3.one*1.1f;
    /// <summary>
    /// Restored on pointer up and never reassigned, so it stays Vector3.one. Scale acts on this
    /// transform, while moves act on mTargetTransform.
    /// </summary>
    Vector3 recordScale = Vector3.one;

    protected override void Start()
    {
        base.Start();
        if(mTargetTransform==null)
        {
            mTargetTransform = transform;
        }
        // Starts hidden, and Update's show tween moves it once the location reports ready.
        mTargetTransform.localPosition = hidePosVec;
    }

    public void OnClick()
	{ 
		soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
		requestAppShelfSignal.Dispatch();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
        if(useScale)
        {
            transform.localScale = toScale;
        }
	}
	public void OnPointerUp(PointerEventData eventData)
	{
        if(useScale)
        {
            transform.localScale = recordScale;
        }
	}

    protected override void OnRegister()
    {

        base.OnRegister();
        moreAppsSignal.AddListener(OnMoreAppsButtonShowOrHide);
    }
    protected override void OnUnRegister()
    {
        moreAppsSignal.RemoveListener(OnMoreAppsButtonShowOrHide);
        base.OnUnRegister();
    }
	void Update()
	{
        if (mIsNeedShow && hideIfNotReady && checkTime < Time.time)
		{
			// With checkTime set to 10.2, the next check runs only once Time.time passes 10.2.
			// checkTime starts at 0, so the first frame checks.
			checkTime = Time.time + 1f;
			// Once ready, hideIfNotReady turns false and polling stops until a later show request
			// starts it again.
			hideIfNotReady = !locationManager.IsReady(ApplicationLocation.MoreApps);
            if (!hideIfNotReady) {
                LeanTween.moveLocal(mTargetTransform.gameObject, showPosVec, 0.5f).setEase(LeanTweenType.easeOutElastic);
            }
		}
	}




    void OnMoreAppsButtonShowOrHide(bool pIsShow)
    {
        if (pIsShow)
        {
            mIsNeedShow = true;
            // Re-arms polling, so the button appears only after a later readiness check succeeds,
            // not at once.
            hideIfNotReady = true;
        }
        else
        {
            mIsNeedShow = false;
            // Stops polling through mIsNeedShow and leaves hideIfNotReady as it was.
            LeanTween.moveLocal(mTargetTransform.gameObject, hidePosVec, 0.5f).setEase(LeanTweenType.easeInBack);
        }
    }

}
}
