/*
 * Bridge from the worker side to the UI. Each public method raises the event of the same purpose
 * and does nothing when no subscriber is attached. The UI layer subscribes to these events, and
 * lower layers call the methods to report messages, file progress, task-list changes, link state
 * and init errors. handle only records a coarse progress string in status and ignores its code and
 * para arguments.
 */
using System;
using MISAREN.DCOM.ControlerInterface;
using MISAREN.Log;

/// <summary>
/// UI层的数据提供者
/// </summary>
namespace MISAREN.DCOM.FileTranTask
{
    public  class UIInterface : IWorkerEvt
    {
        /// <summary>
        /// UI显示的信息
        /// </summary>
        public string status;
        public delegate void OnRebootDCOMSelfHandler();
        public delegate void NewMessageHandler(LogLevel level, String message);
        public delegate void FileOkHandler(int FileId);
        public delegate void OnFileDataHandler(int FileId);
        public delegate void OnSystemUpdateHandler(String main, String update);
        public delegate void OnServiceTimeUpdateHandler();
        public delegate void OnLinkOKHandler();
        public delegate void OnFileTaskChangedHandler();
        public delegate void OnAddedOneFileTaskHandler(ClientFileTask ClientFileTaskAdded);
        public delegate void OnRomovedOneFileTaskHandler(ClientFileTask ClientFileTaskRemoved);
        public delegate void FetchFileTaskOkHandler(DateTime date, ClientFileTask[] files);
        public delegate void ChangeCommunicationStateIconDgt(Boolean _state);
        public delegate void ChangeCommunicationButtonStatusDgt(Boolean _loginButton, Boolean _logoutButton);
        public delegate void OnInitErrorHandler(string errorReason);

        /// <summary>
        /// 更改底层通讯状态
        /// </summary>
        /// <param name="_state"></param>
        public void ChangeCommunicationStateIcon(Boolean _state)
        {
            // The null test means calls made before the UI has subscribed are silently dropped
            // instead of throwing.
            if (null != ChangeCommunicationStateIconEvent)
            {
                ChangeCommunicationStateIconEvent(_state);
            }
        }
        /// <summary>
        /// 更改底层通讯状态按钮状态
        /// </summary>
        /// <param name="_loginButton"></param>
        /// <param name="_logoutButton"></param>
        public void ChangeCommunicationButtonStatus(Boolean _loginButton, Boolean _logoutButton)
        {
            if (null != ChangeCommunicationButtonStatusEvent)
            {
                ChangeCommunicationButtonStatusEvent(_loginButton, _logoutButton);
            }
        }

        public event OnRebootDCOMSelfHandler OnRebootDCOMSelfEvent;// 服务器端，让线路端重新启动事件。
        /// <summary>
        /// Outside this class a C# event can only be subscribed to, so each event here is raised
        /// only through a wrapper method of this class.
        /// </summary>
        public event NewMessageHandler NewMessageEvent;
        public event FileOkHandler FileOkEvent;
        public event OnFileDataHandler OnFileDataEvent;
        public event OnSystemUpdateHandler OnSystemUpdateEvent;
        public event OnServiceTimeUpdateHandler OnServiceTimeUpdateEvent;
        public event OnLinkOKHandler OnLinkOKEvent;
        public event OnFileTaskChangedHandler OnFileTaskChangedEvent;
        public event OnAddedOneFileTaskHandler OnAddedOneFileTaskEvent;
        public event OnRomovedOneFileTaskHandler OnRomovedOneFileTaskEvent;
        public event FetchFileTaskOkHandler FetchFileTaskOkEvent;
        public event ChangeCommunicationStateIconDgt ChangeCommunicationStateIconEvent;
        public event ChangeCommunicationButtonStatusDgt ChangeCommunicationButtonStatusEvent;
        public event OnInitErrorHandler OnInitErrorEvent;

        public UIInterface()
        {
            status = "0";
        }
        public void handle(String FuncName, Int32 code, String para)
        {
            // Maps FuncName to a status string. For example, null gives "-1", "Progress" gives "1
            // Progress", "Result" gives "2 Result", and any other name gives "3 others".
            switch (FuncName)
            {
                case null: status = "-1"; break;
                case "Progress": status = "1 Progress"; break;
                case "Result": status = "2 Result"; break;
                default: status = "3 others"; break;
            }
        }

        public void RebootDCOMSelf()
        {
            if (null != OnRebootDCOMSelfEvent )
                OnRebootDCOMSelfEvent();
        }

        public void NewMessage(LogLevel level, String message)
        {
            // Level and message are passed through unchanged; no filtering by level happens here.
            if (null != NewMessageEvent)
                NewMessageEvent(level, message);
        }

        public void FileOK(int FileId)
        {
            if (null != FileOkEvent)
                FileOkEvent(FileId);
        }

        /// <summary>
        /// Takes Int32 while the handler takes int; both are the same type, so the id passes
        /// straight through.
        /// </summary>
        public void OnFileData(Int32 FileId)
        {
            if (OnFileDataEvent != null) OnFileDataEvent(FileId);
        }

        /// <summary>
        /// Both strings go to subscribers as given, in the same main-then-update order.
        /// </summary>
        public void OnSystemUpdate(String main, String update)
        {
            if (OnSystemUpdateEvent != null) OnSystemUpdateEvent(main, update);
        }
        public void OnServiceTimeUpdate()
        {
            if (OnServiceTimeUpdateEvent != null) OnServiceTimeUpdateEvent();
        }
        public void OnLinkOK()
        {
            if (OnLinkOKEvent != null) OnLinkOKEvent();
        }
        public void OnFileTaskChanged()
        {
            if (OnFileTaskChangedEvent != null) OnFileTaskChangedEvent();
        }
        /// <summary>
        /// Subscribers receive the same ClientFileTask reference the caller passed, not a copy.
        /// </summary>
        public void OnAddedOneFileTask(ClientFileTask ClientFileTaskAdded)
        {
            if (OnAddedOneFileTaskEvent != null) OnAddedOneFileTaskEvent(ClientFileTaskAdded);
        }
        public void OnRemovedOneFileTask(ClientFileTask ClientFileTaskRomoved)
        {
            // The method name is spelled "Removed" but the event it raises is
            // OnRomovedOneFileTaskEvent, and subscribers must use that spelling.
            if (OnRomovedOneFileTaskEvent != null) OnRomovedOneFileTaskEvent(ClientFileTaskRomoved);
        }


        public void OnInitError(String errorReason)
        {
            // Same drop-if-unsubscribed rule as the other wrappers, so an init error raised before
            // the UI attaches is not reported.
            if (null != OnInitErrorEvent)
            {
                OnInitErrorEvent(errorReason);
            }
        }
    }
}
