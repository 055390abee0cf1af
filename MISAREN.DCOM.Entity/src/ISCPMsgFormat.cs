/*
 * Holds a Chinese and English message format pair. Also holds a reflection helper that copies an
 * object's instance fields to and from SerializationInfo by field name, for classes that do their
 * own ISerializable work.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace MISAREN.DCOM.Entity
{
    /// <summary>
    /// 一条业务信息的中英文格式串
    /// </summary>
    public class ISCPMsgFormat
    {
        public string CHNMsgFormat;
        public string ENGMsgFormat;

        public ISCPMsgFormat(string _chnMsgFormat, string _engMsgFormat)
        {
            CHNMsgFormat = _chnMsgFormat;
            ENGMsgFormat = _engMsgFormat;
        }
    }

    /// <summary>
    /// 按字段名把对象的全部实例字段写入/读出 SerializationInfo（供实现 ISerializable 的实体使用）
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// With these flags GetFields returns the private fields declared on the type itself but
        /// not the private fields of base classes, so those are neither written nor restored.
        /// </summary>
        private const BindingFlags FIELD_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Serialize(object _target, SerializationInfo _info, StreamingContext _context)
        {
            foreach (FieldInfo field in _target.GetType().GetFields(FIELD_FLAGS))
            {
                // Each field name must be unique among the fields returned, because AddValue
                // rejects a name already added.
                _info.AddValue(field.Name, field.GetValue(_target), field.FieldType);
            }
        }

        /// <summary>
        /// Fields with no stored value keep what the constructor gave them.
        /// </summary>
        public static void Deserialize(object _target, SerializationInfo _info, StreamingContext _context)
        {
            Type type = _target.GetType();
            foreach (SerializationEntry entry in _info)
            {
                // Entries that name no current field are skipped, so stored data with extra names
                // still loads.
                FieldInfo field = type.GetField(entry.Name, FIELD_FLAGS);
                if (field != null)
                {
                    field.SetValue(_target, _info.GetValue(entry.Name, field.FieldType));
                }
            }
        }
    }
}
