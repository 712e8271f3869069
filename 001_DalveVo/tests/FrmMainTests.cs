/*
 * UI tests open FrmMain under an X display and drive its menu items. They read private fields by
 * reflection to check the tray icon and the NetworkHelper server's end flag. Environment variables
 * are process-wide and the tests share one display, so they run one at a time.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalveVo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class FrmMainTests
{
    static Process xvfb;

    static FrmMainTests()
    {
        // An existing display is used as it is; a private Xvfb is started only when none is set.
        if (Environment.GetEnvironmentVariable("DISPLAY") != null)
            return;
        // Xvfb is stopped when this process ends and so closes the shell's stdin
        xvfb = Process.Start(new ProcessStartInfo("sh", "-c \"Xvfb -displayfd 1 -nolisten tcp & cat >/dev/null; kill $!\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
        // -displayfd 1 makes Xvfb print the display number it picked on its stdout, and that
        // number becomes the DISPLAY value.
        Environment.SetEnvironmentVariable("DISPLAY", ":" + xvfb.StandardOutput.ReadLine());
    }

    static object Field(FrmMain f, string name)
    {
        return typeof(FrmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
    }

    static void Exit(FrmMain f)
    {
        ((ToolStripMenuItem)Field(f, "mnExit")).PerformClick();
        // Gives the exit handling time to finish before the assertions read state.
        Thread.Sleep(300);
    }

    [Fact]
    public void OpensWithTextsAndLabels()
    {
        // With DALVEVO_READER set to 1, the status label is expected to say the reader is
        // connected.
        Environment.SetEnvironmentVariable("DALVEVO_READER", "1");
        FrmMain f = new FrmMain();
        f.Show();
        Assert.Equal("智能卡登录网络版读卡插件", f.Text);
        Assert.Equal("读卡插件运行中", f.Controls["lvSvr"].Text);
        Assert.Equal("读卡器已连接", f.Controls["lbStatus"].Text);
        Exit(f);
    }

    [Fact]
    public void UserCloseHidesAndExitEndsService()
    {
        FrmMain f = new FrmMain();
        f.Show();
        // A user close only hides the form, and the menu item brings it back.
        f.Close();
        Assert.False(f.Visible);
        ((ToolStripMenuItem)Field(f, "mnshowmain")).PerformClick();
        Assert.True(f.Visible);
        NetworkHelper svr = (NetworkHelper)Field(f, "WSServer");
        Exit(f);
        Assert.True(svr.isEndService);
        Assert.False(((NotifyIcon)Field(f, "NC")).Visible);
    }
}
