namespace TabTale.Zenmenia
{
	/// <summary>
	/// The replay record of one dance show: the effects picked, as "timeIndex,name;" entries.
	/// </summary>
	public class RecordVideoData
	{
		public string danceEffectData = string.Empty;
	}
}
