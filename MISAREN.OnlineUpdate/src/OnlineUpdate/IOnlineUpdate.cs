using System;

namespace MISAREN.OnlineUpdate
{
    /// <summary>
    /// 获取到可更新的程序后的后续处理
    /// </summary>
    /// <param name="_fileName">要更新的目标应用程序</param>
    /// <param name="_forceUpdate">是否需要强制更新</param>
    public delegate int AvailableVersionDgt(string _fileName, bool _forceUpdate);

    /// <summary>
    /// 在线更新组件的统一接口
    /// </summary>
    public interface IOnlineUpdate
    {
        /// <summary>
        /// 获取到可更新的程序后的后续处理
        /// </summary>
        event AvailableVersionDgt AvailableVersionEvent;

        /// <summary>
        /// 初始化接口
        /// </summary>
        /// <returns>返回0，成功；失败返回错误证号,错误代码在OnlineUpdate.cs文件中定义</returns>
        int Init();

        /// <summary>
        /// 去初始化接口
        /// </summary>
        /// <returns>返回0，成功；失败返回错误证号,错误代码在OnlineUpdate.cs文件中定义</returns>
        int UnInit();

        /// <summary>
        /// 获取有效的版本信息
        /// </summary>
        /// <param name="_fileName">OnlineUpdate服务器的下载文件名</param>
        /// <param name="_forceUpdate">本次版本更新是否为强制升级</param>
        /// <returns>返回0，成功；失败返回错误证号,错误代码在OnlineUpdate.cs文件中定义</returns>
        int GetAvailableVersion(out string _fileName, out bool _forceUpdate);

        /// <summary>
        /// 获取下载到本地待升级的程序包
        /// </summary>
        /// <returns>获取下载到本地待升级的程序包的程序路径</returns>
        String GetTargetUpdateFilePatternName();

        /// <summary>
        /// 获取在线升级组件自身更新包名称
        /// </summary>
        String GetOnlineUpdateFilePatternName();

        /// <summary>
        /// 执行升级
        /// </summary>
        /// <returns>返回0，成功；失败返回错误证号,错误代码在OnlineUpdate.cs文件中定义</returns>
        int ExecuteUpdate(bool _forceUpdate);

        /// <summary>
        /// 执行加载升级包中的配置文件config.xml的读取
        /// </summary>
        /// <returns>返回0，成功；失败返回错误证号,错误代码在OnlineUpdate.cs文件中定义</returns>
        int ExecuteReadCfg();

        /// <summary>
        /// 获取目标应用程序的当前版本信息的接口
        /// </summary>
        string GetCurrentVersion();

        /// <summary>
        /// 获取目标应用程序的已下载的更新文件中的版本信息的接口
        /// </summary>
        string GetLastVersion();

        /// <summary>
        /// 获取目标应用程序的已下载的更新文件中的版本的更新说明信息的接口
        /// </summary>
        string GetTargetVersionExplanation();
    }
}
