/*
 * A request holding a QueryID, and an ack holding a QueryID plus an Int16 RetCode.
 */
using System;

namespace MISAREN.DCOM.Entity.WanM
{
    public class PktReqCfgFile : PackHeader
    {
        public String QueryID;
    }

    public class PktAckReqCfgFile : PackHeader
    {
        public String QueryID;
        public Int16 RetCode;
    }
}
