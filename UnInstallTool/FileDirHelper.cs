/*
 * Deletes an install tree on a BackgroundWorker and reports progress as messages and percentages
 * on the shared ProcessStatus. DeleteDirectory starts the worker. DoWork empties the tree file by
 * file and removes the install folder; when Action is 0 it also uninstalls and deletes the
 * MysqlFolder tree. Progress codes 1 to 5 pass through ReportProgress to the ProgressChanged
 * handler. Completion raises OnDeleteCompleted unless DoWork threw. DeleteRemainFile stands apart
 * and removes the tool's own folder after the process exits.
 */
using System;
using System.IO;
using System.Threading;
using System.ComponentModel;
namespace UnInstallTool
{
    public class FileDirHelper
    {
        private BackgroundWorker _bgw = new BackgroundWorker();
        /// <summary>
        /// Denominator for progress code 2; CalculateDirectory only adds to it, so callers reset it
        /// before counting.
        /// </summary>
        public int _totalFiles { get; set; }

        public event Action OnDeleteCompleted;

        private string _srcDir = string.Empty;
        public FileDirHelper()
        {
            _bgw.WorkerSupportsCancellation = true;
            _bgw.WorkerReportsProgress = true;
            _bgw.ProgressChanged += new ProgressChangedEventHandler(_bgw_ProgressChanged);
            _bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_bgw_RunWorkerCompleted);
            _bgw.DoWork += new DoWorkEventHandler(_bgw_DoWork);
        }

        void _bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Deletes files only, recursively; folders stay and are removed by the
            // Directory.Delete below, whose errors are ignored so a failure there does not stop
            // the MysqlFolder stage.
            this.DeleteFile(_srcDir, true);


            try
            {
                Directory.Delete(EnvironmentInfo.RegisterInfo.InstallLocation, true);
            }
            catch (Exception)
            {

            }

