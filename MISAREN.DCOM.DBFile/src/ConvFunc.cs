/*
 * Converts byte arrays to and from strings with the system default encoding, and DateTime values
 * to and from fourteen-digit yyyyMMddHHmmss strings. SetLocalTime parses the same layout into a
 * SYSTEMTIME and hands it to the kernel32 call. The methods share no state.
 */
using System.Text;
using System;
using System.Runtime.InteropServices;

namespace MISAREN.DCOM.DBFile
{
    public class ConvFunc
    {
        /// <summary>
        /// Field order follows the Win32 SYSTEMTIME layout, since the struct is passed by reference
        /// to the native call.
        /// </summary>
        public struct SYSTEMTIME  
        {  
            public ushort wYear;  
            public ushort wMonth;  
            public ushort wDayOfWeek;  
            public ushort wDay;  
            public ushort wHour;  
            public ushort wMinute;  
            public ushort wSecond;  
            public ushort wMilliseconds;  
        }        
        [DllImport("kernel32.dll")]  
        static extern bool SetLocalTime(ref SYSTEMTIME lpSystemTime);

        /// <summary>
        /// 把一个数字字节数组强制转换为一个去掉了\0的字符串
        /// </summary>
        public static string GetString(byte[] val)
        {
            if (val == null) return null;
            // Overwrites zero bytes with spaces in the caller's own array, so Trim strips the
            // padding; for example, {65,66,0,0} becomes "AB".
            for (int i=0; i<val.Length; i++)
               if (val[i]== 0) val[i] = 32;
            return Encoding.Default.GetString(val).Trim();
        }

        public static byte[] GetBytes(string s)
        {
            return Encoding.Default.GetBytes(s);
        }

        public static DateTime FromStringToDateTime(string s)
        {
            // Needs at least fourteen characters; shorter input makes Substring throw, and
            // non-digits make Convert throw.
            return new DateTime(Convert.ToInt32(s.Substring(0,4)), Convert.ToInt32(s.Substring(4,2)), Convert.ToInt32(s.Substring(6,2)), Convert.ToInt32(s.Substring(8,2)), Convert.ToInt32(s.Substring(10,2)), Convert.ToInt32(s.Substring(12,2)));
        }

        public static string FromDateTimeToString(DateTime dt)
        {
            return dt.ToString("yyyyMMddHHmmss");
        }

        public static bool SetLocalTime(string strtime)
        {
            bool ret = true;
            // wDayOfWeek and wMilliseconds are left at zero.
            SYSTEMTIME systime = new SYSTEMTIME();  
            systime.wYear = Convert.ToUInt16(strtime.Substring(0, 4));  
            systime.wMonth = Convert.ToUInt16(strtime.Substring(4, 2));  
            systime.wDay = Convert.ToUInt16(strtime.Substring(6, 2));  
            systime.wHour = Convert.ToUInt16(strtime.Substring(8, 2));  
            systime.wMinute = Convert.ToUInt16(strtime.Substring(10, 2));  
            systime.wSecond = Convert.ToUInt16(strtime.Substring(12, 2));  
            // Returns the result of the native call.
            ret = SetLocalTime(ref systime);  
            return ret;
        }
    }
}
