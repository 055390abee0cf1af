/*
 * Logging contract: record a message at a level through three PublishMsg overloads, and raise an
 * event for messages flagged for display.
 */
namespace MISAREN.Log
{
	public interface ILog
	{
		void PublishMsg(LogLevel _logLevel, string _msg);
		void PublishMsg(LogLevel _logLevel, string _msg, params object[] _args);
		void PublishMsg(LogLevel _logLevel, bool _forceDisp, string _msg, params object[] _args);

		event PublishMsgDgt PublishMsgEvent;
	}
}
