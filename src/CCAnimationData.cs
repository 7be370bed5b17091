/// <summary>
/// Names one clip of the character's Animation; GameData's CA_* values are these.
/// </summary>
public class CCAnimationData
{
	public string animationName;

	public CCAnimationData(string pName)
	{
		animationName = pName;
	}
}
