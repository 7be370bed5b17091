namespace TabTale.Zenmenia
{
	/// <summary>
	/// The dress-up scene's animation set, handed to CCCharacterAnimation.
	/// </summary>
	public class DressAnimationData
	{
	}
}
