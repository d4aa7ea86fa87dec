/*
 * Builds the cashier tab of the main window and wires it to the entry and exit use cases. At form
 * Load the use cases are resolved from the container and given callbacks; they then push each
 * pending decision into m_waiting through ShowWaiting and RefreshWaiting, one row per task ID,
 * with the view object kept in the row's Tag. Operator buttons read the selected row and answer
 * the use case by task ID; confirm, free and cancel remove the row before calling it. Rows flagged
 * IsFuzzyMatch instead fill m_candidates with entry records, and ChooseRecord hands the chosen
 * record back to the exit use case. Every button action runs inside one wrapper that logs failures
 * and shows them in m_result.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace LorlaDex.Infrastructures.View.Main
{
    /// <summary>
    /// 主窗口的收费与操作页：待确认的出场与入场（确认收费、免费、取消）、图片墙（出场没匹配到入场记录时选一条）、
    /// 未识别车牌的软件进出场、非机动车放行、凭证查询、业务日志
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Each row is keyed by task ID through ListViewItem.Name and holds its
        /// AccountReveiveableViewInfo in Tag. The handlers cast Tag back, so every row must carry
        /// one.
        /// </summary>
        private readonly ListView m_waiting = NewList("车牌", "车道", "停车时长", "应收", "状态");

        /// <summary>
        /// Each row's Tag holds the EnterInfo it shows; ChooseRecord attaches that object to the
        /// exit record.
        /// </summary>
        private readonly ListView m_candidates = NewList("车牌", "入场时间", "车道", "入场记录");

        /// <summary>
        /// Filled with ParkingController objects in InitCashier and shows their Name; Lane() casts
        /// the selected item back.
        /// </summary>
        private readonly ComboBox m_lanes = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 140, DisplayMember = "Name" };

        private readonly TextBox m_plateBox = new TextBox { Width = 110 };

        private readonly TextBox m_couponBox = new TextBox { Width = 110 };

        private readonly DateTimePicker m_logDate = new DateTimePicker { Width = 110, Format = DateTimePickerFormat.Short };

        private readonly ComboBox m_logType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 60 };

        private readonly TextBox m_result = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        /// <summary>
        /// Stays null until InitCashier runs at form Load, so handlers that use either use case
        /// rely on Load having happened.
        /// </summary>
        private UCRequestOut m_ucRequestOut;

        private UCRequestEnter m_ucRequestEnter;

        /// <summary>
        /// A 150-pixel list docked to the top with single full-row selection; every column is 130
        /// pixels wide.
        /// </summary>
        private static ListView NewList(params string[] columns)
        {
            ListView list = new ListView { Dock = DockStyle.Top, Height = 150, View = System.Windows.Forms.View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
            foreach (string column in columns) list.Columns.Add(column, 130);
            return list;
        }

        private TabPage BuildCashierPage()
        {
            // Index 0 is 入场 and index 1 is 出场; QueryBllLogs passes this index on unchanged.
            m_logType.Items.AddRange(new object[] { "入场", "出场" });
            m_logType.SelectedIndex = 0;
            FlowLayoutPanel charge = Row(NewButton("确认收费", Confirm), NewButton("免费放行", Free), NewButton("取消", CancelWaiting),
                new Label { Text = "优惠券号", AutoSize = true }, m_couponBox, NewButton("使用优惠券", UseCoupon));
            FlowLayoutPanel wall = Row(new Label { Text = "图片墙", AutoSize = true }, NewButton("按车牌查入场记录", QueryRecords), NewButton("选定入场记录", ChooseRecord));
            FlowLayoutPanel lane = Row(new Label { Text = "车道", AutoSize = true }, m_lanes, new Label { Text = "车牌", AutoSize = true }, m_plateBox,
                NewButton("入场", () => RequestBySoftware(true)), NewButton("出场", () => RequestBySoftware(false)), NewButton("非机动车放行", NotMotorPass), NewButton("凭证查询", QueryCredential));
            FlowLayoutPanel logs = Row(new Label { Text = "业务日志", AutoSize = true }, m_logDate, m_logType, NewButton("查询", QueryBllLogs));
            TabPage page = new TabPage("收费与操作");
            page.Controls.Add(m_result);
            // WinForms lays out docked controls from the back of the z-order, and Controls.Add
            // appends at the back. So m_waiting, added last, ends up topmost, followed by charge,
            // wall, m_candidates, lane and logs, and m_result, added first, fills the space left.
            foreach (Control control in new Control[] { logs, lane, m_candidates, wall, charge, m_waiting }) page.Controls.Add(control);
            // Picking a waiting row refreshes the candidate list, which ShowCandidates only does
            // for IsFuzzyMatch rows.
            m_waiting.SelectedIndexChanged += (s, e) => ShowCandidates(Selected());
            Load += (s, e) => InitCashier();
            return page;
        }

        private static FlowLayoutPanel Row(params Control[] controls)
        {
            FlowLayoutPanel row = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            row.Controls.AddRange(controls);
            return row;
        }

        /// <summary>
        /// Each click runs the action under a catch that logs the exception and writes "&lt;button
        /// text&gt; 失败：&lt;message&gt;" into m_result. A thrown error, such as Lane() with no lane
        /// selected, ends the action without escaping the click handler.
        /// </summary>
        private Button NewButton(string text, Action action)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += (s, e) =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    EnvironmentInfo.Log.WriteErrorLog(ex);
                    m_result.Text = text + " 失败：" + ex.Message;
                }
            };
            return button;
        }

        /// <summary> 容器建好、窗口显示时：登记界面回调，列出车道 </summary>
        private void InitCashier()
        {
            m_ucRequestOut = EnvironmentInfo.Dependency.ResolveType<UCRequestOut>();
            m_ucRequestEnter = EnvironmentInfo.Dependency.ResolveType<UCRequestEnter>();
            // The exit use case gets three callbacks: refresh or remove a row, show a new pending
            // view (always answering true), and ConfirmWaiting. The entry use case gets only the
            // refresh callback.
            m_ucRequestOut.SetCallBack(RefreshWaiting, view => { ShowWaiting(view); return true; }, ConfirmWaiting);
            m_ucRequestEnter.SetCallBack(RefreshWaiting);
            m_lanes.Items.AddRange(EnvironmentInfo.Dependency.ResolveType<IDeviceInfoManager>().GetAllParkingControllers().ToArray());
            // The first lane is preselected so the lane buttons work at once; with no controllers
            // nothing is selected and Lane() throws.
            if (m_lanes.Items.Count > 0) m_lanes.SelectedIndex = 0;
        }

        #region 待确认的出场与入场
        /// <summary> 用例要界面确认的一条（出场应收、入场待开闸、图片墙），按任务号列出 </summary>
        private void ShowWaiting(AccountReveiveableViewInfo view)
        {
            OnUI(() =>
            {
                // The string indexer returns null when no row has this key. A known task ID
                // therefore updates its row, and an unknown one first adds a blank five-column
                // row.
                ListViewItem item = m_waiting.Items[view.TaskID] ?? m_waiting.Items.Add(new ListViewItem(new[] { "", "", "", "", "" }) { Name = view.TaskID });
                // A picture-wall row shows the exit record's controller, an entry row the entry
                // device, and any other row the exit device.
                DeviceInfo lane = view.IsFuzzyMatch ? view.OutInfo.ParkingController : view.EnterFlag ? view.EnterDevice : view.OutDevice;
                item.SubItems[0].Text = view.Plate;
                item.SubItems[1].Text = lane == null ? "" : lane.Name;
                item.SubItems[2].Text = view.StayTimes;
                // Two decimals, e.g. 12.5 is shown as "12.50".
                item.SubItems[3].Text = view.AccountReceivable.ToString("0.00");
                item.SubItems[4].Text = view.IsFuzzyMatch ? "图片墙：选入场记录" : view.EnterFlag ? "待确认入场" : "待确认出场";
                item.Tag = view;
                item.Selected = true;
                ShowCandidates(view);
            });
        }

        /// <summary> 用例的刷新回调：isClear 时去掉该任务，否则更新 </summary>
        private void RefreshWaiting(AccountReveiveableViewInfo view, bool isClear)
        {
            if (isClear)
            {
                // RemoveByKey does nothing for a missing key, so clearing an already removed task
                // changes nothing.
                OnUI(() => m_waiting.Items.RemoveByKey(view.TaskID));
            }
            else
            {
                ShowWaiting(view);
            }
        }

        /// <summary> 控制机已开闸（手动）的车有车牌时：界面上有它待确认的出场就按收现金确认 </summary>
        private bool ConfirmWaiting(AccountReveiveableViewInfo view)
        {
            AccountReveiveableViewInfo waiting = null;
            // Invoke runs the search on the UI thread and waits for it. Only plain exit rows whose
            // plate text is exactly equal match, and the first one found is used.
            Invoke((Action)(() => waiting = m_waiting.Items.Cast<ListViewItem>().Select(x => (AccountReveiveableViewInfo)x.Tag)
                .FirstOrDefault(x => !x.EnterFlag && !x.IsFuzzyMatch && x.Plate == view.Plate)));
            if (waiting == null)
            {
                return false;
            }
            // The matched row is removed, then its own task, not the incoming view's, is completed
            // as a cash payment.
            RefreshWaiting(waiting, true);
            m_ucRequestOut.OK(waiting.TaskID, CashPayment());
            return true;
        }

        private AccountReveiveableViewInfo Selected()
        {
            return m_waiting.SelectedItems.Count == 0 ? null : (AccountReveiveableViewInfo)m_waiting.SelectedItems[0].Tag;
        }

        private PayMent CashPayment()
        {
            // Takes the first supported pay type whose IsCloudPay is false; List.Find yields null
            // when there is none, and that null becomes PayType.
            return new PayMent { PayTime = DateTimeHelper.CurrentTime, PayType = m_ucRequestOut.GetSupportPayTypes().Find(x => !x.IsCloudPay) };
        }

        /// <summary> 确认：出场按收现金（实收即应收）开闸，入场允许通过 </summary>
        private void Confirm()
        {
            AccountReveiveableViewInfo view = Selected();
            // A picture-wall row cannot be confirmed until an entry record has been chosen through
            // ChooseRecord.
            if (view == null || view.IsFuzzyMatch) return;
            RefreshWaiting(view, true);
            if (view.EnterFlag)
            {
                m_ucRequestEnter.OK(view.TaskID);
            }
            else
            {
                m_ucRequestOut.OK(view.TaskID, CashPayment());
            }
        }

        private void Free()
        {
            AccountReveiveableViewInfo view = Selected();
            // Only plain exit rows can be freed, and the reason text is fixed.
            if (view == null || view.EnterFlag || view.IsFuzzyMatch) return;
            RefreshWaiting(view, true);
            m_ucRequestOut.Free(view.TaskID, CashPayment(), "人工免费");
        }

        /// <summary> 取消：不放行，道闸不开 </summary>
        private void CancelWaiting()
        {
            AccountReveiveableViewInfo view = Selected();
            // Unlike Confirm and Free, this accepts picture-wall rows too; they are not entry
            // rows, so they go to the exit use case.
            if (view == null) return;
            RefreshWaiting(view, true);
            if (view.EnterFlag)
            {
                m_ucRequestEnter.Cancel(view.TaskID);
            }
            else
            {
                m_ucRequestOut.Cancel(view.TaskID);
            }
        }

        /// <summary> 待确认的出场用优惠券：向中心查券（865），查到就加进账单重新算费，刷新应收 </summary>
        private void UseCoupon()
        {
            AccountReveiveableViewInfo view = Selected();
            if (view == null || view.EnterFlag || view.IsFuzzyMatch) return;
            string no = m_couponBox.Text.Trim();
            Discount ticket = m_ucRequestOut.GetTicketStatus(view.TaskID, no, "");
            // An empty TicketNO from the lookup counts as not found and skips UseCoupon.
            // RefreshWaiting is passed in so the use case can update the row's amount.
            bool used = !string.IsNullOrEmpty(ticket.TicketNO) && m_ucRequestOut.UseCoupon(ticket, view.TaskID, no, RefreshWaiting);
            m_result.Text = string.Format("优惠券 {0}：{1}", no, used ? "已用，抵扣 " + ticket.DiscountValue.ToString("0.00") : "不能用 " + ticket.Remark);
        }
        #endregion

        #region 图片墙
        /// <summary> 图片墙：与出场车牌相近的在场记录，由全匹配起逐级放宽 </summary>
        private void ShowCandidates(AccountReveiveableViewInfo view)
        {
            if (view == null || !view.IsFuzzyMatch) return;
            UCPictureWall wall = EnvironmentInfo.Dependency.ResolveType<UCPictureWall>();
            // An exit record with EnterOutType 2 searches with type 1; any other value searches
            // with type 3.
            int ioType = view.OutInfo.EnterOutType == 2 ? 1 : 3;
            List<EnterInfo> records = new List<EnterInfo>();
            // Tries the modes from strictest to loosest and stops at the first that returns
            // records. For example, if FullMatch finds none and ThreeMatch finds two, those two
            // are listed and TwoMatch is never queried. If all four find none, the list ends up
            // empty.
            foreach (enumMatchMode mode in new[] { enumMatchMode.FullMatch, enumMatchMode.ThreeMatch, enumMatchMode.TwoMatch, enumMatchMode.NoMatching })
            {
                records = wall.GetFuzzyRecord(view.Plate, ioType, (int)mode, view.OutInfo.OutTime);
                if (records.Count > 0) break;
            }
            ListCandidates(records);
        }

        /// <summary> 按车牌框里的（部分）车牌查在场记录 </summary>
        private void QueryRecords()
        {
            // The trimmed plate box text is the plate filter; the second filter argument is left
            // empty.
            ListCandidates(EnvironmentInfo.Dependency.ResolveType<UCPictureWall>().GetQueryRecord(m_plateBox.Text.Trim(), ""));
        }

        private void ListCandidates(List<EnterInfo> records)
        {
            // Earlier candidates are cleared first, so the list reflects only the latest search.
            m_candidates.Items.Clear();
            foreach (EnterInfo record in records)
            {
                m_candidates.Items.Add(new ListViewItem(new[] { record.Plate, record.EnterTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    record.ParkingController == null ? "" : record.ParkingController.Name, record.ID }) { Tag = record });
            }
        }

        /// <summary> 选定的入场记录接着这次出场：匹配成功后算费、开闸或待确认 </summary>
        private void ChooseRecord()
        {
            AccountReveiveableViewInfo view = Selected();
            if (view == null || !view.IsFuzzyMatch || m_candidates.SelectedItems.Count == 0) return;
            OutInfo outRecord = view.OutInfo;
            // The chosen candidate becomes the exit's entry record, and SoundFlag is set false
            // before the exit goes back to the use case.
            outRecord.EnterInfo = (EnterInfo)m_candidates.SelectedItems[0].Tag;
            outRecord.SoundFlag = false;
            RefreshWaiting(view, true);
            m_candidates.Items.Clear();
            // The record is stored in ChargeBacklog under its ID before MatchSuccessfulOut
            // continues with charging.
            ChargeBacklog.Set(outRecord.ID, outRecord);
            m_ucRequestOut.MatchSuccessfulOut(outRecord);
        }
        #endregion

        #region 车道操作
        private ParkingController Lane()
        {
            ParkingController lane = m_lanes.SelectedItem as ParkingController;
            // Caught by the NewButton wrapper, which shows this message as the button's failure.
            if (lane == null) throw new InvalidOperationException("没有选车道");
            return lane;
        }

        /// <summary> 未识别车牌或软件进出场：操作员输入车牌，车牌登记了凭证的按其凭证 </summary>
        private void RequestBySoftware(bool enter)
        {
            ParkingController lane = Lane();
            string plate = m_plateBox.Text.Trim();
            // A plate with a registered credential passes as that credential; otherwise the plate
            // itself is the credential number, with type 车牌.
            CredentialInfo credential = EnvironmentInfo.Dependency.ResolveType<UCRequestEnterBySoftware>().GetInfoByPlate(plate);
            // EnterOutType comes from the lane, while the enter or exit request is chosen by the
            // button, so the two can differ. Logo and colour stay empty.
            VehiclePassInfo passInfo = new VehiclePassInfo
            {
                CredentialType = credential == null ? EnumCredentialType.车牌 : credential.Type,
                CredentialNo = credential == null ? plate : credential.No,
                Controller = lane,
                Vehicle = new Vehicle { Plate = plate, OriginalPlate = plate, Logo = "", VehicleColor = "" },
                EventTime = DateTimeHelper.CurrentTime,
                EnterOutType = (int)lane.EnterOutType,
                OperatorNo = EnvironmentInfo.Dependency.ResolveType<IOperator>().CurrentOperator.OperatorNO
            };
            UCRecogniseFail recogniseFail = EnvironmentInfo.Dependency.ResolveType<UCRecogniseFail>();
            if (enter)
            {
                recogniseFail.VehicleRequestEnter(passInfo);
            }
            else
            {
                recogniseFail.VehicleRequestOut(passInfo);
            }
        }

        private void NotMotorPass()
        {
            // The pass carries the selected lane, the current time and the current operator; the
            // bool result picks the message.
            bool passed = EnvironmentInfo.Dependency.ResolveType<UCNotMotorVehicle>().RequestPass(new NotMotorVehiclePassInfo
            {
                ParkingController = Lane(),
                PassTime = DateTimeHelper.CurrentTime,
                Operator = EnvironmentInfo.Dependency.ResolveType<IOperator>().CurrentOperator
            });
            m_result.Text = passed ? "非机动车已放行" : "非机动车放行失败";
        }

        /// <summary> 按关键字（凭证号、车牌、人员）查凭证，及各凭证的在场记录 </summary>
        private void QueryCredential()
        {
            UCUserCredentialQuery query = EnvironmentInfo.Dependency.ResolveType<UCUserCredentialQuery>();
            List<string> lines = new List<string>();
            // The plate box doubles as the keyword box here.
            foreach (CredentialInfo credential in query.GetCredentialByCriticalInfo(m_plateBox.Text.Trim()))
            {
                // Each credential's current entry record is looked up; null is shown as 不在场.
                EnterInfo enter = query.GetEnterInfo(credential.Type, credential.No);
                lines.Add(string.Format("凭证 {0}（{1}，{2}）车牌 {3} 车主 {4}：{5}", credential.No, credential.Type, credential.State, credential.Plate,
                    credential.Owner == null ? "" : credential.Owner.Name,
                    enter == null ? "不在场" : string.Format("{0:yyyy-MM-dd HH:mm:ss} 入场，记录 {1}", enter.EnterTime, enter.ID)));
            }
            m_result.Text = lines.Count == 0 ? "没有相符的凭证" : string.Join(Environment.NewLine, lines);
        }

        private void QueryBllLogs()
        {
            // The plate text, the picked date and the type index (0 or 1) are passed as they are,
            // and the returned text replaces m_result.
            m_result.Text = EnvironmentInfo.Dependency.ResolveType<UCParkBllLogs>().GetLogs(m_plateBox.Text.Trim(), m_logDate.Value, m_logType.SelectedIndex);
        }
        #endregion
    }
}
