namespace DalveVo
{
    partial class FrmMain
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.NC = new System.Windows.Forms.NotifyIcon(this.components);
            this.pop1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnshowmain = new System.Windows.Forms.ToolStripMenuItem();
            this.mnExit = new System.Windows.Forms.ToolStripMenuItem();
            this.lvSvr = new System.Windows.Forms.Label();
            this.lbStatus = new System.Windows.Forms.Label();
            this.pop1.SuspendLayout();
            this.SuspendLayout();
            // 
            // NC
            // 
            this.NC.BalloonTipText = "示例公司智能卡登录网络版读卡器管理";
            this.NC.ContextMenuStrip = this.pop1;
            this.NC.Icon = ((System.Drawing.Icon)(resources.GetObject("NC.Icon")));
            this.NC.Tag = "";
            this.NC.Text = "示例公司智能卡登录网络版读卡器管理";
            this.NC.Visible = true;
            this.NC.Click += new System.EventHandler(this.NC_Click);
            // 
            // pop1
            // 
            this.pop1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnshowmain,
            this.mnExit});
            this.pop1.Name = "pop1";
            this.pop1.Size = new System.Drawing.Size(113, 48);
            // 
            // mnshowmain
            // 
            this.mnshowmain.Name = "mnshowmain";
            this.mnshowmain.Size = new System.Drawing.Size(112, 22);
            this.mnshowmain.Text = "主界面";
            this.mnshowmain.Click += new System.EventHandler(this.mnshowmain_Click);
            // 
            // mnExit
            // 
            this.mnExit.Name = "mnExit";
            this.mnExit.Size = new System.Drawing.Size(112, 22);
            this.mnExit.Text = "退出";
            this.mnExit.Click += new System.EventHandler(this.mnExit_Click);
            // 
            // lvSvr
            // 
            this.lvSvr.AutoSize = true;
            this.lvSvr.Location = new System.Drawing.Point(38, 64);
            this.lvSvr.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lvSvr.Name = "lvSvr";
            this.lvSvr.Size = new System.Drawing.Size(169, 20);
            this.lvSvr.TabIndex = 1;
            this.lvSvr.Text = "读卡器管理运行中";
            // 
            // lbStatus
            // 
            this.lbStatus.AutoSize = true;
            this.lbStatus.Location = new System.Drawing.Point(49, 112);
            this.lbStatus.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Size = new System.Drawing.Size(69, 20);
            this.lbStatus.TabIndex = 3;
            this.lbStatus.Text = "已连接";
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(388, 265);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.lvSvr);
            this.Font = new System.Drawing.Font("宋体", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "示例公司智能卡登录网络版读卡器管理";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.pop1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NotifyIcon NC;
        private System.Windows.Forms.ContextMenuStrip pop1;
        private System.Windows.Forms.ToolStripMenuItem mnshowmain;
        private System.Windows.Forms.ToolStripMenuItem mnExit;
        private System.Windows.Forms.Label lvSvr;
        private System.Windows.Forms.Label lbStatus;
    }
}
