/*
 * Runs a background wait for one vehicle's parking-space application, polling about once a second
 * until FuncJudgeApply returns a successful entry, the FuncIsHaveACar check shows the vehicle
 * gone, a countdown runs out, or Cancel is called. Callers set the two callbacks, call
 * InitWaitApplyThread with the entry, then Start. The worker reports progress codes 0 to 3, and
 * the ProgressChanged handler turns them into OnCancelApply, OnApplySuccess or OnShowWaitingMsg on
 * the context that was current when the worker was started. The caller and the worker share
 * m_isRunning, m_cancelFlag and m_inPortInfo.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.Utility;
using LorlaDex.Entities.Maintainance;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCWaitingForInportResult
    {
        /// <summary>
        /// Poll interval in milliseconds, so each decrement of m_count while no vehicle is present
        /// stands for about one second.
        /// </summary>
        private const int SLEEPTIME = 1000;

        private BackgroundWorker bgwWaitApply = new BackgroundWorker();
        private InPortInfo m_inPortInfo = new InPortInfo();//等待线程正在等待的入场
        private InPortInfo m_waitInPortInfo = new InPortInfo();//待启动等待的入场，线程启动时才交给 m_inPortInfo

        /// <summary>
        /// Digits of progress codes already shown in this run; Start clears it so codes 2 and 3
        /// each raise OnShowWaitingMsg at most once per run.
        /// </summary>
        private String m_remark = "";
        private Boolean m_useWaitApply = true;

        /// <summary>
        /// Polls left before timing out; it is reloaded from
        /// EnvironmentInfo.WaitPayWaitSecondsUnManned at the start of every run, so this initial 20
        /// is overwritten.
        /// </summary>
        private int m_count = 20;

        /// <summary>
        /// True while the worker loop keeps polling; Start sets it, and Cancel or a successful
        /// judgement clears it.
        /// </summary>
        public bool m_isRunning;

        /// <summary>
        /// m_haveACarTemp becomes true once the vehicle has been seen in a run and is not reset
        /// inside the loop, so a later absence counts as the vehicle turning away.
        /// </summary>
        private Boolean m_haveACar = false;
        private Boolean m_haveACarTemp = false;

        /// <summary>
        /// A returned entry whose Status is Success ends the wait, while null or any other status
        /// keeps polling; FuncIsHaveACar receives the entry's DeviceId, and when it is unset
        /// m_haveACar keeps its previous value.
        /// </summary>
        public Func<InPortInfo, InPortInfo> FuncJudgeApply;
        public Func<uint, Boolean> FuncIsHaveACar;

        /// <summary>
        /// OnApplySuccess receives the judged entry, OnCancelApply receives the entry marked Fail,
        /// and OnShowWaitingMsg receives the text carried by codes 2 and 3.
        /// </summary>
        public event Action<InPortInfo> OnApplySuccess;
        public event Action<String> OnShowWaitingMsg;
        public event Action<InPortInfo> OnCancelApply;

        /// <summary>
        /// 取消标识位
        /// </summary>
        public bool m_cancelFlag { get; set; }


        /// <summary>
        /// 构造函数
        /// </summary>
        public UCWaitingForInportResult()
        {
            bgwWaitApply.WorkerSupportsCancellation = true;//设置是否允许被取消执行
            bgwWaitApply.WorkerReportsProgress = true;
            bgwWaitApply.DoWork += new DoWorkEventHandler(bgwWaitApply_DoWork);
            bgwWaitApply.ProgressChanged += new ProgressChangedEventHandler(bgwWaitApply_ProgressChanged);
        }
        #region 车位申请等待

        /// <summary>
        /// 初始化申请等待线程的输入参数
        /// </summary>
        /// <param name="info">入场信息</param>
        public void InitWaitApplyThread(InPortInfo info)
        {
            // Only stages the entry, which Start copies into m_inPortInfo when a worker actually
            // launches; clearing m_cancelFlag lets a new run keep looping after an earlier Cancel.
            m_waitInPortInfo = info;
            m_cancelFlag = false;
        }

        /// <summary>
        /// 功能：启动线程
        /// </summary>
        public void Start()
        {
            // Snapshot taken now so that a retry launched later still starts this entry, even if
            // InitWaitApplyThread is called again in the meantime.
            InPortInfo info = m_waitInPortInfo;
            SynchronizationContext context = SynchronizationContext.Current;//等待线程的进度在调用者的上下文上报告
            if (m_useWaitApply)
            {
                // The lock pairs the IsBusy check with RunWorkerAsync, so this call and a retry
                // thread cannot both start the worker.
                lock (bgwWaitApply)
                {
                    if (!bgwWaitApply.IsBusy)
                    {
                        m_inPortInfo = info;
                        m_isRunning = true;
                        m_remark = "";
                        bgwWaitApply.RunWorkerAsync();
                    }
                    else
                    {
                        // While the previous run is still finishing, a retry thread checks up to
                        // 20 times, 100 ms apart (about two seconds), then logs a failure and
                        // drops this entry.
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 车位申请等待线程正忙...", info.CredentialNo));
                        ThreadStart callback = delegate()
                        {
                            // BackgroundWorker raises ProgressChanged on the context that is
                            // current when RunWorkerAsync is called, so the retry thread adopts
                            // the caller's context to keep events where a direct start would raise
                            // them.
                            SynchronizationContext.SetSynchronizationContext(context);
                            bool isFail = true;
                            for (int i = 0; i < 20; i++)
                            {
                                Thread.Sleep(100);
                                lock (bgwWaitApply)
                                {
                                    if (!bgwWaitApply.IsBusy)
                                    {
                                        m_inPortInfo = info;
                                        m_isRunning = true;
                                        m_remark = "";
                                        bgwWaitApply.RunWorkerAsync();
                                        isFail = false;
                                        break;
                                    }
                                }
                            }
                            
                            if (isFail)
                            {
                                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 车位申请等待线程启动失败...", info.CredentialNo));
                            }
                        };

                        Thread thread = new Thread(callback);
                        thread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// 报告进度改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgwWaitApply_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {            
            // Code 0 means the worker gave up because the vehicle left, the countdown ran out or
            // an exception occurred; Cancel() resets the run flags, and the entry is marked Fail
            // only when a listener exists.
            if (e.ProgressPercentage == 0)
            {
                Cancel();
                if (OnCancelApply != null)
                {
                    m_inPortInfo.Status = EnumInPortStatus.Fail;
                    OnCancelApply(m_inPortInfo);
                }
            }
            else if (e.ProgressPercentage == 1)
            {
                // Code 1 means success, and by now m_inPortInfo already holds the entry returned
                // by the judge.
                if (OnApplySuccess != null)
                {
                    OnApplySuccess(m_inPortInfo);
                }
            }
            else if (e.ProgressPercentage <= 3)
            {
                // Example: the first code 3 appends "3" to m_remark and raises the message, and
                // every later code 3 in the run returns here; codes above 3 match no branch and
                // are ignored.
                if (m_remark.Contains(e.ProgressPercentage.ToString()))
                {
                    return;
                }
                m_remark += e.ProgressPercentage.ToString();

                if (OnShowWaitingMsg != null)
                {
                    OnShowWaitingMsg(e.UserState.ToString());
                }
            }
        }

        /// <summary>
        /// 功能：线程启动动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bgwWaitApply_DoWork(object sender, DoWorkEventArgs e)
        {
            EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 向中心申请车位的等待线程已经启动...", m_inPortInfo.CredentialNo));
            GetApplyStatus();
        }

        /// <summary>
        /// 获取车位申请状态
        /// </summary>
        private void GetApplyStatus()
        {
            try
            {
                // Worked example: with a setting of 10 and no vehicle, the count falls 9, 8, and
                // so on; code 2 is first reported at 8, and the tenth poll reaches 0 and reports
                // code 0 after nine one-second sleeps.
                m_count = EnvironmentInfo.WaitPayWaitSecondsUnManned;
                // Declared outside the loop, so when FuncJudgeApply is unset the status test keeps
                // reusing this default entry.
                InPortInfo tmpInfo = new InPortInfo();
                // Reset for each run so that presence seen in an earlier run cannot trigger the
                // turn-away check.
                m_haveACarTemp = false;

                while (m_isRunning)
                {
                    if (FuncIsHaveACar != null)
                    {
                        m_haveACar = FuncIsHaveACar(m_inPortInfo.DeviceId);
                    }
                    // Cancel() sets this flag, and breaking here sends no report, so an external
                    // Cancel never raises OnCancelApply.
                    if (m_cancelFlag)
                    {
                        break;
                    }

                    // The vehicle was seen earlier in this run and is now absent, so the wait ends
                    // with code 0.
                    if (m_haveACarTemp && !m_haveACar)
                    {
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 车位申请等待线程检测到地感从有效变为无效，判定为车辆掉头，终止等待...", m_inPortInfo.CredentialNo));
                        bgwWaitApply.ReportProgress(0, "Cancel");
                        break;
                    }
                    else
                    {
                        // The countdown applies only before the vehicle is first seen, because
                        // after that an absence takes the turn-away branch instead.
                        if (!m_haveACar)
                        {
                            m_count--;
                            if (m_count <= 0)
                            {
                                EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 车位申请等待线程超时未检测到地感有车，终止等待...", m_inPortInfo.CredentialNo));
                                bgwWaitApply.ReportProgress(0, "Cancel");
                                break;
                            }
                            if (m_count % 2 == 0)
                            {
                                bgwWaitApply.ReportProgress(2, string.Format("地感无效..."));
                            }
                            Thread.Sleep(SLEEPTIME);
                            continue;
                        }

                        // Reaching this point means the vehicle is present, so the latch becomes
                        // true.
                        m_haveACarTemp = m_haveACar;

                        if (FuncJudgeApply != null)
                        {
                            tmpInfo = FuncJudgeApply(m_inPortInfo);
                        }
                        // On success m_inPortInfo is replaced by the judge's result and
                        // m_isRunning is cleared before code 1 is reported.
                        if (tmpInfo != null && tmpInfo.Status == EnumInPortStatus.Success)
                        {
                            m_inPortInfo = tmpInfo;
                            m_isRunning = false;
                            bgwWaitApply.ReportProgress(1, "Success");
                            break;
                        }
                        // Checked again after the judge call, so a Cancel made during that call
                        // ends the loop before another report.
                        if (m_cancelFlag)
                        {
                            break;
                        }
                        bgwWaitApply.ReportProgress(3, "申请车位中，请稍后...");
                        Thread.Sleep(SLEEPTIME);
                    }
                }
                
            }
            catch (Exception ex)
            {
                // Any exception from the loop or the callbacks ends the wait as a failure through
                // code 0.
                bgwWaitApply.ReportProgress(0, "Cancel");
                EnvironmentInfo.Log.WriteDebugLog("申请车位等待线程异常，取消等待...");
                EnvironmentInfo.Log.WriteErrorLog(ex);
            }
        }

        /// <summary>
        /// 取消等待
        /// </summary>
        public void Cancel()
        {
            // Has no effect unless a run is active; the worker sees the cleared flags at its next
            // check, after the current sleep or callback returns.
            if(m_isRunning)
            {
                //首先修改“线程启动”为假
                m_isRunning = false;
                m_cancelFlag = true;
                //如果要求取消，正好在暂停中，那么就放弃暂停直接取消
                bgwWaitApply.CancelAsync();
            }
        }
        #endregion
    }
}
