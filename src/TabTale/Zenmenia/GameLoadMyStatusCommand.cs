/*
 * Opens a non-masked modal for the requested status view, using the rank or the video background
 * prefab.
 */
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    public class GameLoadMyStatusCommand : Command
    {
        [Inject]
        public MyStatusType myStatusType { get; set; }

        [Inject]
        public IModalityManager modalityManager { get; set; }

        string rankPrefabName = "UIPrefabs/Map/RankBackground";
        string viderPrefabName = "UIPrefabs/Map/VideoBackground";

        public override void Execute()
        {
            // Any MyStatusType value other than Rank or Video does nothing.
            switch (myStatusType)
            {
                case MyStatusType.Rank:
                    modalityManager.Add(new AppModalHandle(rankPrefabName, IModalMaskType.NonMasked), true);
                    break;
                case MyStatusType.Video:
                    modalityManager.Add(new AppModalHandle(viderPrefabName, IModalMaskType.NonMasked), true);
                    break;
            }
        }
    }
}
