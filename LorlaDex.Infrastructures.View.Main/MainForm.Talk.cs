/*
 * Builds the intercom tab and drives the talk SDK from it. StartTalk runs as a startup task once
 * the container exists. It initialises the SDK against the media gateway named in the environment,
 * registers a status callback tied to the video panel, and fills the list with intercom numbers
 * from three device groups. The call and hang-up buttons act on the first column of the selected
 * row. SDK status callbacks update the status label through OnUI and also go to the message list.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.VideoTalk;
using LorlaDex.Entities.Utility;
using LorlaDex.Infrastructures.Plugins.Talk.ZalbeTor;
using LorlaDex.Infrastructures.Utility;
using LorlaDex.UseCases.EnterOutManage;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LorlaDex.Infrastructures.View.Main
{
    /// <summary>
    /// 对讲页：车道控制机、岗亭盒子、中心收费盒子的对讲号（UCVideoTalkIdManager），经 ZalbeTorSDKTool 呼叫 / 挂断，显示 SDK 的状态回调
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Rows hold the device ID in their first column, which Talk reads as the number to call;
        /// MultiSelect is off, so at most one row is selected.
        /// </summary>
        private readonly ListView m_speakIds = new ListView { Dock = DockStyle.Fill, View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = false };

        private readonly Label m_talkStatus = new Label { Dock = DockStyle.Top, Height = 24, Text = "对讲：未初始化" };

        /// <summary> 对讲画面 </summary>
        private readonly Panel m_talkVideo = new Panel { Dock = DockStyle.Right, Width = 320, BorderStyle = BorderStyle.FixedSingle };

        /// <summary> 交给 SDK 的状态回调，留住它以免被回收 </summary>
        private VIDEO_TALK_STATUS_CB m_talkStatusCb;

        private void BuildTalkPage()
        {
            m_speakIds.Columns.Add("对讲号", 160);
            m_speakIds.Columns.Add("名称", 160);
            m_speakIds.Columns.Add("类型", 120);
            Button call = new Button { Text = "呼叫" };
            call.Click += (s, e) => Talk(true);
            Button hangUp = new Button { Text = "挂断" };
            hangUp.Click += (s, e) => Talk(false);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
            buttons.Controls.AddRange(new Control[] { call, hangUp });
            TabPage page = new TabPage("对讲");
            page.Controls.Add(m_speakIds);
            page.Controls.Add(m_talkVideo);
            page.Controls.Add(buttons);
            page.Controls.Add(m_talkStatus);
            m_tabControl.TabPages.Add(page);
        }

        /// <summary>
        /// 启动时：以设置里的媒体网关初始化对讲 SDK，登记状态回调，列出对讲号
        /// </summary>
        public void StartTalk()
        {
            EnumInitSDKStatus init = ZalbeTorSDKTool.InitTalkSDK(EnvironmentInfo.MediaGatewayAddress, EnvironmentInfo.MediaGatewayPort, EnvironmentInfo.TalkRunMode);
            // Assigned before registration so that the field holds the same delegate instance the
            // SDK receives.
            m_talkStatusCb = OnTalkStatus;
            // Reading the panel's Handle creates its window if it does not exist yet.
            EnumCallBackStatus cb = ZalbeTorSDKTool.SDKStatusCallBack(m_talkStatusCb, m_talkVideo.Handle);
            ShowMsg(EnumMsgType.Info, string.Format("对讲 SDK 初始化 {0}:{1}：{2}，状态回调：{3}", EnvironmentInfo.MediaGatewayAddress, EnvironmentInfo.MediaGatewayPort, init, cb));
            UCVideoTalkIdManager manager = EnvironmentInfo.Dependency.ResolveType<UCVideoTalkIdManager>();
            // Each key becomes the type column of its group's rows.
            Dictionary<string, List<SpeakIdParam>> groups = new Dictionary<string, List<SpeakIdParam>>
            {
                { "车道控制机", manager.GetControllerSpeakIds() },
                { "岗亭盒子", manager.GetParkBoxSpeakIds() },
                { "中心收费盒子", manager.GetCenterChargeBoxAndPayCastMachine() },
            };
            List<ListViewItem> items = new List<ListViewItem>();
            foreach (KeyValuePair<string, List<SpeakIdParam>> group in groups)
            {
                // A group whose getter returns null adds no rows instead of throwing.
                foreach (SpeakIdParam speakId in group.Value ?? new List<SpeakIdParam>())
                {
                    // The name is looked up per device ID, so a device listed in two groups
                    // appears twice, once under each group.
                    items.Add(new ListViewItem(new[] { speakId.DeviceId, manager.GetDeviceNameFromId(speakId.DeviceId), group.Key }));
                }
            }
            // Rows are built on the calling thread and only the control updates are marshalled;
            // the label shows the init result, which later status callbacks overwrite.
            OnUI(() =>
            {
                m_speakIds.Items.AddRange(items.ToArray());
                m_talkStatus.Text = "对讲：" + init;
            });
        }

        /// <summary> 呼叫 / 挂断所选的对讲号 </summary>
        private void Talk(bool start)
        {
            // With nothing selected, the buttons do nothing and show no message.
            if (m_speakIds.SelectedItems.Count == 0) return;
            string deviceId = m_speakIds.SelectedItems[0].Text;
            // A started call renders into the talk panel; the remaining arguments go to the SDK as
            // fixed values.
            EnumSDKTalkStatus res = start ? ZalbeTorSDKTool.StartTalk(deviceId, m_talkVideo.Handle, 0, true, true) : ZalbeTorSDKTool.StopTalk(deviceId);
            ShowMsg(EnumMsgType.Info, string.Format("{0} {1}：{2}", start ? "呼叫" : "挂断", deviceId, ZalbeTorSDKHelper.GetEnumDescription(res)));
        }

        /// <summary> SDK 的状态回调 </summary>
        private void OnTalkStatus(int statusCode, string sessionId, string deviceId, bool userData)
        {
            // The callback may arrive off the UI thread, so the label update goes through OnUI,
            // while ShowMsg does its own marshalling.
            string text = string.Format("对讲 {0}（会话 {1}）：{2}", deviceId, sessionId, ZalbeTorSDKHelper.GetEnumDescription((SDKStatusCode)statusCode));
            OnUI(() => m_talkStatus.Text = text);
            ShowMsg(EnumMsgType.Info, text);
        }
    }

    /// <summary>
    /// 启动任务：容器建好后初始化对讲并列出对讲号
    /// </summary>
    public class TalkStartupTask : IStartupTask
    {
        public void Execute()
        {
            // Relies on Main having assigned Program.MainWindow before the startup tasks run.
            Program.MainWindow.StartTalk();
        }

        public int Order
        {
            get { return 3; }
        }
    }
}
