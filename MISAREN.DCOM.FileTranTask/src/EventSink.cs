/*
 * Remoting-reachable sink that passes each message string to the assigned delMessage handler and
 * drops it when none is set.
 */
using System;
using MISAREN.DCOM.Remoting;
using MISAREN.Log;

namespace MISAREN.DCOM.FileTranTask
{
    public class EventSink : MarshalByRefObject
    {
        public delMessage m_theHandler;
        public void OnMessageHandler(String strMsg)
        {
            // 把发生的事件传回给UI层，让UI报出来。
            if (m_theHandler != null) m_theHandler(strMsg);
        }
    }
}
