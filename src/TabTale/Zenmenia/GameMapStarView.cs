/*
 * On Start, sets the star cap from the number of shows, spawns a flying star under createPos when
 * one was earned and the show has not been entered, clamps the current star count, and fills the
 * progress bar and label.
 */
using UnityEngine;
using UnityEngine.UI;
namespace TabTale.Zenmenia
{
	public class GameMapStarView : GameView
	{
		public Image starProcessImage;
		public Text starText;
		public GameObject mapStar;
		public Transform createPos;
		public Transform targetPos;
		GameObject star;
		private string starStr;
		

		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		void Start ()
		{
			ComputeStar();
		}
		void Update()
		{
		}

		private void ComputeStar()
		{
			// A showTimes of 1, 2 or 3 gives a cap of 1, 3 or 7; any other value, including 0,
			// gives 10.
			switch (recordStateModel.showTimes)
			{
				case 1:
					recordStateModel.maxStar = 1;
					break;
				case 2:
					recordStateModel.maxStar = 3;
					break;
				case 3:
					recordStateModel.maxStar = 7;
					break;
				default:
					recordStateModel.maxStar = 10;
					break;
			}

			if(!gameData.isEnteredShow && gameData.sceneStarCount > 0)
			{
			star = Instantiate(mapStar);
			star.transform.SetParent(createPos);
			}
			// The clamp is written back into the model. For example, with showTimes 2 and
			// currentStar 5, it becomes 3, the fill is 1 and the text reads "3 / 3".
			if(recordStateModel.currentStar >= recordStateModel.maxStar)
			{
				recordStateModel.currentStar = recordStateModel.maxStar;
			}
			// Multiplying by 1f forces float division, so 2 of 7 fills to about 0.29 rather than
			// 0.
			starProcessImage.fillAmount = (recordStateModel.currentStar * 1f) / recordStateModel.maxStar;
			starStr = recordStateModel.currentStar + " / " + recordStateModel.maxStar;
			starText.text = starStr;
		}
	}
}
