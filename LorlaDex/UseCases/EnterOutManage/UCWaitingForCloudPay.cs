/*
 * Waits on a background worker for an exiting vehicle to be paid through cloud payment, polling
 * once per second. InitWaitPayThread stores the vehicle, and Start hands it to the worker. If the
 * worker is busy, Start retries for about two seconds. BigOutWaitPay combines the FuncIsHaveACar
 * sensor check with the FuncJudgeCloudPay payment check. It reports outcomes as progress codes: 0
 * cancel, 1 paid, 2 and 3 status text. bgwWaitPay_ProgressChanged turns those codes into events on
 * the context that started the worker, while Cancel and the shared m_isRunning and m_exitByCancel
 * flags end the loop.
 */
using System;
using System.ComponentModel;
using System.Linq;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.Utility;
using System.Threading;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.Task;
namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCWaitingForCloudPay
    {
        /// <summary>
        /// Milliseconds between polls. m_count and waitSeconds drop by one per poll, so their
        /// values are roughly seconds.
        /// </summary>
        const int SLEEPTIME = 1000;
        private UCTrustee m_ucTrustee;

        BackgroundWorker bgwWaitPay = new BackgroundWorker();
        /// <summary>
        /// Called with m_viewInfo on each payment check. A non-null result whose AccountReceivable
        /// is exactly 0 counts as paid and replaces m_viewInfo; a null result or any other amount
        /// keeps waiting.
        /// </summary>
        public Func<AccountReveiveableViewInfo, AccountReveiveableViewInfo> FuncJudgeCloudPay;//委托判断车辆是否已经支持云支付
        /// <summary>
        /// Called with false and the waited vehicle at the top of every loop pass. When it is null,
        /// m_haveACar keeps whatever value it had, even from an earlier run, because BigOutWaitPay
        /// does not reset it.
        /// </summary>
        public Func<bool, AccountReveiveableViewInfo, bool> FuncIsHaveACar;//委托判断地感是否有车（等待的车辆）

        private AccountReveiveableViewInfo m_viewInfo;//等待线程正在等待的车辆
        private AccountReveiveableViewInfo m_waitViewInfo;//待启动等待的车辆，线程启动时才交给 m_viewInfo

        public event Action<AccountReveiveableViewInfo> OnCloudPaySuccess;//云支付结果，成功
        public event Action<string> OnShowWaitCloudPayMsg;//显示通知主界面提示消息
        public event Action<AccountReveiveableViewInfo> OnCancelCloudPay;//显示通知主界面取消等待
        public event Action<AccountReveiveableViewInfo> OnSetView;//支付成功设置操作员ID


        /// <summary>
        /// The loop condition. Start sets it just before running the worker, and it is cleared by
        /// Cancel or by a successful payment check. m_exitByCancel is set only by Cancel and
        /// cleared by InitWaitPayThread.
        /// </summary>
        public bool m_isRunning = false;
        public bool m_exitByCancel = false;
        /// <summary>
        /// Holds the digits of the status codes already shown in this run, so messages 2 and 3 each
        /// reach the UI once per run; Start resets it.
        /// </summary>
        private string m_remark = "";
        private int m_count = 10;
        private int waitSeconds = 60;

        /// <summary>
        /// m_haveACarTemp latches true once a car is detected during this run. A later reading of
        /// no car then means the vehicle left, not that it never arrived.
        /// </summary>
        private bool m_haveACar = false;
        private bool m_haveACarTemp = false;
        public UCWaitingForCloudPay()
        {
            // Both switches are required: without them CancelAsync and ReportProgress throw
            // InvalidOperationException.
            bgwWaitPay.WorkerSupportsCancellation = true;
            bgwWaitPay.WorkerReportsProgress = true;
            bgwWaitPay.ProgressChanged += bgwWaitPay_ProgressChanged;
            bgwWaitPay.DoWork += bgwWaitPay_DoWork;
            // Supplies the trustee status that decides, with unmanned mode and EnableConfirmBtn,
            // whether the no-car countdown runs.
            m_ucTrustee = Entities.Utility.EnvironmentInfo.Dependency.ResolveType<UCTrustee>();
        }
        public void InitWaitPayThread(AccountReveiveableViewInfo viewInfo)
        {
            // Clearing the cancel mark keeps a Cancel from the previous wait from ending the next
            // wait at its first check. This must be called before Start, which reads only
            // m_waitViewInfo.
            m_waitViewInfo = viewInfo;
            m_exitByCancel = false;
        }
        public void Start()
        {
            AccountReveiveableViewInfo viewInfo = m_waitViewInfo;
            SynchronizationContext context = SynchronizationContext.Current;//等待线程的进度在调用者的上下文上报告
            // Waiting happens only with the global flag on and EnterFlag false. Otherwise Start
            // does nothing and no event is raised.
            if (EnvironmentInfo.WaitCloudPayFlag && !viewInfo.EnterFlag)
            {
                // The lock makes the IsBusy check and RunWorkerAsync one step for all callers and
                // the retry thread; RunWorkerAsync on a busy worker throws
                // InvalidOperationException.
                lock (bgwWaitPay)
                {
                    if (!bgwWaitPay.IsBusy)
                    {
                        m_viewInfo = viewInfo;
                        m_isRunning = true;
                        m_remark = "";
                        bgwWaitPay.RunWorkerAsync();
                    }
                    else
                    {
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 支付等待线程正忙...", viewInfo.Plate));
                        // The vehicle is captured here, so a later InitWaitPayThread does not
                        // change which vehicle this retry starts. Twenty tries 100 ms apart give
                        // up after about two seconds.
                        Thread thread = new Thread(() =>
                        {
                            // BackgroundWorker binds progress reports to
                            // SynchronizationContext.Current at the moment RunWorkerAsync is
                            // called. Installing the caller's context makes events from a worker
                            // started on this thread arrive where they would from Start.
                            SynchronizationContext.SetSynchronizationContext(context);
                            bool isFail = true;
                            //尝试100ms后再次启动支付线程
                            for (int i = 0; i < 20; i++)
                            {
                                System.Threading.Thread.Sleep(100);
                                lock (bgwWaitPay)
                                {
                                    if (!bgwWaitPay.IsBusy)//不忙
                                    {
                                        m_viewInfo = viewInfo;
                                        m_isRunning = true;
                                        m_remark = "";
                                        bgwWaitPay.RunWorkerAsync();
                                        isFail = false;
                                        break;
                                    }
                                }
                            }

                            if (isFail)//如果尝试启动支付线程失败
                            {
                                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 支付等待线程启动失败...", viewInfo.Plate));
                            }
                        });
                        thread.Start();
                    }
                }
            }
        }
        void bgwWaitPay_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Cancel only changes the flags if the loop is still running. OnCancelCloudPay is
            // raised either way, with the current m_viewInfo.
            if (e.ProgressPercentage == 0)//取消
            {
                Cancel();
                if (OnCancelCloudPay != null)
                {
                    OnCancelCloudPay(m_viewInfo);
                }
            }
            else if (e.ProgressPercentage == 1)//完成
            {
                if (OnSetView != null)
                {
                    OnSetView(m_viewInfo);
                }
                if (OnCloudPaySuccess != null)
                {
                    OnCloudPaySuccess(m_viewInfo);
                }
            }
            else if (e.ProgressPercentage <= 3)//提示
            {
                // A status code shown once in this run is ignored afterwards. The first code 3
                // sets m_remark to "3", and every later 3 returns here until Start clears it.
                if (m_remark.Contains(e.ProgressPercentage.ToString()))
                {
                    return;
                }
                m_remark += e.ProgressPercentage.ToString();
                if (OnShowWaitCloudPayMsg != null)
                {
                    OnShowWaitCloudPayMsg(e.UserState.ToString());
                }
            }
        }
        void bgwWaitPay_DoWork(object sender, DoWorkEventArgs e)
        {
            EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 支付等待线程已经启动...", m_viewInfo.CredentialNo));
            BigOutWaitPay();
        }
        /// <summary>
        /// 大屏无人值守支付等待
        /// </summary>
        private void BigOutWaitPay()
        {
            try
            {
                // Both limits are re-read from settings on each run, so changed settings apply to
                // the next wait.
                waitSeconds = EnvironmentInfo.HaveNoCarWaitSeconds;
                m_count = EnvironmentInfo.WaitPayWaitSecondsUnManned;
                AccountReveiveableViewInfo viewInfo = new AccountReveiveableViewInfo();
                m_haveACarTemp = false;
                while (m_isRunning)
                {
                    if (FuncIsHaveACar != null)
                    {
                        m_haveACar = FuncIsHaveACar(false, m_viewInfo);
                    }

                    if (m_exitByCancel)
                    {
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 等待线程被标记为取消，终止等待",viewInfo.Plate));
                        break;
                    }

                    // The car was seen and is now gone, so payment is still checked once per
                    // second while waitSeconds is at least 0. With waitSeconds 3 that is four more
                    // checks before a cancel. If the car comes back this branch is skipped, but
                    // waitSeconds is not restored.
                    if (m_haveACarTemp && !m_haveACar)
                    {
                        if (waitSeconds >= 0)//车辆有车变无车
                        {                           
                            if (TraceCloudPay(viewInfo))
                            {
                                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 地感无效后，支付成功", viewInfo.Plate));
                                break;
                            }
                            waitSeconds--;
                            Thread.Sleep(SLEEPTIME);
                            continue;
                        }

                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 支付等待线程检测到地感从有效变为无效，判定为车辆掉头，终止等待...", viewInfo.Plate));
                        bgwWaitPay.ReportProgress(0, "Cancel");
                        break;
                    }

                    // No car yet. The countdown runs only in unmanned mode, with the pay button
                    // disabled or with trustee on. With m_count 10 the cancel comes on the tenth
                    // pass, after nine sleeps. Otherwise the loop sleeps without limit until a car
                    // appears or Cancel is called.
                    if (!m_haveACar)
                    {
                        if (EnvironmentInfo.UnMannedMode || (!m_viewInfo.EnableConfirmBtn || m_ucTrustee.GetTrusteeInfo().TrusteeStatus))
                        {
                            m_count--;
                            if (m_count <= 0)
                            {
                                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 支付等待线程超时未检测到地感有车，终止等待...", m_viewInfo.Plate));
                                bgwWaitPay.ReportProgress(0, "Cancel");
                                break;
                            }

                            // Reported on even counts, but m_remark lets the text through only
                            // once per run.
                            if (m_count % 2 == 0)
                            {
                                bgwWaitPay.ReportProgress(2, string.Format("地感无效..."));
                            }
                        }
                        Thread.Sleep(SLEEPTIME);
                    }
                    else
                    {
                        #region 出场支付监测逻辑
                        // The car is present, so the latch is set and the payment check runs every
                        // second until it succeeds or a cancel is seen.
                        m_haveACarTemp = m_haveACar;
                        if (TraceCloudPay(viewInfo))//有车辆则开始
                        {
                            break;
                        }
                        Thread.Sleep(SLEEPTIME);
                        #endregion
                    }
                }
            }
            catch (Exception ex)//如果车辆检测地感线程报错，线程终止
            {
                // Any failure in the loop becomes a code 0 report, so the UI still receives
                // OnCancelCloudPay.
                bgwWaitPay.ReportProgress(0, "Cancel");
                EnvironmentInfo.Log.WriteDebugLog("等待支付线程异常，取消等待...");
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
        }
        /// <summary>
        /// 判断车辆是否已经支持云支付
        /// </summary>
        /// <returns>true处理成功，false处理失败</returns>
        private bool TraceCloudPay(AccountReveiveableViewInfo viewInfo)
        {
            if (FuncJudgeCloudPay != null)
            {
                viewInfo = FuncJudgeCloudPay(m_viewInfo);
            }
            if (viewInfo != null
                && viewInfo.AccountReceivable == 0m)
            {
                m_viewInfo = viewInfo;
                m_isRunning = false;
                bgwWaitPay.ReportProgress(1, "paySuccess");
                return true;
            }
            else
            {
                // Not paid, but Cancel was called while waiting. Returning true makes the caller
                // leave the loop.
                if (m_exitByCancel)
                {
                    EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 等待线程被标记为取消，终止等待", m_viewInfo.Plate));
                    return true;//界面点击取消支付
                }

                // Sent on each unpaid check, but shown only once per run.
                bgwWaitPay.ReportProgress(3, "云支付等待中...");
                return false;
            }
        }

        public void Cancel()
        {
            // CancelAsync only sets CancellationPending, which the loop never reads. The loop
            // actually stops through m_isRunning and m_exitByCancel.
            if (m_isRunning)
            {
                m_isRunning = false;
                m_exitByCancel = true;
                bgwWaitPay.CancelAsync();
            }
        }
    }
}
