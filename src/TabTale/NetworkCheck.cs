/*
 * Declares an empty NetworkCheck class with no members.
 */
namespace TabTale
{
	public class NetworkCheck
	{
	}
}
