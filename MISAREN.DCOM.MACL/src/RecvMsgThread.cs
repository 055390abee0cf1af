/*
 * Runs a background loop that polls the WanM proxy's buffered message queue every 50 ms for as
 * long as a login is required and the communication status is CONNECTED, then dispatches each
 * packet by its WanMPackType. Each handler deserializes its packet through WanMProtocolEngine and
 * hands the result to FileTaskManager, ManageInstTran, TempBuffer, GlobalBuffer, XMLStreamServer
 * or IscpLogin. Most handlers log and swallow their own exceptions, and several call
 * IscpLogin.DoLogOff on a failure response or an exception. RunningPosition holds the current step
 * as text, and when RealDebugInfo is set each step is also raised through RealPublicMessageEvent.
 * StartupThread and StopThread create, and then wait out, the single static thread held in
 * recvThread.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using MISAREN.Log;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.Configuration;
using MISAREN.DCOM.XMLStreamUI;

namespace MISAREN.DCOM.MACL
{
    public class RecvMsgThread
    {
        private static CTLInterface ctlInterface = IscpLogin.GetInstance().CtlInterface;

        /// <summary>
        /// Shares the FileTaskManager logger, so receive errors go to the same log as file task
        /// messages.
        /// </summary>
        private static ILog logger = FileTaskManager.GetInstance().Logger;
        /// <summary>
        /// Stays null until StartupThread creates the thread, and StopThread sets it back to null
        /// so a later StartupThread can create a new one.
        /// </summary>
        private static Thread recvThread = null;
        private static int brokenCount = 0;
        /// <summary>
        /// Public so callers can see the last step reached; the numbered prefixes "1." to "5." mark
        /// progress through recvProc_Elapsed.
        /// </summary>
        public static string RunningPosition = "";
        /// <summary>
        /// Returns fixed placeholder text while no thread exists, otherwise the name of the
        /// thread's current ThreadState value.
        /// </summary>
        public static string GetThreadState()
        {
            string state = "";
            if (recvThread == null)
            {
                state = "线程未生成";
            }
            else
            {
                state = recvThread.ThreadState.ToString();
            }
            return state;
        }

        /// <summary>
        /// The condition is checked only between passes, so once a login is no longer required or
        /// the status leaves CONNECTED, the thread ends after its current pass. The 50 ms sleep
        /// keeps an empty queue from spinning the CPU.
        /// </summary>
        private static void doRecvThread()
        {
            while (GlobalBuffer.GetInstance().HasRequireLogin && COMMSTATUS.CONNECTED == GlobalBuffer.GetInstance().CommStatus)
            {
                recvProc_Elapsed();

                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// 实时公共信息事件
        /// </summary>
        public static event RealPublicMessageDgt RealPublicMessageEvent;
        /// <summary>
        /// 实时公共信息
        /// </summary>
        /// <param name="_level"></param>
        /// <param name="_msg"></param>
        private static void realPublicMessage(LogLevel _level, string _msg)
        {
            // Raising the event with no subscribers would throw a NullReferenceException, so the
            // call is skipped when it is null.
            if (RealPublicMessageEvent != null)
            {
                RealPublicMessageEvent(_level, _msg);
            }
        }

        /// <summary>
        /// One pass takes the buffered queue, handles packets until it is empty or the connection
        /// drops, and records its progress in RunningPosition before and after.
        /// </summary>
        private static void recvProc_Elapsed()
        {
            RunningPosition = "1.recvProc_Elapsed,begin...";
            if (ConfigInfoXML.GetInstance().RealDebugInfo)
            {
                realPublicMessage(LogLevel.DEBUG, RunningPosition);
            }
            try
            {
                //获取消息队列的消息
                Queue<misaren.WanM.DotNetWanM.Message> msgQueue = WanMCommProxy.GetInstance().GetMsgQueueOfBuffer();;
                // If GetMsgQueueOfBuffer returned null, reading Count would throw here, and the
                // catch below would end this pass.
                RunningPosition = "2.GetMsgQueueOfBuffer获取到" + msgQueue.Count.ToString();
                if (ConfigInfoXML.GetInstance().RealDebugInfo)
                {
                    realPublicMessage(LogLevel.DEBUG, RunningPosition);
                }
                // The status is checked again before each packet, so draining stops as soon as the
                // status leaves CONNECTED. Packets still in msgQueue at that point are not handled
                // in this pass.
                while (msgQueue.Count > 0 && COMMSTATUS.CONNECTED == GlobalBuffer.GetInstance().CommStatus)
                {

                    //取出队首封包
                    misaren.WanM.DotNetWanM.Message curPkt = msgQueue.Dequeue();
                    WanMPackType pktType = WanMProtocolEngine.GetWanMPacketType(curPkt);

                    RunningPosition = "3.收到一个" + pktType.ToString() + "类型的来自ISCP主站消息包";
                    if (ConfigInfoXML.GetInstance().RealDebugInfo)
                    {
                        realPublicMessage(LogLevel.DEBUG, RunningPosition);
                    }
                    // A packet type with no case here is dequeued and then dropped without any log
                    // entry.
                    switch (pktType)
                    {
                        case WanMPackType.AckTnovrInfo: //指令初始化响应 101
                            recvInstInitResponse(curPkt);
                            break;
                        case WanMPackType.SXInstData: //上行指令数据 106
                            recvXXInstData(curPkt);
                            break;
                        case WanMPackType.ErrInst: //指令类型错误 110
                            recvInstErrorOrder(curPkt);
                            break;
                        case WanMPackType.SXCfmInfo:  //上行记录收到确认DB帧 105
                            recvSXConfirmData(curPkt);
                            break;
                        case WanMPackType.SXBadOrder: //上行错误委托 103
                            recvSXRecordErrorInfo(curPkt);
                            break;
                        case WanMPackType.AckFileInit: //文件初始化响应 201
                            recvFileInitResponse(curPkt);
                            break;
                        case WanMPackType.FileTaskData: //文件任务信息 202
                            recvFileTaskData(curPkt);
                            break;
                        case WanMPackType.AckReqHisFileHistory://历史文件任务查询响应 215
                            recvFileHistoricTaskResponse(curPkt);
                            break;
                        case WanMPackType.AckReqHisFile: //下载历史文件响应 211
                            recvReqHisFileResponse(curPkt);
                            break;
                        case WanMPackType.AckReqCfgFile: //下载配置文件响应 218
                            recvReqCfgFileResponse(curPkt);
                            break;
                        case WanMPackType.FileData: //上传文件任务数据 207
                            recvFileData(curPkt);
                            break;
                        case WanMPackType.AckFileTaskBegin://开始传送文件响应 205
                            recvBeginFileTaskResponse(curPkt);
                            break;
                        case WanMPackType.AckFileTaskStop: //停止传送文件 206
                            recvEndingFileTaskResponse(curPkt);
                            break;
                        case WanMPackType.AckReqUploadFile: //申请建立上传文件任务响应 213
                            recvUploadFileTaskResponse(curPkt);
                            break;
                        case WanMPackType.AckUploadFileFinish: //上传文件完成响应 216
                            recvFileUploadFinishResponse(curPkt);
                            break;
                        case WanMPackType.QueryServerTime://获取主站服务器时间 21
                            recvQueryServerTimeData(curPkt);
                            break;
                        case WanMPackType.DownloadMsg://公文下发标识 5
                            recvLinkDownloadMsg(curPkt);
                            break;
                        case WanMPackType.AckSession://会话标识响应 108
                            recvLinkSessionResponse(curPkt);
                            break;
                    }
                }
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收数据线程执行函数失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                RunningPosition = "4.接收数据线程执行函数失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)";
                if (ConfigInfoXML.GetInstance().RealDebugInfo)
                {
                    realPublicMessage(LogLevel.DEBUG, RunningPosition);
                }
            }
            // Runs after an exception too, because the catch above does not rethrow.
            RunningPosition = "5.recvProc_Elapsed,end.";
            if (ConfigInfoXML.GetInstance().RealDebugInfo)
            {
                realPublicMessage(LogLevel.DEBUG, RunningPosition);
            }
        }

        #region 接收WanM消息处理

        //上传文件完成响应 216
        private static void recvFileUploadFinishResponse(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {
                PktAckUploadFileFinish pktAckUploadFileFinish = WanMProtocolEngine.DeserializePktAckUploadFileFinish(_wanMsg);
                FileTaskManager.GetInstance().HandleFileUpldFinishResp(pktAckUploadFileFinish);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收来自ISCP主站的上传文件完成响应失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //公文下发标识
        private static void recvLinkDownloadMsg(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {
                PktDownloadMsg pktDownloadMsg = WanMProtocolEngine.DeserializePktDownloadMsg(_wanMsg);
                if (0 == pktDownloadMsg.CommandType)
                {
                    logger.PublishMsg(LogLevel.INFO, true, "来自ISCP主站消息：" + pktDownloadMsg.Msg);
                }
                else if (1 == pktDownloadMsg.CommandType)
                {
                    logger.PublishMsg(LogLevel.INFO, true, "收到来自ISCP主站重连命令，来自ISCP主站消息：" + pktDownloadMsg.Msg);
                    IscpLogin.GetInstance().DoLogOff(); 
                }
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收来自主站的下发消息失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //下载历史文件响应 211
        private static void recvReqHisFileResponse(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {
                PktAckReqHisFile pktAckReqHisFile = WanMProtocolEngine.DeserializePktAckReqHisFile(_wanMsg);
                TempBuffer.GetInstance().UpdateARHFList(pktAckReqHisFile,true);
                if (0 == pktAckReqHisFile.RetCode)
                {
                    logger.PublishMsg(LogLevel.DEBUG, true, "收到下载历史文件响应，请求下载历史文件成功(FileID:" + pktAckReqHisFile.FileID.ToString() + ")");
                }
                else
                {
                    logger.PublishMsg(LogLevel.DEBUG, true, "收到下载历史文件响应，请求下载历史文件失败(FileID:" + pktAckReqHisFile.FileID.ToString() + ")，原因:" + WSMsgList.GetMsg(pktAckReqHisFile.RetCode));
                }

            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "收到下载历史文件响应，接收下载历史文件响应时失败，原因:" + er.Message + ",位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //下载配置文件响应 218
        private static void recvReqCfgFileResponse(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {
                PktAckReqCfgFile pktAckReqCfgFile = WanMProtocolEngine.DeserializePktAckReqCfgFile(_wanMsg);
                TempBuffer.GetInstance().UpdateARConfigList(pktAckReqCfgFile, true);
                if (0 == pktAckReqCfgFile.RetCode)
                {
                    logger.PublishMsg(LogLevel.DEBUG, true, "收到下载配置文件响应，请求下载配置文件成功(QueryID:" + pktAckReqCfgFile.QueryID.ToString()+ ")");
                                 
                                   
                }
                else
                {
                    string errormsg = "";
                    errormsg = WSMsgList.GetMsg(pktAckReqCfgFile.RetCode);
                    // Compares the translated text, not the code, so the extra "upload first" hint
                    // appears only while WSMsgList returns exactly this string.
                    if (errormsg == "主站文件不存在！")
                    {
                        logger.PublishMsg(LogLevel.DEBUG, true, "收到下载配置文件响应，请求下载配置文件失败(QueryID:" + pktAckReqCfgFile.QueryID.ToString() + ")，原因:" + errormsg+ "请先上传配置文件再点击下载！");

                    }
                    else
                    {
                        logger.PublishMsg(LogLevel.DEBUG, true, "收到下载配置文件响应，请求下载配置文件失败(QueryID:" + pktAckReqCfgFile.QueryID.ToString() + ")，原因:" + errormsg);
                    }
                }

            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "收到下载配置文件响应，接收下载配置文件响应时失败，原因:" + er.Message + ",位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //会话标识响应
        private static void recvLinkSessionResponse(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {
                PktAckSession pktAckSession = WanMProtocolEngine.DeserializePktAckSession(_wanMsg);
                if (0 == String.Compare("_istsys1", pktAckSession.SessionName))
                {
                    if (pktAckSession.RetCode == 0)
                    {
                        GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(true);
                        logger.PublishMsg(LogLevel.DEBUG, "向前端主站注册系统默认会话标识:_istsystemxmlstreamuser001请求成功");
                    }
                    else
                    {
                        GlobalBuffer.GetInstance().ChangeSysDefXMLUserLoginStatus(false);
                        logger.PublishMsg(LogLevel.ERROR, true, "向前端主站注册系统默认会话标识:_istsystemxmlstreamuser001请求失败，响应返回结果：" + pktAckSession.RetCode);
                    }
                }
                else
                {                   
                    XMLStreamServer.GetInstance().SaveXXXMLMsgs2User(pktAckSession);
                }
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收注册会话标识响应时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //历史文件任务查询响应 215
        private static void recvFileHistoricTaskResponse(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {
                PktAckFileTaskHistoryQuery pktAckFileTaskHistoryQuery = WanMProtocolEngine.DeserializePktAckFileTaskHistoryQuery(_wanMsg);
                TempBuffer.GetInstance().UpdateAFTHQList(pktAckFileTaskHistoryQuery,true);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收历史文件任务查询响应时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //文件初始化响应 201
        private static void recvFileInitResponse(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {
                PktAckFileInit pktAckFileInit = WanMProtocolEngine.DeserializePktAckFileInit(_wanMsg);
                if (0 == pktAckFileInit.RetCode)
                {
                    GlobalBuffer.GetInstance().FileInitStatus = true;
                    logger.PublishMsg(LogLevel.DEBUG, true, "初始化ISCP主站文件模块数据成功");
                }
                else
                {
                    GlobalBuffer.GetInstance().FileInitStatus = false;
                    logger.PublishMsg(LogLevel.ERROR, true, "初始化ISCP主站文件模块数据失败，原因:" + WSMsgList.GetMsg(pktAckFileInit.RetCode));
                    IscpLogin.GetInstance().DoLogOff();
                }
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收文件初始化响应时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //指令初始化响应 101
        private static void recvInstInitResponse(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {             
                PktAckTnovrInfo pktAckTnovrInfo = WanMProtocolEngine.DeserializePktAckTnovrInfo(_wanMsg);
                if (0 == pktAckTnovrInfo.RetCode)
                {
                    if (0 == String.Compare(pktAckTnovrInfo.InstName, "FJY1", true))
                    {
                        GlobalBuffer.GetInstance().FJYInitStatus = true;
                    }
                    else if (pktAckTnovrInfo.InstName == "IST")
                    {
                        GlobalBuffer.GetInstance().ISTInitStatus = true;
                    }
                    else if (pktAckTnovrInfo.InstName == "SSKH")
                    {
                        GlobalBuffer.GetInstance().SSKHInitStatus = true;
                    }
                    logger.PublishMsg(LogLevel.DEBUG, true, "初始化ISCP主站" + pktAckTnovrInfo.InstName 
                        + "指令模块数据成功");
                }
                else
                {
                    if (0 == String.Compare(pktAckTnovrInfo.InstName, "FJY1", true))
                    {
                        GlobalBuffer.GetInstance().FJYInitStatus = false;
                    }
                    else if (pktAckTnovrInfo.InstName == "IST")
                    {
                        GlobalBuffer.GetInstance().ISTInitStatus = false;
                    }
                    else if (pktAckTnovrInfo.InstName == "SSKH")
                    {
                        GlobalBuffer.GetInstance().SSKHInitStatus = false;
                    }
                    logger.PublishMsg(LogLevel.ERROR, true, "初始化ISCP主站" + pktAckTnovrInfo.InstName
                        + "指令模块数据失败，原因:" + WSMsgList.GetMsg(pktAckTnovrInfo.RetCode));
                    IscpLogin.GetInstance().DoLogOff();
                }
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收指令初始化响应时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //上行错误委托 103
        private static void recvSXRecordErrorInfo(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            try
            {
                PktBadOrder pktBad = WanMProtocolEngine.DeserializePktBadOrder(_wanMsg);

                ManageInstTran.GetInstance().HandleSXRecordErrorInfo(pktBad);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收上行错误委托信息包时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //获取主站服务器时间 21
        private static void recvQueryServerTimeData(misaren.WanM.DotNetWanM.Message _wanMsg)
        {
            IscpLogin.GetInstance().ResponseQueryServerTimeReq(_wanMsg);
        }     

        //申请建立上传文件任务响应 213
        private static void recvUploadFileTaskResponse(misaren.WanM.DotNetWanM.Message _dataMsg)
        {
            try
            {
                PktAckReqUploadFile pktAckReqUploadFile = WanMProtocolEngine.DeserializePktAckReqUploadFile(_dataMsg);
                FileTaskManager.GetInstance().ResponseUploadFileReq(pktAckReqUploadFile);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "读取申请建立上传文件任务响应时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //停止传送文件 206
        private static void recvEndingFileTaskResponse(misaren.WanM.DotNetWanM.Message _dataMsg)
        {
            try
            {
                PktAckFileTaskStop pktAckFileTaskStop = WanMProtocolEngine.DeserializePktAckFileTaskStop(_dataMsg);
                FileTaskManager.GetInstance().HandleEndingFileTaskTxResponse(pktAckFileTaskStop);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收停止传送文件数据响应时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //开始传送文件响应 205
        private static void recvBeginFileTaskResponse(misaren.WanM.DotNetWanM.Message _dataMsg)
        {
            try
            {
                PktAckFileTaskBegin pktAckFileTaskBegin = WanMProtocolEngine.DeserializePktAckFileTaskBegin(_dataMsg);
                FileTaskManager.GetInstance().HandleBeginTransFileResponse(pktAckFileTaskBegin);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收开始传送文件响应数据时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //上行记录收到确认DB帧 105
        private static void recvSXConfirmData(misaren.WanM.DotNetWanM.Message _dataMsg)
        {
            try
            {  
                PktOrderCfmInfo confirmPkt = WanMProtocolEngine.DeserializePktOrderCfmInfo(_dataMsg);
                logger.PublishMsg(LogLevel.DEBUG, confirmPkt.GroupName + "分组" + confirmPkt.InstName + "指令确认笔数:" + confirmPkt.OrderCfmAccount);
                ManageInstTran.GetInstance().ConfirmSXDBFFile(confirmPkt);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收上行记录确认信息时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //文件数据 207
        private static void recvFileData(misaren.WanM.DotNetWanM.Message _dataMsg)
        {
            try
            {
                PktFileData pktFile = WanMProtocolEngine.DeserializePktFileData(_dataMsg);
                
                // FileID is cast to int for the lookup, and StartPos is cast to long below.
                ClientFileTask curTask = FileTaskManager.GetInstance().GetFileTaskByFileId((int)pktFile.FileID);
                if (curTask != null)
                {
                    if (FileTaskStatus.STARTED == curTask.CFTInfo.Status || FileTaskStatus.FINISHED == curTask.CFTInfo.Status)
                    {
                        FileTaskManager.GetInstance().SaveDownloadFileData(curTask, (long)pktFile.StartPos, pktFile.Data);
                    }
                    else
                    {
                        logger.PublishMsg(LogLevel.DEBUG, curTask.CFTInfo.FileName + "文件(FileID:" + pktFile.FileID + ")已经停止传输，跳过接收该文件数据,Offset:" + pktFile.StartPos + ",length:" + pktFile.Data.Length);
                    }
                }

            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收文件数据时失败，D-COM通信网关断开重连，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                IscpLogin.GetInstance().DoLogOff();
                return;
            }
        }


        //文件任务数据 202
        private static void recvFileTaskData(misaren.WanM.DotNetWanM.Message _dataMsg)
        {
            try
            {
                PktFileTask pktFile = WanMProtocolEngine.DeserializePktFileTask(_dataMsg);

                FileTaskManager.GetInstance().AddFileTask(pktFile.FileTaskList);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收文件任务数据时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                return;
            }
        }

        //指令类型错误 110
        private static void recvInstErrorOrder(misaren.WanM.DotNetWanM.Message _dataMsg)
        {
            try
            {
                PktErrInst pktError = WanMProtocolEngine.DeserializePktErrInst(_dataMsg);
                ManageInstTran.GetInstance().HandleInstErrorOder(pktError);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收指令类型错误数据包时失败，D-COM通信网关断开重连，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                IscpLogin.GetInstance().DoLogOff();
                return;
            }
        }

        //下行指令数据 106
        private static void recvXXInstData(misaren.WanM.DotNetWanM.Message _dataMsg)
        {
            try
            {
                PktTnover pktTnover = WanMProtocolEngine.DeserializePktTnover(_dataMsg);
                ManageInstTran.GetInstance().SaveXXInstData(pktTnover);
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "接收下行指令数据时失败，D-COM通信网关断开重连，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                IscpLogin.GetInstance().DoLogOff();
                return;
            }
        }

        #endregion 

        #region 外部供外面调用方法

        /// <summary>
        /// Creates a thread only when a login is required and none is held, so repeated calls while
        /// recvThread is set start nothing new. Always returns 0.
        /// </summary>
        public static int StartupThread()
        {
            if (GlobalBuffer.GetInstance().HasRequireLogin && recvThread == null)
            {
                recvThread = new Thread(doRecvThread);
                recvThread.Start();
                logger.PublishMsg(LogLevel.DEBUG, "Startup RecvMsgThread");
            }
            return 0;
        }

        /// <summary>
        /// Does not signal the thread. It polls IsAlive every 100 ms until doRecvThread's own loop
        /// condition fails (login not required or not CONNECTED), then clears the reference. Always
        /// returns 0.
        /// </summary>
        public static int StopThread()
        {
            if (recvThread != null)
            {
                logger.PublishMsg(LogLevel.DEBUG, "Stop RecvMsgThread,ThreadState:" + recvThread.ThreadState);
                while (recvThread.IsAlive)
                {
                    Thread.Sleep(100);
                }
                recvThread = null;
                logger.PublishMsg(LogLevel.DEBUG, "停止接收线程成功");
            }
            return 0;
        }
        #endregion
    }
}
