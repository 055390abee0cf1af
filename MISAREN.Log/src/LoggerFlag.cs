/*
 * Holds the date format that names each daily log file.
 */
namespace MISAREN.Log
{
	public class LoggerFlag
	{
		public const string LogFileNamePattern = "yyyy-MM-dd";
	}
}
