/*
 * Adds the device side of the main window: a right-click camera menu on each video pane and an
 * upgrade tab. BuildDeviceParts wires these once. ListCameras and StartUpgrade run later from menu
 * and button events, and each resolves its services from EnvironmentInfo.Dependency at that
 * moment.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.Maintainance;
using System;
using System.Windows.Forms;

namespace LorlaDex.Infrastructures.View.Main
{
    /// <summary>
    /// 主窗口的设备部分：视频窗格交给 UCMonitor（右键选摄像机），操作员的程序升级（新版本号与安装包地址）
    /// </summary>
    public partial class MainForm
    {
        private readonly TextBox m_newVersion = new TextBox { Width = 120 };

        private readonly TextBox m_packageUrl = new TextBox { Width = 420 };

        private void BuildDeviceParts()
        {
            for (int i = 0; i < m_videos.Length; i++)
            {
                // These are copies of the loop values. A C# for loop shares one i across all
                // iterations, so a closure over i would see m_videos.Length when the menu opens.
                int index = i + 1;
                Panel pane = m_videos[i];
                pane.ContextMenuStrip = new ContextMenuStrip();
                // The menu is refilled on every opening so it follows the current device list.
                // When there are no cameras the opening is cancelled, so an empty menu never
                // appears.
                pane.ContextMenuStrip.Opening += (s, e) => { ListCameras(pane, index); e.Cancel = pane.ContextMenuStrip.Items.Count == 0; };
            }
            Button upgrade = new Button { Text = "升级", AutoSize = true };
            upgrade.Click += (s, e) => StartUpgrade();
            FlowLayoutPanel upgradePanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 40 };
            upgradePanel.Controls.AddRange(new Control[] { new Label { Text = "新版本", AutoSize = true }, m_newVersion, new Label { Text = "安装包地址", AutoSize = true }, m_packageUrl, upgrade });
            TabPage maintain = new TabPage("程序升级");
            maintain.Controls.Add(upgradePanel);
            m_tabControl.TabPages.Add(maintain);
        }

        /// <summary> 显示序号（从 1 起）对应窗格的句柄，视频源没有句柄时用它 </summary>
        private IntPtr PaneHandle(int displayIndex)
        {
            // The display index counts from 1. With four panes, 4 gives m_videos[3].Handle, while
            // 0 or 5 give IntPtr.Zero.
            return displayIndex >= 1 && displayIndex <= m_videos.Length ? m_videos[displayIndex - 1].Handle : IntPtr.Zero;
        }

        /// <summary> 窗格的右键菜单：各摄像机，选中即在该窗格播放 </summary>
        private void ListCameras(Panel pane, int index)
        {
            pane.ContextMenuStrip.Items.Clear();
            foreach (DeviceInfo camera in EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>().GetAll()
                .FindAll(d => d.enumDeviceType == enumDeviceType.CAMERA || d.enumDeviceType == enumDeviceType.CAMERA_DEPEND2))
            {
                pane.ContextMenuStrip.Items.Add(camera.Name + " " + camera.IP, null,
                    (s, e) => EnvironmentInfo.Dependency.ResolveType<UCMonitor>().SwitchVideoSource(camera, index, pane.Handle));
            }
        }

        /// <summary> 以当前操作员升级到输入的版本 </summary>
        private void StartUpgrade()
        {
            OperatorInfo op = EnvironmentInfo.Dependency.ResolveType<IOperator>().CurrentOperator;
            // Both text fields are trimmed. The result only says whether the update started, and
            // it is shown together with the version and the operator's name.
            bool started = EnvironmentInfo.Dependency.ResolveType<IUpdateServiceProxy>().StartUpdate(m_newVersion.Text.Trim(), m_packageUrl.Text.Trim(), op);
            ShowMsg(EnumMsgType.Info, string.Format("升级到 {0}（{1}）：{2}", m_newVersion.Text.Trim(), op.OperatorName, started ? "已开始" : "失败"));
        }
    }
}
