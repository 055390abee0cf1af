using System;
using System.Collections.Generic;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 指令分组：分组名、指令库目录、说明、DBF库名、是否检查指令、流水号首位标识符
    /// </summary>
    [Serializable]
    public class EtyInstGroupInfo
    {
        public string GroupName;
        public string GroupPath;
        public string Description;
        public string DBF;
        public bool IsCheckInst;
        public LS_VALUE_TYPE LSPrefix;
    }

    /// <summary>
    /// 流水号首位标识符 (the one character that starts an instruction serial number). 0..9 are the
    /// digits; the configuration stores 10 (ConfigInfoXML.IST_COUNT_DEFAULT) for "a random digit";
    /// TYPE_DCOM + 0..51 (11..62) are the letters A..Z, a..z, among them TYPE_XML, the letter X of
    /// the system group; TYPE_LARGE_FE stands for "a random letter".
    /// </summary>
    [Serializable]
    public enum LS_VALUE_TYPE
    {
        TYPE_ERGODIC_START = 0,
        TYPE_ERGODIC_END = 9,
        TYPE_DCOM = 11,
        TYPE_XML = TYPE_DCOM + 23,
        TYPE_LARGE_FE = 63
    }

    /// <summary>
    /// 流水号首位标识符与界面显示文字的转换
    /// </summary>
    public static class EtyLSNumPrefix
    {
        private const int LS_RANDOM_ERGODIC = 10;
        private const string LS_LETTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        private const string LS_RANDOM_ERGODIC_TEXT = "0-9";
        private const string LS_LARGE_FE_TEXT = "A-z";

        public static string ConvertLSValueToString(LS_VALUE_TYPE _value)
        {
            int value = (int)_value;
            if (_value >= LS_VALUE_TYPE.TYPE_ERGODIC_START && _value <= LS_VALUE_TYPE.TYPE_ERGODIC_END)
            {
                return value.ToString();
            }
            if (LS_RANDOM_ERGODIC == value)
            {
                return LS_RANDOM_ERGODIC_TEXT;
            }
            if (value >= (int)LS_VALUE_TYPE.TYPE_DCOM && value < (int)LS_VALUE_TYPE.TYPE_DCOM + LS_LETTERS.Length)
            {
                return LS_LETTERS[value - (int)LS_VALUE_TYPE.TYPE_DCOM].ToString();
            }
            return LS_LARGE_FE_TEXT;
        }

        /// <summary>
        /// A text that is none of the above gives TYPE_XML, the system group's prefix.
        /// </summary>
        public static LS_VALUE_TYPE ConvertStringToLSValue(string _text)
        {
            foreach (LS_VALUE_TYPE value in allValues())
            {
                if (ConvertLSValueToString(value) == _text)
                {
                    return value;
                }
            }
            return LS_VALUE_TYPE.TYPE_XML;
        }

        /// <summary>
        /// The texts of the prefixes not yet taken by a group, in value order.
        /// </summary>
        public static List<string> GetNonSelectedLSValue(List<LS_VALUE_TYPE> _selected)
        {
            List<string> retList = new List<string>();
            foreach (LS_VALUE_TYPE value in allValues())
            {
                if (!_selected.Contains(value))
                {
                    retList.Add(ConvertLSValueToString(value));
                }
            }
            return retList;
        }

        private static IEnumerable<LS_VALUE_TYPE> allValues()
        {
            for (int i = (int)LS_VALUE_TYPE.TYPE_ERGODIC_START; i <= (int)LS_VALUE_TYPE.TYPE_LARGE_FE; i++)
            {
                yield return (LS_VALUE_TYPE)i;
            }
        }
    }
}
