/*
 * Declares delegate signatures that group callback shapes for remote-link events, file-transfer
 * task list changes and service time updates; the file only defines these types and holds no logic
 * that creates or invokes them.
 */
using System;
using System.Windows.Forms;
using System.Timers;
using System.Security.Cryptography;
using Microsoft.Win32;
using Microsoft.VisualBasic.Devices;

using MISAREN.ISF;

namespace MISAREN.DCOM
{
    #region DCOM_REMOTING相关声明
    public delegate void handleOnSystemUpdateDelegate(string main, string update);

    public delegate void handleOnInitErrorDelegate(string errorReason);

    public delegate void handleOnFileDataDelegate(int FileId);

    public delegate void handleFileOkDelegate(int FileId);

    /// <summary>
    /// Carries a date together with an array of ClientFileTask entries in a single call.
    /// </summary>
    public delegate void handleFetchFileTaskOkDelegate(DateTime date, MISAREN.DCOM.FileTranTask.ClientFileTask[] files);

    /// <summary>
    /// Pairs a MISAREN.Log.LogLevel with the message text.
    /// </summary>
    public delegate void handleNewMessageDelegate(MISAREN.Log.LogLevel level, string message);

    public delegate void handleOnLinkOKDelegate();

    #endregion

    #region 文件传输相关声明
    /// <summary>
    /// Takes the single ClientFileTask instance that was added.
    /// </summary>
    public delegate void AddOneFileTaskToTreeListDelegate(MISAREN.DCOM.FileTranTask.ClientFileTask ClientFileTaskAdded);

    public delegate void RomovedOneFileTaskFromTreeListDelegate(MISAREN.DCOM.FileTranTask.ClientFileTask ClientFileTaskRemoved);

    public delegate void handleOnFileTaskChangedDelegate();
    #endregion

    #region 系统运行相关声明
    public delegate void handleOnServiceTimeUpdateDelegate();
    #endregion
}
