using System;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The phone messages of one type, edited in the inspector of the phone popup.
	/// </summary>
	[Serializable]
	public class PhoneMsgContent
	{
		public PhoneMsgType type;
		public PhoneContentItem[] content;
		public Transform trans;
	}

	/// <summary>
	/// One message: its text key, its button text keys, the scene its Go button opens and an
	/// optional own layout.
	/// </summary>
	[Serializable]
	public class PhoneContentItem
	{
		public string contentLocalization;
		public string[] btnLocalization;
		public GameSceneId btnSceneId;
		public Transform trans;
	}

	[Serializable]
	public class PhoneSenderSpriteMap
	{
		public PhoneSenderName name;
		public Sprite sprite;
	}

	[Serializable]
	public class MapBulidSpriteMap
	{
		public GameSceneId id;
		public Sprite sprite;
	}
}
