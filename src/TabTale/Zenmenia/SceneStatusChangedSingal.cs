/*
 * Declares a strange signal that carries a SceneStatus value to its listeners.
 */
using UnityEngine;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using System.Linq.Expressions;
using strange.extensions.context.impl;
using UnityEngine.EventSystems;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia
{
	public class SceneStatusChangedSingal : Signal<SceneStatus>{}

}
