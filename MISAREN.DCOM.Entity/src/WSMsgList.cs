/*
 * A process-wide static table from integer error codes to message text. AddMsg inserts a code or
 * overwrites it, and GetMsg falls back to the -1 entry and then to an empty string; with only -1
 * registered, GetMsg(7) returns the -1 text.
 */
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// ISCP主站错误码与提示文字的对照表；未登记的错误码取 -1 的文字
    /// </summary>
    public static class WSMsgList
    {
        private static Dictionary<int, string> msgList = new Dictionary<int, string>();

        public static void AddMsg(int _code, string _msg)
        {
            msgList[_code] = _msg;
        }

        public static string GetMsg(int _code)
        {
            string msg;
            if (msgList.TryGetValue(_code, out msg) || msgList.TryGetValue(-1, out msg))
            {
                return msg;
            }
            return "";
        }
    }
}
