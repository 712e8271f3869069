/*
 * Keeps a tray form that starts a NetworkHelper service on a fixed port and shows whether it
 * started and whether RfidReaderBase reports a reader. The constructor sets the label texts,
 * starts the service and reads the reader once, and WndProc reads it again on each device-change
 * message. A user close only hides the form, while other closes, such as Exit's Application.Exit,
 * set the service's end flag.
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
        private const int WM_DEVICECHANGE = 537;
        private const int DBT_DEVICEARRIVAL = 32768;
        private const int DBT_DEVICEREMOVECOMPLETE = 32772;
        /// <summary>
        /// Stays null when the NetworkHelper constructor throws, which is why FormClosing checks it
        /// before setting the end flag.
        /// </summary>
        private NetworkHelper WSServer;
        private int WSServerPort = 15232;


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
            if(CreateWSServer(WSServerPort))
            {
                lvSvr.Text = SoftStaOK;
            }
            else
            {
                lvSvr.Text = SoftStaFail;
            }
            
            if(RfidReaderBase.GetReaderOn())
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
        /// Only construction and the flag are inside the try, so false means NetworkHelper could
        /// not be created; anything StartServer throws leaves this method instead.
        /// </summary>
        private bool CreateWSServer(int Port)
        {
            try
            {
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

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            switch (m.Msg)
            {
                // Any device-change message, arrival or removal alike, triggers a fresh
                // GetReaderOn query rather than inspecting the event type.
                case WM_DEVICECHANGE:
                    if (RfidReaderBase.GetReaderOn())
                    {
                        this.Invoke((Action)(() =>
                        {
                            lbStatus.Text = ReaderOK;
                        }));
                    }
                    else
                    {
                        this.Invoke((Action)(() =>
                        {
                            lbStatus.Text = ReaderFail;
                        }));
                    }

                    break;
            }
        }
    }
}
