/*
 * Main window that sits in the system tray. Its constructor starts the WebSocket service on port
 * 15232 and shows whether that worked and whether a reader is plugged in. Each WM_DEVICECHANGE
 * message makes it probe the reader again and update the status label. Closing by the user only
 * hides the window; any other close, such as the tray menu's Application.Exit, tells the service
 * to stop through isEndService.
 */
using System;
using System.Windows.Forms;

namespace DalveVo
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// 后台监视usb插拔
        /// </summary>
        const int WM_DEVICECHANGE = 537;
        const Int32 DBT_DEVICEARRIVAL = 0x8000; // 有设备插入
        const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004;  // 有设备移除

        /// <summary>
        /// Stays null when the NetworkHelper constructor throws, which is why FormClosing checks it
        /// before setting the end flag.
        /// </summary>
        private NetworkHelper WSServer;
        int WSServerPort = 15232;


        private string SoftStaOK;
        private string SoftStaFail;
        private string ReaderOK;
        private string ReaderFail;
        private string FormTxt;
        private string strExit;
        private string strMain;


        /// <summary>
        /// Must run before the constructor copies these fields into the form and tray controls,
        /// whose designer texts they replace.
        /// </summary>
        private void IntialChinese()
        {
            FormTxt = "智能卡登录网络版读卡插件";
            SoftStaOK = "读卡插件运行中";
            SoftStaFail = "读卡插件运行失败";
            ReaderOK = "读卡器已连接";
            ReaderFail = "读卡器未连接";
            strMain = "主界面";
            strExit = "退出";
        }

        private void InitialEnglish()
        {
            FormTxt = "Smart Card Computer Logon System Reader Plugin";
            SoftStaOK = "Reader Plugin is running";
            SoftStaFail = "Reader Plugin Fail";
            ReaderOK = "Reader Connected";
            ReaderFail = "Reader Not Connected";
            strMain = "Main Form";
            strExit = "Exit";
        }


        public FrmMain()
        {
            InitializeComponent();
            IntialChinese();
            this.Text = FormTxt;
            NC.BalloonTipText = FormTxt;
            NC.Text = FormTxt;
            mnshowmain.Text = strMain;
            mnExit.Text = strExit;

            // The service label is set only here, from CreateWSServer's return, and nothing shown
            // updates it afterwards.
            // A false result only changes the label; the form still opens and the reader status is
            // still shown.
            if(CreateWSServer(WSServerPort))
            {
                lvSvr.Text = SoftStaOK;
            }
            else
            {
                lvSvr.Text = SoftStaFail;
            }
            // GetReaderOn opens and then frees the USB reader, so this check does not keep the
            // device open.
            if (RfidReaderBase.GetReaderOn())
            {
                lbStatus.Text = ReaderOK;
            }
            else
            {
                lbStatus.Text = ReaderFail;
            }
        }

        /// <summary>
        /// A user close is cancelled and the form hidden, so the process keeps serving from the
        /// tray; Application.Exit arrives with another close reason and takes the end-flag branch.
        /// </summary>
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
            else
            {
                // the tray icon goes now, not in a finalizer after the X11 driver has shut down
                NC.Visible = false;
                if(WSServer != null)
                    WSServer.isEndService = true;
            }
        }

        private void NC_Click(object sender, EventArgs e)
        {
            this.Show();
        }

        private void mnshowmain_Click(object sender, EventArgs e)
        {
            this.Show();
        }

        private void mnExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// 创建WebSocket服务端用于APP端交互调用读卡
        /// </summary>
        /// <param name="Port">websocket端口</param>
        private bool CreateWSServer(int Port)
        {
            try
            {
                // Only an exception from the constructor returns false; StartServer runs outside
                // the try, so its exceptions are not caught here.
                WSServer = new NetworkHelper(Port);
                WSServer.isEndService = false;
            }
            catch
            {
                return false;
            }
            WSServer.StartServer();
            return true;
        }

        /// <summary>
        /// 监听设备连接加载消息
        ///WM_DEVICECHANGE 消息有两个子消息：DBT_DEVICEARRIVAL（设备插入）和DBT_DEVICEREMOVECOMPLETE（设备移除）。
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            base.WndProc(ref m);
            switch (m.Msg)
            {
                // Every device-change subtype triggers a probe, so plugging in unrelated devices
                // also refreshes the label.
                case WM_DEVICECHANGE:
                    if (RfidReaderBase.GetReaderOn())
                    {
                        // WndProc already runs on the UI thread, so Invoke runs the label update
                        // synchronously.
                        this.Invoke(new Action(delegate
                        {
                            lbStatus.Text = ReaderOK;
                        }));
                    }
                    else
                    {
                        this.Invoke(new Action(delegate
                        {
                            lbStatus.Text = ReaderFail;
                        }));
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
