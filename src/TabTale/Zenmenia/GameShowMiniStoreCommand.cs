/*
 * Opens the mini store as a non-masked modal, except when the request comes from a scene that is
 * not locked.
 */
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    public class GameShowMiniStoreCommand : Command
    {
        [Inject]
        public IModalityManager modalityManager { get; set; }
        [Inject]
        public GameMainController mainCtrl { get; set; }
        [Inject]
        public bool isScene { get; set; }

        string mTargetPrefabName = "UIPrefabs/Common/MiniStorePrefab";

        public override void Execute()
        {
            // For example, isScene true in an unlocked scene returns without opening; in a locked
            // scene, or with isScene false, the store opens.
            if (!mainCtrl.getCurSceneLock)
            {
                if (isScene)
                {
                    return;
                }
            }
            modalityManager.Add(new AppModalHandle(mTargetPrefabName,IModalMaskType.NonMasked), true);
        }
    }
}
