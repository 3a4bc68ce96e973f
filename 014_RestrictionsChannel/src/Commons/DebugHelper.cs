/*
 * Print has an empty body, so messages passed to it go nowhere.
 */
namespace RestrictionsChannel.Commons
{
	public static class DebugHelper
	{
		public static void Print(string msg)
		{
		}
	}
}
