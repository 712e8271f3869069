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
        const int WM_DEVICECHANGE = 537;
        const Int32 DBT_DEVICEARRIVAL = 0x8000; // 有设备插入
        const Int32 DBT_DEVICEREMOVECOMPLETE = 0x8004;  // 有设备移除

        WebSocketServer WSServer;
        int WSServerPort = 15232;

        public FrmMain()
        {
            InitializeComponent();
            // A false result only changes the label; the form still opens and the reader status is
            // still shown.
            if(CreateWSServer(WSServerPort))
            {
                lvSvr.Text = "读卡器管理运行中";
            }
            else
            {
                lvSvr.Text = "读卡器管理运行失败";
            }
            // GetReaderOn opens and then frees the USB reader, so this check does not keep the
            // device open.
            if (ReaderController.GetReaderOn())
            {
                lbStatus.Text = "已连接";
            }
            else
            {
                lbStatus.Text = "未连接";
            }        
        }

        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
                return;
            }
            else
            {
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
                this.WSServer = new WebSocketServer(Port);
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
                    if (ReaderController.GetReaderOn())
                    {
                        // WndProc already runs on the UI thread, so Invoke runs the label update
                        // synchronously.
                        this.Invoke(new Action(delegate
                        {
                            lbStatus.Text = "已连接";
                        }));
                    }
                    else
                    {
                        this.Invoke(new Action(delegate
                        {
                            lbStatus.Text = "未连接";
                        }));
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
