/*
 * Holds one pname/pvalue pair and the market service time text last stored;
 * MarketServiceTimeCfg.Equals matches a text against it ordinally and case-sensitively, with two
 * nulls counting as equal.
 */
namespace MISAREN.DCOM.Configuration
{
    /// <summary>
    /// ISCP主站下发的一项系统配置（名称/值）
    /// </summary>
    public class SysConf
    {
        public string pname;
        public string pvalue;
    }

    /// <summary>
    /// 主站下发的市场服务时间安排（market.service.time）
    /// </summary>
    public static class MarketServiceTimeCfg
    {
        public static string MarketServiceTimeCfgStr { get; set; }

        public static bool Equals(string _marketServiceTime)
        {
            return string.Equals(MarketServiceTimeCfgStr, _marketServiceTime);
        }
    }
}
