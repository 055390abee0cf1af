/*
 * Starts the gateway in a fixed order. It shows the splash screen, gets the shared ctlDCOM
 * controller and loads its configuration, and copies the main or standby role from the XML
 * configuration into the global buffer. It then applies any downloaded user configuration, builds
 * the main window around the controller and runs it.
 */
using System;
using System.Windows.Forms;

namespace MISAREN.DCOM
{
    static class Program
    {
        /// <summary>
        /// 启动次序：启动画面，控制器与配置，主备角色，主窗口，初始化，运行
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // D-COM.Config 按相对路径打开
            Environment.CurrentDirectory = Application.StartupPath;

            frmSplashScreen.ShowSplashScreen();
            MISAREN.DCOM.Business.ctlDCOM ctl = MISAREN.DCOM.Business.ctlDCOM.GetInstance();
            ctl.LoadConfig();
            MISAREN.DCOM.Common.GlobalBuffer.GetInstance().IsDCOMMainPC = MISAREN.DCOM.Configuration.ConfigInfoXML.GetInstance().IsDCOMMainPC;
            // 下载配置后重启：先应用下载的USERCONFIG.ZIP，再加载终端配置
            MISAREN.DCOM.ISTUserManagement.ISTUserCfg.UpdateConfigFile();

            frmDCOM form = new frmDCOM(ctl);
            // If InitialDCOMForm returns a nonzero value or InitOK is false, the process ends with
            // exit code 1 before the message loop starts. The splash screen is closed first so it
            // does not stay on screen.
            if (0 != form.InitialDCOMForm() || !form.InitOK)
            {
                frmSplashScreen.CloseForm();
                Environment.Exit(1);
            }
            Application.Run(form);
            // 同步线程、登录线程为前台线程，退出时不等待
            Environment.Exit(0);
        }
    }
}
