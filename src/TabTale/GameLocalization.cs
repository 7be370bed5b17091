/*
 * Looks up English texts by key. The first Get loads StreamingAssets/Localization/en.txt into a
 * static dictionary, and a key without a text comes back unchanged.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace TabTale
{
	/// <summary>
	/// Texts from StreamingAssets/Localization/en.txt (one key=value a line), read once.
	/// </summary>
	public static class GameLocalization
	{
		private static Dictionary<string, string> sTexts;

		public static string Get(string key)
		{
			if (sTexts == null)
				Load();
			string text;
			return sTexts.TryGetValue(key, out text) ? text : key;
		}

		private static void Load()
		{
			sTexts = new Dictionary<string, string>();
			string path = Application.streamingAssetsPath + "/Localization/en.txt";
			// A missing file leaves an empty, non-null dictionary, so loading is not retried.
			if (!File.Exists(path))
			{
				Debug.LogWarning("GameLocalization: no file at " + path);
				return;
			}
			foreach (string line in File.ReadAllLines(path))
			{
				int split = line.IndexOf('=');
				// A line with no '=' or starting with '=' is skipped, and a repeated key keeps its
				// last value; " title = Hi " gives title → Hi.
				if (split > 0)
					sTexts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
			}
		}
	}
}
