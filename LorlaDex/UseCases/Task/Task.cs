/*
 * Runs background retry loops for queued messages. Each subclass chooses a task group by suffix
 * and a destination in Send. The shared loop wakes every Interval, reads the unprocessed tasks for
 * that suffix, turns each stored request back into a CRequest, and marks it processed once Send
 * reports success. Start creates the thread on first use and sets the running flag. Stop only
 * clears the flag, so the thread keeps sleeping and a later Start resumes it. Failed tasks stay
 * unprocessed and are tried again on the next pass.
 */
using FenneTec.PRIREBEXNetParkBox;
using FenneTec.QuateRix;
using LorlaDex.Entities.Task;
using LorlaDex.Entities.Utility;
using Newtonsoft.Json;
using System;
using System.Threading;

namespace LorlaDex.UseCases.Task
{
    public interface IUploadFileProxy
    {
        bool UploadLogFile(string file);
    }

    /// <summary>
    /// 同步任务线程：按间隔取出未处理的任务，重发其中的报文，成功的标记为已处理
    /// </summary>
    public abstract class TaskThreadManager
    {
        private readonly string m_suffix;

        private Thread m_thread;

        /// <summary>
        /// Volatile, so a Stop from another thread is seen by the loop at its next check.
        /// </summary>
        private volatile bool m_running;

        protected TaskThreadManager(string suffix)
        {
            m_suffix = suffix;
        }

        public TimeSpan Interval { get; set; } = TimeSpan.FromSeconds(10);

        public void Create()
        {
            if (m_thread == null)
            {
                m_thread = new Thread(Run) { IsBackground = true };
            }
        }

        public void Start()
        {
            m_running = true;
            Create();
            // Run has no exit, so once started the thread stays alive; this check prevents a
            // second Thread.Start, which would throw.
            if (!m_thread.IsAlive)
            {
                m_thread.Start();
            }
        }

        public void Stop()
        {
            m_running = false;
        }

        /// <summary> 处理一遍未处理的任务，返回成功条数 </summary>
        public int ProcessOnce()
        {
            ITaskDataManager manager = EnvironmentInfo.Dependency.ResolveType<ITaskDataManager>();
            int done = 0;
            foreach (TaskData task in manager.GetUnProcessedData(m_suffix))
            {
                CRequest request;
                try
                {
                    request = JsonConvert.DeserializeObject<CRequest>(task.Req, FenneTec.QuateRix.QuateRix.WireSettings);
                }
                catch (JsonException ex)
                {
                    EnvironmentInfo.Log.WriteErrorLog(ex);
                    // A task whose JSON cannot be read is skipped without being marked, so it is
                    // logged again on every pass.
                    continue;
                }
                // An exception from Send or SetProcessed ends the whole pass; Run logs it, and the
                // remaining tasks wait for the next interval.
                if (request != null && Send(request, task))
                {
                    manager.SetProcessed(task.ID);
                    done++;
                }
            }
            return done;
        }

        protected abstract bool Send(CRequest request, TaskData task);

        private void Run()
        {
            while (true)
            {
                if (m_running)
                {
                    try
                    {
                        ProcessOnce();
                    }
                    catch (Exception ex)
                    {
                        EnvironmentInfo.Log.WriteErrorLog(ex);
                    }
                }
                // Sleeps even while stopped, and reads Interval each time, so a changed Interval
                // applies after the current sleep.
                Thread.Sleep(Interval);
            }
        }
    }

    /// <summary> 上传：未送达中心的报文 </summary>
    public class UpLoadManager : TaskThreadManager
    {
        public static UpLoadManager Instance { get; } = new UpLoadManager();

        private UpLoadManager() : base("_UP")
        {
        }

        protected override bool Send(CRequest request, TaskData task)
        {
            CResponse response = PRIREBEXNetParkBox.Instance().SendToCenter(request);
            // Only the success result code counts; a null response or any other code leaves the
            // task for retry.
            return response != null && response.Result == (int)JSIPNTResult.JSIPNT_RET_SUCCESS;
        }
    }

    /// <summary> 下发：未送达控制机的报文 </summary>
    public class DownLoadThreadManager : TaskThreadManager
    {
        public static DownLoadThreadManager Instance { get; } = new DownLoadThreadManager();

        private DownLoadThreadManager() : base("_DOWN")
        {
        }

        protected override bool Send(CRequest request, TaskData task)
        {
            CResponse response = PRIREBEXNetParkBox.Instance().SendToController(request);
            comResultItemStatus status = response == null ? null : response.Context as comResultItemStatus;
            // Success requires a comResultItemStatus context with SUCCESS; any other context
            // counts as failure and the task is retried.
            return status != null && status.status == enmRESULT.SUCCESS;
        }
    }
}
