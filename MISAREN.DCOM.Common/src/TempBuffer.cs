/*
 * Parks request and acknowledgement packets from file and session exchanges in per-kind lists of
 * one shared instance, so that a thread waiting for a reply can find it by QueryID or SessionID
 * after another thread has added it. Each Update method either appends a packet or removes the
 * first one with a matching ID, and each Find method returns the first match; both lock the list
 * object they touch. GetAckPktFromAckPktListBuffer ties these together by polling the matching
 * Find method every 100 ms until a packet appears, the communication status equals
 * IN_SEND_AND_RECIEVE_DATA, or the wait runs out. A packet that is found is left in its list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.WanM;

namespace MISAREN.DCOM.Common
{
    public class TempBuffer
    {
        /// <summary>
        /// Created on the first GetInstance call by a plain null test, with no lock around it.
        /// </summary>
        private static TempBuffer instance = null;

        /// <summary>
        /// Each Update and Find method locks the list instance it works on; because the public
        /// setters can swap in a new list, later locks then target the new object while any thread
        /// still holding the old one keeps working on the old list.
        /// </summary>
        private List<PktReqUploadFile> reqUpldFileList = new List<PktReqUploadFile>();//请求、授权上传文件到ISCP主站服务器
        private List<PktAckReqUploadFile> ackReqUpldFileList = new List<PktAckReqUploadFile>();
        private List<PktAckFileTaskStop> ackFileTaskStopList = new List<PktAckFileTaskStop>();
        private List<PktFileTaskHistoryQuery> fthqList = new List<PktFileTaskHistoryQuery>();
        /// <summary>
        /// Matched by SessionID rather than QueryID, and exposed through no property, only through
        /// UpdateAckSessionList and the wait method.
        /// </summary>
        private List<PktAckSession> ackSessList = new List<PktAckSession>();
        private List<PktAckFileTaskHistoryQuery> afthqList = new List<PktAckFileTaskHistoryQuery>();
        private List<PktAckReqHisFile> arhfList = new List<PktAckReqHisFile>();
        private List<PktAckReqCfgFile> arconfigList = new List<PktAckReqCfgFile>();

        private TempBuffer()
        {
        }

        /// <summary>
        /// Returns the single instance, creating it on first use.
        /// </summary>
        public static TempBuffer GetInstance()
        {
            if (instance == null)
            {
                instance = new TempBuffer();
            }
            return instance;
        }


        public List<PktReqUploadFile> ReqUpldFileList
        {
            get { return reqUpldFileList; }
            set { reqUpldFileList = value; }
        }

        public List<PktAckReqUploadFile> AckReqUpldFileList
        {
            get { return ackReqUpldFileList; }
            set { ackReqUpldFileList = value; }
        }


        public List<PktFileTaskHistoryQuery> FTHQList
        {
            get { return fthqList; }
            set { fthqList = value; }
        }

        public List<PktAckFileTaskHistoryQuery> AFTHQList
        {
            get { return afthqList; }
            set { afthqList = value; }
        }

        public List<PktAckReqHisFile> ARHFList
        {
            get { return arhfList; }
            set { arhfList = value; }
        }

        /// <summary>
        /// True appends the packet, even when one with the same QueryID is already listed, and
        /// always returns true; false removes the first packet whose QueryID equals the target's
        /// and returns false when none matches. The other Update methods follow this same pattern
        /// on their own lists.
        /// </summary>
        public bool UpdateFTHQList(PktFileTaskHistoryQuery _target, bool _delOrAdd)
        {
            bool _ret = false;
            lock (fthqList)
            {
                if (_delOrAdd)//加
                {
                    fthqList.Add(_target);
                    _ret = true;
                }
                else//减
                {
                    foreach (PktFileTaskHistoryQuery ele in fthqList)
                    {
                        if (ele.QueryID == _target.QueryID)
                        {
                            // Leaving the loop right after Remove is required, because changing a
                            // List during foreach makes the enumerator throw when it next
                            // advances.
                            fthqList.Remove(ele);
                            _ret = true;
                            break;
                        }
                    }
                }
            }
            return _ret;
        }

        /// <summary>
        /// Same add or remove pattern as UpdateFTHQList, applied to the history-file
        /// acknowledgement list.
        /// </summary>
        public bool UpdateARHFList(PktAckReqHisFile _target, bool _delOrAdd)
        {
            bool _ret = false;
            lock (arhfList)
            {
                if (_delOrAdd)//加
                {
                    arhfList.Add(_target);
                    _ret = true;
                }
                else//减
                {
                    foreach (PktAckReqHisFile ele in arhfList)
                    {
                        if (ele.QueryID == _target.QueryID)
                        {
                            arhfList.Remove(ele);
                            _ret = true;
                            break;
                        }
                    }
                }
            }
            return _ret;
        }



        public List<PktAckReqCfgFile> ARCONFIGList
        {
            get { return arconfigList; }
            set { arconfigList = value; }
        }

        /// <summary>
        /// Same pattern, applied to the config-file acknowledgement list.
        /// </summary>
        public bool UpdateARConfigList(PktAckReqCfgFile _target, bool _delOrAdd)
        {
            bool _ret = false;
            lock (arconfigList)
            {
                if (_delOrAdd)//加
                {
                    arconfigList.Add(_target);
                    _ret = true;
                }
                else//减
                {
                    foreach (PktAckReqCfgFile ele in arconfigList)
                    {
                        if (ele.QueryID == _target.QueryID)
                        {
                            arconfigList.Remove(ele);
                            _ret = true;
                            break;
                        }
                    }
                }
            }
            return _ret;
        }


        /// <summary>
        /// Same pattern, but removal compares SessionID instead of QueryID.
        /// </summary>
        public bool UpdateAckSessionList(PktAckSession _target, bool _delOrAdd)
        {
            bool _ret = false;
            lock (ackSessList)
            {
                if (_delOrAdd)//加
                {
                    ackSessList.Add(_target);
                    _ret = true;
                }
                else//减
                {
                    foreach (PktAckSession ele in ackSessList)
                    {
                        if (ele.SessionID == _target.SessionID)
                        {
                            ackSessList.Remove(ele);
                            _ret = true;
                            break;
                        }
                    }
                }
            }
            return _ret;
        }


        /// <summary>
        /// The upper-case names are aliases with the same values as the first five members (0 to
        /// 4), so passing ACK_REQ_HISTORYFILE selects the same switch case as AckReqHisFilePkt.
        /// AckSession, value 5, has no alias.
        /// </summary>
        public enum PacketType
        {
            AckFileTaskHistoryQueryPkt = 0,
            AckReqHisFilePkt,
            AckReqCfgFilePkt,
            AckReqUploadFile,
            AckFileTaskStop,
            AckSession,

            ACK_FILETASK_HISTORY = AckFileTaskHistoryQueryPkt,
            ACK_REQ_HISTORYFILE = AckReqHisFilePkt,
            ARC_FILE = AckReqCfgFilePkt,
            PKT_ACK_REQ_UPLOAD_FILE = AckReqUploadFile,
            PKT_ACK_TASK_STOP = AckFileTaskStop
        }

        /// <summary>
        /// Blocks the caller while polling for the acknowledgement with the given ID, returning it
        /// as an object that the caller must cast to the packet type matching _packetType. It
        /// throws either when the communication status check below fires or when the wait ends with
        /// nothing found.
        /// </summary>
        public object GetAckPktFromAckPktListBuffer(string _queryID, PacketType _packetType)
        {
            object _ret = null;

            int _sleepTime = 100;
            // 300000 / 100 gives 3000 attempts, so the loop sleeps for at most about 300 seconds
            // in total, plus the time spent searching.
            int _times = 300000 / _sleepTime;
            string _errorMsg = "";
            for (int i = 0; i < _times; i++)
            {
                switch (_packetType)
                {
                    case PacketType.AckFileTaskHistoryQueryPkt:
                        _ret = FindAFTHQ(_queryID);
                        // The error text is chosen again on every attempt from the FileInitStatus
                        // value at that moment, so only the text from the final attempt reaches
                        // the exception: the network-timeout wording when the status is true, and
                        // the file-module initialisation-failure wording when it is false.
                        if (GlobalBuffer.GetInstance().FileInitStatus)
                        {
                            _errorMsg = "从历史文件任务查询响应临时列表缓冲中读取指定QueryID的历史文件任务查询响应时，网络超时";
                        }
                        else
                        {
                            _errorMsg = "从历史文件任务查询响应临时列表缓冲中读取指定QueryID的历史文件任务查询响应时，ISCP主站文件模块初始化失败";
                        }
                        break;
                    case PacketType.AckReqHisFilePkt:
                        _ret = FindARHF(_queryID);
                        if (GlobalBuffer.GetInstance().FileInitStatus)
                        {
                            _errorMsg = "从下载历史文件响应临时列表缓冲中读取指定QueryID的下载历史文件响应时，网络超时";
                        }
                        else
                        {
                            _errorMsg = "从下载历史文件响应临时列表缓冲中读取指定QueryID的下载历史文件响应时，ISCP主站文件模块初始化失败";
                        }
                        break;
                    case PacketType.AckReqCfgFilePkt:
                        _ret = FindARConfigF(_queryID);
                        if (GlobalBuffer.GetInstance().FileInitStatus)
                        {
                            _errorMsg = "从下载配置文件响应临时列表缓冲中读取指定QueryID的下载历史文件响应时，网络超时";
                        }
                        else
                        {
                            _errorMsg = "从下载配置文件响应临时列表缓冲中读取指定QueryID的下载历史文件响应时，ISCP主站文件模块初始化失败";
                        }
                        break;
                    case PacketType.AckReqUploadFile:
                        _ret = FindAckReqUploadFile(_queryID);
                        if (GlobalBuffer.GetInstance().FileInitStatus)
                        {
                            _errorMsg = "从建立上传文件任务响应临时列表缓冲中读取指定QueryID的建立上传文件任务响应时，网络超时";
                        }
                        else
                        {
                            _errorMsg = "从建立上传文件任务响应临时列表缓冲中读取指定QueryID的建立上传文件任务响应时，ISCP主站文件模块初始化失败";
                        }
                        break;

                    case PacketType.AckFileTaskStop:
                        _ret = FindAckFileTaskStop(_queryID);
                        if (GlobalBuffer.GetInstance().FileInitStatus)
                        {
                            _errorMsg = "从终止文件传输响应临时列表缓冲中读取指定QueryID的建立上传文件任务响应时，网络超时";
                        }
                        else
                        {
                            _errorMsg = "从终止文件传输响应临时列表缓冲中读取指定QueryID的建立上传文件任务响应时，ISCP主站文件模块初始化失败";
                        }
                        break;
                    // The ID is compared with SessionID here, and the message does not depend on
                    // FileInitStatus.
                    case PacketType.AckSession:
                        _ret = FindAckSession(_queryID);
                        _errorMsg = "从注册会话标识临时列表缓冲中读取指定SessionID的注册会话标识响应时，网络超时";
                        break;
                    // A value outside the declared members leaves _ret null and _errorMsg empty,
                    // so unless the status check throws first, the full wait ends in an exception
                    // with an empty message.
                    default:
                        break;
                }
                // A hit is returned at once without sleeping; the packet stays in its list until
                // the caller removes it with the matching Update method.
                if (_ret != null)
                {
                    break;
                }
                // The loop keeps waiting while CommStatus is anything other than
                // IN_SEND_AND_RECIEVE_DATA; once it equals that value, the method throws
                // immediately with the connection-broken message instead of waiting out the
                // remaining attempts.
                if (GlobalBuffer.GetInstance().CommStatus != COMMSTATUS.IN_SEND_AND_RECIEVE_DATA)
                {
                    Thread.Sleep(_sleepTime);
                    continue;
                }
                else
                {
                    throw new Exception("D-COM与ISCP主站服务器连接已断开");
                }
            }

            // Reached with null only after all 3000 attempts miss.
            if (_ret == null)
            {
                throw new Exception(_errorMsg);
            }

            return _ret;
        }
 
        
        /// <summary>
        /// Same add or remove pattern, applied to the file-task history-query acknowledgement list.
        /// </summary>
        public bool UpdateAFTHQList(PktAckFileTaskHistoryQuery _target, bool _delOrAdd)
        {
            bool _ret = false;
            lock (afthqList)
            {
                if (_delOrAdd)//加
                {
                    afthqList.Add(_target);
                    _ret = true;
                }
                else//减
                {
                    foreach (PktAckFileTaskHistoryQuery ele in afthqList)
                    {
                        if (ele.QueryID == _target.QueryID)
                        {
                            afthqList.Remove(ele);
                            _ret = true;
                            break;
                        }
                    }
                }
            }
            return _ret;
        }


        /// <summary>
        /// Same pattern, applied to the upload-request list.
        /// </summary>
        public bool UpdateReqUpldFileList(PktReqUploadFile _target, bool _delOrAdd)
        {
            bool _ret = false;
            lock (reqUpldFileList)
            {
                if (_delOrAdd)//加
                {
                    reqUpldFileList.Add(_target);
                    _ret = true;
                }
                else//减
                {
                    foreach (PktReqUploadFile ele in reqUpldFileList)
                    {
                        if (ele.QueryID == _target.QueryID)
                        {
                            reqUpldFileList.Remove(ele);
                            _ret = true;
                            break;
                        }
                    }
                }
            }
            return _ret;
        }

        /// <summary>
        /// Same pattern, applied to the file-task stop acknowledgement list.
        /// </summary>
        public bool UpdateAckFileTaskStopList(PktAckFileTaskStop _target, bool _delOrAdd)
        {
            bool _ret = false;
            lock (ackFileTaskStopList)
            {
                if (_delOrAdd)//加
                {
                    ackFileTaskStopList.Add(_target);
                    _ret = true;
                }
                else//减
                {
                    foreach (PktAckFileTaskStop ele in ackFileTaskStopList)
                    {
                        if (ele.QueryID == _target.QueryID)
                        {
                            ackFileTaskStopList.Remove(ele);
                            _ret = true;
                            break;
                        }
                    }
                }
            }
            return _ret;
        }

        /// <summary>
        /// Same pattern, applied to the upload-request acknowledgement list.
        /// </summary>
        public bool UpdateAckReqUpldFileList(PktAckReqUploadFile _target, bool _delOrAdd)
        {
            bool _ret = false;
            lock (ackReqUpldFileList)
            {
                if (_delOrAdd)//加
                {
                    ackReqUpldFileList.Add(_target);
                    _ret = true;
                }
                else//减
                {
                    foreach (PktAckReqUploadFile ele in ackReqUpldFileList)
                    {
                        if (ele.QueryID == _target.QueryID)
                        {
                            ackReqUpldFileList.Remove(ele);
                            _ret = true;
                            break;
                        }
                    }
                }
            }
            return _ret;
        }


        /// <summary>
        /// Returns the earliest-added packet with the given QueryID, or null. Because adds allow
        /// duplicate IDs, later packets with the same ID stay hidden until the earlier ones are
        /// removed. The other Find methods follow this same pattern.
        /// </summary>
        public PktAckReqHisFile FindARHF(string _queryID)
        {
            lock (arhfList)
            {
                foreach (PktAckReqHisFile ele in arhfList)
                {
                    if (ele.QueryID == _queryID)
                    {
                        return ele;
                    }
                }
            }
            return null;
        }

        public PktAckReqCfgFile FindARConfigF(string _queryID)
        {
            lock (arconfigList)
            {
                foreach (PktAckReqCfgFile ele in arconfigList)
                {
                    if (ele.QueryID == _queryID)
                    {
                        return ele;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The parameter is compared with SessionID; this is the only Find method that is private,
        /// so it is used through the wait method alone.
        /// </summary>
        private PktAckSession FindAckSession(string _queryID)
        {
            lock (ackSessList)
            {
                foreach (PktAckSession ele in ackSessList)
                {
                    if (ele.SessionID == _queryID)
                    {
                        return ele;
                    }
                }
            }
            return null;
        }

        public PktAckFileTaskHistoryQuery FindAFTHQ(string _queryID)
        {
            lock (afthqList)
            {
                foreach (PktAckFileTaskHistoryQuery ele in afthqList)
                {
                    if (ele.QueryID == _queryID)
                    {
                        return ele;
                    }
                }
            }
            return null;
        }

        public PktReqUploadFile FindReqUploadFile(string _queryID)
        {
            lock (reqUpldFileList)
            {
                foreach (PktReqUploadFile ele in reqUpldFileList)
                {
                    if (ele.QueryID == _queryID)
                    {
                        return ele;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Declared to return object rather than PktAckFileTaskStop, so direct callers must cast
        /// the result.
        /// </summary>
        public object FindAckFileTaskStop(string _queryID)
        {
            lock (ackFileTaskStopList)
            {
                foreach (PktAckFileTaskStop ele in ackFileTaskStopList)
                {
                    if (ele.QueryID == _queryID)
                    {
                        return ele;
                    }
                }
            }
            return null;
        }

        public PktAckReqUploadFile FindAckReqUploadFile(string _queryID)
        {
            lock (ackReqUpldFileList)
            {
                foreach (PktAckReqUploadFile ele in ackReqUpldFileList)
                {
                    if (ele.QueryID == _queryID)
                    {
                        return ele;
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Clears six of the eight lists without taking their locks, and always returns true; the
        /// session acknowledgement list and the config-file acknowledgement list keep their
        /// contents.
        /// </summary>
        public bool ResetTempBuffer()
        {
            ackReqUpldFileList.Clear();
            reqUpldFileList.Clear();
            arhfList.Clear();
            ackFileTaskStopList.Clear();
            fthqList.Clear();
            afthqList.Clear();
            return true;
        }
    }
}
