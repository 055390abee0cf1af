/*
 * A request carrying a Date string, a FileID and a QueryID, and an ack holding a FileID and a
 * QueryID plus an Int16 RetCode.
 */
using System;

namespace MISAREN.DCOM.Entity.WanM
{
    public class PktReqHisFile : PackHeader
    {
        public String Date;
        public UInt32 FileID;
        public String QueryID;
    }

    public class PktAckReqHisFile : PackHeader
    {
        public UInt32 FileID;
        public String QueryID;
        public Int16 RetCode;
    }
}
