/*
 * Holds one field's name, one-byte type code, integer offset, byte length and decimal length as a
 * mutable value type filled by its constructor.
 */
using System;

namespace MISAREN.DBFFile
{
    public struct FieldInfo
    {
        public string Name;
        public byte Type;
        public int Offset;
        public byte Length;
        public byte DecLen;

        public FieldInfo(string Name, byte Type, int Offset, byte Length, byte DecLen)
        {
            this.Name = Name;
            this.Type = Type;
            this.Offset = Offset;
            this.Length = Length;
            this.DecLen = DecLen;
        }
    }
}
