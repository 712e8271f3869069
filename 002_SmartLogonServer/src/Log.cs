/*
 * Static log entry points for a text line or a byte array, with a NeedAddLog flag that starts
 * false and a lock object.
 */
using System.Net.Mail;
using System.Net.Sockets;

namespace SmartLogonServer
{
    public static class Log
    {
        public static bool NeedAddLog = false;

        private static readonly object obj = new object();
        public static void Add(string strLog)
        {
        }

        public static void Add(byte[] Data)
        {
        }

    }
}
