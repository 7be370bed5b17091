using UnityEngine;
using TabTale;
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia{
	/// <summary>
	/// Gift one gold move finish signal.
	/// 金币动画飞动结束的信号
	/// </summary>
	public class GiftOneGoldMoveFinishSignal : Signal
	{

	}
}

/// <summary>
/// GameGoldParticle has no behaviour. It only lets the type be attached as a component.
/// </summary>
public class GameGoldParticle : MonoBehaviour{
	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}
}
