/*
 * Exposes a .NET Remoting singleton over TCP. Terminal clients use it to read and append records
 * in six local instruction stores, move files to and from the gateway, and query file-transfer
 * state. Nearly every public method first reads the caller's login name from the
 * "ImplicationParam" call-context entry and checks that user's rights through GlobalBuffer; many
 * also require COMMSTATUS_DCOM. Init opens the stores from ConfigInfoXML paths when the instance
 * is built, and all calls share them; appends lock the instance so a record's number equals the
 * store's count just before writing. Upstream work (sync queries, downloads, progress, serial
 * numbers) is delegated to the static controller interface, while uploads go through
 * FileTaskManager and read acknowledgements from TempBuffer.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

using MISAREN.Log;
using MISAREN.ISF;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.ControlerInterface;

//添加参数方法：1.添加RemotingServer.cs外部接口处理方法；2、在IRemotingService.cs添加接口．
namespace MISAREN.DCOM.Remoting
{
    /// <summary>
    /// Signature of the OnMessage event; DoPublishMessage passes a single text message to each
    /// handler.
    /// </summary>
    public delegate void delMessage(string message);

    /// <summary>
    /// 远程服务类: 供终端程序调用。主要用于提供数据库操作的功能。
    /// </summary>
    public class RemotingServer : MarshalByRefObject, IRemotingService
    {
        /// <summary>
        /// Shared by every instance and by the static startup methods; assigning CtlInterface also
        /// wires its PublishMsgEvent to the controller's display.
        /// </summary>
        private static MISAREN.Log.ILog logger=objectFactory.GetInstance().CreateLoggerObject();
        /// <summary>
        /// Raised only through DoPublishMessage, which checks for null because the event has no
        /// handler until one is attached.
        /// </summary>
        public event delMessage OnMessage = null;

        private static IWorkerEvt _WorkerEvtReceiver = null;
        private static IWorkerEvt workerEvt = null;
        public static IWorkerEvt WorkerEvt
        {
            set { workerEvt = value; }
        }


        /// <summary>
        /// The static controller that receives sync queries, downloads, serial-number requests,
        /// progress queries and snapshots. Every method that calls through it needs it assigned
        /// first, otherwise the call fails with a NullReferenceException.
        /// </summary>
        private static CTLInterface ctlInterface = null;	//控制器的接口引用变量
        public static CTLInterface CtlInterface
        {
            set
            {
                ctlInterface = value;
                // Each assignment adds one more handler to the logger event so log messages reach
                // the controller's DisplayMsg; assigning again leaves the earlier handler
                // subscribed as well.
                logger.PublishMsgEvent += new MISAREN.Log.PublishMsgDgt(ctlInterface.DisplayMsg);
            }
        }

        /// <summary>
        /// The six store handles are opened together by Init and then shared by every remote call
        /// on the singleton; the Append methods write to them under lock(this), and the finalizer
        /// closes whatever is still open.
        /// </summary>
        private ISTSXDBF istsxk = null; //终端上行
        private ISTXXDBF istxxk = null; //终端下行
        private FJYBSDBF fjysxk = null;//非交易上行
        private FJYQRDBF fjyxxk = null;//非交易下行
        private ISFFile xmlsxk = null;//XML文件上行库
        private ISFFile xmlxxk = null;//XML文件下行库

        /// <summary>
        /// 构造函数
        /// </summary>
        public RemotingServer()
        {
            // Recording this object as the static instance makes GetInstance return the object
            // Remoting builds for its singleton, so remote calls and local code work on the same
            // open stores.
            _TheInstance = this;
            // All six stores are opened here, before the instance can serve any call.
            Init();
        }

        /// <summary>
        /// Finalizer: closes each store still held and nulls its field; the DBF handles use Close
        /// while the two XML stores use CloseFile.
        /// </summary>
        ~RemotingServer()
        {
            if (istsxk != null)
            {
                istsxk.Close();
                istsxk = null;
            }
            if (istxxk != null)
            {
                istxxk.Close();
                istxxk = null;
            }
            if (fjysxk != null)
            {
                fjysxk.Close();
                fjysxk = null;
            }
            if (fjyxxk != null)
            {
                fjyxxk.Close();
                fjyxxk = null;
            }
            if (xmlsxk != null)
            {
                xmlsxk.CloseFile();
                xmlsxk = null;
            }
            if (xmlxxk != null)
            {
                xmlxxk.CloseFile();
                xmlxxk = null;
            }
        }
        /// <summary>
        /// Each store is opened only when its field is null, so calling Init again, as TestService
        /// does, leaves open handles alone and only fills in missing ones. Paths are read from
        /// ConfigInfoXML at the moment of the call, and each open is logged at Info level with its
        /// path.
        /// </summary>
        private void Init()
        {
            //
            // 终端监控与D-COM需要直接访问的DBF库
            //
            if (istsxk == null)
            {
                istsxk = new ISTSXDBF(ConfigInfoXML.GetInstance().ISTSXPath);
                istsxk.Open();
                logger.PublishMsg(LogLevel.Info, "为终端调用网关接口准备数据,打开系统默认接口库文件:" + ConfigInfoXML.GetInstance().ISTSXPath);
            }
            if (istxxk == null)
            {
                istxxk = new ISTXXDBF(ConfigInfoXML.GetInstance().ISTXXPath);
                istxxk.Open();
                logger.PublishMsg(LogLevel.Info, "为终端调用网关接口准备数据,打开系统默认接口库文件:" + ConfigInfoXML.GetInstance().ISTXXPath);
            }
            if (fjysxk == null)
            {
                fjysxk = new FJYBSDBF(ConfigInfoXML.GetInstance().FJYSXPath);
                fjysxk.Open();
                logger.PublishMsg(LogLevel.Info, "为终端调用网关接口准备数据,打开系统默认接口库文件:" + ConfigInfoXML.GetInstance().FJYSXPath);
            }
            if (fjyxxk == null)
            {
                fjyxxk = new FJYQRDBF(ConfigInfoXML.GetInstance().FJYXXPath);
                fjyxxk.Open();
                logger.PublishMsg(LogLevel.Info, "为终端调用网关接口准备数据,打开系统默认接口库文件:" + ConfigInfoXML.GetInstance().FJYXXPath);
            }
            if (xmlsxk == null)
            {
                // The XML stores are ISFFile objects that take their path in Open rather than in
                // the constructor.
                xmlsxk = new ISFFile();
                xmlsxk.Open(ConfigInfoXML.GetInstance().XMLSXPath);
                logger.PublishMsg(LogLevel.Info, "为终端调用网关接口准备数据,打开系统默认接口库文件:" + ConfigInfoXML.GetInstance().XMLSXPath);
            }
            if (xmlxxk == null)
            {
                xmlxxk = new ISFFile();
                xmlxxk.Open(ConfigInfoXML.GetInstance().XMLXXPath);
                logger.PublishMsg(LogLevel.Info, "为终端调用网关接口准备数据,打开系统默认接口库文件:" + ConfigInfoXML.GetInstance().XMLXXPath);
            }
        }
        /// <summary>
        /// The one instance seen by GetInstance, HasInstance and the constructor; nothing clears
        /// it, so HasInstance stays true once an instance exists.
        /// </summary>
        private static RemotingServer _TheInstance = null;
        /// <summary>
        /// Creates the instance lazily when none exists; once the constructor has run, for example
        /// on the first Remoting call, that object is returned instead.
        /// </summary>
        public static RemotingServer GetInstance()
        {
            if (_TheInstance == null)
            {
                _TheInstance = new RemotingServer();
            }

            return _TheInstance;
        }

        /// <summary>
        /// Lets callers test for an instance without creating one and opening the stores as a side
        /// effect.
        /// </summary>
        public static bool HasInstance()
        {
            return _TheInstance != null;
        }

        /// <summary>
        /// Stores the receiver in a static field, so it is shared by every instance.
        /// </summary>
        public void SetEvtReceiver(IWorkerEvt receiver)
        {
            _WorkerEvtReceiver = receiver;
        }

        /// <summary>
        /// 一般在转D-COM模式时，查本地实时数据库的同步数据状态
        /// </summary>
        /// <param name="_queryList">同步状态信息列表</param>
        /// <returns>成功:SYNC_DCOMMainPC_RETURNTYPE.RETURNTYPE_SUCCESS or 失败:SYNC_DCOMMainPC_RETURNTYPE.RETURNTYPE_FAIL</returns>
        public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_Query(out List<EtySyncDCOMMainPC_QueryInfo> _queryList)
        {
            // Both sync methods refuse to work on a backup machine: the out value is set to null
            // and RETURNTYPE_FAIL_Not_MainPC returned without contacting the controller.
            if (!GlobalBuffer.GetInstance().IsDCOMMainPC)
            {
                _queryList = null;
                return SYNC_DCOMMainPC_RETURNTYPE.RETURNTYPE_FAIL_Not_MainPC;
            }
            // On the main machine both the list and the return code come unchanged from the
            // controller.
            return ctlInterface.SyncDCOMMainPC_Query(out _queryList);
        }

        /// <summary>
        /// 一般在转D-COM模式时，查讯本地实时数据库里指定的数据
        /// </summary>
        /// <param name="_syncType">查询信息类型，定义在类型：MISAREN.DCOM.Entity.SYNC_DCOMMainPC_TYPE中</param>
        /// <param name="_bizName">需要查询的业务名，为null或""时表示所有业务、为"TEST"时测试同网关的通讯是否正常.</param>
        /// <param name="_data">信息数据集(不同的需要查询的数据类型和可查询的数据列表从配置信息中取得)</param>
        /// <returns>成功:SYNC_DCOMMainPC_RETURNTYPE.RETURNTYPE_SUCCESS or 失败:SYNC_DCOMMainPC_RETURNTYPE.RETURNTYPE_FAIL</returns>
        public SYNC_DCOMMainPC_RETURNTYPE SyncDCOMMainPC_GetData(SYNC_DCOMMainPC_TYPE _syncType, string _bizName, out object _data)
        {
            if (!GlobalBuffer.GetInstance().IsDCOMMainPC)
            {
                _data = null;
                return SYNC_DCOMMainPC_RETURNTYPE.RETURNTYPE_FAIL_Not_MainPC;
            }
            // The type and business-name filters pass through unchanged, so the controller alone
            // decides how null, empty or "TEST" names are treated.
            return ctlInterface.SyncDCOMMainPC_GetData(_syncType, _bizName, out _data);
        }

        /// <summary>
        /// 测试连接状态和D-COM权限
        /// </summary>
        /// <param name="ISCPTime">与ISCP的时间进行同步</param>
        /// <returns>测试服务端是否正常；不正常则报错并抛出异常
        /// 期望测试的结果:
        /// E：系统登录超时（exe版本过低等原因导致的登陆中断或者非法登录）需要重新登陆
        /// 1：没登陆远程D-COM网关
        /// 0：在主网关上;
        /// -1: 在备用机上
        /// 2：在主机上,但是和主站的连接中断
        /// </returns>
        public RSERV_ERR_TYPE TestService(out DateTime ISCPTime)
        {
            // Unlike the other methods, a backup machine is reported by an exception rather than
            // by a return code, so a remote caller sees it as a Remoting fault.
            if (!GlobalBuffer.GetInstance().IsDCOMMainPC)
            {
                throw new Exception("不可以登录到D-COM网关备用机器");
            }
            

            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            // ISCPTime is filled from this machine's local clock, not from a time fetched
            // upstream.
            ISCPTime = DateTime.Now;
            
            // The caller identity comes from the "ImplicationParam" call-context entry the client
            // must supply; without it the caller is treated as not logged in.
            EtyImplicationParam istClient = CallContext.GetData("ImplicationParam") as EtyImplicationParam;
            // A logged-in caller gets one of two success codes naming the active link: NONE_DCOM
            // when CommStatus is COMMSTATUS_DCOM, NONE_ISCP otherwise.
            if (istClient != null && !string.IsNullOrEmpty(istClient.UserName)
                    && ctlInterface.UserIsLogin(istClient.UserName))
            {
                if (GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.COMMSTATUS_DCOM)
                {
                    return RSERV_ERR_TYPE.RSERV_ERR_NONE_DCOM;
                }
                return RSERV_ERR_TYPE.RSERV_ERR_NONE_ISCP;            
            }
            // For a caller not logged in, the result depends on the link: outside DCOM mode it is
            // ROPEN_NOTLOGIN_ISCP; in DCOM mode any null store handles are opened again and
            // RSERV_ERR_NONE is returned.
            if (GlobalBuffer.GetInstance().CommStatus != COMMSTATUS.COMMSTATUS_DCOM)
            {
                retVal = RSERV_ERR_TYPE.RSERV_ERR_ROPEN_NOTLOGIN_ISCP;
                return retVal;
            }
            // Init opens only stores whose field is null, so this call does little when all six
            // are already open.
            Init();

            return retVal;
        }

        /// <summary>
        /// 取已登录上ISCP系统的系统登录用户名
        /// </summary>
        /// <returns></returns>
        public string GetISCPLoginUserName()
        {
            // Cuts the display name at the first "_IST": for "op7_IST01", IndexOf gives 3 and the
            // result is "op7". A name without the marker is returned whole.
            string retUserName = ConfigInfoXML.GetInstance().DisplayUserName;
            if (retUserName.Contains("_IST"))
            {
                retUserName = retUserName.Substring(0, retUserName.IndexOf("_IST"));
            }
            return retUserName;
        }

        /// <summary>
        /// 取已登录上ISCP系统的系统登录版本号
        /// </summary>
        /// <returns></returns>
        public string GetISCPLoginMainExeVer()
        {
            // Returns a fixed constant as text, not a value read from configuration or from the
            // running assembly.
            return 20250306L.ToString();
        }

        /// <summary>
        /// 取已登录上ISCP系统的系统地址
        /// </summary>
        /// <returns></returns>
        public string GetISCPLoginPeerIP()
        {
            // Address and port both come from local state (configuration and GlobalBuffer), not
            // from a query to the peer.
            return ConfigInfoXML.GetInstance().CurrentIPAddress;
        }

        /// <summary>
        /// 取已登录上ISCP系统的系统端口
        /// </summary>
        /// <returns></returns>
        public string GetISCPLoginPort()
        {
            return GlobalBuffer.GetInstance().Login2ISCPPort.ToString();
        }


        /// <summary>
        /// 发送一个文件到DCOM
        /// </summary>
        /// <param name="_fileFullName">终端上一个存在的文件全路径(不校验路径是否合法)</param>
        /// <param name="_groupName">D-COM上文件存放目录 - 组名策略</param>
        /// <param name="_typeName">D-COM上文件存放目录 - 类型名策略</param>
        /// <param name="_errMessage">返回错误消息</param>
        /// <returns>文件是否发送成功</returns>
        public RSERV_ERR_TYPE SendFile(string _fileFullName, string _groupName, string _typeName, out string _errMessage)
        {
            // Steps in order: check the caller's rights, require DCOM mode, cancel any upload task
            // already queued under the same file name, fall back to DEFAULT type and group when
            // the pair is not configured, stage the file in SendFileDir, then ask FileTaskManager
            // to start the upload and read the acknowledgement.
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            _errMessage = "";
            StringBuilder sbErrMessage = new StringBuilder();
            string qryID = "";

            string istName = "";
            try
            {
                // The name is empty when the call context lacks ImplicationParam, and
                // CheckISTUserRight then decides the outcome.
                istName = getISTClientCallerLoginName();
                retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
                if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
                {
                    logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":向DCOM发送将上传文件" + _fileFullName + "传送到ISCP主站的指令时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                    return retVal;
                }

                // Uploads travel over the upstream link, so outside DCOM mode the call ends here
                // without touching any task.
                if (COMMSTATUS.COMMSTATUS_DCOM != GlobalBuffer.GetInstance().CommStatus)
                {
                    return RSERV_ERR_TYPE.RSERV_ERR_ROPEN_NOTLOGIN_ISCP;
                }

                //如果有相同文件名的任务文件，删除传输状态
                string fileName = Path.GetFileName(_fileFullName);
                ClientFileTask cftWorkOrder = null;
                // Only the bare file name is compared, so a task for "a\x.zip" matches a new
                // "b\x.zip". Such a task is removed first, so two uploads under one name are not
                // left running together.
                if (FileTaskManager.GetInstance().ExistSameUploadFileTask(fileName, out cftWorkOrder))
                {
                    logger.PublishMsg(LogLevel.Error, true, "终端用户" + istName + ":找到同名文件任务，文件任务状态：" + cftWorkOrder.CFTInfo.Status);
                    // QUERYID_IST is the key under which TempBuffer keeps acknowledgements for
                    // terminal requests; the same key is used to remove the task and to read the
                    // stop acknowledgement.
                    qryID = DCOMSystemBizFlag.QUERYID_IST;
                    logger.PublishMsg(LogLevel.Error, true, "终端用户" + istName + ":在D-COM本地缓冲中移除" + cftWorkOrder.CFTInfo.ClientFileName + "文件任务");
                    // The method waits for a stop acknowledgement only when removal succeeds; a
                    // failed removal goes straight on to the new upload.
                    if (FileTaskManager.GetInstance().RemoveFileTask(cftWorkOrder, qryID))
                    {
                        //添加收到ISCP的应答信息
                        PktAckFileTaskStop pktStopAck = (PktAckFileTaskStop)TempBuffer.GetInstance().GetAckPktFromAckPktListBuffer(qryID, TempBuffer.PacketType.PKT_ACK_TASK_STOP);
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + istName + ":收到来自ISCP主站服务器终止文件传输响应");
                        // A null acknowledgement means nothing arrived in the buffer. The call
                        // then fails with ISCPSERV and a timeout message instead of starting a
                        // second task next to the old one.
                        if (pktStopAck == null)
                        {
                            retVal = RSERV_ERR_TYPE.RSERV_ERR_ISCPSERV;
                            sbErrMessage.Append("网络超时，或者D-COM与ISCP主站服务器连接已断开");
                            logger.PublishMsg(LogLevel.Warn, true, "终端用户" + istName + ":在DCOM将" + _fileFullName + "文件传送到ISCP主站服务器失败.");
                            _errMessage = sbErrMessage.ToString();
                            return retVal;
                        }
                        else
                        {
                            // RetCode 0 means the stop succeeded and the new upload may proceed;
                            // any other code is turned into text by WSMsgList and ends the call.
                            if (pktStopAck.RetCode == 0)
                            {
                                logger.PublishMsg(LogLevel.Error, true, "终端用户" + istName + ":终止传输" + cftWorkOrder.CFTInfo.ClientFileName + "文件成功");
                            }
                            else
                            {
                                retVal = RSERV_ERR_TYPE.RSERV_ERR_ISCPSERV;
                                sbErrMessage.Append(WSMsgList.GetMsg(pktStopAck.RetCode));
                                logger.PublishMsg(LogLevel.Warn, true, "终端用户" + istName + ":在DCOM将" + _fileFullName + "文件传送到ISCP主站服务器失败，原因:" + WSMsgList.GetMsg(pktStopAck.RetCode));
                                _errMessage = sbErrMessage.ToString();
                                return retVal;
                            }
                        }
                    }
                }

                // The configured type table is keyed "type@group": type "RPT" and group "G1" give
                // "RPT@G1". An unknown pair sends the file to DEFAULT for both parts rather than
                // failing.
                string key = _typeName + "@" + _groupName;
                if (!ConfigInfoXML.GetInstance().Get_TypeInfoConfigValue().ContainsKey(key))
                {
                    _groupName = "DEFAULT";
                    _typeName = "DEFAULT";
                }

                //将终端上的文件拷贝到DCOM配置的临时目录下

                string fileTempFullName = _fileFullName;
                // The file is copied into SendFileDir, overwriting a copy of the same name, unless
                // its directory already equals SendFileDir. That test is an ordinal string
                // comparison, so the same folder written with different case counts as different.
                if (Path.GetDirectoryName(_fileFullName) != ConfigInfoXML.SendFileDir)
                {
                    fileTempFullName = ConfigInfoXML.SendFileDir + "\\" + Path.GetFileName(_fileFullName);
                    File.Copy(_fileFullName, fileTempFullName, true);
                }

                //从D-COM发送一个文件发送请求到ISCP主站
                qryID = DCOMSystemBizFlag.QUERYID_IST;
                // RefreshHeartBeatTimeBy is handed over with the caller's name so the caller's
                // LastOnline can be kept current while the request runs.
                if (!FileTaskManager.GetInstance().DoStartSendFileReqWithRefreshHeartTime(
                        _fileFullName, _groupName, _typeName, "",
                        qryID, ref sbErrMessage, RefreshHeartBeatTimeBy, istName))
                {
                    retVal = RSERV_ERR_TYPE.RSERV_ERR_ISCPSERV;
                }
                else
                {
                    //添加收到ISCP的应答信息
                    PktAckReqUploadFile pktAckReqUploadFile = (PktAckReqUploadFile)TempBuffer.GetInstance().GetAckPktFromAckPktListBuffer(qryID,
                        TempBuffer.PacketType.PKT_ACK_REQ_UPLOAD_FILE);
                    logger.PublishMsg(LogLevel.Error, true, "终端用户" + istName + ":收到来自ISCP主站服务器建立上传文件任务响应");

                    // Same three outcomes as for the stop: no acknowledgement, RetCode 0 for
                    // success, or another code translated by WSMsgList. Only the two failure cases
                    // change retVal and the message.
                    if (pktAckReqUploadFile == null)
                    {
                        retVal = RSERV_ERR_TYPE.RSERV_ERR_ISCPSERV;
                        sbErrMessage.Append("网络超时，或者D-COM与ISCP主站服务器连接已断开");
                        logger.PublishMsg(LogLevel.Warn, true, "终端用户" + istName + ":在DCOM将" + _fileFullName + "文件传送到ISCP主站服务器失败.");
                    }
                    else if (pktAckReqUploadFile.RetCode == 0)
                    {
                        logger.PublishMsg(LogLevel.Error, true, "终端用户" + istName + ":在DCOM上开始将" + _fileFullName + "文件传送到ISCP主站服务器成功.");
                    }
                    else
                    {
                        retVal = RSERV_ERR_TYPE.RSERV_ERR_ISCPSERV;
                        sbErrMessage.Append(WSMsgList.GetMsg(pktAckReqUploadFile.RetCode));
                        logger.PublishMsg(LogLevel.Warn, true, "终端用户" + istName + ":在DCOM将" + _fileFullName + "文件传送到ISCP主站服务器失败，原因:" + WSMsgList.GetMsg(pktAckReqUploadFile.RetCode));
                    }

                    // Called in every outcome of this branch, including when no acknowledgement
                    // arrived.
                    TempBuffer.GetInstance().UpdateAckReqUpldFileList(pktAckReqUploadFile, false);
                }

                // Whatever sbErrMessage gathered is returned, including text appended by
                // DoStartSendFileReqWithRefreshHeartTime; it stays empty unless some step appended
                // to it.
                _errMessage = sbErrMessage.ToString();

            }
            catch (Exception ex)
            {
                // Any exception, including a failed copy of the source file, becomes ISCPSERV with
                // the exception text as the message, so the remote caller receives a return code
                // instead of the exception.
                _errMessage = ex.Message;
                retVal = RSERV_ERR_TYPE.RSERV_ERR_ISCPSERV;
                logger.PublishMsg(LogLevel.Warn, true, "终端用户" + istName + ":在DCOM上开始将" + _fileFullName + "文件传送到ISCP主站服务器时失败，原因:"
                    + ex.Message + ",位置:" + ex.StackTrace + "(" + ex.GetType().ToString() + "类型异常)");
            }
            return retVal;
        }

        /// <summary>
        /// Raises OnMessage with the text when at least one handler is attached, and does nothing
        /// otherwise.
        /// </summary>
        public void DoPublishMessage(string message)
        {
            if (OnMessage != null)
            {
                OnMessage(message);
            }
        }

        /// <summary>
        /// 获取XML下行库的总记录数
        /// </summary>
        /// <returns></returns>

        private int GetXMLXXKNum()
        {
            // RecNum of the XML stores is cast to int here because GetRecCount returns int.
            return (int)xmlxxk.RecNum;
        }

        private int GetXMLSXKNum()
        {
            return (int)xmlsxk.RecNum;
        }
        /// <summary>
        /// 获取非交易下行库的总记录数
        /// </summary>
        /// <returns></returns>
        public int GetFJYXXKNum()
        {
            // These public getters return RecNum straight from the store; GetRecCount wraps them
            // with the caller's rights check.
            return fjyxxk.RecNum;
        }

        /// <summary>
        /// 获取非交易上行库的总记录数
        /// </summary>
        /// <returns></returns>
        public int GetFJYSXKNum()
        {
            return fjysxk.RecNum;
        }

        /// <summary>
        /// 获取上行库的总记录数
        /// </summary>
        /// <returns></returns>

        public int GetZJSXKNum()
        {
            return istsxk.RecNum;
        }

        /// <summary>
        /// 获取下行库的总记录数
        /// </summary>
        /// <returns></returns>

        public int GetZJXXKNum()
        {
            return istxxk.RecNum;
        }

        /// <summary>
        /// 获取上行库中的指定记录
        /// </summary>
        /// <param name="_recno">起始记录号</param>
        /// <param name="_reccount">需要返回的记录个数</param>
        /// <returns>返回记录(System.Collections.Generic.List＜Byte[]＞)</returns>

        public object GetZJSXKRec(int _recno, int _reccount)
        {
            // Reads _reccount records starting at record _recno from the funds up-store; the DBF
            // class decides how out-of-range values are handled.
            return istsxk.GetRecord(_recno, _reccount);
        }
        /// <summary>
        /// 获取XML下行库中的指定记录
        /// </summary>
        /// <param name="_recno">起始记录号</param>
        /// <param name="_reccount">需要返回的记录个数</param>
        /// <returns>返回记录(ISFMessage.ISFMessage[])</returns>

        private object GetXMLXXRec(int _recno, int _reccount)
        {
            // The list starts empty so that an error code from GetMsg still yields an array,
            // holding whatever GetMsg placed in its out list. A nonzero code is only logged, while
            // an exception is logged and rethrown.
            List<ISFMessage> recs = new List<ISFMessage>();
            try
            {
                int ret = 0;
                // Record number and count are cast to the unsigned types that GetMsg takes.
                ret = xmlxxk.GetMsg((ulong)_recno, (uint)_reccount, out recs);
                if (ret != 0)
                {
                    logger.PublishMsg(LogLevel.Warn, true,"调用接口GetXMLXXRec失败，原因：GetMsg返回" + ret + "错误");
                }
            }
            catch(Exception ex)
            {
                logger.PublishMsg(LogLevel.Warn, true, "调用接口GetXMLXXRec失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                throw ex;
            }

            return recs.ToArray();
        }
        /// <summary>
        /// 获取XML上行库中的指定记录
        /// </summary>
        /// <param name="_recno">起始记录号</param>
        /// <param name="_reccount">需要返回的记录个数</param>
        /// <returns>返回记录(ISFMessage.ISFMessage[])</returns>

        private object GetXMLSXRec(int _recno, int _reccount)
        {
            // Same pattern for the XML up-store: nonzero codes are logged, exceptions are logged
            // and rethrown, and the result is an ISFMessage array.
            List<ISFMessage> recs = new List<ISFMessage>();
            try
            {
                int ret = 0;
                ret = xmlsxk.GetMsg((ulong)_recno, (uint)_reccount, out recs);
                if (ret != 0)
                {
                    logger.PublishMsg(LogLevel.Warn, true,"调用接口GetXMLSXRec失败，原因：GetMsg返回" + ret + "错误");
                }
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.Warn, true, "调用接口GetXMLSXRec失败，原因：" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                throw ex;
            }

            return recs.ToArray();
        }

        /// <summary>
        /// 获取非交易上行库中的指定记录
        /// </summary>
        /// <param name="_recno">起始记录号</param>
        /// <param name="_reccount">需要返回的记录个数</param>
        /// <returns>记录数组(FJYLinkInfo)</returns>

        public object GetFJYSXKRec(int _recno, int _reccount)
        {
            // Returns whatever the store's GetRecord yields; RecvInst is the rights-checked entry
            // point that dispatches to these readers.
            return fjysxk.GetRecord(_recno, _reccount);
        }

        /// <summary>
        /// 获取下行库中的指定记录
        /// </summary>
        /// <param name="_recno">起始记录号</param>
        /// <param name="_reccount">需要返回的记录个数</param>
        /// <returns>返回记录(System.Collections.Generic.List＜Byte[]＞)</returns>

        public object GetZJXXKRec(int _recno, int _reccount)
        {
            return istxxk.GetRecord(_recno, _reccount);
        }

        /// <summary>
        /// 获取非交易下行库中的指定记录
        /// </summary>
        /// <param name="_recno">起始记录号</param>
        /// <param name="_reccount">需要返回的记录个数</param>
        /// <returns>记录数组(FJYLinkInfo)</returns>

        public object GetFJYXXKRec(int _recno, int _reccount)
        {
            return fjyxxk.GetRecord(_recno, _reccount);
        }

        #region 终端-D-COM-ISCP控制流程

        /// <summary>
        /// 下载指定组中指定日期以后的文件
        /// </summary>
        /// <param name="GroupName">组名(最好以数字开头的字符串)</param>
        /// <param name="dt">日期</param>
        /// <param name="infos">差异文件数组(filename，WriteDate)</param>

        public RSERV_ERR_TYPE GetOutdatedFileList(string GroupName, DateTime dt, out Hashtable infos)
        {
            throw new NotImplementedException("GetOutdatedFileList接口未定义");
        }

        /// <summary>
        /// 下载指定ID的文件
        /// </summary>
        /// <param name="_dateTime">文档的日期(一般的文档可以不指定日期</param>
        /// <param name="_fileFullName">文件的相对路径</param>
        /// <param name="_fileID">文件ID(0为暂时未知的)</param>
        /// <returns>存注错误类型</returns>
        public RSERV_ERR_TYPE DownloadOutdatedFile(DateTime _dateTime, string _fileFullName, int _fileID)
        {
            // Checks rights, then DCOM mode, then lets the controller make the request. Its return
            // code comes back unchanged, and the request is logged whatever the outcome.
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            string istName = getISTClientCallerLoginName();
            retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":在DCOM上向ISCP主站服务器请求下载" + _fileFullName +
                    "文件时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }

            if (COMMSTATUS.COMMSTATUS_DCOM != GlobalBuffer.GetInstance().CommStatus)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_ROPEN_NOTLOGIN_ISCP;
            }

            retVal = ctlInterface.DownloadOutdatedFile(_dateTime, _fileFullName, _fileID);
            logger.PublishMsg(LogLevel.Error, true, "终端用户" + istName + ":在DCOM上向ISCP主站服务器请求下载" + _fileFullName + "文件.");

            return retVal;
        }

        #endregion

        #region 终端-D-COM-ISCP文件传输流程

        /// <summary>
        /// 取文件，每次取以FileData创建的buffer大小的文件部分
        /// </summary>
        /// <param name="FileName">文件全路径名</param>
        /// <param name="StartPos">起始读取文件位置</param>
        /// <param name="Length">每次读取的长度(可能存在短帧)</param>
        /// <param name="FileData">输出参数:读取的文档数据</param>

        public RSERV_ERR_TYPE GetFile(string FileName, int StartPos, int Length, out byte[] FileData)
        {
            // The buffer is allocated before any check, so its size is fixed by Length. It is
            // replaced by null when the path check or the read fails.
            FileData = new byte[Length];	//此变量将被序列化返回(其大小将影响文件的传送速度)
            string istName = getISTClientCallerLoginName();
            RSERV_ERR_TYPE retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":从DCOM上读取" + FileName + "文件的数据时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }
            // Reads are allowed only for files under one of the base directories that
            // getFileBaseDir gives for the DCOM_FILE_TYPE values. A path outside all of them gets
            // RSERV_ERR_INPARAM and null data.
            if (!isInFileDirs(FileName))
            {
                logger.PublishMsg(LogLevel.Warn, true, "终端用户" + istName + ":从DCOM上读取" + FileName + "文件的数据时失败，原因:文件不在文件目录中.");
                FileData = null;
                return RSERV_ERR_TYPE.RSERV_ERR_INPARAM;
            }

            try
            {
                FileStream stFile = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                // A start equal to the file length passes this test and reads zero bytes; only a
                // start past the end raises the exception.
                if (StartPos > stFile.Length)
                    throw (new Exception("读取位置超过文件长度"));
                stFile.Seek(StartPos, SeekOrigin.Begin);
                // One Read call fills at most Length bytes, and fewer near the end of the file.
                // The array keeps its full Length with the unread tail left at zero, because the
                // count actually read is not returned.
                stFile.Read(FileData, 0, Length);
                stFile.Close();
            }
            catch (Exception e)
            {
                // A failed read is logged at Info level and gives null data, while the return code
                // stays the one from the rights check. Callers must therefore test FileData for
                // null as well as the code.
                logger.PublishMsg(LogLevel.Info, "{0}:{1}\r\n{2}", e.GetType(), e.Message, e.StackTrace);
                FileData = null;
            }
            return retVal;
        }

        /// <summary>
        /// 取文件
        /// </summary>
        /// <param name="FileName">文件全路径名</param>
        /// <param name="StartPos">起始读取文件位置</param>
        /// <param name="Length">每次读取的长度(可能存在短帧)</param>
        /// <param name="FileData">输出参数:读取的文档数据</param>

        public RSERV_ERR_TYPE GetFileEx(string FileName, long StartPos, int Length, out byte[] FileData)
        {
            // Mirrors GetFile except that StartPos is a long, so offsets past the int range, in
            // files over 2 GB, can be reached.
            FileData = new byte[Length];	//此变量将被序列化返回(其大小将影响文件的传送速度)
            string istName = getISTClientCallerLoginName();
            RSERV_ERR_TYPE retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":从DCOM上读取" + FileName + "文件的数据时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }
            if (!isInFileDirs(FileName))
            {
                logger.PublishMsg(LogLevel.Warn, true, "终端用户" + istName + ":从DCOM上读取" + FileName + "文件的数据时失败，原因:文件不在文件目录中.");
                FileData = null;
                return RSERV_ERR_TYPE.RSERV_ERR_INPARAM;
            }

            try
            {
                FileStream stFile = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                // Same end-of-file rule as GetFile: a start equal to the length reads nothing, and
                // a larger one is logged and yields null data.
                if (StartPos > stFile.Length)
                    throw (new Exception("读取位置超过文件长度"));
                stFile.Seek(StartPos, SeekOrigin.Begin);
                stFile.Read(FileData, 0, Length);
                stFile.Close();
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.Info, "{0}:{1}\r\n{2}", e.GetType(), e.Message, e.StackTrace);
                FileData = null;
            }
            return retVal;
        }

        /// <summary>
        /// 获取指定文档的时间
        /// </summary>
        /// <param name="FileName">文件名:Url格式，用通配符</param>
        /// <returns>最后的存贮时间</returns>

        public DateTime GetFileTime(string FileName)
        {
            string path = "";
            DateTime dt = DateTime.MinValue;
            if (path != "")
            {
                try
                {
                    FileInfo fi = new FileInfo(path);
                    dt = fi.LastWriteTime;
                }
                catch (Exception e)
                {
                    logger.PublishMsg(LogLevel.Info, "{0}:{1}\r\n{2}", e.GetType(), e.Message, e.StackTrace);
                }
            }
            return dt;
        }

        /// <summary>
        /// 在DCOM网关上创建终端上传的文件
        /// </summary>
        /// <param name="_fileName">要创建的文件名</param>
        /// <param name="_fileFullName">创建成功在D-COM上的路径全名</param>
        /// <param name="_errMessage">错误消息</param>
        /// <returns>存注错误类型</returns>
        public RSERV_ERR_TYPE CreateFile(string _fileName, out string _fileFullName, out string _errMessage)
        {
            // Both outputs are set first so they hold defined values on every return path,
            // including a failed rights check.
            _fileFullName = "";
            _errMessage = "";
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            string istName = getISTClientCallerLoginName();
            retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":在DCOM上创建上传文件" + _fileName + "文件时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }

            // Each caller gets a subfolder named after their login name under ISTUploadFileDir,
            // created on demand. Login "op7" and file "a.txt" give ISTUploadFileDir\op7\a.txt.
            string istUploadDir = ConfigInfoXML.GetInstance().ISTUploadFileDir + @"\" + istName;
            if (!Directory.Exists(istUploadDir))
            {
                Directory.CreateDirectory(istUploadDir);
            }

            _fileFullName = istUploadDir + @"\" + _fileName;

            try
            {
                // An existing file is never overwritten or truncated: the caller gets
                // RSERV_ERR_FILE_EXISTED, with the full path still returned in _fileFullName.
                if (File.Exists(_fileFullName))
                {
                    _errMessage = _fileFullName + "文件已经存在.";
                    logger.PublishMsg(LogLevel.Error, "终端用户" + istName + ":上传" + _fileName + "文件时，在DCOM上创建" + _fileFullName + "文件时失败，原因:" + _errMessage);
                    return RSERV_ERR_TYPE.RSERV_ERR_FILE_EXISTED;
                }

                // The file is created empty and closed at once, and AppendFile later opens it with
                // FileMode.Open, so this call must come first. AppendFile also accepts only paths
                // under ISTUploadFileBaseDir, so the folder used here must lie inside that
                // directory for appends to succeed.
                File.Create(_fileFullName).Close();
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.Info, "终端用户" + istName + ":{0}:{1}\r\n{2}", e.GetType(), e.Message, e.StackTrace);

                _errMessage = e.Message;
                retVal = RSERV_ERR_TYPE.RSERV_ERR_FILE_CREATE;
            }
            logger.PublishMsg(LogLevel.Error, true, "终端用户" + istName + ":在DCOM上创建" + _fileName + "文件成功,该文件在DCOM上的路径为:" + _fileFullName);

            return retVal;
        }

        /// <summary>
        /// 删除一个文档
        /// </summary>
        /// <param name="FileFullName">要删除的文档的相对路径</param>
        /// <returns>存注错误类型</returns>
        public RSERV_ERR_TYPE RemoveFile(string FileFullName)
        {
            // Only paths under ISTUploadFileBaseDir may be deleted. A missing file is not an
            // error, and the deletion is logged as done in both cases.
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            string istName = getISTClientCallerLoginName();
            retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":在DCOM上删除" + FileFullName + "文件时失败，原因:"
                    + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }

            if (!isInDir(FileFullName, ConfigInfoXML.GetInstance().ISTUploadFileBaseDir))
            {
                logger.PublishMsg(LogLevel.Warn, true, "终端用户" + istName + ":在DCOM上删除" + FileFullName + "文件时失败，原因:文件不在上传目录中.");
                return RSERV_ERR_TYPE.RSERV_ERR_INPARAM;
            }
            if (File.Exists(FileFullName))
            {
                File.Delete(FileFullName);
            }
            logger.PublishMsg(LogLevel.Error, true, "终端用户" + istName + ":在DCOM上删除了" + FileFullName + "文件.");
            return retVal;
        }

        /// <summary>
        /// 判断文件是否位于指定目录下
        /// </summary>
        private bool isInDir(string _fileFullName, string _dir)
        {
            try
            {
                string full = Path.GetFullPath(_fileFullName);
                string dir = Path.GetFullPath(_dir + @"\");
                // Case is ignored, in line with Windows path rules.
                return full.StartsWith(dir, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any path GetFullPath rejects, such as one with invalid characters or an
                // unsupported format, counts as outside the directory.
                return false;
            }
        }

        /// <summary>
        /// 判断文件是否位于终端可取文件的目录(GetFileList列出的目录)下
        /// </summary>
        private bool isInFileDirs(string _fileFullName)
        {
            // Each value of DCOM_FILE_TYPE is tried in turn, and the file is accepted as soon as
            // one base directory contains it.
            foreach (DCOM_FILE_TYPE fileType in Enum.GetValues(typeof(DCOM_FILE_TYPE)))
            {
                if (isInDir(_fileFullName, getFileBaseDir(fileType)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 刷新在线时间(一般用于文件传输时，如果传输时间超过2.5分钟会使终端自动下线)
        /// </summary>
        /// <param name="_userName"></param>
        private void RefreshHeartBeatTimeBy(string _userName)
        {
            // A name not found among logged-in users is ignored. Otherwise the timestamp is
            // written while holding a lock on that user object, so it cannot interleave with other
            // code locking the same user.
            EtyISTUserInfo istUser = GlobalBuffer.GetInstance().FindISTUserLogin(_userName);
            if (istUser != null)
            {
                lock (istUser)
                {
                    istUser.LastOnline = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// 向D-COM指定的文件中添加数据
        /// </summary>
        /// <param name="FileFullName">相对路径名</param>
        /// <param name="FileData">要添加的数据</param>
        /// <param name="ErrMessage">错误消息</param>
        /// <returns>存注错误类型</returns>

        public RSERV_ERR_TYPE AppendFile(string FileFullName, byte[] FileData, out string ErrMessage)
        {
            // Meant to be called once per chunk after CreateFile. Each call refreshes the caller's
            // online time before the path check, so a long upload made of many chunks keeps
            // updating LastOnline.
            ErrMessage = "";
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            string istName = getISTClientCallerLoginName();
            retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":向DCOM上传文件" + FileFullName + "添加数据时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }

            //刷新在线时间
            RefreshHeartBeatTimeBy(istName);

            // The path must lie under ISTUploadFileBaseDir; a path outside it is refused with
            // FILE_WRITE and a message, not INPARAM as in RemoveFile.
            if (!isInDir(FileFullName, ConfigInfoXML.GetInstance().ISTUploadFileBaseDir))
            {
                ErrMessage = FileFullName + "文件不在上传目录中.";
                return RSERV_ERR_TYPE.RSERV_ERR_FILE_WRITE;
            }

            try
            {
                // FileMode.Open needs the file to exist and does not create it, so a missing file
                // raises an exception that is reported as FILE_WRITE.
                FileStream stFile = new FileStream(FileFullName, FileMode.Open, FileAccess.Write);
                // Seeking to the end makes every call append, so chunks must arrive in order and a
                // repeated call writes its chunk twice.
                stFile.Seek(0, SeekOrigin.End);
                // A null FileData throws on its Length here and is reported as FILE_WRITE through
                // the catch below.
                stFile.Write(FileData, 0, FileData.Length);
                stFile.Close();
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.Info, "{0}:{1}\r\n{2}", e.GetType(), e.Message, e.StackTrace);
                ErrMessage = e.Message;
                retVal = RSERV_ERR_TYPE.RSERV_ERR_FILE_WRITE;
            }
            return retVal;
        }

        /// <summary>
        /// 获取在D-COM上传文件的进度
        /// </summary>
        /// <param name="_fileFullName">文件全名(包含文件所在的全路径名)</param>
        /// <param name="_fileID">文件ID</param>
        /// <param name="_percent">百分比</param>
        /// <param name="_errMsg">出错信息</param>
        /// <returns>存注错误类型</returns>
        public RSERV_ERR_TYPE GetFileTransPercent(string _fileFullName, out int _fileID, out int _percent, out string _errMsg)
        {
            // Defaults of percent 0, id -1 and an empty message are what the caller receives when
            // the rights check fails.
            _percent = 0;
            _errMsg = "";
            _fileID = -1;
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            string istName = getISTClientCallerLoginName();
            retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":在DCOM上获取" + _fileFullName + "文件从ISCP主站服务器下载进度时失败，原因:" + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }

            // The task is found by the name as given, and the percent comes from the controller
            // for that task's FileId. No task gives FILE_NOT_FIND with id -1.
            ClientFileTask cfTask =
                FileTaskManager.GetInstance().GetFileTaskByFileName(_fileFullName);
            if (cfTask != null)
            {
                _percent = ctlInterface.GetFileTransPercent(cfTask.CFTInfo.FileId);

                _fileID = cfTask.CFTInfo.FileId;
            }
            else
            {
                retVal = RSERV_ERR_TYPE.RSERV_ERR_FILE_NOT_FIND;
                _errMsg = "File Not Find";
            }
            return retVal;
        }

        /// <summary>
        /// 取向Remoting服务发送指令的终端用户登录名
        /// </summary>
        /// <returns>如果错误则返回空字符串</returns>
        private string getISTClientCallerLoginName()
        {
            // The name comes from the "ImplicationParam" call-context entry set by the client.
            // When the entry is missing, a warning is logged and an empty name returned, which
            // each public method then passes to CheckISTUserRight.
            string retVal = "";
            EtyImplicationParam param = CallContext.GetData("ImplicationParam") as EtyImplicationParam;
            if (param == null)
            {
                logger.PublishMsg(LogLevel.Warn, true, "终端客户端在调用DCOM的RemotingServer服务时缺少参数.");
                return retVal;
            }
            retVal = param.UserName;
            return retVal;
        }
        /// <summary>
        /// 网关业务服务注册到指定的频道上
        /// </summary>
        public static void StartupRemotingServer()
        {
            // Registers the type as a Singleton under URI "IRemotingService" on channels
            // registered elsewhere; Remoting creates one instance on the first call and routes
            // every client to it. A failed registration is only logged.
            try
            {
                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(RemotingServer), "IRemotingService",
                    WellKnownObjectMode.Singleton);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.Warn, true, "启动RemotingServer远程服务器失败，原因:"
                    + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// The server formatter provider is created once and shared by every call; its
        /// TypeFilterLevel is set only when this class builds its own channel.
        /// </summary>
        private static BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
        /// <summary>
        /// A null client provider gives TcpChannel its default client sink chain.
        /// </summary>
        private static BinaryClientFormatterSinkProvider clientProvider = null;
        /// <summary>
        /// 网关业务服务注册到指定的频道上
        /// </summary>
        public static TcpChannel StartupRemotingServer(TcpChannel _channel)
        {
            // When no channel is passed in, a TCP channel is built on RemotingConfig.RemotingPort
            // and registered. With a channel, only the service type is registered. The channel is
            // returned either way, so a failure while creating it yields null.
            try
            {
                if (_channel == null)
                {
                    //创建Provider对象 客户端传递过来的可序列化对象(包括结构体)在Low级别下即可反序列化
                    serverProvider.TypeFilterLevel = TypeFilterLevel.Low;

                    // The properties dictionary carries only the port, so every other TcpChannel
                    // setting keeps its default.
                    IDictionary idic = new Hashtable();
                    idic["port"] = RemotingConfig.RemotingPort;
                    _channel = new TcpChannel(idic, clientProvider, serverProvider);
                    // The false argument turns off the channel's ensureSecurity option.
                    ChannelServices.RegisterChannel(_channel, false);
                }

                RemotingConfiguration.RegisterWellKnownServiceType(
                    typeof(RemotingServer), "IRemotingService",
                    WellKnownObjectMode.Singleton);
            }
            catch (Exception ex)
            {
                logger.PublishMsg(LogLevel.Warn, true, "启动RemotingServer远程服务器失败，原因:"
                    + ex.Message + "(" + ex.GetType().ToString() + "类型异常),位置:" + ex.StackTrace);
            }

            return _channel;
        }

        /// <summary>
        /// 获取一个可用的流水号
        /// </summary>
        /// <param name="_dbType">需要生成流水号的交易类型(可以为所有的类型以后再扩充)</param>
        /// <returns>流水号</returns>
        public string GetLSNum(DCOM_DB_TYPE _dbType)
        {
            // The serial number comes entirely from the controller; the caller's name is looked up
            // only for the log entry.
            string LSNum = "-1";
            string istName = getISTClientCallerLoginName();

            //只有网关才可以生成流水号:其他网关用Trans模块
            LSNum = ctlInterface.GetLSNum(_dbType);
            logger.PublishMsg(LogLevel.Error, false, "终端用户" + istName + ":在DCOM获取了" + _dbType + "业务流水号." + LSNum);
            return LSNum;
        }

        /// <summary>
        /// 申请一定数量流水号
        /// </summary>
        /// <param name="_dbType">类型</param>
        /// <param name="num">申请数量</param>
        /// <returns>申请流水号</returns>
        public List<string> GetLSNum(DCOM_DB_TYPE _dbType, int num)
        {
            // The empty list created here is replaced by the list of num serial numbers the
            // controller returns.
            List<string> retList = new List<string>();
            string istName = getISTClientCallerLoginName();

            //只有网关才可以生成流水号:其他网关用Trans模块
            retList = ctlInterface.GetLSNum(_dbType, num);
            logger.PublishMsg(LogLevel.Error, false, "终端用户" + istName + ":在DCOM获取了" + _dbType + "业务批量流水号.");
            return retList;
        }

        /// <summary>
        /// 增加非交易上行记录
        /// </summary>
        /// <param name="_fjysxkRec">非交易下行库指令记录</param>
        /// <param name="_recNo">在下行库中的记录号</param>
        /// <param name="_userName">终端用户名</param>
        /// <returns>存注错误类型</returns>
        public RSERV_ERR_TYPE AppendFJYSXK(object _fjysxkRec, out int _recNo, string _userName)
        {
            // _recNo stays -1 only when the type test fails; once that test passes it holds the
            // number the record was written to, or attempted to be written to.
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            _recNo = -1;
            string lsNum = "";
            FJYBSREC rec = (FJYBSREC)_fjysxkRec;
            // The lock makes reading RecNum and appending at that number a single step, so two
            // callers never get the same record number. The new record's number is the count
            // before the append: 12 existing records give 12.
            lock (this)
            {
                // The type is matched by simple class name, so only an object whose type is named
                // exactly FJYBSREC passes.
                if (_fjysxkRec.GetType().Name != "FJYBSREC")
                {
                    logger.PublishMsg(LogLevel.Warn, true, "增加的数据不是上行指令，失败!");
                    return RSERV_ERR_TYPE.RSERV_ERR_INPARAM;
                }

                _recNo = fjysxk.RecNum;
                // BSWTXH is read only for the log lines, as the record's serial number.
                lsNum = rec.BSWTXH;

                // AppendRecord signals failure by returning false, which becomes RSERV_ERR_FILEIO;
                // the record number is still handed back in that case.
                if (!fjysxk.AppendRecord(rec, _recNo))
                {
                    retVal = RSERV_ERR_TYPE.RSERV_ERR_FILEIO;
                }
                if (retVal == RSERV_ERR_TYPE.RSERV_ERR_NONE)
                {
                    logger.PublishMsg(LogLevel.Error, false, "终端用户" + _userName + ":向网关发送了1条非交易上行指令成功，记录号为{0}，流水号为{1}", _recNo, lsNum);
                }
                else
                {
                    logger.PublishMsg(LogLevel.Warn, true, "终端用户" + _userName + ":向网关发送了1条非交易上行指令失败，记录号为{0}，流水号为{1}", _recNo, lsNum);
                }
            }

            return retVal;
        }
        /// <summary>
        /// 增加XML文件 上行记录
        /// </summary>
        /// <param name="_rec">需要发送的XML格式指令内容</param>
        /// <param name="_recno">返回记录号</param>
        /// <param name="_userName">终端用户名</param>
        /// <returns></returns>
        private RSERV_ERR_TYPE AppendXMLSXK(object _rec, out int _recno, string _userName)
        {
            // Under the same instance lock as the other appends, the record number is taken from
            // RecNum before PutMsg, so it is the count of messages before this one. PutMsg's
            // nonzero codes become RSERV_ERR_FileIO, and exceptions are logged and rethrown.
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            _recno = -1;

            lock (this)
            {
                try
                {
                    ISFMessage isfMsg = _rec as ISFMessage;

                    _recno = (int)xmlsxk.RecNum;
                    // isfMsg is passed by ref, so PutMsg may replace it; the serial number logged
                    // below is read after that call.
                    int ret = xmlsxk.PutMsg(ref isfMsg);
                    if (ret != 0)
                    {
                        retVal = RSERV_ERR_TYPE.RSERV_ERR_FileIO;
                        logger.PublishMsg(LogLevel.Warn, true, "调用接口AppendXMLSXK失败，调用PutMsg返回" + ret + "错误码");
                        logger.PublishMsg(LogLevel.Warn, true, "终端用户" + _userName + ":向网关发送了1条XML上行指令失败，记录号为{0}，流水号为{1}", _recno, isfMsg.Header.SerialNumber);
                    }
                    else
                    {
                        logger.PublishMsg(LogLevel.Error, false, "终端用户" + _userName + ":向网关发送了1条XML上行指令成功，记录号为{0}，流水号为{1}", _recno, isfMsg.Header.SerialNumber);
                    }
                }
                catch (Exception ex)
                {
                    logger.PublishMsg(LogLevel.Warn, true, "调用接口AppendXMLSXK失败:" + ex.Message + "，位置：" + ex.StackTrace + "，类型：" + ex.GetType());
                    throw ex;
                }
            }
            return retVal;
        }


        /// <summary>
        /// 增加资金上行记录
        /// </summary>
        /// <param name="zjsxkrec">资金类型指令记录</param>
        /// <param name="Recno">在上行库中的记录号</param>
        /// <param name="_userName">终端用户名</param>
        /// <returns>存注错误类型</returns>
        public RSERV_ERR_TYPE AppendZJSXK(object zjsxkrec, out int Recno, string _userName)
        {
            // Same scheme as AppendFJYSXK for the funds up-store: the type is matched by the
            // simple name ISTSXREC, the record number is the count before the append, and SXSQLS
            // is logged as the serial number.
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
            Recno = -1;
            string lsNum = "";
            ISTSXREC rec = (ISTSXREC)zjsxkrec;
            lock (this)
            {
                if (zjsxkrec.GetType().Name != "ISTSXREC")
                {
                    logger.PublishMsg(LogLevel.Error, true, "增加的数据不是上行指令，失败！");
                    return RSERV_ERR_TYPE.RSERV_ERR_INPARAM;
                }

                // Read under the lock together with the append, so concurrent senders get distinct
                // record numbers.
                Recno = istsxk.RecNum;
                lsNum = rec.SXSQLS;
                if (!istsxk.AppendRecord(rec, Recno))
                {
                    retVal = RSERV_ERR_TYPE.RSERV_ERR_FILEIO;
                }
                if (retVal == RSERV_ERR_TYPE.RSERV_ERR_NONE)
                {
                    logger.PublishMsg(LogLevel.Error, false, "终端用户" + _userName + ":向网关发送了1条资金上行指令成功，记录号为{0}，流水号为{1}", Recno, lsNum);
                }
                else
                {
                    logger.PublishMsg(LogLevel.Warn, true, "终端用户" + _userName + ":向网关发送了1条资金上行指令失败，记录号为{0}，流水号为{1}", Recno, lsNum);
                }
            }

            return retVal;
        }

        /// <summary>
        /// IST模块向D-COM模块上行库增加数据
        /// </summary>
        /// <param name="_dbType">上行库的业务类型</param>
        /// <param name="_rec">指令记录(数据和记录类型需要按照ISCP系统协议规定的格式:业务模块需要使用"DBFile"模块的类型)</param>
        /// <param name="_recno">在上行库中的记录号</param>
        /// <returns>存注错误类型</returns>
        public RSERV_ERR_TYPE SendInst(DCOM_DB_TYPE _dbType, object _rec, out int _recno)
        {
            // Only the three up-stores accept records from terminals, and any other store type
            // ends with RSERV_ERR_FileIO. _recno starts at 0, but each append method resets it to
            // -1 before writing.
            RSERV_ERR_TYPE retVal = RSERV_ERR_TYPE.RSERV_ERR_FileIO;
            _recno = 0;
            // The login name is passed on to the append methods only for their log lines.
            string istName = getISTClientCallerLoginName();
            retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":向DCOM发送上行指令时失败，原因:" +
                    EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }

            switch (_dbType)
            {
                case DCOM_DB_TYPE.DCOM_DB_ZJSX:
                    retVal = AppendZJSXK(_rec, out _recno, istName);
                    break;
                case DCOM_DB_TYPE.DCOM_DB_FJYSX:
                    retVal = AppendFJYSXK(_rec, out _recno, istName);
                    break;
                case DCOM_DB_TYPE.DCOM_DB_XMLSX:
                    retVal = AppendXMLSXK(_rec, out _recno, istName);
                    break;
                default:
                    retVal = RSERV_ERR_TYPE.RSERV_ERR_FileIO;//权限检查已覆盖了初值
                    break;
            }
            return retVal;
        }

        /// <summary>
        ///  取上行或者下行业务在文件中的索引
        /// </summary>
        /// <param name="_dbType">上行或者下行库类型</param>
        /// <param name="_startIndex">起始位置(防止索引重复)</param>
        /// <param name="_lsNum">查询的流水号</param>
        /// <returns>索引</returns>
        public int IndexOfInst(DCOM_DB_TYPE _dbType, string _lsNum, int _startIndex)
        {
            // -1 is the result when the rights check fails, when a serial number cannot be parsed,
            // and for store types without a case.
            int retVal = -1;
            string istName = getISTClientCallerLoginName();
            RSERV_ERR_TYPE retCheck = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retCheck != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Error, "终端用户" + istName + ":根据流水号在DCOM上指定的数据库(包括上行库和下行库)中查找记录时失败，原因:"
                    + EtyServerReturnVal.ConvertReturnValToChineseText(retCheck));
                return retVal;
            }

            switch (_dbType)
            {
                case DCOM_DB_TYPE.DCOM_DB_ZJXX:
                    {
                        int lsNum = -1;
                        try
                        {
                            // The funds serial number must be a decimal integer string, and
                            // leading zeros are dropped: "000123" is looked up as 123, while text
                            // such as "A12" returns -1.
                            lsNum = int.Parse(_lsNum);
                        }
                        catch (Exception ex)
                        {
                            logger.PublishMsg(LogLevel.Warn, "终端用户"+istName+":根据流水号在DCOM上指定的数据库(包括上行库和下行库)中查找记录时失败，原因:传入的下行库流水号格式错误(" + ex.Message + ")");
                            return -1;
                        }
                        // The in-memory map from serial number to record index is tried first, and
                        // on a hit its index is returned whatever _startIndex is. Only a miss
                        // falls back to scanning the funds down-store from _startIndex.
                        if (GlobalBuffer.GetInstance().LSNum2IndexOfZJXXK.ContainsKey(lsNum))
                        {
                            retVal = GlobalBuffer.GetInstance().LSNum2IndexOfZJXXK[lsNum];
                        }
                        else
                        {
                            logger.PublishMsg(LogLevel.Info, "终端用户" + istName + ":根据流水号在DCOM上指定的数据库(包括上行库和下行库)中查找记录时,索引中没有找到对应的流水号,继续在资金下行库文件中查找");
                            retVal = istxxk.IndexOfRecord(lsNum, _startIndex);
                        }
                    }
                    break;
                case DCOM_DB_TYPE.DCOM_DB_ZJSX:
                    {
                        int lsNum = -1;
                        try
                        {
                            lsNum = int.Parse(_lsNum);
                        }
                        catch (Exception ex)
                        {
                            logger.PublishMsg(LogLevel.Warn, "终端用户" + istName + ":根据流水号在DCOM上指定的数据库(包括上行库和下行库)中查找记录时失败，原因:传入的上行库流水号格式错误(" + ex.Message + ")");
                            return -1;
                        }

                        // The funds up-store has no map in GlobalBuffer, so it is always scanned
                        // from _startIndex.
                        retVal = istsxk.IndexOfRecord(lsNum, _startIndex);
                    }
                    break;
                case DCOM_DB_TYPE.DCOM_DB_XMLSX:
                    // XML up-messages are found by message ID, passed as text without parsing.
                    retVal = xmlsxk.IndexOfMsgByMsgID(_lsNum, _startIndex);
                    break;
                case DCOM_DB_TYPE.DCOM_DB_XMLXX:
                    // XML down-messages are matched by their related message ID: the GlobalBuffer
                    // map is tried first, and the file is scanned from _startIndex only on a miss.
                    if (GlobalBuffer.GetInstance().RltdMsgID2IndexOfXMLXX.ContainsKey(_lsNum))
                    {
                        retVal = GlobalBuffer.GetInstance().RltdMsgID2IndexOfXMLXX[_lsNum];
                    }
                    else
                    {
                        logger.PublishMsg(LogLevel.Info, "终端用户" + istName + ":根据流水号在DCOM上指定的数据库(包括上行库和下行库)中查找记录时,索引中没有找到对应的流水号,继续在XML下行库文件中查找");
                        retVal = xmlxxk.IndexOfMsgByMsgIDOfRltdTag(_lsNum, _startIndex);
                    }
                    break;
                // The non-trade stores have no case here and therefore give -1.
                default:
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// 根据索引接收上行或者下行业务
        /// </summary>
        /// <param name="_dbType">上行或者下行库类型</param>
        /// <param name="_recno">上下行库的索引</param>
        /// <param name="_reccount">读取记录个数</param>
        /// <returns>读出的上下行业务记录</returns>
        public object RecvInst(DCOM_DB_TYPE _dbType, int _recno, int _reccount)
        {
            // Null is returned both for a failed rights check and for a store type without a case,
            // so the result alone cannot tell them apart. The XML stores return ISFMessage arrays;
            // the others return whatever their store's GetRecord yields.
            object retInstObject = null;

            string istName = getISTClientCallerLoginName();
            RSERV_ERR_TYPE retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Error, "终端用户" + istName + ":读DCOM上指定的数据库(包括上行库和下行库)记录时失败，原因:"
                    + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return null;
            }

            switch (_dbType)
            {
                case DCOM_DB_TYPE.DCOM_DB_ZJXX:
                    retInstObject = GetZJXXKRec(_recno, _reccount);
                    break;
                case DCOM_DB_TYPE.DCOM_DB_ZJSX:
                    retInstObject = GetZJSXKRec(_recno, _reccount);
                    break;
                case DCOM_DB_TYPE.DCOM_DB_FJYSX:
                    retInstObject = GetFJYSXKRec(_recno, _reccount);
                    break;
                case DCOM_DB_TYPE.DCOM_DB_FJYXX:
                    retInstObject = GetFJYXXKRec(_recno, _reccount);
                    break;
                case DCOM_DB_TYPE.DCOM_DB_XMLSX:
                    retInstObject = GetXMLSXRec(_recno, _reccount);
                    break;
                case DCOM_DB_TYPE.DCOM_DB_XMLXX:
                    retInstObject = GetXMLXXRec(_recno, _reccount);
                    break;
            }

            return retInstObject;
        }

        /// <summary>
        /// 获取D-COM上指定类型的数据库的记录总数
        /// </summary>
        /// <param name="_dbType">类型</param>
        /// <returns>记录总数</returns>
        public int GetRecCount(DCOM_DB_TYPE _dbType)
        {
            // -1 means either a failed rights check or an unknown store type; otherwise the count
            // comes from the matching getter.
            int recCount = -1;

            string istName = getISTClientCallerLoginName();
            RSERV_ERR_TYPE retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":获取DCOM上指定数据库里面的记录数时失败，原因:"
                    + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return -1;
            }

            switch (_dbType)
            {
                case DCOM_DB_TYPE.DCOM_DB_ZJXX:
                    recCount = GetZJXXKNum();
                    break;
                case DCOM_DB_TYPE.DCOM_DB_ZJSX:
                    recCount = GetZJSXKNum();
                    break;
                case DCOM_DB_TYPE.DCOM_DB_FJYSX:
                    recCount = GetFJYSXKNum();
                    break;
                case DCOM_DB_TYPE.DCOM_DB_FJYXX:
                    recCount = GetFJYXXKNum();
                    break;
                case DCOM_DB_TYPE.DCOM_DB_XMLSX:
                    recCount = GetXMLSXKNum();
                    break;
                case DCOM_DB_TYPE.DCOM_DB_XMLXX:
                    recCount = GetXMLXXKNum();
                    break;
                default:
                    break;
            }
            return recCount;
        }

        /// <summary>
        /// 查询某指定数据经初始化日期以后的新的文件
        /// </summary>
        /// <param name="_groupName">文档类型的分类信息(内部实现有具体的目录结构)</param>
        /// <param name="_dateTime">用户可以查询的时间起点</param>
        /// <param name="_fileInfo">ISCP主站上文件的信息(信息类型和文件类型可以在配置文件中定制)</param>
        /// <returns>存注错误类型</returns>
        public RSERV_ERR_TYPE GetOutdatedFileList(string _groupName, DateTime _dateTime, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            throw new NotImplementedException("GetOutdatedFileList接口未定义");
        }

        #region DCOM文件传输业务的相关功能
        private Dictionary<string, ISCPFileInfo> convertHashtableToDictionary(Hashtable _fileInfo)
        {
            Dictionary<string, ISCPFileInfo> retDic = new Dictionary<string, ISCPFileInfo>();
            foreach (string key in _fileInfo.Keys)
            {
                retDic[key] = (ISCPFileInfo)_fileInfo[key];
            }
            return retDic;
        }
        private string getFileBaseDir(DCOM_FILE_TYPE _fileType)
        {
            // Four file types map to configured base directories, with update files using their
            // own directory outside the date tree; any other value leaves baseDir at its initial
            // value.
            string baseDir = "";
            switch (_fileType)
            {
                case DCOM_FILE_TYPE.DCOM_FILE_ANNOUNCE:
                    baseDir = ConfigInfoXML.GetInstance().AnnounceFileBaseDir;
                    break;
                case DCOM_FILE_TYPE.DCOM_FILE_BIZ:
                    baseDir = ConfigInfoXML.GetInstance().BizFileBaseDir;
                    break;
                case DCOM_FILE_TYPE.DCOM_FILE_ISTUPLOAD:
                    baseDir = ConfigInfoXML.GetInstance().ISTUploadFileBaseDir;
                    break;
                case DCOM_FILE_TYPE.DCOM_FILE_ISTUPDATE:
                    baseDir = ConfigInfoXML.GetInstance().UpdateFileDir;//单独的升级文件目录
                    break;
            }
            return baseDir;
        }
        /// <summary>
        /// 生成文件路径数组:每天一个路径+年月日的路径
        /// </summary>
        /// <param name="_fileType">文件类型</param>
        /// <param name="_begin">开始日期</param>
        /// <param name="_end">结束日期</param>
        /// <returns></returns>
        private string[] generateFilePathsByDate(DCOM_FILE_TYPE _fileType, DateTime _begin, DateTime _end)
        {
            // For dated types there is one path per day: baseDir, a backslash, then begin plus i
            // days formatted with DateTimeFormatShortDate, for i from 0 to dayCount - 1. With
            // dayCount 3 the paths are for begin, begin + 1 and begin + 2. Whether the end day is
            // included depends on HelpTool.GetDaysBetweenBeginAndEnd.
            string baseDir = getFileBaseDir(_fileType);
            string[] retFilePathArray = null;
            if (DCOM_FILE_TYPE.DCOM_FILE_ISTUPDATE != _fileType)
            {
                int dayCount = HelpTool.GetDaysBetweenBeginAndEnd(_begin, _end);
                // The array holds exactly dayCount paths, so a count of 0 gives an empty array and
                // the scan finds nothing.
                retFilePathArray = new string[dayCount];
                for (int i = 0; i < dayCount; i++)
                {
                    string dateFormat = ConfigInfoXML.GetInstance().DateTimeFormatShortDate;
                    retFilePathArray[i] = baseDir + "\\" + _begin.AddDays(i).ToString(dateFormat);
                }
            }
            else
            {
                // Update files are not split by date: the result is a single entry holding the
                // base directory, and both dates are ignored.
                retFilePathArray = new string[] { baseDir };
            }
            return retFilePathArray;
        }

        /// <summary>
        /// Only the first directory in _dirs is listed, which for update files is the single base
        /// directory; Directory.GetFiles throws if it does not exist. Entries are keyed by full
        /// path.
        /// </summary>
        private void getUpdateFileList(string[] _dirs,bool _onlyISTUpdateFile,ref Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            foreach(string fileFullnName in Directory.GetFiles(_dirs[0]))
            {
                // Splitting on '.' gives the name parts: "ISTNF40.3.ZIP" becomes "ISTNF40", "3"
                // and "ZIP".
                string[] segments = Path.GetFileName(fileFullnName).Split(new char[] { '.' }); //文件名是否符合要求：ISTNF40.X.ZIP
                if (_onlyISTUpdateFile)
                {//终端升级文件只需要ISTNF35、ISTNF40、onlineupgrate
                    // With the filter on, a file counts only with exactly three parts, a first
                    // part of ISTNF35, ISTNF40 or OnlineUpgrate, and a last part of zip, all
                    // compared without case. "istnf40.3.zip" passes, while "ISTNF40.3.1.ZIP" (four
                    // parts) and "ISTNF40.ZIP" (two parts) do not.
                    if (segments.Length == 3
                        && (string.Compare("ISTNF35", segments[0], true) == 0
                            || string.Compare("ISTNF40", segments[0], true) == 0
                            || string.Compare("OnlineUpgrate", segments[0], true) == 0
                            )
                        && string.Compare("zip", segments[2], true) == 0
                        )//文件名在配置类型内，认为属于更新文件
                    {
                        _fileInfo[fileFullnName] = getISCPFileInfoByPath(fileFullnName);
                    }
                }
                else
                {
                    // With the filter off, every file in the directory is listed.
                    _fileInfo[fileFullnName] = getISCPFileInfoByPath(fileFullnName);
                }
            }
        }
        /// <summary>
        /// 生成_attachment列表的文件全路径列表字符串(文件名;文件名;...;文件名)
        /// </summary>
        /// <param name="dir">文件路径</param>
        /// <param name="_attachment">文件路径列表(文件名;文件名;...;文件名)</param>
        /// <returns>文件全路径列表字符串(文件路径\\文件名;文件路径\\文件名;...;文件路径\\文件名)</returns>
        private string fullPathAttachment(string dir,string _attachment)
        {
            // Each non-empty name gets dir and a backslash in front, and the separators at the
            // ends are trimmed. Dir "D:\a" with "x.doc;;y.pdf;" gives "D:\a\x.doc;D:\a\y.pdf".
            string fullPath="";
            string[] attach = _attachment.Split(new char[] { ';' });
            string filepath = "";
            foreach (string filename in attach)
            {
                if (!string.IsNullOrEmpty(filename))
                {
                    filepath = dir + "\\" + filename + ";";
                    fullPath += filepath;
                }
            }
            fullPath = fullPath.Trim(new char[] { ';' });
            return fullPath;
        }
        /// <summary>
        /// 取_fileInfo传出附件数组
        /// </summary>
        /// <param name="_annouShortName">公告简称</param>
        /// <param name="_attachment">附件</param>
        /// <param name="_dir">公告所在目录</param>
        /// <param name="_fileInfo">文件信息</param>
        /// <returns>附件文件名字符串</returns>
        private string[] getAttachFileInfoList(string _annouShortName, string _attachment, string _dir, ref Dictionary<string, ISCPFileInfo> _fileInfo) 
        {
            // Each name that exists under _dir and is not yet in the map is added as an
            // attachment, with AttachFiles holding the owning announcement's name. Entries already
            // present are left alone, so a file first recorded as a normal announcement keeps that
            // type. The split names are returned, or null when _attachment is null or empty.
            string[] attach = null;
            if (!string.IsNullOrEmpty(_attachment))
            {
                // Names are not trimmed, so "a.doc; b.doc" looks for " b.doc" with a leading
                // space.
                attach = _attachment.Split(";".ToCharArray());
                foreach (string filename in attach)
                {
                    //文件形式+attachment=fileName+filename
                    string fileName = _dir + "\\" + filename;
                    if (File.Exists(fileName)&&!_fileInfo.ContainsKey(fileName))
                    {
                        _fileInfo[fileName] = getISCPFileInfoByPath(fileName);
                        _fileInfo[fileName].AttachFiles = _annouShortName;
                        _fileInfo[fileName].FileType = ANNOUNCE_FILE_TYPE.ANNOUNCE_FILE_TYPE_ATTACHMENT;
                    }
                }
            }
            return attach;
        }
        /// <summary>
        /// 取带有附件属性的文件名表
        /// </summary>
        /// <param name="_dirs">dcom文件目录</param>
        /// <param name="_fileInfo">文件信息列表</param>
        private void getAnnounceFileList(string[] _dirs, ref Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            // Only day directories that exist and contain AttachInfo.dat contribute; a day without
            // that file adds nothing, even if it holds files.
            foreach (string dirItem in _dirs)
            {
                if (Directory.Exists(dirItem))
                {
                    //1.扫描一天中的公告文件
                    string attachInfoFiles = dirItem + "\\AttachInfo.dat";
                    if (File.Exists(attachInfoFiles))
                    {
                        XmlDocument doc = new XmlDocument();
                        // With XmlResolver set to null, external entities and DTDs referenced by
                        // the file are not fetched during Load.
                        doc.XmlResolver = null;
                        // Loading runs under the ATTACHINFO_ACCESS_LOCKFLAG lock, so it cannot
                        // overlap other code that takes the same lock around this file.
                        lock (DCOMSystemBizFlag.ATTACHINFO_ACCESS_LOCKFLAG)
                        {
                            doc.Load(attachInfoFiles);
                        }
                        // Each element named "annoucne" describes one announcement: its "filename"
                        // attribute and a semicolon list in "attachment". Both attributes must be
                        // present, because a missing one makes the lookup return null and the
                        // .Value access throw.
                        XmlNodeList nodeList = doc.GetElementsByTagName("annoucne");

                        foreach (XmlNode node in nodeList)
                        {
                            XmlElement elementAnnouce = node as XmlElement;
                            string filename = elementAnnouce.Attributes["filename"].Value;//公告标签的文件路径属性
                            string fileTemp = dirItem + "\\" + filename;
                            string attachment = elementAnnouce.Attributes["attachment"].Value.Trim();//附件

                            // An element without a file name contributes only its attachments,
                            // with an empty owner name.
                            if (string.IsNullOrEmpty(filename))
                            {
                                //filename=null只有attachment
                                getAttachFileInfoList(filename, attachment, dirItem, ref _fileInfo);
                            }
                            else if (File.Exists(fileTemp))
                            {
                                // An announcement file already in the map is not replaced, but its
                                // attachments are still processed below.
                                if (!_fileInfo.ContainsKey(fileTemp))
                                {
                                    _fileInfo[fileTemp] = getISCPFileInfoByPath(fileTemp);
                                    // AttachFiles holds the attachment names expanded to full
                                    // paths: "x.doc" in day folder D becomes "D\x.doc".
                                    _fileInfo[fileTemp].AttachFiles = fullPathAttachment(dirItem, attachment);
                                    _fileInfo[fileTemp].FileType = ANNOUNCE_FILE_TYPE.ANNOUNCE_FILE_TYPE_NORMAL;
                                }
                                // Named attachments are added only through this call, which runs
                                // only when the announcement file exists. If it is missing, they
                                // are skipped here and also left out by
                                // getNoAnnounceAttachmentList, since the XML names them.
                                getAttachFileInfoList(filename, attachment, dirItem, ref _fileInfo);
                            }
                        }
                        // Files in the folder that the XML does not name are added last, as
                        // attachments with an empty owner, so they never override described
                        // entries.
                        string attachNotDefFile = getNoAnnounceAttachmentList(dirItem, nodeList);
                        getAttachFileInfoList("", attachNotDefFile, dirItem, ref _fileInfo);
                    }
                }
            }
        }
        /// <summary>
        /// 1在数组中查找目标字符串2.不分大小写
        /// </summary>
        /// <param name="_source">字符串数组</param>
        /// <param name="_target">目标字符串</param>
        /// <param name="_ignoreCase">忽略大小写</param>
        /// <returns>存在=true，不存在=false</returns>
        private bool findString(List<string> _source,string _target, bool _ignoreCase)
        {
            // A linear scan comparing whole strings, case-insensitively when _ignoreCase is true;
            // an empty list gives false.
            foreach (string str in _source)
            {
                if (string.Compare(str, _target, _ignoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 寻找没有在配置文件中的附件
        /// </summary>
        /// <param name="_dirItem">dcom中公告目录</param>
        /// <param name="_nodeList">xml文件解析的节点</param>
        /// <returns>没有在xml文件中定义的文件列表，文件名用";"分开</returns>
        private string getNoAnnounceAttachmentList(string _dirItem, XmlNodeList _nodeList)
        {
            // Collects every announcement and attachment name from the XML, then returns the
            // folder's remaining files as a semicolon list, never including .mid files or
            // AttachInfo.dat. A folder with A.txt, B.mid, C.pdf and AttachInfo.dat, whose XML
            // names only A.txt, gives "C.pdf".
            List<string> announceFileList = new List<string>();
            foreach (XmlNode node in _nodeList)
            {
                XmlElement elementAnnouce = node as XmlElement;
                string filename = elementAnnouce.Attributes["filename"].Value;//公告标签的文件路径属性
                string attachment = elementAnnouce.Attributes["attachment"].Value.Trim();//附件
                // Attachment names are split without trimming, so spaces around a separator
                // prevent a match in findString.
                announceFileList.AddRange(attachment.Split(";".ToCharArray()));
                announceFileList.Add(filename);
            }
            string retVal = "";
            foreach (string fileItem in Directory.GetFiles(_dirItem))
            {
                string fileName = Path.GetFileName(fileItem);
                string ext = Path.GetExtension(fileItem);
                if (string.Compare(ext, ".mid", true) != 0 && 
                    !findString(announceFileList, fileName, true)
                    && string.Compare(fileName,"AttachInfo.dat",true)!=0)
                {
                    retVal = retVal + fileName + ";";
                }
            }
            return retVal.Trim(new char[] { ';' });
        }

        /// <summary>
        /// 取终端上传的文件列表
        /// </summary>
        /// <param name="_dirs">dcom文件目录</param>
        /// <param name="_userNameDir">终端用户目录</param>
        /// <param name="_fileInfo">文件信息列表</param>
        private void getISTUploadFileList(string[] _dirs, string _userNameDir, ref Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            foreach (string dirItem in _dirs)
            {
                string fullDir = dirItem + "\\" + _userNameDir;
                if (Directory.Exists(fullDir))
                {
                    foreach (string fileItem in Directory.GetFiles(fullDir))
                    {
                        //判读是否存在temp文件被终端误传
                        string[] splitTemp = Path.GetFileName(fileItem).Split(new char[] { '.' });
                        // Files whose last dot-separated part is exactly "temp" are skipped:
                        // "rep.doc.temp" is left out, but "rep.TEMP" is listed because the
                        // comparison is case-sensitive. A name with no dot is its own last part.
                        if (!_fileInfo.ContainsKey(fileItem)&&splitTemp[splitTemp.Length - 1] != "temp")
                        {//排除.temp后缀文件，此类文件只是D-COM避免同名文件传输，或者终端传输的临时文件
                            _fileInfo[fileItem] = getISCPFileInfoByPath(fileItem);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 取终端文件列表
        /// </summary>
        /// <param name="_dirs">dcom文件目录</param>
        /// <param name="_fileInfo">文件信息列表</param>
        private void getOtherFileList(string[] _dirs, ref Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            // Lists every file in each existing day directory, with the same case-sensitive "temp"
            // filter, keeping the first entry for a path.
            foreach (string dirItem in _dirs)
            {
                if (Directory.Exists(dirItem))
                {
                    foreach (string fileItem in Directory.GetFiles(dirItem))
                    {
                        //判读是否存在temp文件被终端误传
                        string[] splitTemp = Path.GetFileName(fileItem).Split(new char[] { '.' });
                        if (!_fileInfo.ContainsKey(fileItem) 
                            && splitTemp[splitTemp.Length - 1] != "temp")
                        {//排除.temp后缀文件，此类文件只是D-COM避免同名文件传输，或者终端传输的临时文件
                            _fileInfo[fileItem] = getISCPFileInfoByPath(fileItem);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 1.在指定类型和目标时间的目录中寻找文件：文件路径、文件长度、文件修改日期
        /// </summary>
        /// <param name="_fileShortName">文件简称(主要用于与DAFT兼容)</param>
        /// <param name="_fileType">文件类型(总文件下一级的目录名)</param>
        /// <param name="_targetTime">目标时间(总文件下二级的目录名)</param>
        /// <param name="_fileInfo">文件状态表:文件名、文件修改日期、文件长度</param>
        /// <returns>存注错误类型</returns>
        public RSERV_ERR_TYPE GetFileInfo(string _fileShortName, DCOM_FILE_TYPE _fileType, DateTime _targetTime, out ISCPFileInfo _fileInfo)
        {
            // Scans just the target day, with begin and end both _targetTime and the update-file
            // filter off, then looks for the key baseDir\date\_fileShortName, compared without
            // case.
            _fileInfo = null;
            string istName = getISTClientCallerLoginName();
            RSERV_ERR_TYPE retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":在DCOM上的指定组文件夹中获取文件信息列表时失败，原因:"
                    + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }

            Dictionary<string, ISCPFileInfo> fileMap = new Dictionary<string, ISCPFileInfo>();
            scanFileList(_fileType, istName, _targetTime, _targetTime, false, out fileMap);
            
            // The code is preset to FILE_NOT_FIND and cleared only by a match, so an empty scan
            // also reports not found.
            retVal = RSERV_ERR_TYPE.RSERV_ERR_FILE_NOT_FIND;
            string dateFormat = ConfigInfoXML.GetInstance().DateTimeFormatShortDate;
            // The expected key is built the same way generateFilePathsByDate builds day
            // directories, so it matches files found directly in a day folder.
            string fileToFind = getFileBaseDir(_fileType) + "\\" + _targetTime.ToString(dateFormat) + "\\" + _fileShortName;
            foreach (KeyValuePair<string, ISCPFileInfo> pair in fileMap)
            {
                if (string.Compare(pair.Key, fileToFind, true) == 0)
                {
                    _fileInfo = pair.Value;
                    retVal = RSERV_ERR_TYPE.RSERV_ERR_NONE;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// 扫描DCOM某个文件
        /// </summary>
        /// <param name="_fileType">文件类型:用于确定文件的查找路径</param>
        /// <param name="_userName">用户:用于确定IST文件的目录</param>
        /// <param name="_begin">开始日期</param>
        /// <param name="_end">结束日期</param>
        /// <param name="_onlyISTUpdateFile">是否是更新文件</param>
        /// <param name="_fileInfo">输出:文件状态表:文件名、文件修改日期、文件长度,文件类型</param>
        private void scanFileList(DCOM_FILE_TYPE _fileType, string _userName,DateTime _begin, DateTime _end,bool _onlyISTUpdateFile,out Dictionary<string,ISCPFileInfo> _fileInfo)
        {
            // The map is always created, so callers get an empty map rather than null when nothing
            // is found.
            _fileInfo = new Dictionary<string, ISCPFileInfo>();
            
            string[] sources = generateFilePathsByDate(_fileType,_begin,_end);
            if (sources == null)
            {
                return;
            }

            // Each file type has its own lister: announcements read AttachInfo.dat, update files
            // use the name filter, uploads look in the caller's subfolder, and the rest list plain
            // files.
            if (DCOM_FILE_TYPE.DCOM_FILE_ANNOUNCE == _fileType)
            {//公告文件:附件可能是隐含属性
                getAnnounceFileList(sources, ref _fileInfo);
            }
            else if (DCOM_FILE_TYPE.DCOM_FILE_ISTUPDATE == _fileType)
            {//升级文件
                getUpdateFileList(sources, _onlyISTUpdateFile, ref _fileInfo);
            }
            else if (DCOM_FILE_TYPE.DCOM_FILE_ISTUPLOAD == _fileType)
            {//终端上传文件
                getISTUploadFileList(sources, _userName, ref _fileInfo);
            }
            else
            {//其他类型文件，没有附件属性
                getOtherFileList(sources, ref _fileInfo);   
            }
        }

        /// <summary>
        /// 在DCOM本地缓存中读取指定类型的文件列图
        /// 第二个参数是为了和升级接口相统一
        /// </summary>
        /// <param name="_date">日期</param>
        /// <param name="_fileInfo">文件清单</param>
        /// <returns>缓存中是否存在该文件</returns>
        public RSERV_ERR_TYPE GetBizFileList(DateTime _date, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            // The map is created first so every early return still hands back an empty map. After
            // the rights and DCOM-mode checks, the list comes from the controller and the result
            // is RSERV_ERR_NONE whatever it found.
            _fileInfo = new Dictionary<string, ISCPFileInfo>();

            string istName = getISTClientCallerLoginName();
            RSERV_ERR_TYPE retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":从DCOM获取业务文件的指定日期的历史文件列表失败，原因:"
                    + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }

            if (COMMSTATUS.COMMSTATUS_DCOM != GlobalBuffer.GetInstance().CommStatus)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_ROPEN_NOTLOGIN_ISCP;
            }

            // The controller's own return value is discarded.
            ctlInterface.GetBizFileList(_date, out _fileInfo);
            return RSERV_ERR_TYPE.RSERV_ERR_NONE;
        }

        /// <summary>
        /// 在DCOM本地缓存中获取文件列表:文件名、文件长度、文件修改日期
        /// </summary>
        /// <param name="_fileType">文件类型</param>
        /// <param name="_begin">开始日期</param>
        /// <param name="_end">结束日期</param>
        /// <param name="_fileInfo">文件清单</param>
        public void GetFileList(DCOM_FILE_TYPE _fileType, DateTime _begin, DateTime _end, out Dictionary<string, ISCPFileInfo> _fileInfo)
        {
            // There is no return code, so a failed rights check shows only as an empty map. The
            // scan runs with the update-file filter on, so update listings contain only the three
            // accepted name patterns.
            _fileInfo = new Dictionary<string, ISCPFileInfo>();
            string istName = getISTClientCallerLoginName();
            RSERV_ERR_TYPE retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":在DCOM上的指定组文件夹中获取文件信息列表时失败，原因:"
                    + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return;
            }

            scanFileList(_fileType, istName, _begin, _end,true, out _fileInfo);
            
            return;
        }

        private ISCPFileInfo getISCPFileInfoByPath(string _filePath)
        {
            // FileName is the path as given, while length and last write time are read when this
            // runs. A file deleted between listing and this call makes the Length read throw
            // FileNotFoundException.
            FileInfo fi = new FileInfo(_filePath);

            ISCPFileInfo fileInfo = new ISCPFileInfo
            {
                FileName = _filePath,
                FileLength = fi.Length,
                LastWriteTime=fi.LastWriteTime
            };
            return fileInfo;
        }
        #endregion

        /// <summary>
        /// 快照所有当前文件任务状态的信息
        /// </summary>
        /// <param name="_fileStatusInfos">文件任务信息状态</param>
        /// <returns>错误类型</returns>
        public RSERV_ERR_TYPE SnapshotFileStatusInfo(out Dictionary<int, ISCPFileInfo> _fileStatusInfos)
        {
            // On a failed rights check the out map is empty rather than null; otherwise both the
            // map and the code come from the controller.
            string istName = getISTClientCallerLoginName();

            RSERV_ERR_TYPE retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":从DCOM给当前所有文件任务状态获取一个快照失败，原因:"
                    + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                _fileStatusInfos = new Dictionary<int, ISCPFileInfo>();
                return retVal;
            }

            return ctlInterface.SnapshotFileStatusInfo(out _fileStatusInfos);
        }

        /// <summary>
        /// 下载文件(代理统一下载，及下载所有)
        /// </summary>
        /// <param name="_fileID">文件ID</param>
        /// <returns>错误类型</returns>
        public RSERV_ERR_TYPE DownloadManualDnldTypeFile( int _fileID)
        {
            // Checks rights and DCOM mode first, then lets the controller start the download. On
            // success the task is looked up by id only to log its client file name.
            string istName = getISTClientCallerLoginName();
            RSERV_ERR_TYPE retVal = GlobalBuffer.GetInstance().CheckISTUserRight(istName, "", "");
            if (retVal != RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                logger.PublishMsg(LogLevel.Debug, "终端用户" + istName + ":在DCOM上下载指定的文件失败，原因:"
                    + EtyServerReturnVal.ConvertReturnValToChineseText(retVal));
                return retVal;
            }

            if (COMMSTATUS.COMMSTATUS_DCOM != GlobalBuffer.GetInstance().CommStatus)
            {
                return RSERV_ERR_TYPE.RSERV_ERR_ROPEN_NOTLOGIN_ISCP;
            }

            retVal= ctlInterface.DownloadManualDnldTypeFile(_fileID);
            if (retVal == RSERV_ERR_TYPE.RSERV_ERR_NONE)
            {
                ClientFileTask cft = FileTaskManager.GetInstance().GetFileTaskByFileId(_fileID);
                logger.PublishMsg(LogLevel.Error, "终端用户" + istName + ":在DCOM上开始下载" + cft.CFTInfo.ClientFileFullName+"文件") ;
            }
            else
            {
                logger.PublishMsg(LogLevel.Warn, true,
                    "终端用户" + istName + ":在DCOM上开始下载指定的文件(fileID:" + _fileID + "),结果:" + retVal);
            }
            return retVal;
        }

        #endregion


        /// <summary>
        /// 提供给TRM用于读取ISC的更新文件的版本号，为了不改动ISCP可以将读取静态类的值，也改成用动态的读取
        /// </summary>
        /// <returns></returns>
        public long GetIstVersion()
        {
            // Reads the update version from configuration on each call.
            return ConfigInfoXML.GetInstance().UpdatedISTVer;
        }
    }
}
