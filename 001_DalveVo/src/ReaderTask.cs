/*
 * Holds one reader command parsed from a web page message, and the shape of the result reported
 * back. All fields are plain public values with no checks.
 */
namespace DalveVo
{
    /// <summary>
    /// 读卡器任务，由网页发来的命令生成
    /// </summary>
    public class ReaderTask
    {
        public int FunctionID;      // 功能号，0－读M1卡号
        public int UID;             // 网页端的命令编号，原样回送
        public int ReaderID;
        public int Repeat;          // 0－执行一次，1－重复执行，2－重复到失败为止
        public int RequestActive;
        public int BeepOnSuccess;
        public int BeepOnFail;
        public int KeyMode;
        public int KeyStringMode;
        public string BusMode;      // 空－USB，否则为读卡器IP
        public string BusParam;     // TCP端口
        public string KeyString;
        /// <summary>
        /// Takes every field after the twelfth, including the empty ones the parser pads on.
        /// </summary>
        public string[] param;
    }

    /// <summary>
    /// 任务执行结果
    /// </summary>
    public struct TaskResult
    {
        public int FunctionID;
        public int Result;
        public int UID;
        public int ReaderID;
        public string CardNo;
        public string strData;
        public int ValData;
    }
}
