/*
 * Hands out a new Logger, typed as ILog, on each call.
 */
namespace MISAREN.Log
{
	public class ManageLogger
	{
		public static ILog GetILog()
		{
			return new Logger();
		}
	}
}
