/*
 * Holds the sound keys as one-item lists, the shape SoundManager.PlaySound takes, which turns the
 * first entry into Resources/Sounds/<key>. The fields are readonly only as references, so a change
 * to a list's contents reaches every caller that plays it.
 */
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Sound keys the views play; each key names a clip under Resources/Sounds.
	/// </summary>
	public class CustomSoundMapping
	{
		/// <summary>
		/// Nested static class, so callers write CustomSoundMapping.Map.&lt;Key&gt;.
		/// </summary>
		public static class Map
		{
			public static readonly List<string> CommonButtonClick = new List<string> { "CommonButtonClick" };
			public static readonly List<string> BuildingButtonClick = new List<string> { "BuildingButtonClick" };
			public static readonly List<string> BubbleClick = new List<string> { "BubbleClick" };
			public static readonly List<string> CategoryItemButtonClick = new List<string> { "CategoryItemButtonClick" };
			public static readonly List<string> Cucumber = new List<string> { "Cucumber" };
			public static readonly List<string> GiftDown = new List<string> { "GiftDown" };
			public static readonly List<string> HeartFlyButton = new List<string> { "HeartFlyButton" };
			public static readonly List<string> MapBgMusic = new List<string> { "MapBgMusic" };
			public static readonly List<string> MapStarFlyToMapButton = new List<string> { "MapStarFlyToMapButton" };
			public static readonly List<string> Nosestripdown = new List<string> { "Nosestripdown" };
			public static readonly List<string> OpenGift = new List<string> { "OpenGift" };
			public static readonly List<string> PimpleSwab = new List<string> { "PimpleSwab" };
			public static readonly List<string> RoomBgMusic = new List<string> { "RoomBgMusic" };
		}
	}
}
