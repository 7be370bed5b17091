using UnityEngine;
using Kampai.UI.View;
using strange.examples.strangerocks.dependencies;
using Kampai.Game;
using strange.extensions.signal.impl;
using Kampai.Main;
using Kampai.Common;
using strange.extensions.injector.api;
using strange.extensions.context.api;
using strange.extensions.command.impl;
using strange.extensions.command.api;
using strange.extensions.mediation.api;
using strange.extensions.implicitBind.api;
using strange.extensions.pool.api;
using strange.extensions.sequencer.api;
using System.Linq.Expressions;
using Kampai.UI;
using strange.extensions.context.impl;
using UnityEngine.EventSystems;
using strange.extensions.implicitBind;
using strange.extensions.signal.api;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Signal carrying the new SceneStatus; listeners receive it when a scene changes state.
	/// </summary>
	public class SceneStatusChangedSingal : Signal<SceneStatus>{}

}
