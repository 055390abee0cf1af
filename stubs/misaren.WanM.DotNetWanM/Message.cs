// Stand-in for the vendor messaging library misaren.WanM.DotNetWanM, which cannot be had: its
// Message, a byte buffer with one cursor. Append* always add at the end; Read*, ReadData and
// WriteInt work at the cursor. Integers are big-endian, their width follows the static type
// (ushort/short 2 bytes, int/uint 4, long/ulong 8). A string is a ushort byte count and UTF-8 bytes.
using System;
using System.Text;

namespace misaren.WanM.DotNetWanM
{
    public class Message
    {
        private byte[] data = new byte[64];
        private int length;
        private int position;
        private MessageProperty msgProperty = new MessageProperty();

        public MessageProperty MsgProperty
        {
            get { return this.msgProperty; }
            set { this.msgProperty = value; }
        }

        public MessageProperty GetMessageProperty()
        {
            return this.msgProperty;
        }

        /// <summary>
        /// Number of bytes in the message.
        /// </summary>
        public int GetDataLen()
        {
            return this.length;
        }

        public void SetPosition(int _position)
        {
            this.position = _position;
        }

        public void AppendInt(ushort _value) { this.put(this.length, _value, 2); }
        public void AppendInt(short _value) { this.put(this.length, (ushort)_value, 2); }
        public void AppendInt(int _value) { this.put(this.length, (uint)_value, 4); }
        public void AppendInt(uint _value) { this.put(this.length, _value, 4); }
        public void AppendInt(long _value) { this.put(this.length, (ulong)_value, 8); }
        public void AppendInt(ulong _value) { this.put(this.length, _value, 8); }

        /// <summary>
        /// Writes over the two bytes at the cursor and moves it past them.
        /// </summary>
        public void WriteInt(ushort _value)
        {
            this.put(this.position, _value, 2);
            this.position += 2;
        }

        public void AppendString(string _value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(_value ?? "");
            this.AppendInt((ushort)bytes.Length);
            this.AppendData(bytes);
        }

        public void AppendData(byte[] _data)
        {
            this.reserve(this.length + _data.Length);
            Buffer.BlockCopy(_data, 0, this.data, this.length, _data.Length);
            this.length += _data.Length;
        }

        public ErrorCode ReadUInt16(out ushort _value)
        {
            ulong value;
            ErrorCode ret = this.get(2, out value);
            _value = (ushort)value;
            return ret;
        }

        public ErrorCode ReadInt16(out short _value)
        {
            ulong value;
            ErrorCode ret = this.get(2, out value);
            _value = (short)value;
            return ret;
        }

        public ErrorCode ReadUInt32(out uint _value)
        {
            ulong value;
            ErrorCode ret = this.get(4, out value);
            _value = (uint)value;
            return ret;
        }

        public ErrorCode ReadUInt64(out ulong _value)
        {
            return this.get(8, out _value);
        }

        public ErrorCode ReadInt64(out long _value)
        {
            ulong value;
            ErrorCode ret = this.get(8, out value);
            _value = (long)value;
            return ret;
        }

        public ErrorCode ReadString(out string _value)
        {
            _value = null;
            ushort count;
            ErrorCode ret = this.ReadUInt16(out count);
            if (ret != ErrorCode.SmcSccWanMessageSuccessed)
            {
                return ret;
            }
            if (this.position + count > this.length)
            {
                this.position -= 2;
                return ErrorCode.SmcSccWanMessageInvalidMessage;
            }
            _value = Encoding.UTF8.GetString(this.data, this.position, count);
            this.position += count;
            return ErrorCode.SmcSccWanMessageSuccessed;
        }

        /// <summary>
        /// Copies up to _len bytes from the cursor into _buffer and returns how many were copied.
        /// </summary>
        public int ReadData(byte[] _buffer, int _len)
        {
            int count = Math.Max(0, Math.Min(Math.Min(_len, _buffer.Length), this.length - this.position));
            Buffer.BlockCopy(this.data, this.position, _buffer, 0, count);
            this.position += count;
            return count;
        }

        internal byte[] ToArray()
        {
            byte[] bytes = new byte[this.length];
            Buffer.BlockCopy(this.data, 0, bytes, 0, this.length);
            return bytes;
        }

        /// <summary>
        /// Makes this message the one received: its bytes, its priority, the cursor at 0.
        /// </summary>
        internal void Load(byte[] _bytes, int _priority)
        {
            this.data = _bytes;
            this.length = _bytes.Length;
            this.position = 0;
            this.msgProperty = new MessageProperty();
            this.msgProperty.Priority = _priority;
        }

        private void reserve(int _size)
        {
            if (_size > this.data.Length)
            {
                Array.Resize(ref this.data, Math.Max(_size, this.data.Length * 2));
            }
        }

        private void put(int _at, ulong _value, int _width)
        {
            this.reserve(_at + _width);
            for (int i = _width - 1; i >= 0; i--)
            {
                this.data[_at + i] = (byte)_value;
                _value >>= 8;
            }
            this.length = Math.Max(this.length, _at + _width);
        }

        private ErrorCode get(int _width, out ulong _value)
        {
            _value = 0;
            if (this.position < 0 || this.position + _width > this.length)
            {
                return ErrorCode.SmcSccWanMessageInvalidMessage;
            }
            for (int i = 0; i < _width; i++)
            {
                _value = (_value << 8) | this.data[this.position++];
            }
            return ErrorCode.SmcSccWanMessageSuccessed;
        }
    }
}
