/*
 * Sets a morph value on one MegaMorph under the character transform. It picks the first one whose
 * lowercased object name contains the string that GameData maps from the role type, then passes it
 * the injected index and value.
 */
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    public class GameMegaMorphCommand : Command
    {
        [Inject]
        public GameCharacterController curCharacterController { get; set; }
        [Inject]
        public RoleMegaTypes roleMegaType { get; set; }
        [Inject]
        public int roleMegaIndex { get; set; }
        [Inject]
        public float roleMegaContent { get; set; }
        [Inject]
        public GamePlayerDressController dressController { get; set; }
        [Inject]
        public GameData gameData { get; set; }
                    
        public override void Execute()
        {
            MegaMorph [] pMegaMorphs = curCharacterController.mCharacterTrans.GetComponentsInChildren<MegaMorph>();
            for (int i = 0; i < pMegaMorphs.Length; i++)
            {
                // Only the first match changes, and nothing happens if none match. A mapping
                // string with uppercase letters can never match the lowercased name.
                if (pMegaMorphs[i].gameObject.name.ToLower().Contains(gameData.MegaMapping(roleMegaType)))
                {
                    pMegaMorphs[i].SetPercent(roleMegaIndex, roleMegaContent);
                    break;
                }
            }
        }
    }
}
