/*
 * Applies the server's configuration list to the shared ConfigInfoXML settings and saves them, and
 * fills in default file-type entries. UpdateConfigInfo first turns the SysConf list into a
 * name-to-value table. It then reads the version, rate, connection-count, market-time and URL
 * groups from that table, each in its own try block, so a group that fails is logged and the
 * groups after it still apply. A change in the market service time is stored in
 * MarketServiceTimeCfg and reported to the controller set through CtlInterface. That controller
 * must therefore be set before an update changes the time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MISAREN.Log;
using MISAREN.DCOM.Entity;

namespace MISAREN.DCOM.Configuration
{
    /// <summary>
    /// Single shared instance reached through GetInstance; the private constructor blocks
    /// construction from outside.
    /// </summary>
    public class ManagConfig
    {
        private ManagConfig()
        {
        }

        /// <summary>
        /// 得到单键实例
        /// </summary>
        /// <returns></returns>
        public static ManagConfig GetInstance()
        {
            // Created on the first call; every later call returns that same object.
            if (instance == null)
            {
                instance = new ManagConfig();
            }            

            return instance;
        }

        /// <summary>
        /// Returns 0 in every case. The controller is told only when MarketServiceTimeCfg.Equals
        /// reports a different value, so sending the same time again triggers no ServiceTimeUpdate.
        /// </summary>
        private int updateMarketTime(string _marketTime)
        {
            if(false == MarketServiceTimeCfg.Equals(_marketTime))
            {
                MarketServiceTimeCfg.MarketServiceTimeCfgStr = _marketTime;
                ctlInterface.ServiceTimeUpdate();
            }

            return 0;
        }
        /// <summary>
        /// 更新服务器配置信息
        /// </summary>
        /// <param name="_sysConfig"></param>
        /// <returns></returns>
        public int UpdateConfigInfo(List<SysConf> _sysConfig)
        {
            // A missing name reads back from a Hashtable as null. Convert.ToInt32/ToInt64 turn
            // null into 0, and the string casts keep it as null.
            Hashtable confTab = new Hashtable();
            ConfigInfoXML conInfo = ConfigInfoXML.GetInstance();

            try
            {
                try
                {
                    // Hashtable.Add throws on a duplicate or null pname, which ends the loop.
                    // Entries added before that point stay in the table, and parsing carries on
                    // with them.
                    foreach (SysConf conValue in _sysConfig)
                    {
                        confTab.Add(conValue.pname, conValue.pvalue);
                    }
                }
                catch (Exception e)
                {
                    logger.PublishMsg(LogLevel.ERROR, true, "生成ISCP主站服务器配置信息映射表失败，原因:" 
                                                            + e.Message + "("
                                                            + e.GetType().ToString() + "类型异常)");
                }
 
                // These defaults are used when the parse below throws part-way. They are copied
                // into conInfo later, in the software-version block.
                string mainExeUri = "";
                string updateExeUri = "";
                long mainExeVer = 0;
                long updExeVer = 0;

                try
                {
                    // A non-numeric version throws here and skips every later assignment in this
                    // block. A missing one just becomes 0.
                    mainExeUri = (string)confTab["main.program.url"];
                    updateExeUri = (string)confTab["update.program.url"];
                    mainExeVer = System.Convert.ToInt64(confTab["main.program.version"]);
                    updExeVer = System.Convert.ToInt64(confTab["update.program.version"]);
                    conInfo.UpdatedISTVer = System.Convert.ToInt32(confTab["updated.ist.version"]);
                    if (20250306 < conInfo.UpdateExeVer)
                    {
                        logger.PublishMsg(LogLevel.INFORM, ISCPMsgFormatList.GetMsgFormat(conInfo.DspLanguage,
                                                                                          MSGTYPE.MSG_MSGWARN_PROGRAM_UPGRADE));
                    }
                    // A main version above the fixed threshold logs the upgrade notice and returns
                    // -1 at once. None of the later groups are applied and Save is never reached.
                    // A version equal to the threshold carries on normally.
                    if (20250306 < mainExeVer)
                    {
                        logger.PublishMsg(LogLevel.INFORM, ISCPMsgFormatList.GetMsgFormat(conInfo.DspLanguage,
                                                                                          MSGTYPE.MSG_MSGWARN_PROGRAM_UPGRADE));
                        return -1;
                    }
                }
                catch (Exception e)
                {
                    logger.PublishMsg(LogLevel.ERROR, true, "解析ISCP主站服务器配置中的版本信息(配置项:"
                                                            + "updated.ist.version,"
                                                            + "main.program.url,"
                                                            + "update.program.url,"
                                                            + "main.program.version,"
                                                            + "update.program.version"
                                                            + ")失败，原因:"
                                                            + e.Message + "("
                                                            + e.GetType().ToString() + "类型异常)");
                }

                //解析数据传输主体速率
                try
                {
                    // Each setting goes through Convert.ToInt32, so an absent key sets the field
                    // to 0. A non-numeric value throws and leaves that field and the rest of this
                    // block unchanged.
                    conInfo.SCAN_FILE_INTERVAL = System.Convert.ToInt32(confTab["get.file.task.interval"]);
                    conInfo.SCAN_INST_INTERVAL = System.Convert.ToInt32(confTab["get.instruction.interval"]);
                    conInfo.RECONNECT_INTERVAL = System.Convert.ToInt32(confTab["auto.connect.interval"]);
                    conInfo.INST_PER_DOWNLOAD = System.Convert.ToInt32(confTab["download.instruction.count"]);
                    conInfo.INST_PER_UPLOAD = System.Convert.ToInt32(confTab["upload.instruction.count"]);
                    conInfo.SSKH_INST_PER_UPLOAD = System.Convert.ToInt32(confTab["upload.SSKH.instruction.count"]);
                    conInfo.OPENMARKET_DEAL_FILEDATA_INTERVAL = System.Convert.ToInt32(confTab["process.file.data.interval"]);
                    conInfo.OPENMARKET_LEN_PER_UPLOAD = System.Convert.ToInt32(confTab["upload.file.data.len"]);
                    conInfo.OPENMARKET_LEN_PER_DOWNLOAD = System.Convert.ToInt32(confTab["download.file.data.len"]);
                    conInfo.CLOSEMARKET_DEAL_FILEDATA_INTERVAL = System.Convert.ToInt32(confTab["process.file.data.interval.close"]);
                    conInfo.CLOSEMARKET_LEN_PER_UPLOAD = System.Convert.ToInt32(confTab["upload.file.data.len.close"]);
                    conInfo.CLOSEMARKET_LEN_PER_DOWNLOAD = System.Convert.ToInt32(confTab["download.file.data.len.close"]);
                    // This key is optional; without it, one XML message is sent per upload.
                    if (confTab.ContainsKey("upload.xmlmessage.count"))
                    {
                        conInfo.XML_PER_UPLOAD = System.Convert.ToInt32(confTab["upload.xmlmessage.count"]);
                    }
                    else
                    {
                        conInfo.XML_PER_UPLOAD = 1;
                    }
                }
                catch (Exception e)
                {
                    logger.PublishMsg(LogLevel.ERROR, true, "解析ISCP主站服务器配置中的速率信息(配置项:"
                                                            + "upload.file.data.len.close,"
                                                            + "download.file.data.len.close,"
                                                            + "process.file.data.interval.close,"
                                                            + "download.file.data.len,"
                                                            + "upload.file.data.len,"
                                                            + "process.file.data.interval,"
                                                            + "upload.instruction.count,"
                                                            + "download.instruction.count,"
                                                            + "get.file.task.interval,"
                                                            + "get.instruction.interval,"
                                                            + "auto.connect.interval)失败，原因:"
                                                            + e.Message + "("
                                                            + e.GetType().ToString() + "类型异常)");
                }

                try
                {
                    // Kept in its own block so that a bad count cannot stop the market-time
                    // settings from being read.
                    conInfo.ISTCount = System.Convert.ToInt32(confTab["ist.count"]);
                }
                catch (Exception e)
                {
                    logger.PublishMsg(LogLevel.ERROR, true, "解析ISCP主站服务器配置中的终端连接数信息(配置项:ist.count"
                                                            + ")失败，原因:"
                                                            + e.Message + "("
                                                            + e.GetType().ToString() + "类型异常)");
                }

                //解析开闭市时间
                try
                {
                    // The value holds the open and close times separated by '#', each as HHmmss
                    // digits. For example, "093000#150000" gives 09:30:00 and 15:00:00. A missing
                    // key, a missing second part, fewer than six digits or an out-of-range hour
                    // throws, which also skips service.timeout.
                    string[] temp = confTab["process.file.markettime"].ToString().Split('#');
                    string openMarketTime = temp[0];
                    string closeMarketTime = temp[1];

                    // Year, month and day are all 1, so only the time of day carries meaning.
                    conInfo.MARKET_OPEN_TIME = new DateTime(1, 1, 1, int.Parse(openMarketTime.Substring(0, 2)),
                                                                        int.Parse(openMarketTime.Substring(2, 2)),
                                                                        int.Parse(openMarketTime.Substring(4, 2)));
                    conInfo.MARKET_CLOSE_TIME = new DateTime(1, 1, 1, int.Parse(closeMarketTime.Substring(0, 2)),
                                                                       int.Parse(closeMarketTime.Substring(2, 2)),
                                                                       int.Parse(closeMarketTime.Substring(4, 2)));

                    conInfo.SERV_TIMEOUT = System.Convert.ToInt32(confTab["service.timeout"]);
                    if (confTab.ContainsKey("xml.msg.maxlength"))
                    {
                        conInfo.XMLMsgMaxLen = Convert.ToInt32(confTab["xml.msg.maxlength"]);
                    }
                    else
                    {
                        // Used when xml.msg.maxlength is absent, as a limit of 65536.
                        conInfo.XMLMsgMaxLen = 65536;
                    }
                }
                catch (Exception e)
                {
                    logger.PublishMsg(LogLevel.ERROR, true, "解析ISCP主站服务器开闭市时间相关配置信息(配置项:process.file.markettime"
                                                            + ",service.timeout)失败，原因:"
                                                            + e.Message + "("
                                                            + e.GetType().ToString() + "类型异常)");
                }

                //解析软件版本
                try
                {
                    // The URIs and update version parsed earlier are stored only here, so this
                    // block depends on the local variables above.
                    conInfo.MainExeUri = mainExeUri;
                    conInfo.UpdateExeUri = updateExeUri;
                    conInfo.UpdateExeVer = updExeVer;
                    conInfo.HomePageUri = (string)confTab["homepage.url"];
                }
                catch (Exception e)
                {
                    logger.PublishMsg(LogLevel.ERROR, true, "解析ISCP主站服务器版本配置中的主页Web地址(配置项:homepage.url"
                                                            + ")失败，原因:"
                                                            + e.Message + "("
                                                            + e.GetType().ToString() + "类型异常)");
                }

                // The 'as' cast gives null for a missing or non-string value instead of throwing.
                updateMarketTime(confTab["market.service.time"] as string);
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "解析ISCP主站服务器配置信息失败，原因:"
                                                        + e.Message + "("
                                                        + e.GetType().ToString() + "类型异常)");
            }

            // Save also runs after logged parse errors, so any fields set before a failure are
            // kept. The method then returns 0 whatever was logged; only the early return above
            // gives -1.
            try
            {
                conInfo.Save();
            }
            catch (Exception e)
            {
                logger.PublishMsg(LogLevel.ERROR, true, "保存ISCP主站服务器配置信息失败，原因:"
                                                        + e.Message + "("
                                                        + e.GetType().ToString() + "类型异常)");
            }

            return 0;
        }

        /// <summary>
        /// 检查文件类型配置项
        /// </summary>
        public int CheckFileTypeConfigInfo(ConfigInfoXML _conInfo)
        {       
            // Adds default entries for any file types missing from the dictionary returned by
            // Get_TypeInfoConfigValue and leaves existing entries as they are. It then sets the
            // display language and auto-reconnect, saves, and returns 0.
            TypeInfo typeInfo = new TypeInfo();
            Dictionary<string, FileTypeConfig> _fconfig = _conInfo.Get_TypeInfoConfigValue();

            // Each STB entry gets its own FileTypeConfig pointing at BizFileDir. The object is
            // built even when the key already exists, and is then simply not added.
            FileTypeConfig tmpSTBDZInfo = new FileTypeConfig();
            tmpSTBDZInfo.FileDir = _conInfo.BizFileDir;
            if (_fconfig.ContainsKey("STBDZ@JSSJ3") == false)
            {
                _fconfig.Add("STBDZ@JSSJ3", tmpSTBDZInfo);
            }

            FileTypeConfig tmpSTBGFInfo = new FileTypeConfig();
            tmpSTBGFInfo.FileDir = _conInfo.BizFileDir;
            if (_fconfig.ContainsKey("STBGF@JSSJ3") == false)
            {
                _fconfig.Add("STBGF@JSSJ3", tmpSTBGFInfo);
            }

            FileTypeConfig tmpSTBTJInfo = new FileTypeConfig();
            tmpSTBTJInfo.FileDir = _conInfo.BizFileDir;
            if (_fconfig.ContainsKey("STBTJ@JSSJ3") == false)
            {
                _fconfig.Add("STBTJ@JSSJ3", tmpSTBTJInfo);
            }

            FileTypeConfig tmpSTBBPInfo = new FileTypeConfig();
            tmpSTBBPInfo.FileDir = _conInfo.BizFileDir;
            // Only STBBP also gets a ready-marker path, made by joining the directory and the .RDY
            // file name with a backslash.
            tmpSTBBPInfo.OKFilePath = tmpSTBBPInfo.FileDir + "\\STBBP.dbf.RDY";
            if (_fconfig.ContainsKey("STBBP@JSSJ3") == false)
            {
                _fconfig.Add("STBBP@JSSJ3", tmpSTBBPInfo);
            }                  

            string anInstWriteFileDir = "";          

            // Works on a separate, newly created TypeInfo. Any of these types whose directory
            // reads as the not-configured marker text has its directory cleared.
            if (typeInfo.GetFileDir("SJSDZ@JSSJ1").Equals("目前没有配置"))
            {
                typeInfo.SetFileDir("SJSDZ@JSSJ1", "");
            }

            if (typeInfo.GetFileDir("SJSGF@JSSJ1").Equals("目前没有配置"))
            {
                typeInfo.SetFileDir("SJSGF@JSSJ1", "");
            }

            if (typeInfo.GetFileDir("SJSTJ@JSSJ1").Equals("目前没有配置"))
            {
                typeInfo.SetFileDir("SJSTJ@JSSJ1", "");
            }

            // SJSZL also gets its ready-marker path, built from the same directory value as its
            // file directory.
            if (typeInfo.GetFileDir("SJSZL@BCOM").Equals("目前没有配置"))
            {
                typeInfo.SetFileDir("SJSZL@BCOM", anInstWriteFileDir);
                typeInfo.SetOkFilePath("SJSZL@BCOM", anInstWriteFileDir + "\\SJSZL.dbf.RDY");
            }
            if (typeInfo.GetFileDir("SJSZT@BCOM").Equals("目前没有配置"))
            {
                typeInfo.SetFileDir("SJSZT@BCOM", anInstWriteFileDir);
            }

            // KHTJK uses the same directory value as the SJSZL and SJSZT entries above.
            FileTypeConfig tmpKHTJKInfo = new FileTypeConfig();
            tmpKHTJKInfo.FileDir = anInstWriteFileDir;
            if (_fconfig.ContainsKey("KHTJK@SSKH") == false)
            {
                _fconfig.Add("KHTJK@SSKH", tmpKHTJKInfo);
            }

            // Both settings are overwritten on every call, whatever was stored before.
            _conInfo.DspLanguage = DSPLANGUAGE.Chinese;
            _conInfo.AutoReconnect = true;
            _conInfo.Save();
            return 0;
        }

        /// <summary>
        /// 日志对象接口
        /// </summary>
        public ILog Logger
        {
            // Read-only; the logger is created together with this instance.
            get { return logger; }
        }

        /// <summary>
        /// 控制器接口
        /// </summary>
        public MISAREN.DCOM.ControlerInterface.CTLInterface CtlInterface
        {   
            // Each assignment adds one more DisplayMsg handler to PublishMsgEvent and removes
            // none. Setting it twice therefore sends every message to both controllers, or twice
            // to the same one. A null value throws while the handler is being built, after the
            // field has already been set.
            set 
            { 
                ctlInterface = value;  
                logger.PublishMsgEvent += new PublishMsgDgt(ctlInterface.DisplayMsg);
            }
        }

        /// <summary>
        /// Holds the one instance that GetInstance hands out.
        /// </summary>
        private static ManagConfig instance = null;
        /// <summary>
        /// 控制器接口
        /// </summary>
        private MISAREN.DCOM.ControlerInterface.CTLInterface ctlInterface = null;
        /// <summary>
        /// 日志对象接口
        /// </summary>
        private ILog logger = objectFactory.GetInstance().CreateLoggerObject();
    }
}
