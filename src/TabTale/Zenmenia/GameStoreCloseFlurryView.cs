/*
 * On a pointer click, passes a configured event name, parallel parameter name and value arrays,
 * and the needSceneId flag to the plugin manager's button-click recorder.
 */
using UnityEngine;
#pragma warning disable 618

using UnityEngine.EventSystems;
using UnityEngine.UI;
#pragma warning restore 618


namespace TabTale.Zenmenia
{
    public class GameStoreCloseFlurryView : GameView, IPointerClickHandler
    {
        [Inject]
        public GamePluginManager pluginManager {get; set;}

        [Inject]
        public GameData gameData { get; set; }

		public bool needSceneId;
        public string eventName;
        public string [] parameterNams;
        public string[] parameterValues;
        protected override void OnRegister()
        {
            base.OnRegister();
        }

        protected override void OnUnRegister()
        {
            base.OnUnRegister();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SendFlurryData();
        }

        public void SendFlurryData()
        {
            // Names and values are paired by index, so unequal lengths, such as two names and one
            // value, log an error and send nothing.
            if (parameterNams.Length != parameterValues.Length)
            {
                Debug.LogError(transform.name + " Flurry Parameter Count Error !");
                return;
            }

            pluginManager.CommonButtonClickRecord(eventName, parameterNams, parameterValues,needSceneId);
        }
    }
}
