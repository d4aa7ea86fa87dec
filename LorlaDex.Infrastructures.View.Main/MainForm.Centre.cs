/*
 * Adds a centre tab to the main window with two buttons that ask the trustee use case to start or
 * cancel trusteeship, and posts the centre's reply to the message list.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;
using System.Windows.Forms;

namespace LorlaDex.Infrastructures.View.Main
{
    /// <summary>
    /// 主窗口的中心部分：向中心申请托管（远程坐席）与取消托管，显示中心的应答
    /// </summary>
    public partial class MainForm
    {
        private void BuildCentrePage()
        {
            Button request = new Button { Text = "申请托管", Width = 120 };
            Button cancel = new Button { Text = "取消托管", Width = 120 };
            request.Click += (s, e) =>
            {
                // The box's own ID is sent as the trustee number, and the use case is resolved
                // when the button is clicked, so the page can be built before the container
                // exists.
                int result = EnvironmentInfo.Dependency.ResolveType<UCTrustee>().RequestTrustee(new TrusteeInfo { TrusteeNo = EnvironmentInfo.BoxID.ToString(), Reason = "申请托管" });
                ShowMsg(EnumMsgType.Info, "申请托管，中心应答：" + result);
            };
            cancel.Click += (s, e) => ShowMsg(EnumMsgType.Info, "取消托管，中心应答：" + EnvironmentInfo.Dependency.ResolveType<UCTrustee>().CancelTrustee());
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            buttons.Controls.Add(request);
            buttons.Controls.Add(cancel);
            TabPage centre = new TabPage("中心");
            centre.Controls.Add(buttons);
            m_tabControl.TabPages.Add(centre);
        }
    }
}
