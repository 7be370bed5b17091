/*
 * Scene object whose public LoadLevel plays the common click and dispatches the load-level signal
 * with bulidSceneId. The object must have a MeshCollider.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
    [RequireComponent(typeof (MeshCollider))]
    public class GameLoadLevelModelView : GameView
    {
        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }
        [Inject]
        public SoundManager soundManager {get; set;}

        public GameSceneId bulidSceneId ;

        public void LoadLevel()
        {
			soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
            loadLevelSignal.Dispatch(bulidSceneId);
        }

    }
}
