/*
 * An upload request repeating FileTaskInfo's group, type, sender, receiver, name, length,
 * OverWrittenID and FileTime fields, plus QueryID and ReadyFileName. The ack holds those two
 * strings and an Int16 RetCode.
 */
using System;

namespace MISAREN.DCOM.Entity.WanM
{
    public class PktReqUploadFile : PackHeader
    {
        public String GroupName;
        public String TypeName;       
        public String Sender;
        public String Receiver;       
        public String ClientFileName;
        public UInt64 FileLength;     
        public Int64 OverWrittenID;
        public String FileTime;
        public String QueryID;
        public String ReadyFileName;
    }

    public class PktAckReqUploadFile : PackHeader
    {
        public String QueryID;
        public String ReadyFileName;
        public Int16 RetCode;
    }
}
