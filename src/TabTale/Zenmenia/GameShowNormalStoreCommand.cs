/*
 * Opens the normal store as a non-masked modal on every run; the scene-loading command dispatches
 * this for Store requests.
 */
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    public class GameShowNormalStoreCommand : Command
    {
        [Inject]
        public IModalityManager modalityManager { get; set; }
        string mTargetPrefabName = "UIPrefabs/Common/NormalStorePrefab";

        public override void Execute()
        {
            modalityManager.Add(new AppModalHandle(mTargetPrefabName, IModalMaskType.NonMasked), true);
        }
    }
}
