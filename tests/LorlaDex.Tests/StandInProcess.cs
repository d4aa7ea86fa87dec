using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace LorlaDex.Tests
{
    /// <summary>
    /// 以独立进程运行 stubs/StandIns 的一个角色，读它的输出、给它输入
    /// </summary>
    public sealed class StandInProcess : IDisposable
    {
        private readonly Process m_process;

        private readonly StringWriter m_output = new StringWriter();

        public StandInProcess(string role, string readyText)
        {
            // Climbs five directories from the test output folder to the stubs build. The Debug
            // net48 StandIns build must exist there before the tests run.
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/StandIns/bin/Debug/net48/StandIns.exe"));
            m_process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + role)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            });
            // Output lines arrive on a different thread from the test. This write and the Output
            // getter take the same lock on the writer.
            m_process.OutputDataReceived += (s, e) => { lock (m_output) m_output.WriteLine(e.Data); };
            m_process.BeginOutputReadLine();
            // The result is ignored. A role that never prints its ready text costs the full 20
            // seconds here instead of failing the constructor.
            WaitFor(readyText);
        }

        public string Output
        {
            get { lock (m_output) return m_output.ToString(); }
        }

        public void Type(string line)
        {
            m_process.StandardInput.WriteLine(line);
            m_process.StandardInput.Flush();
        }

        public bool WaitFor(string text, int seconds = 20)
        {
            // Checks ten times per second, so the default 20 seconds allows 200 sleeps. The final
            // Contains counts text that arrived during the last sleep.
            for (int i = 0; i < seconds * 10 && !Output.Contains(text); i++) Thread.Sleep(100);
            return Output.Contains(text);
        }

        public void Dispose()
        {
            if (!m_process.HasExited) m_process.Kill();
        }
    }
}
