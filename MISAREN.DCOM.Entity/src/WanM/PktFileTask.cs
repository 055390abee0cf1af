/*
 * Field-only PackHeader subclasses for moving files. FileTaskInfo describes one file, and
 * PktFileTask carries a date and a list of them. The remaining packets each name a file by its
 * UInt32 FileID to begin at an offset, stop, carry a chunk of bytes or finish. Each class whose
 * name contains Ack adds an Int16 RetCode.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity.WanM
{
    public class PktFileInit : PackHeader
    {
    }

    public class PktAckFileInit : PackHeader
    {
        public Int16 RetCode;
    }

    public class FileTaskInfo
    {      
        public UInt32 FileID;
        public String GroupName;
        public String TypeName;
        public String Sender;      
        public String Receiver;
        public String ClientFileName;
        /// <summary>
        /// FileLength and ReceivedLength are UInt64, so sizes beyond 4 GB fit, and nothing here
        /// keeps ReceivedLength at or below FileLength.
        /// </summary>
        public UInt64 FileLength;    
        public UInt64 ReceivedLength;
        public UInt16 FileStatus;
        public Int64 OverWrittenID;
        public String FileTime;
        public string IsAutoDownload;
        public string Attachment;
    }

    public class PktFileTask : PackHeader
    {
        public UInt32 Date;
        public UInt32 FileTaskNumber;
        public List<FileTaskInfo> FileTaskList = new List<FileTaskInfo>();
    }

    public class PktFileTaskBegin : PackHeader
    {
        public UInt32 FileID;
        public UInt64 Offset;
    }

    public class PktAckFileTaskBegin : PackHeader
    {
        public UInt32 FileID;
        public Int16 RetCode;
    }

    public class PktFileTaskStop : PackHeader
    {
        public UInt32 FileID;
        public String QueryID;
        public Boolean DownloadOrUpload;
    }

    public class PktAckFileTaskStop : PackHeader
    {
        public UInt32 FileID;
        public UInt64 CurFileLen;      
        public Int16 RetCode;
        public String QueryID;
    }

    public class PktFileData : PackHeader
    {
        public UInt32 FileID;
        public UInt64 StartPos;
        /// <summary>
        /// DataLen is stored separately from Data, and this class does not keep it equal to
        /// Data.Length.
        /// </summary>
        public UInt32 DataLen;
        public Byte[] Data;
    }

    public class PktDownloadFileFinish : PackHeader
    {
        public UInt32 FileID;
    }

    public class PktUploadFileFinish : PackHeader
    {
        public UInt32 FileID;
    }
}
