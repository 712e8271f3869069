/*
 * Builds a WebSocket frame header either by copying the first two bytes of a received buffer or by
 * packing flag, opcode and length values, and reads the fields back out with bit masks.
 */
namespace DalveVo
{
    /// <summary>
    /// WebSocket数据帧的头两个字节：FIN、RSV1-3、opcode、mask位和7位长度
    /// </summary>
    public class FrameHeader
    {
        private byte[] _bytes = new byte[2];
        public FrameHeader(byte[] buffer)
        {
            _bytes[0] = buffer[0];
            _bytes[1] = buffer[1];
        }
        public FrameHeader(bool fin, bool rsv1, bool rsv2, bool rsv3, int opcode, bool hasmask, int length)
        {
            _bytes[0] = (byte)((fin ? 0x80 : 0) | (rsv1 ? 0x40 : 0) | (rsv2 ? 0x20 : 0) | (rsv3 ? 0x10 : 0) | (opcode & 0x0F));
            // Only the low 7 bits of length are kept, so 200 becomes 72.
            _bytes[1] = (byte)((hasmask ? 0x80 : 0) | (length & 0x7F));
        }
        public int OpCode
        {
            get { return _bytes[0] & 0x0F; }
        }
        public bool HasMask
        {
            get { return (_bytes[1] & 0x80) != 0; }
        }
        public int Length
        {
            get { return _bytes[1] & 0x7F; }
        }
        public byte[] GetBytes()
        {
            // Returns the internal array itself, so changing it changes this header.
            return _bytes;
        }
    }
}
