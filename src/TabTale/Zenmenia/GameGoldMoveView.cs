/*
 * Moves one reward icon, such as a heart or a map star, from the gift toward a target object after
 * a delay, with sound and particle effects. Update counts time while the component is enabled and,
 * once flyTime passes, starts a single flight coroutine. That coroutine tweens position, rotation
 * and scale over 0.8 s, then shrinks the icon to zero and replays the icon animation and particle
 * effect. Non-star icons also dispatch the one-move-finish signal on arrival, which drives the
 * gift view's fan bar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using TabTale;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Game gold move view.
	/// 金币飘动的view
	/// </summary>
	public class GameGoldMoveView : GameView
	{
		GameObject homeBtn;
		/// <summary>
		/// Time counted while enabled, so the delay only begins once the gift view enables this
		/// component.
		/// </summary>
		float addTime;           //累加时间
		public float flyTime;    //飞行时间	
		public ParticleSystem particle;//粒子系统
		public Animation IconAnimation;//动画
		public bool isStar;				//用来确定是否是地图上的星星对象
		public GameObject targetObject;
		/// <summary>
		/// Cleared after the first flight so Update launches it only once.
		/// </summary>
		bool isAuto = true;
		bool isCanClick = true;     //防止在飞动过程中点击事件的发生
		[Inject]
		public SoundManager soundManager{get;set;}

		#region 依赖注入
		/// <summary>
		/// Game data to data model.
		/// 数据model
		/// </summary>
		/// <value>The game data.</value>
		[Inject]
		public GameData gameData { get; set; }

		/// <summary>
		/// Gift one gold move finish signal.
		/// 图标飞动完毕的信号
		/// </summary>
		/// <value>The one move finish signal.</value>
		[Inject]
		public GiftOneGoldMoveFinishSignal oneMoveFinishSignal{get;set;}

		#endregion

		protected override void OnRegister ()
		{
		}

		protected override void OnUnRegister ()
		{	
			if (IconAnimation != null) {
				IconAnimation = null;
			}
		}

		void Start ()
		{
			homeBtn = GameObject.Find ("Home");

			if (isStar) {
				// Map stars play their child particles from the start; other icons start them only
				// when they fly.
				transform.GetComponentInChildren<ParticleSystem> ().Play ();
			}
		}

		void Update ()
		{
			if (isAuto) {
				addTime += Time.deltaTime;
				if (addTime > flyTime) {
					FlyToTarget();
					isCanClick = false;         //防止点击事件发生
					isAuto = false;
				}
			}
		}

		IEnumerator StartToTarget(){			
			transform.GetComponentInChildren<ParticleSystem> ().Play ();
			if (!isStar) {				
				// Hearts shrink to 0.7 of their size while moving and tilting 15 degrees over 0.8
				// s; stars shrink to 0.5.
				LeanTween.move (gameObject, targetObject.transform.position, 0.8f);
				LeanTween.rotateZ (gameObject, 15.0f, 0.8f);
				LeanTween.scale (gameObject, Vector3.one * 0.7f, 0.8f);
				yield return new WaitForSeconds (0.8f);		
				//signal
				oneMoveFinishSignal.Dispatch ();
				soundManager.PlaySound(CustomSoundMapping.Map.HeartFlyButton,SoundLayer.Main);
			} else {
				LeanTween.move (gameObject, targetObject.transform.position, 0.8f);
				LeanTween.rotateZ (gameObject, 15.0f, 0.8f);
				LeanTween.scale (gameObject, Vector3.one * 0.5f, 0.8f);
				yield return new WaitForSeconds (0.8f);		
				soundManager.PlaySound(CustomSoundMapping.Map.MapStarFlyToMapButton,SoundLayer.Main);
			}
			//飞行调整
			gameObject.transform.localScale = Vector3.zero;
			//让icon动起来
			if (IconAnimation.isPlaying) {
				IconAnimation.Stop ();
			}
			if (particle.isPlaying) {				
				particle.Stop ();
			}
			IconAnimation.Play ();
			particle.Play ();
			// Stops the trail particles that FlyToTarget started.
			transform.GetComponentInChildren<ParticleSystem> ().Stop ();
		}

		void FlyToTarget(){
			transform.GetComponentInChildren<ParticleSystem>().Play ();
			StartCoroutine (StartToTarget ());
		}
	}
}
