/*
 * Opens the privacy-policy page when the parent button is pressed. On Android it is shown in an
 * in-app web view through a plugin call; on other platforms Application.OpenURL hands it to the
 * system.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using System.Diagnostics.Contracts;

namespace TabTale.Zenmenia
{
    public class GameForParentButtonCommand : Command
    {
        private IModalHandle mainMenuModal;

        [Inject]
        public GamePluginManager pluginMgr { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        public override void Execute()
        {
            string url = "http://www.privacy-policy.example/PrivacyPolicy.html";
            if (Application.platform == RuntimePlatform.Android)
            {
                EtceteraAndroid.showWebView(url);
            }
            else
            {
                Application.OpenURL(url);
            }
        }
    }
}
