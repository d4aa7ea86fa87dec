/*
 * Runs a background wait for a plate to be unlocked, polling about once a second until
 * FuncJudgeUnlock returns true for the plate and entry record, the FuncIsHaveACar check shows the
 * vehicle gone, an optional countdown runs out, or Cancel is called. Callers set the callbacks,
 * call InitUnlockThread, then Start. The ProgressChanged handler turns worker codes 0 to 3 into
 * OnCancelUnlock, OnUnlockSuccess or OnShowWaitingMsg. The caller and the worker share the run
 * flags and m_plateWaitUnlockInfo.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using LorlaDex.UseCases.EnterOutManage.ViewModel;
using LorlaDex.Entities.Utility;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCWaitingForPlateLock
    {
        private const int SLEEPTIME = 1000;

        private BackgroundWorker bgwWaitUnlock = new BackgroundWorker();
        /// <summary>
        /// Start does not snapshot this; a worker, including a running or retried one, reads
        /// whatever InitUnlockThread stored most recently.
        /// </summary>
        private PlateWaitUnlockInfo m_plateWaitUnlockInfo;

        /// <summary>
        /// Digits of progress codes already shown; Start clears it so codes 2 and 3 each produce
        /// one message per run.
        /// </summary>
        private String m_remark = "";
        private Boolean m_useWaitUnlock = true;

        /// <summary>
        /// Reloaded from EnvironmentInfo.WaitPayWaitSecondsUnManned at each run and decremented
        /// only while the countdown is active and no vehicle is present.
        /// </summary>
        private int m_count = 20;

        public bool m_isRunning;
        public Boolean m_cancelFlag;

        /// <summary>
        /// m_haveACarTemp latches true once the vehicle is seen, so a later absence is treated as
        /// the vehicle turning away.
        /// </summary>
        private Boolean m_haveACar = false;
        private Boolean m_haveACarTemp = false;

        /// <summary>
        /// FuncJudgeUnlock receives the plate and the entry record id, and a return of true ends
        /// the wait with code 1; FuncIsHaveACar receives the exit device id.
        /// </summary>
        public Func<string, string, Boolean> FuncJudgeUnlock;
        public Func<uint, Boolean> FuncIsHaveACar;

        public event Action<String> OnUnlockSuccess;
        public event Action<String> OnShowWaitingMsg;
        /// <summary>
        /// Receives NeedCountDown and OutRecordId of the current info; OnUnlockSuccess receives
        /// OutRecordId.
        /// </summary>
        public event Action<Boolean, String> OnCancelUnlock;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UCWaitingForPlateLock()
        {
            bgwWaitUnlock.WorkerSupportsCancellation = true;//设置是否允许被取消执行
            bgwWaitUnlock.WorkerReportsProgress = true;
            bgwWaitUnlock.DoWork += new DoWorkEventHandler(bgwWaitUnlock_DoWork);
            bgwWaitUnlock.ProgressChanged += new ProgressChangedEventHandler(bgwWaitUnlock_ProgressChanged);
        }
        #region 解锁超时

        /// <summary>
        /// 初始化解锁线程类型和输入参数
        /// </summary>
        /// <param name="plateWaitUnlockInfo">等待解锁信息</param>
        public void InitUnlockThread(PlateWaitUnlockInfo plateWaitUnlockInfo)
        {
            m_plateWaitUnlockInfo = plateWaitUnlockInfo;
            // Clearing the flag lets a run started after an earlier Cancel keep looping.
            m_cancelFlag = false;
        }

        /// <summary>
        /// 功能：启动线程
        /// </summary>
        public void Start()
        {
            if (m_useWaitUnlock)
            {
                // While the worker is busy, a retry thread checks IsBusy up to 20 times, 100 ms
                // apart, then logs a failure; that thread sets no SynchronizationContext, so a
                // worker it starts raises progress events on the default context.
                if (!bgwWaitUnlock.IsBusy)
                {
                    m_isRunning = true;
                    m_remark = "";
                    bgwWaitUnlock.RunWorkerAsync();
                }
                else
                {
                    EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 解锁等待线程正忙...", m_plateWaitUnlockInfo.Plate));
                    ThreadStart callback = delegate()
                    {
                        bool isFail = true;
                        for (int i = 0; i < 20; i++)
                        {
                            Thread.Sleep(100);
                            if (!bgwWaitUnlock.IsBusy)
                            {
                                m_isRunning = true;
                                m_remark = "";
                                bgwWaitUnlock.RunWorkerAsync();
                                isFail = false;
                                break;
                            }
                        }

                        if (isFail)
                        {
                            EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 解锁等待线程启动失败...", m_plateWaitUnlockInfo.Plate));
                        }
                    };
                    Thread thread = new Thread(callback);
                    thread.Start();
                }
            }
        }

        private void bgwWaitUnlock_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Code 0 resets the run flags through Cancel(), then passes NeedCountDown and
            // OutRecordId to listeners.
            if (e.ProgressPercentage == 0)
            {
                Cancel();
                if (OnCancelUnlock != null)
                {
                    OnCancelUnlock(m_plateWaitUnlockInfo.NeedCountDown,m_plateWaitUnlockInfo.OutRecordId);
                }
            }
            else if (e.ProgressPercentage == 1)
            {
                if (OnUnlockSuccess != null)
                {
                    OnUnlockSuccess(m_plateWaitUnlockInfo.OutRecordId);
                }
            }
            else if (e.ProgressPercentage <= 3)
            {
                // Example: the first code 3 appends "3" to m_remark and shows its text, and later
                // code 3 reports in the same run return here.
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

        private void bgwWaitUnlock_DoWork(object sender, DoWorkEventArgs e)
        {
            EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 等待解锁的线程已经启动...", m_plateWaitUnlockInfo.Plate));
            GetUnlockStatus();
        }

        /// <summary>
        /// 获取解锁状态
        /// </summary>
        private void GetUnlockStatus()
        {
            try
            {
                // Example: with a setting of 6, an active countdown and no vehicle, code 2 is
                // reported when the count reaches 4, and code 0 on the sixth poll when it reaches
                // 0.
                m_count = EnvironmentInfo.WaitPayWaitSecondsUnManned;

                // Stays false when FuncJudgeUnlock is unset, so the wait can then end only through
                // departure, the countdown or Cancel.
                Boolean isUnlock = false;
                // Reset for each run so that an earlier vehicle cannot trigger the turn-away
                // check.
                m_haveACarTemp = false;

                while (m_isRunning)
                {
                    if (FuncIsHaveACar != null)
                    {
                        m_haveACar = FuncIsHaveACar(m_plateWaitUnlockInfo.OutDeviceId);
                    }
                    // Cancel() sets this flag, and breaking here sends no report, so an external
                    // Cancel raises no OnCancelUnlock.
                    if (m_cancelFlag)
                    {
                        break;
                    }

                    // The vehicle was seen earlier and is now absent, so this is treated as
                    // turning away and ends with code 0.
                    if (m_haveACarTemp && !m_haveACar)
                    {
                        EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 解锁等待线程检测到地感从有效变为无效，判定为车辆掉头，终止等待...", m_plateWaitUnlockInfo.Plate));
                        bgwWaitUnlock.ReportProgress(0, "Cancel");
                        break;
                    }
                    else
                    {
                        if (!m_haveACar)
                        {
                            // The countdown runs only in unmanned mode or when NeedCountDown is
                            // false; otherwise an absent vehicle is waited for indefinitely, one
                            // poll per second, until it appears or Cancel is called.
                            if (EnvironmentInfo.UnMannedMode || !m_plateWaitUnlockInfo.NeedCountDown)
                            {
                                m_count--;
                                if (m_count <= 0)
                                {
                                    EnvironmentInfo.Log.WriteWarnLog(string.Format("车牌:{0} 解锁等待线程超时未检测到地感有车，终止等待...", m_plateWaitUnlockInfo.Plate));
                                    bgwWaitUnlock.ReportProgress(0, "Cancel");
                                    break;
                                }
                                if (m_count % 2 == 0)
                                {
                                    bgwWaitUnlock.ReportProgress(2, string.Format("地感无效..."));
                                }
                            }
                            Thread.Sleep(SLEEPTIME);
                            continue;
                        }

                        // The vehicle is present at this point, so the latch becomes true.
                        m_haveACarTemp = m_haveACar;

                        if (FuncJudgeUnlock != null)
                        {
                            isUnlock = FuncJudgeUnlock(m_plateWaitUnlockInfo.Plate, m_plateWaitUnlockInfo.EnterRecordId);
                        }
                        if (isUnlock)
                        {
                            m_isRunning = false;
                            bgwWaitUnlock.ReportProgress(1, "Success");
                            break;
                        }
                        // Checked again after the judge call, so a Cancel made during that call
                        // ends the loop before another report.
                        if (m_cancelFlag)
                        {
                            break;
                        }
                        bgwWaitUnlock.ReportProgress(3, "等待解锁中，请稍后...");
                        Thread.Sleep(SLEEPTIME);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the wait as a failure through code 0.
                bgwWaitUnlock.ReportProgress(0, "Cancel");
                EnvironmentInfo.Log.WriteDebugLog("等待解锁线程异常，取消等待...");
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
                bgwWaitUnlock.CancelAsync();
            }
        }
        #endregion
    }
}
