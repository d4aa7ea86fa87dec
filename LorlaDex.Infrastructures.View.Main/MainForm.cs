/*
 * Main window of the box: a tab control holding a monitor page (centre status, plate, device list,
 * four video panes, message log) and the pages that the Build methods add. It implements the view
 * interfaces the use cases call, and most notifications become a timestamped line in the message
 * list. Calls may arrive on any thread, so every control change goes through OnUI, which posts to
 * the UI thread with BeginInvoke when needed. The constructor creates the window handle so that
 * this marshalling works before the form is shown.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Infrastructures.View.BaseControl;
using LorlaDex.UseCases.EnterOutManage;
using LorlaDex.UseCases.EnterOutManage.IView;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace LorlaDex.Infrastructures.View.Main
{
    /// <summary>
    /// 主窗口：各视图放在 UCTabControl 的页签里。实现用例要的界面接口：消息与车牌、收费信息、中心连接、车位、设备状态、视频
    /// </summary>
    public partial class MainForm : Form, INotifyMsg, INotifyWhenTrustee, INotifyMessage, IShowServerStatus, IShowParkingPlaceView, IDeviceMonitorView, IVideoView, IChargeView, IViewTrustee, IViewCancelTrustee
    {
        private readonly UCTabControl m_tabControl;

        private readonly ListBox m_messages = new ListBox { Dock = DockStyle.Fill };

        private readonly ListView m_devices = new ListView { Dock = DockStyle.Top, Height = 160, View = System.Windows.Forms.View.Details, FullRowSelect = true };

        private readonly Label m_status = new Label { Dock = DockStyle.Top, Height = 24, Text = "中心：未连接" };

        private readonly Label m_plate = new Label { Dock = DockStyle.Top, Height = 24 };

        /// <summary>
        /// Four fixed video panes; GetVideoCtrHandlers returns their handles in this order.
        /// </summary>
        private readonly Panel[] m_videos = Enumerable.Range(0, 4).Select(i => new Panel { Width = 240, Height = 180, BorderStyle = BorderStyle.FixedSingle }).ToArray();

        /// <summary>
        /// Captured at the end of the constructor and handed out unchanged by GetUIContext.
        /// </summary>
        private readonly SynchronizationContext m_context;

        public MainForm()
        {
            Text = "LorlaDex 停车场盒子";
            Size = new Size(1024, 768);
            m_devices.Columns.Add("控制机", 160);
            m_devices.Columns.Add("IP", 120);
            m_devices.Columns.Add("在线", 60);
            m_devices.Columns.Add("授权", 60);
            FlowLayoutPanel videoPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 190 };
            videoPanel.Controls.AddRange(m_videos);
            TabPage monitor = new TabPage("车道监控");
            // Docked controls are laid out from the last added to the first, so m_status ends up
            // at the very top and the fill-docked message list takes the space left over.
            monitor.Controls.Add(m_messages);
            monitor.Controls.Add(videoPanel);
            monitor.Controls.Add(m_devices);
            monitor.Controls.Add(m_plate);
            monitor.Controls.Add(m_status);
            m_tabControl = new UCTabControl { Dock = DockStyle.Fill };
            m_tabControl.TabPages.Add(monitor);
            // BuildCashierPage returns a page to add here, while BuildTalkPage and BuildCentrePage
            // add their pages to m_tabControl themselves.
            m_tabControl.TabPages.Add(BuildCashierPage());
            BuildTalkPage();
            Controls.Add(m_tabControl);
            BuildDeviceParts();
            BuildCentrePage();
            // Forcing the handle makes IsHandleCreated true, so OnUI can marshal calls that arrive
            // before the form is shown, such as those from StartTalk.
            CreateHandle();
            // Created after the handle, on the constructor's thread, which is the STA thread that
            // Main uses for the message loop.
            m_context = new WindowsFormsSynchronizationContext();
        }

        private void OnUI(Action action)
        {
            // Before the handle exists, or when already on the UI thread, the action runs inline;
            // BeginInvoke does not wait, so callers return before the update happens.
            if (IsHandleCreated && InvokeRequired) BeginInvoke(action); else action();
        }

        #region INotifyMsg
        public void ShowMsg(EnumMsgType enumMsgType, string msg)
        {
            // The newest line is inserted at index 0, so the list reads from most recent downward.
            OnUI(() => m_messages.Items.Insert(0, string.Format("{0:HH:mm:ss} [{1}] {2}", DateTime.Now, enumMsgType, msg)));
        }

        public void ShowPlate(string ip, Vehicle vehicle)
        {
            // A null vehicle shows the IP with an empty plate.
            OnUI(() => m_plate.Text = string.Format("{0}：{1}", ip, vehicle == null ? "" : vehicle.Plate));
        }

        public void ShowAccountReceiveableInfo(AccountReveiveableViewInfo viewInfo)
        {
            ShowMsg(EnumMsgType.Info, string.Format("车牌 {0} 应收 {1:0.00} 元", viewInfo.Plate, viewInfo.AccountReceivable));
            ShowWaiting(viewInfo);
        }

        public void ShowRecordSafety(MonitorInterfaceInfo interfaceInfo)
        {
            ShowMsg(EnumMsgType.Info, string.Format("{0} {1} {2} {3} {4}", interfaceInfo.EnterOrOut ? "入场" : "出场", interfaceInfo.PlateOrCredentialNo,
                interfaceInfo.DeviceName, interfaceInfo.PassMode, interfaceInfo.Charge));
        }

        public void Cancel()
        {
            ShowMsg(EnumMsgType.Info, "取消");
        }

        public void SendValidateResult(ValidationResult result)
        {
            ShowMsg(EnumMsgType.Info, string.Format("鉴权结果 {0}：{1}", result.Plate, result.Message));
        }
        #endregion

        #region INotifyWhenTrustee / INotifyMessage
        public void ShowMsgWhenTrustee(EnumMsgType enumMsgType, string msg)
        {
            ShowMsg(enumMsgType, "[托管] " + msg);
        }

        public void ShowPlateWhenTrustee(string ip, Vehicle vehicle)
        {
            ShowPlate(ip, vehicle);
        }

        public void ShowRecordSafetyWhenTrustee(MonitorInterfaceInfo interfaceInfo)
        {
            ShowRecordSafety(interfaceInfo);
        }

        public int Notify(object obj)
        {
            // Convert.ToString turns null into an empty string, so a null object logs an empty
            // message; the return value is always 0.
            ShowMsg(EnumMsgType.Info, Convert.ToString(obj));
            return 0;
        }
        #endregion

        /// <summary> 收费：应收金额 </summary>
        public void NotifyChargeForm(AccountReveiveableViewInfo viewInfo)
        {
            ShowAccountReceiveableInfo(viewInfo);
        }

        public void RequestTrusteeConfirm(RequestTrusteeConfirmInfo info)
        {
            ShowMsg(EnumMsgType.Info, string.Format("托管请求：{0}（{1}）", info.OperName, info.OperNo));
        }

        public void CancelTrusteeConfirm(RequestTrusteeConfirmInfo info)
        {
            ShowMsg(EnumMsgType.Info, string.Format("取消托管：{0}（{1}）", info.OperName, info.OperNo));
        }

        public void ShowServerStatus(bool status)
        {
            OnUI(() => m_status.Text = status ? "中心：未连接" : "中心：已连接");
        }

        public void ShowParkingPlace(AreaParkingPlaceStatisticsInfo area)
        {
            // A missing AreaInfo shows an empty area number.
            ShowMsg(EnumMsgType.Info, string.Format("区域 {0} 剩余车位 {1}", area.AreaInfo == null ? "" : area.AreaInfo.No, area.RemainParkingPlace));
        }

        #region IDeviceMonitorView
        public void Init(List<ParkingController> lstDevice)
        {
            OnUI(() =>
            {
                // Init replaces the whole list, and each row's Name is set to the controller's IP
                // so that Update can find the row by that key.
                m_devices.Items.Clear();
                foreach (ParkingController controller in lstDevice ?? new List<ParkingController>())
                {
                    m_devices.Items.Add(new ListViewItem(new[] { controller.Name, controller.IP, "", "" }) { Name = controller.IP });
                }
            });
        }

        public void Update(ParkingController controller)
        {
            OnUI(() =>
            {
                // Looks the row up by its IP key; a controller that Init did not list gets a new
                // row, which Add returns. Two controllers sharing an IP update the same row.
                ListViewItem item = m_devices.Items[controller.IP] ?? m_devices.Items.Add(new ListViewItem(new[] { controller.Name, controller.IP, "", "" }) { Name = controller.IP });
                // Sub-items 2 and 3 are the online and authorised columns set up in the
                // constructor.
                item.SubItems[2].Text = controller.IsOnLine ? "在线" : "离线";
                item.SubItems[3].Text = controller.IsApproved ? "已授权" : "未授权";
            });
        }
        #endregion

        #region IVideoView
        public IntPtr[] GetVideoCtrHandlers()
        {
            // Returns the four pane handles in array order.
            return m_videos.Select(v => v.Handle).ToArray();
        }

        public void SetSource(VideoSource source, ParkingController pc)
        {
            // A source that already has a display handle keeps it; otherwise it gets the handle of
            // the pane chosen by its DisplayIndex.
            source.DisplayHandler = source.DisplayHandler == IntPtr.Zero ? PaneHandle(source.DisplayIndex) : source.DisplayHandler;
            ShowMsg(EnumMsgType.Info, string.Format("视频 {0}：{1}", pc == null ? "" : pc.Name, source.IPAddress));
        }

        public void CloseVideo(int index)
        {
        }

        public SynchronizationContext GetUIContext()
        {
            return m_context;
        }

        public void UpdateDeviceName(string devicename, uint id)
        {
        }
        #endregion
    }
}
