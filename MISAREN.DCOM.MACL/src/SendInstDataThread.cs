/*
 * Runs one static worker thread that repeats a pass every 50 ms while login is wanted and the link
 * is CONNECTED. Each pass starts file transfers and auto-upload tasks once the file module has
 * answered, then uploads unsent instruction records. DBF instruction stores go up in batches and
 * the system XML uplink file goes up message by message; in both, SentRecNum advances only after
 * SendMsg succeeds, so a failed send is retried on the next pass. IscpLogin rewinds those counters
 * to the confirmed ones at each login. RunningPosition records the step reached, for the debug
 * messages and for diagnosis.
 */
using System;
using System.Collections;
using System.Threading;

using MISAREN.Log;
using MISAREN.ISF;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.InstTran;
using MISAREN.DCOM.Configuration;

namespace MISAREN.DCOM.MACL
{
    /// <summary>
    /// 发送指令线程：开始传输文件任务、扫描自动上传目录、向ISCP主站发送未发送的上行指令
    /// </summary>
    public class SendInstDataThread
    {
        private static ILog logger = FileTaskManager.GetInstance().Logger;
        private static Thread sendThread = null;
        /// <summary>
        /// Set at each step of a pass and passed by reference to FileTaskManager, which can move it
        /// further.
        /// </summary>
        public static string RunningPosition = "";
        public static string GetThreadState()
        {
            string state = "";
            if (sendThread == null)
            {
                state = "线程未生成";
            }
            else
            {
                state = sendThread.ThreadState.ToString();
            }
            return state;
        }

        /// <summary>
        /// 实时公共信息事件
        /// </summary>
        public static event RealPublicMessageDgt RealPublicMessageEvent;
        /// <summary>
        /// 实时公共信息
        /// </summary>
        private static void realPublicMessage(LogLevel _level, string _msg)
        {
            if (RealPublicMessageEvent != null)
            {
                RealPublicMessageEvent(_level, _msg);
            }
        }

        #region 发送指令
        private static void doSendThread()
        {
            // The loop ends once login is no longer wanted or the link leaves CONNECTED;
            // StopThread relies on this to finish the thread.
            while (GlobalBuffer.GetInstance().HasRequireLogin && COMMSTATUS.CONNECTED == GlobalBuffer.GetInstance().CommStatus)
            {
                sendProc_Elapsed();

                // The 50 ms pause sets the pass rate.
                Thread.Sleep(50);
            }
        }

        private static void sendProc_Elapsed()
        {
            RunningPosition = "1.sendProc_Elapsed,begin...";
            if (ConfigInfoXML.GetInstance().RealDebugInfo)
            {
                realPublicMessage(LogLevel.DEBUG, RunningPosition);
            }
            // An exception is logged and the loop continues, so one failing pass does not end the
            // thread.
            try
            {
                // File transfers start and auto-uploads are requested only once the file module
                // of the central server has answered.
                if (GlobalBuffer.GetInstance().FileInitStatus)
                {
                    FileTaskManager.GetInstance().SendBeginTranFileDataReq(RealPublicMessageEvent, ref RunningPosition);
                    FileTaskManager.GetInstance().HandleCreateUploadFileTaskReq(RealPublicMessageEvent, ref RunningPosition);
                }
                RunningPosition = "4.向ISCP主站发送上行指令";
                if (ConfigInfoXML.GetInstance().RealDebugInfo)
                {
                    realPublicMessage(LogLevel.DEBUG, RunningPosition);
                }
                sendDBFInst();
                sendSysDefXMLInst();
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "发送指令工作线程执行函数失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
            }
            RunningPosition = "5.sendProc_Elapsed,end.";
            if (ConfigInfoXML.GetInstance().RealDebugInfo)
            {
                realPublicMessage(LogLevel.DEBUG, RunningPosition);
            }
        }

        private static bool isInstInit(string _instName)
        {
            switch (_instName)
            {
                // The default branch covers every other name, including "SSKH".
                case "IST":
                    return GlobalBuffer.GetInstance().ISTInitStatus;
                case "FJY1":
                    return GlobalBuffer.GetInstance().FJYInitStatus;
                default:
                    return GlobalBuffer.GetInstance().SSKHInitStatus;
            }
        }

        private static bool hasOrderRoom()
        {
            // Tested before each store and each XML message, so uploading stops when the
            // order-priority send buffer has no free space.
            return WanMCommProxy.GetInstance().GetWanMBufferAval((int)WanMMessagePriority.WANM_PRIORITY_ORD_SUPP) > 0;
        }

