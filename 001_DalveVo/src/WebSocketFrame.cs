/*
 * Parses and builds single WebSocket frames. A 2-byte FrameHeader may be followed by a 2- or
 * 8-byte length extension, then a 4-byte mask, then the payload. The byte constructor unmasks
 * incoming data; the string constructor builds an unmasked text frame that GetBytes serializes.
 */
using System;
using System.Text;

namespace DalveVo
{
    public class WebSocketFrame
    {
        private FrameHeader _header;   //数据的头部
        private byte[] _extend = new byte[0]; //头部后面可能跟着的附加数据
        private byte[] _mask = new byte[0]; //4个字节的mask,可有可无
        private byte[] _content = new byte[0]; //负荷数据
        public WebSocketFrame(byte[] buffer)
        {
            _header = new FrameHeader(buffer);
            // A header length of 126 means a 2-byte extension, 127 an 8-byte one, and anything
            // lower is the payload length itself.
            if (_header.Length == 126)
            {
                _extend = new byte[2];
                Buffer.BlockCopy(buffer, 2, _extend, 0, 2);
            }
            else if (_header.Length == 127)
            {
                _extend = new byte[8];
                Buffer.BlockCopy(buffer, 2, _extend, 0, 8);
            }
            if (_header.HasMask)
            {
                _mask = new byte[4];
                // The mask follows the 2 header bytes and any extension.
                Buffer.BlockCopy(buffer, _extend.Length + 2, _mask, 0, 4);
            }
            if (_extend.Length == 0)
            {
                _content = new byte[_header.Length];
                Buffer.BlockCopy(buffer, _extend.Length + _mask.Length + 2, _content, 0, _content.Length);
            }
            else if (_extend.Length == 2)
            {
                // Big-endian 16-bit length. Bytes 01 2C give 300.
                int length = _extend[0] * 256 + _extend[1];
                _content = new byte[length];
                // The array has the full length, but at most 102400 bytes are copied, leaving the
                // rest zero.
                Buffer.BlockCopy(buffer, _extend.Length + _mask.Length + 2, _content, 0, (length>(1024*100)?(1024*100):length));
            }
            else
            {
                long length = 0;
                int n = 1;
                for (int i = 7; i >= 0; i--)
                {
                    // Accumulates eight bytes big-endian, last byte lowest.
                    length += _extend[i] * n;
                    n *= 256;
                }
                // Rejects a length beyond the bytes available after the header, extension and
                // mask.
                if (length < 0 || length > buffer.Length - (_extend.Length + _mask.Length + 2))
                {
                    throw new ArgumentOutOfRangeException("buffer", "Frame length exceeds the received data.");
                }
                _content = new byte[length];
                Buffer.BlockCopy(buffer, _extend.Length + _mask.Length + 2, _content, 0, _content.Length);
            }
            if (_header.HasMask)
            {
                // XOR with the 4-byte key is its own inverse, so the same routine masks and
                // unmasks. It changes the array in place.
                _content = Mask(_content, _mask);
            }
        }
        /// <summary>
        /// 创建数据帧，默认文本模式
        /// </summary>
        /// <param name="content"></param>
        public WebSocketFrame(string content)
        {
            _content = System.Text.Encoding.UTF8.GetBytes(content);
            int length = _content.Length;
            // Under 126 bytes, the length fits in the header. Under 65536, 126 plus 2 bytes is
            // used. Example: 300 bytes gives 126, then 0x01 0x2C.
            if (length < 126)
            {
                _extend = new byte[0];
                _header = new FrameHeader(true, false, false, false, 1, false, length);
            }
            else if (length < 65536)
            {
                _extend = new byte[2];
                _header = new FrameHeader(true, false, false, false, 1, false, 126);
                _extend[0] = (byte)(length / 256);
                _extend[1] = (byte)(length % 256);
            }
            else
            {
                _extend = new byte[8];
                _header = new FrameHeader(true, false, false, false, 1, false, 127);
                Int64 len = length;
                Int64 div = 256;
                // Fills the 8-byte extension from index 7 downward and stops once the remainder
                // reaches zero. Indexes 0 and 1 stay zero.
                for (int i = 7; i > 1; i--)
                {

                    _extend[i] = (byte)(len % div);
                    len = len / div;
                    if (len == 0)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// _mask stays empty for string-built frames, so no mask bytes are written.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] buffer = new byte[2 + _extend.Length + _mask.Length + _content.Length];
            Buffer.BlockCopy(_header.GetBytes(), 0, buffer, 0, 2);
            Buffer.BlockCopy(_extend, 0, buffer, 2, _extend.Length);
            Buffer.BlockCopy(_mask, 0, buffer, 2 + _extend.Length, _mask.Length);
            Buffer.BlockCopy(_content, 0, buffer, 2 + _extend.Length + _mask.Length, _content.Length);
            return buffer;
        }

        public string Text
        {
            get
            {
                // Only opcode 1 (text) payloads are decoded. Every other opcode yields an empty
                // string.
                if (_header.OpCode != 1)
                {
                    return string.Empty;
                }
                return System.Text.Encoding.UTF8.GetString(_content);
            }
        }
        private byte[] Mask(byte[] data, byte[] mask)
        {
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte)(data[i] ^ mask[i % 4]);
            }
            return data;
        }
    }
}