            if (EnvironmentInfo.Action == 0)
            {
                // With BaseDirectory C:\Tool\ and MysqlFolder mysql this is C:\Tool\mysql\mysql;
                // the last Directory.Delete then removes C:\Tool\mysql.
                string mysqlDir = AppDomain.CurrentDomain.BaseDirectory + EnvironmentInfo.MysqlFolder + "\\" + EnvironmentInfo.MysqlFolder;
                _bgw.ReportProgress(3, null);
                CommonTools.MySqlHelper.UnInstallMysql(mysqlDir);

                _bgw.ReportProgress(4, null);
                // Both counters restart, so code 2 measures progress through the database files
                // from zero rather than on top of the install-folder count.
                this._totalFiles = 0;
                this.operatedFiles = 0;
                this.CalculateDirectory(mysqlDir);

                _bgw.ReportProgress(5, null);
                this.DeleteFile(mysqlDir, true);
                // Not wrapped in try, so a failure here reaches e.Error in the completed handler.
                Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + EnvironmentInfo.MysqlFolder, true);
            }
        }

        /// <summary>
        /// Runs after DoWork on the thread that started the worker; when it returns early,
        /// UnInstallHelper never deletes the registry record or shortcuts.
        /// </summary>
        void _bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Thread.Sleep(1000);
            if (e.Error != null)
            {
                //删除出错（如 MySQL 的文件被占用）：停在这一步显示原因，不报完成
                CommonTools.ProcessStatus.GetInstance().ProcessMessage = string.Format("卸载失败：{0}", e.Error.Message);
                return;
            }
            if (OnDeleteCompleted != null)
                OnDeleteCompleted();
        }

        void _bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Code 1 names the file just deleted, 2 carries the running count, and 3 to 5 mark the
            // database stages with fixed values (40%, then 100%).
            switch (e.ProgressPercentage)
            {
                case 1:
                    CommonTools.ProcessStatus.GetInstance().ProcessMessage = string.Format("正在删除文件:{0}", e.UserState.ToString());
                    break;
                case 2:
                    // Count over _totalFiles as a truncated whole percent: 25 of 200 gives 12.5,
                    // shown as 12.
                    int process = (int)((float.Parse(e.UserState.ToString()) / _totalFiles) * 100);
                    CommonTools.ProcessStatus.GetInstance().ProcessValue = process;
                    CommonTools.ProcessStatus.GetInstance().ProcessPercent = string.Format("{0}%", process);
                    break;
                case 3:
                    CommonTools.ProcessStatus.GetInstance().ProcessValue = 40;
                    CommonTools.ProcessStatus.GetInstance().ProcessPercent = string.Format("{0}%", 40);
                    CommonTools.ProcessStatus.GetInstance().ProcessMessage = string.Format("正在卸载mysql服务");
                    break;
                case 4:
                    CommonTools.ProcessStatus.GetInstance().ProcessValue = 100;
                    CommonTools.ProcessStatus.GetInstance().ProcessPercent = string.Format("{0}%", 100);
                    CommonTools.ProcessStatus.GetInstance().ProcessMessage = string.Format("正在计算mysql安装文件数");
                    break;
                case 5:
                    CommonTools.ProcessStatus.GetInstance().ProcessMessage = string.Format("正在删除mysql安装文件数");
                    break;
            }
        }

        /// <summary>
        /// Shared across calls and recursion so the count keeps rising over the whole tree.
        /// </summary>
        private int operatedFiles = 0;
        public void DeleteFile(string OPath, bool ContainSubFolder)
        {

            DirectoryInfo OFolder = new DirectoryInfo(OPath);

            // GetFiles throws if OPath does not exist; nothing here catches it, so DoWork ends
            // with an error.
            FileInfo[] files = OFolder.GetFiles();

            if (files != null && files.Length > 0)
            {
                // A file that cannot be deleted is skipped silently and not counted, so the
                // percent can stop below 100.
                foreach (FileInfo file in files)
                {
                    try
                    {
                        System.IO.File.Delete(file.FullName);
                        _bgw.ReportProgress(1, file.FullName);
                        _bgw.ReportProgress(2, ++operatedFiles);
                        Thread.Sleep(10);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            if (ContainSubFolder)
            {
                DirectoryInfo[] SubFolder = OFolder.GetDirectories();

                if (SubFolder != null && SubFolder.Length > 0)
                {
                    foreach (DirectoryInfo Folder in SubFolder)
                    {
                        DeleteFile(Folder.FullName, ContainSubFolder);
                        Thread.Sleep(10);
                    }
                }
            }
        }

        public void DeleteDirectory(string srcdir)
        {
            _srcDir = srcdir;
            if (!_bgw.IsBusy)
            {
                CommonTools.ProcessStatus.GetInstance().ProcessMessage = "准备删除文件...";
                Thread.Sleep(500);
                _bgw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Adds every file under srcdir, recursing into folders, to _totalFiles and returns the
        /// running total; an unreadable folder just ends the count at that level.
        /// </summary>
        public int CalculateDirectory(string srcdir)
        {
            try
            {
                string[] entries = Directory.GetFileSystemEntries(srcdir);

                foreach (string s in entries)
                {
                    if (Directory.Exists(s))
                    {
                        CalculateDirectory(s);
                    }
                    else
                    {
                        _totalFiles++;
                    }
                }
            }
            catch (Exception)
            {

            }
            return _totalFiles;
        }
        public static void DeleteRemainFile()
        {
            string arguments = "";
            // Action 0 adds /S so del also clears subfolders; both forms force-delete read-only
            // files without prompting. The ping with a 3000 ms wait runs first, so del starts only
            // after it returns.
            if (EnvironmentInfo.Action == 0)
            {
                arguments = string.Format("/C ping 1.1.1.1 -n 1 -w 3000 > Nul & del /F /S /Q {0}",
                   string.Format("\"{0}\"", AppDomain.CurrentDomain.BaseDirectory));
            }
            else
            {
                arguments = string.Format("/C ping 1.1.1.1 -n 1 -w 3000 > Nul & del /F /Q {0}",
                      string.Format("\"{0}\"", AppDomain.CurrentDomain.BaseDirectory));
            }
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("cmd.exe", arguments)
            {
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            });

            // Exits right after launching cmd, so this process is gone before del reaches the
            // tool's own files.
            System.Environment.Exit(0);
        }
    }
}