        /// <summary>
        /// Up to INST_PER_UPLOAD unsent records of each DBF store whose instruction kind the central
        /// server has initialised go up as one PktOrder.
        /// </summary>
        private static void sendDBFInst()
        {
            foreach (EtyInstStore store in ManageInstTran.GetInstance().InstStores)
            {
                if (!isInstInit(store.InstName) || !hasOrderRoom())
                {
                    continue;
                }
                // Reads from SentRecNum onward; with INST_PER_UPLOAD 20 and SentRecNum 100, up to
                // 20 records starting at 100 are taken, and sending 7 of them moves SentRecNum to
                // 107.
                Record[] recs = store.SXDBF.GetRecord(store.SXDBF.SentRecNum, ConfigInfoXML.GetInstance().INST_PER_UPLOAD);
                if (recs == null || recs.Length == 0)
                {
                    continue;
                }
                PktOrder pkt = WanMProtocolEngine.CreatePktOrder(store.SXDBF, new ArrayList(recs), store.InstName, store.GroupName);
                if (WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(pkt)))
                {
                    // Advances only when the send succeeds, so the same records are read again on
                    // the next pass.
                    store.SXDBF.SentRecNum += recs.Length;
                    logger.PublishMsg(LogLevel.DEBUG, "向ISCP主站发送" + store.GroupName + "分组" + store.InstName + "指令" + recs.Length + "笔，已发送" + store.SXDBF.SentRecNum + "笔");
                }
            }
        }

        /// <summary>
        /// Once the system XML user's session is accepted, up to XML_PER_UPLOAD unsent messages of
        /// the XML uplink file go up, one PktOrder each, under its session ID.
        /// </summary>
        private static void sendSysDefXMLInst()
        {
            ISFFile xmlSX = ManageInstTran.GetInstance().XMLSXISF_File;
            if (!GlobalBuffer.GetInstance().SystemDefXMLUserLogin || xmlSX == null)
            {
                return;
            }
            // Stops at XML_PER_UPLOAD messages, at the end of the file or when the buffer is full;
            // with XML_PER_UPLOAD 5, SentRecNum 8 and RecNum 10, only messages 8 and 9 are sent.
            for (int i = 0; i < ConfigInfoXML.GetInstance().XML_PER_UPLOAD && (ulong)xmlSX.SentRecNum < xmlSX.RecNum && hasOrderRoom(); i++)
            {
                ISFMessage msg;
                int ret = xmlSX.GetMsg((ulong)xmlSX.SentRecNum, out msg);
                // A read error ends the pass without advancing, so the same message is read again
                // on the next pass.
                if (ret != 0)
                {
                    logger.PublishMsg(LogLevel.ERROR, true, "发送系统默认用户的XML上行指令时失败，读取第" + xmlSX.SentRecNum + "条记录返回码：" + ret);
                    return;
                }
                PktOrder pkt = WanMProtocolEngine.CreatePktOrder(msg.Buffer, null, ManageInstTran.SYSDEF_XML_SESSIONID);
                if (!WanMCommProxy.GetInstance().SendMsg(WanMProtocolEngine.SerializeWanMPacket(pkt)))
                {
                    return;
                }
                xmlSX.SentRecNum++;
            }
        }
        #endregion

        #region 外部供外面调用方法
        /// <summary>
        /// Unlike the other two threads, a loop that has ended (the link dropped) is replaced
        /// without StopThread, which the link-close handler does not call for this thread.
        /// </summary>
        public static int StartupThread()
        {
            // Does nothing when login is not wanted or a loop is still alive; otherwise it creates
            // a fresh thread.
            if (GlobalBuffer.GetInstance().HasRequireLogin && (sendThread == null || !sendThread.IsAlive))
            {
                sendThread = new Thread(doSendThread);
                sendThread.Start();
                logger.PublishMsg(LogLevel.DEBUG, "Startup SendInstDataThread");
            }
            return 0;
        }

        public static int StopThread()
        {
            // Reads the field once so the wait uses one thread object. The thread is not
            // signalled; it ends through its own loop condition.
            Thread thread = sendThread;
            if (thread != null)
            {
                logger.PublishMsg(LogLevel.DEBUG, "Stop SendInstDataThread,ThreadState:" + thread.ThreadState);
                while (thread.IsAlive)
                {
                    Thread.Sleep(100);
                }
                // Clearing the field lets the next StartupThread create a new thread.
                sendThread = null;
                logger.PublishMsg(LogLevel.DEBUG, "停止发送指令线程成功");
            }
            return 0;
        }
        #endregion
    }
}
