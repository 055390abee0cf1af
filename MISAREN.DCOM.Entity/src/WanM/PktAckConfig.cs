/*
 * Field-only PackHeader subclasses, spread over several blocks of one namespace. Some add no
 * fields at all, and most others pair a UInt16 count with a list of entries or carry instance and
 * session names with an Int16 RetCode. With no methods here, filling the fields and keeping each
 * count in step with its list is up to the callers.
 */
using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity.WanM
{
    /// <summary>
    /// Adds no fields, so an instance holds only what PackHeader holds.
    /// </summary>
    public class PktQueryErrMsg : PackHeader
    {
    }
}

namespace MISAREN.DCOM.Entity.WanM
{
    public class ErrMsg
    {
        public UInt16 Code;
        public String Name;
        public String Desc;
    }

    public class PktAckErrMsg : PackHeader
    {
        /// <summary>
        /// This class does not tie this count to ErrMsgList.Count, and as a UInt16 it can express
        /// at most 65535 entries.
        /// </summary>
        public UInt16 ErrMsgNumber;
        public List<ErrMsg> ErrMsgList = new List<ErrMsg>();
    }
}

namespace MISAREN.DCOM.Entity.WanM
{
    public class InstInfo
    {
        public String GroupName;
        public UInt32 OrderStartRecNo;
        public UInt32 TnovrAccount;
    }

    public class PktInstInfo : PackHeader
    {
        public String InstName;
        public UInt16 InstInfoNumber;
        public List<InstInfo> InstInfoList = new List<InstInfo>();
    }

    public class PktAckTnovrInfo : PackHeader
    {
        public String InstName;
        public Int16 RetCode;
    }

    public class PktAckSession : PackHeader
    {
        public Int16 RetCode;
        public String InstName;
        public String SessionName;
        public String SessionID;
    }

    public class PktSession : PackHeader
    {
        public String InstName;
        public String SessionName;
        public String SessionID;
        /// <summary>
        /// Unlike the other counts here, this is a UInt32 and goes with no list.
        /// </summary>
        public UInt32 HBNumber;
    }

    public class PktSessionQuit : PackHeader
    {
        public String InstName;
        public String SessionName;
    }

    public class PktUploadLog : PackHeader
    {
        public String Time;
        public String Msg;
    }
}


namespace MISAREN.DCOM.Entity.WanM
{
    public class PktQueryGroup : PackHeader
    {
    }

    public class PktAckGroup : PackHeader
    {
        public UInt16 GroupNumber;
        public List<String> GroupNameList = new List<String>();
    }
}

namespace MISAREN.DCOM.Entity.WanM
{
    public class PktQueryConfig : PackHeader
    {
    }

    public class PktAckConfig : PackHeader
    {
        public UInt16 ConfigNumber;
        public List<ConfigItem> ConfigList = new List<ConfigItem>();
    }
}
