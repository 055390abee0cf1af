/*
 * A query with a Date string and a QueryID, and an ack holding its own QueryID, an Int16 RetCode,
 * a UInt32 count and a FileTaskInfo list.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity.WanM
{
    public class PktFileTaskHistoryQuery : PackHeader
    {
        public String Date;
        public String QueryID;
    }

    public class PktAckFileTaskHistoryQuery : PackHeader
    {
        public String QueryID;
        public Int16 RetCode;
        public UInt32 FileTaskNumber;
        public List<FileTaskInfo> FileTasks = new List<FileTaskInfo>();
    }
}
