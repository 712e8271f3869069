/*
 * Integration tests start a NetworkHelper server on a free loopback port and talk to it over a raw
 * socket. They cover both the Sec-WebSocket-Key handshake with masked frames and the older
 * Key1/Key2 handshake with 0x00…0xFF framing. Each test gets a new server and connected socket
 * from the constructor, and Dispose ends the service. Tests set DALVEVO_CARD and expect that card
 * number back, or no number when it is unset.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using DalveVo;
using Xunit;

public class WebSocketServiceTests : IDisposable
{
    const string Key = "dGhlIHNhbXBsZSBub25jZQ==";
    int port;
    NetworkHelper svr;
    Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

    public WebSocketServiceTests()
    {
        Environment.SetEnvironmentVariable("DALVEVO_READER", "1");
        // Binding to port 0 lets the OS choose a free port; the listener is stopped so the server
        // can take that port.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        svr = new NetworkHelper(port);
        svr.StartServer();
        s.ReceiveTimeout = 5000;
        s.Connect(IPAddress.Loopback, port);
    }

    public void Dispose()
    {
        s.Close();
        svr.isEndService = true;
    }

    string Receive(string end)
    {
        string r = "";
        byte[] b = new byte[1024];
        // Reads until the text ends with the expected suffix; the 5-second ReceiveTimeout stops a
        // hang if it never arrives.
        while (!r.EndsWith(end))
            r += Encoding.UTF8.GetString(b, 0, s.Receive(b));
        return r;
    }

    // 新协议握手后发一条掩码文本帧，返回应答各字段
    string[] Ask(string cmd)
    {
        s.Send(Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\nHost: 127.0.0.1\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: " + Key + "\r\nSec-WebSocket-Version: 13\r\n\r\n"));
        // The expected accept value is the base64 SHA-1 of the key joined with the protocol's
        // fixed GUID.
        Assert.Contains("Sec-WebSocket-Accept: s3pPLMBiTxaQ9kYGzzhZRbK+xOo=\r\n", Receive("\r\n\r\n"));
        byte[] data = Encoding.UTF8.GetBytes(cmd);
        byte[] frame = new byte[data.Length + 6];
        frame[0] = 0x81;
        // The payload length goes in this one byte, so commands must stay under 126 bytes.
        frame[1] = (byte)(0x80 | data.Length);
        // The mask key is 7,0,0,0, so only every fourth payload byte changes.
        frame[2] = 7;
        for (int i = 0; i < data.Length; i++)
            frame[6 + i] = (byte)(data[i] ^ frame[2 + i % 4]);
        s.Send(frame);
        byte[] b = new byte[1024];
        s.Receive(b);
        return new WebSocketFrame(b).Text.Split(WebSocketConnection.splitchar);
    }

    static string Cmd(params string[] f)
    {
        return string.Join(WebSocketConnection.splitchar.ToString(), f);
    }

    [Fact]
    public void ReadCommandAnswersCardNumber()
    {
        Environment.SetEnvironmentVariable("DALVEVO_CARD", "04A1B2C3");
        // The request's 42 comes back as the third reply field; 3283263748 is 0xC3B2A104, the card
        // bytes 04 A1 B2 C3 read little-endian.
        Assert.Equal(new[] { "0", "1", "42", "1", "04A1B2C3", "3283263748", "0" }, Ask(Cmd("0", "42", "1", "0")));
    }

    [Fact]
    public void NoCardAnswersNegativeResult()
    {
        Environment.SetEnvironmentVariable("DALVEVO_CARD", null);
        string[] r = Ask(Cmd("0", "43", "1", "0"));
        Assert.True(int.Parse(r[1]) < 0);
        Assert.Equal("", r[4]);
    }

    [Fact]
    public void OldKey1Key2HandshakeAndFraming()
    {
        Environment.SetEnvironmentVariable("DALVEVO_CARD", "04A1B2C3");
        s.Send(Encoding.ASCII.GetBytes("GET /demo HTTP/1.1\r\nHost: example.com\r\nConnection: Upgrade\r\nSec-WebSocket-Key2: 12998 5 Y3 1  .P00\r\nUpgrade: WebSocket\r\nSec-WebSocket-Key1: 4 @1  46546xW%0l 1 5\r\nOrigin: http://example.com\r\n\r\n^n:ds[4U"));
        // Waits for the 16-byte challenge answer that ends the old handshake.
        Receive("8jKS'y:G*Co,Wxa-");
        byte[] cmd = Encoding.UTF8.GetBytes(" " + Cmd("0", "44", "1", "0") + " ");
        cmd[0] = 0x00;
        cmd[cmd.Length - 1] = 0xFF;
        s.Send(cmd);
        // The trailing 0xFF is not valid UTF-8, so decoding turns it into U+FFFD.
        Assert.Equal("\0" + Cmd("0", "1", "44", "1", "04A1B2C3", "3283263748", "0") + "\uFFFD", Receive("\uFFFD"));
    }
}
