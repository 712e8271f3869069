/*
 * Unit tests fix the byte layout WebSocketFrame produces and accepts, the counts the hex helpers
 * return, and how RfidCardOperations and WebSocketConnection prepare card data.
 */
using DalveVo;
using Xunit;

public class FrameAndHexTests
{
    [Fact]
    public void EncodesTextFrames()
    {
        Assert.Equal(new byte[] { 0x81, 2, (byte)'h', (byte)'i' }, new WebSocketFrame("hi").GetBytes());
        byte[] b = new WebSocketFrame(new string('a', 300)).GetBytes();
        // 300 is more than the one-byte limit of 125, so the length becomes marker 126 followed by
        // 1 and 44 big-endian (1*256+44=300); 4 header bytes plus 300 give 304.
        Assert.Equal(new byte[] { 0x81, 126, 1, 44 }, new[] { b[0], b[1], b[2], b[3] });
        Assert.Equal(304, b.Length);
    }

    [Fact]
    public void DecodesMaskedFrame()
    {
        // Second byte 0x82 is the mask bit plus length 2; each payload byte is XORed with mask key
        // 1,2,3,4 in turn.
        byte[] b = { 0x81, 0x82, 1, 2, 3, 4, (byte)('o' ^ 1), (byte)('k' ^ 2) };
        Assert.Equal("ok", new WebSocketFrame(b).Text);
        // Opcode 2 marks a binary frame, and Text is expected to be empty for it.
        b[0] = 0x82;
        Assert.Equal("", new WebSocketFrame(b).Text);
    }

    [Fact]
    public void ConvertsHex()
    {
        byte[] b = new byte[4];
        Assert.Equal(2, HexConverter.StrToHex("0aFF", b));
        Assert.Equal("0AFF0000", HexConverter.HexToStr(b, 4));
        // With odd-length "ABC" only the one full pair is converted.
        Assert.Equal(1, HexConverter.StrToHex("ABC", b));
        Assert.Equal(0, HexConverter.StrToHex("ZZ", b));
    }

    [Fact]
    public void CardParametersRefuseHexThatDoesNotConvertAndTextIsPadded()
    {
        RfidCardOperations op = new RfidCardOperations();
        byte[] data = new byte[16];
        Assert.True(op.DivideDataParam(new ReaderTask { param = new[] { "4", "0102", "0" } }, data));
        Assert.False(op.DivideDataParam(new ReaderTask { param = new[] { "4", "01XY", "0" } }, data));
        // 34 hex digits would be 17 bytes, one more than the 16-byte buffer holds.
        Assert.False(op.DivideDataParam(new ReaderTask { param = new[] { "4", new string('1', 34), "0" } }, data));

        // GetDesOrgData is private, so it is reached by reflection; "abc" is expected back
        // zero-padded to 8 bytes.
        byte[] padded = (byte[])typeof(WebSocketConnection).GetMethod("GetDesOrgData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .Invoke(new WebSocketConnection(0), new object[] { "abc", 1 });
        Assert.Equal(new byte[] { 97, 98, 99, 0, 0, 0, 0, 0 }, padded);
    }
}
