/*
 * Small shared helpers: day counting, list and array copying and conversion, binary and JSON
 * (de)serialization, character-class checks on strings, and reshaping of an instrument-group
 * dictionary. Every method is static and stateless. Each works only on its arguments, so they can
 * be called in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Json;
using System.Text;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 通用辅助方法
    /// </summary>
    public static class HelpTool
    {
        /// <summary>
        /// 从_begin到_end（含两端）的天数，同一天为1
        /// </summary>
        public static int GetDaysBetweenBeginAndEnd(DateTime _begin, DateTime _end)
        {
            // Only the date parts are compared, so times of day are ignored. For example, begin on
            // the 1st at 23:00 and end on the 3rd at 01:00 gives 2 + 1 = 3. If end is one day
            // before begin, the result is -1 + 1 = 0.
            return (_end.Date - _begin.Date).Days + 1;
        }

        /// <summary>
        /// 复制列表本身，元素仍是原来的对象（调用方修改元素状态要作用到原任务上）
        /// </summary>
        public static ArrayList DeepCloneArrayList(ArrayList _source)
        {
            return new ArrayList(_source);
        }

        /// <summary>
        /// Each element is cast straight to T, so the first element of another type throws
        /// InvalidCastException and no partial list is returned. An empty ArrayList gives an empty
        /// list.
        /// </summary>
        public static List<T> ConvertArrayListToList<T>(ArrayList _source)
        {
            List<T> retList = new List<T>();
            foreach (object item in _source)
            {
                retList.Add((T)item);
            }
            return retList;
        }

        /// <summary>
        /// Writes into the existing elements of _target rather than allocating. Array.Copy throws
        /// if either index plus _length runs past its array's bounds.
        /// </summary>
        public static void CopyArray<T>(T[] _source, int _sourceIndex, ref T[] _target, int _targetIndex, int _length)
        {
            Array.Copy(_source, _sourceIndex, _target, _targetIndex, _length);
        }

        public static T DeserializeBinary<T>(byte[] _data)
        {
            using (MemoryStream ms = new MemoryStream(_data))
            {
                // Deserializes with TypeFilterLevel.Low. The cast to T throws if the stream holds
                // an object of another type.
                return (T)new BinaryFormatter { FilterLevel = TypeFilterLevel.Low }.Deserialize(ms);
            }
        }

        public static string ObjectToJSONString<T>(T _object)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // The serializer is built from the declared type T, not the runtime type of
                // _object. The stream bytes are then decoded as UTF-8 to match JSONStringtoObject.
                new DataContractJsonSerializer(typeof(T)).WriteObject(ms, _object);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T JSONStringtoObject<T>(string _json)
        {
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(_json)))
            {
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
            }
        }

        public static bool AllDigitString(string _value)
        {
            if (string.IsNullOrEmpty(_value))
            {
                return false;
            }
            foreach (char c in _value)
            {
                // Only ASCII '0'..'9' pass, so full-width or other Unicode digits make the result
                // false. A null or empty string is also false.
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return true;
        }

        public static bool AllLetterDigitString(string _value)
        {
            if (string.IsNullOrEmpty(_value))
            {
                return false;
            }
            foreach (char c in _value)
            {
                // Only ASCII digits and the letters a-z and A-Z pass. Spaces, underscores and
                // non-ASCII letters fail, as does a null or empty string.
                if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z')))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 分组名 -> 分组说明（字典按GroupPath索引）
        /// </summary>
        public static Dictionary<string, string> GenerateInstIDToComment(Dictionary<string, EtyInstGroupInfo> _instGroups)
        {
            Dictionary<string, string> retDic = new Dictionary<string, string>();
            foreach (EtyInstGroupInfo group in _instGroups.Values)
            {
                // The dictionary keys are ignored and each group's GroupName becomes the key. If
                // two groups share a GroupName, the one enumerated later overwrites the earlier
                // description.
                retDic[group.GroupName] = group.Description;
            }
            return retDic;
        }

        /// <summary>
        /// 各分组的分组名
        /// </summary>
        public static List<string> GetValueListFromHashtable(Dictionary<string, EtyInstGroupInfo> _instGroups)
        {
            List<string> retList = new List<string>();
            foreach (EtyInstGroupInfo group in _instGroups.Values)
            {
                retList.Add(group.GroupName);
            }
            return retList;
        }
    }
}
