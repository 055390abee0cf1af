/*
 * Runs a background loop that, while a login is required and the status is CONNECTED, makes sure
 * the file directory exists on every pass. When FileInitStatus is also true, it asks
 * FileTaskManager.SendFileData to send upload data, passing the event and RunningPosition by
 * reference so it can report its own steps. SendMarketTimeReqToISCP builds a server time query
 * packet and sends it through WanMCommProxy. StartupThread and StopThread manage the single static
 * thread in the same way as the receive thread.
 */
using System;
using System.Threading;

using MISAREN.Log;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.DCOM.Entity;
using MISAREN.DCOM.Common;
using MISAREN.DCOM.FileTranTask;
using MISAREN.DCOM.WanM;
using MISAREN.DCOM.DBFile;
using MISAREN.DCOM.Entity.WanM;
using MISAREN.DCOM.Configuration;

namespace MISAREN.DCOM.MACL
{
    public class SendFileDataThread
    {
        private static CTLInterface ctlInterface = IscpLogin.GetInstance().CtlInterface;
        private static ILog logger = FileTaskManager.GetInstance().Logger;
        /// <summary>
        /// Null until StartupThread runs. StopThread clears it again so the thread can be
        /// restarted.
        /// </summary>
        private static Thread sendThread = null;
        private static int brokenCount = 0;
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

        #region 发送文件数据
        /// <summary>
        /// Thread.Sleep(0) only yields the rest of the time slice, so passes run back to back with
        /// no fixed delay.
        /// </summary>
        private static void doSendThread()
        {
            while (GlobalBuffer.GetInstance().HasRequireLogin && COMMSTATUS.CONNECTED == GlobalBuffer.GetInstance().CommStatus)
            {

                sendProc_Elapsed();

                Thread.Sleep(0);
            }
        }

        /// <summary>
        /// 文件服务目录
        /// </summary>
        private static void checkFileDir()
        {
            FileTaskManager.GetInstance().CreateFileDir();
        }

        /// <summary>
        /// Returns true for local hours 3 and 4, that is, 03:00 through 04:59. For example, 04:59
        /// gives true and 05:00 gives false.
        /// </summary>
        private static bool isBreakConnectedTime()
        {
            DateTime nowTime = DateTime.Now;
            if (nowTime.Hour >= 3 && nowTime.Hour <= 4)
            {
                return true;
            }

            return false;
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
            if (RealPublicMessageEvent != null)
            {
                RealPublicMessageEvent(_level, _msg);
            }
        }
        /// <summary>
        /// 发送文件数据循环
        /// </summary>
        private static void sendProc_Elapsed()
        {
            RunningPosition = "1.sendProc_Elapsed,begin...";
            if (ConfigInfoXML.GetInstance().RealDebugInfo)
            {
                realPublicMessage(LogLevel.DEBUG, RunningPosition);
            }
            try
            {
                // Runs on every pass, before the status check, so the directory is in place before
                // any send.
                checkFileDir();
                // FileInitStatus is set by RecvMsgThread when a successful file init response
                // (201) arrives.
                if (GlobalBuffer.GetInstance().CommStatus == COMMSTATUS.CONNECTED && GlobalBuffer.GetInstance().FileInitStatus)
                {
                    RunningPosition = "2.向ISCP主站发送上传文件数据";
                    if (ConfigInfoXML.GetInstance().RealDebugInfo)
                    {
                        realPublicMessage(LogLevel.DEBUG, RunningPosition);
                    }
                    // RunningPosition is passed by ref so SendFileData can overwrite the step text
                    // while it works.
                    FileTaskManager.GetInstance().SendFileData(RealPublicMessageEvent,ref RunningPosition);
                }
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "发送文件数据工作线程执行函数失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
            }
            RunningPosition = "3.sendProc_Elapsed,end.";
            if (ConfigInfoXML.GetInstance().RealDebugInfo)
            {
                realPublicMessage(LogLevel.DEBUG, RunningPosition);
            }
        }
        #endregion

        /// <summary>
        /// 向ISCP主站发送获取主站服务器时间请求。
        /// </summary>
        /// <returns>成功返回True,否则返回False</returns>
        public static bool SendMarketTimeReqToISCP()
        {
            // Returns false when SendMsg reports failure or when building or sending throws; both
            // cases are logged.
            bool isSendSuc = true;
            try
            {
                misaren.WanM.DotNetWanM.Message sendMessage = WanMProtocolEngine.SerializeWanMPacket<PktQueryServerTime>(WanMProtocolEngine.CreatePktQueryServerTime());
                if (!WanMCommProxy.GetInstance().SendMsg(sendMessage))
                {
                    logger.PublishMsg(LogLevel.ERROR, true, "向主站发送获取ISCP主站服务器时间请求时,向WanM中间件发送消息数据时失败");
                    isSendSuc = false;
                }
            }
            catch (Exception er)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "向主站发送获取ISCP主站服务器时间请求时失败，原因:" + er.Message + "，位置:" + er.StackTrace + "(" + er.GetType().ToString() + "类型异常)");
                isSendSuc = false;
            }
            return isSendSuc;
        }

        #region 外部供外面调用方法
        /// <summary>
        /// Starts a thread only when a login is required and none is held. Always returns 0.
        /// </summary>
        public static int StartupThread()
        {
            if (GlobalBuffer.GetInstance().HasRequireLogin && sendThread == null)
            {
                sendThread = new Thread(doSendThread);
                sendThread.Start();
                logger.PublishMsg(LogLevel.DEBUG, "Startup SendFileDataThread");
            }
            return 0;
        }

        /// <summary>
        /// Waits, polling every 100 ms, until the loop ends on its own, then clears the reference.
        /// Always returns 0.
        /// </summary>
        public static int StopThread()
        {
            if (sendThread != null)
            {
                logger.PublishMsg(LogLevel.DEBUG, "Stop SendFileDataThread,ThreadState:" + sendThread.ThreadState);
                while (sendThread.IsAlive)
                {
                    Thread.Sleep(100);
                }
                sendThread = null;
                logger.PublishMsg(LogLevel.DEBUG, "停止发送线程成功");
            }

            return 0;
        }
         
        #endregion 
    }
}
