/*
 * Runs the copy-and-database phase of the install on a BackgroundWorker and turns its progress
 * into messages and percentages on the shared ProcessStatus. CopyDirectory first checks the .NET
 * Framework in the registry. If it is present, the method starts the worker and opens the m_single
 * gate at once. Otherwise it launches the bundled installer and helper threads that open the gate
 * only after the installer has gone and the registry check passes. The worker then copies both
 * file trees, the optional MySQL archive and the uninstall files, and runs InstallDataBase.
 * Completion without error fills the bar to 100% and raises OnCopyCompleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml;
using Newtonsoft.Json;
using CommonTools;

namespace Setup
{
    public class FileDirHelper
    {
        
        /// <summary>
        /// Running count of files copied by CopyFile across all calls on this instance; progress
        /// code 2 divides it by _totalFiles.
        /// </summary>
        private int operatedFiles = 0;
        private const string Windows10 = "10.0";
        /// <summary>
        /// Filled by CalculateDirectory, which only ever adds to it, so counting two trees in turn
        /// leaves their sum here; it is the denominator of the percentage in _bgw_ProgressChanged.
        /// </summary>
        public int _totalFiles { get; set; }
        BackgroundWorker _bgw = new BackgroundWorker();

        public event Action OnCopyCompleted;
        public FileDirHelper()
        {
            // ReportProgress throws InvalidOperationException unless WorkerReportsProgress is
            // true, and both CopyFile and the worker report progress, so these flags must be set
            // before RunWorkerAsync.
            _bgw.WorkerSupportsCancellation = true;
            _bgw.WorkerReportsProgress = true;
            _bgw.ProgressChanged += new ProgressChangedEventHandler(_bgw_ProgressChanged);
            _bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_bgw_RunWorkerCompleted);
            _bgw.DoWork += new DoWorkEventHandler(_bgw_DoWork);
        }

        /// <summary>
        /// Gate that holds _bgw_DoWork until the .NET check is settled; as an AutoResetEvent, one
        /// Set releases one WaitOne and then closes again.
        /// </summary>
        private static readonly AutoResetEvent m_single = new AutoResetEvent(false);

        /// <summary>
        /// Opened by the polling thread t2 once it stops polling; t5 waits on it before watching
        /// for the installer window to go away.
        /// </summary>
        private static readonly AutoResetEvent m_waitRunSingle = new AutoResetEvent(false);

        /// <summary>
        /// Stores the three paths for the worker, then either starts the worker straight away or
        /// first runs the .NET installer; in both branches the worker is started here but blocks on
        /// m_single until the check passes.
        /// </summary>
        public void CopyDirectory(string srcdir, string networkpath, string desdir)
        {
            _srcDir = srcdir;
            _desDir = desdir;
            _networkpath = networkpath;
            //判断.net framework的版本
            ProcessStatus.GetInstance().ProcessMessage = "检测.net framewor版本...";
            System.Threading.Thread.Sleep(500);
            bool bDotNetInstalled = RegisterHelper.CheckDotNetVersionFromRegistry();
            if (!bDotNetInstalled)
            {
                // Builds "major.minor" from the OS version, so version 10.0 gives "10.0" and
                // matches; in that case the bundled installer is not run and the user is asked to
                // enable the feature instead.
                if (Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor == Windows10)
                {
                    var boxResult = CMessageBox.Show("Win10系统，请在“启用或关闭windows功能”中勾选.net framework4.6后，再安装！");
                    if (boxResult == CMessageBoxResult.OK)
                    {
                        // On OK a fresh Setup.exe from the base directory is launched on its own
                        // thread and the process exits after two seconds; any other answer just
                        // returns, so the worker is never started and nothing is copied.
                        Thread t = new Thread(new ThreadStart(() => 
                        {
                            CommandLineHelper.ExecuteExeFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.exe"));

                        }));

                        t.Start();
                        Thread.Sleep(2000);
                        Environment.Exit(0);
                    }
                    return;
                }

                // Runs the bundled offline installer on a separate thread so this method can go on
                // to start the watcher threads.
                Thread t3 = new Thread(new ThreadStart(() =>
                {
                    CommandLineHelper.ExecuteExeFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tools\\dotnetframework\\NDP451-KB2858728-x86-x64-AllOS-ENU.exe"));
                }));
                t3.Start();

                ProcessStatus.GetInstance().ProcessMessage = "正在安装.net framework 4.5.1，请等待...";
                Thread t2 = new Thread(new ThreadStart(() =>
                {
                    // Checks every 4 seconds until ExistsExeProcess reports the installer or 45
                    // checks have passed, so at most about 180 seconds, then signals t5 either
                    // way.
                    int polls = 0;
                    do
                    {
                        Thread.Sleep(4000);
                    }
                    while (!CommandLineHelper.ExistsExeProcess("Microsoft .NET Framework") && ++polls < 45);//安装程序没能启动或已退出时，至多等3分钟后重新验证
                    m_waitRunSingle.Set();

                }));

                Thread t5 = new Thread(new ThreadStart(() =>
                {
                    m_waitRunSingle.WaitOne();
                    // Looks once a second at every process's main window title; only when no title
                    // contains the installer's name does it re-read the registry.
                    while (true)
                    {
                        bool installerRunning = false;
                        foreach (var process in Process.GetProcesses())//检测到.Net安装程序后，等待.Net安装程序退出。
                        {
                            if (process.MainWindowTitle.Contains("Microsoft .NET Framework"))
                            {
                                installerRunning = true;
                                break;
                            }
                        }
                        if (!installerRunning)
                        {
                            //重新验证.net framework的版本
                            bool dotNetInstalled = RegisterHelper.CheckDotNetVersionFromRegistry();
                            if (!dotNetInstalled)
                            {
                                // A failed check ends the whole process: OK relaunches Setup.exe
                                // first, and closing the box any other way exits directly.
                                var boxResult = CMessageBox.Show(".net framework 4.5.1安装失败，请重新安装！");
                                if (boxResult == CMessageBoxResult.OK)//退出
                                {
                                    Thread t4 = new Thread(new ThreadStart(() => 
                                    {
                                        CommandLineHelper.ExecuteExeFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Setup.exe"));

                                    }));

                                    t4.Start();
                                    Thread.Sleep(2000);
                                }
                                Environment.Exit(0);//关闭提示框也退出安装
                            }
                            // Releases the worker waiting in _bgw_DoWork, so copying starts only
                            // after .NET is confirmed.
                            m_single.Set();
                            break;
                        }
                        Thread.Sleep(1000);
                    }

                }));

                // The worker is started before the watcher threads but sits in m_single.WaitOne,
                // so nothing is copied yet.
                if (!_bgw.IsBusy)
                {
                    _bgw.RunWorkerAsync();
                }
                t5.Start();
                t2.Start();
                return;
            }

            if (!_bgw.IsBusy)
            {
                _bgw.RunWorkerAsync();
            }
            // .NET is already present, so opening the gate lets the worker continue immediately.
            m_single.Set();
        
        }
        private string _desDir = string.Empty;
        private string _srcDir = string.Empty;
        private string _networkpath = string.Empty;

        /// <summary>
        /// Runs on the worker thread; an exception thrown anywhere here, including in
        /// InstallDataBase, ends the work and reaches _bgw_RunWorkerCompleted as e.Error.
        /// </summary>
        void _bgw_DoWork(object sender, DoWorkEventArgs e)
        {

            m_single.WaitOne();
            EnvironmentInfo.InstallStep = enumInstallStep.CopyServiceFile;
            // Program files go to desDir and the ValbeNex tree to InstallPath\ValbeNex, where
            // InstallHelper later runs ValbeNex.Host.exe; both copies add to the same
            // operatedFiles count.
            CopyFile(_srcDir, _desDir,true);
            System.Threading.Thread.Sleep(4000);
            CopyFile(_networkpath, EnvironmentInfo.InstallPath + "\\ValbeNex", true);
            System.Threading.Thread.Sleep(4000);

            //安装mysql
            if (EnvironmentInfo.DbAction == 0)
            {
                EnvironmentInfo.InstallStep = enumInstallStep.CopyMySql;
                _bgw.ReportProgress(3);
                // Only DbAction 0 needs the archive; InstallDataBase unzips it from InstallPath
                // and deletes it there afterwards.
                File.Copy(AppDomain.CurrentDomain.BaseDirectory + "\\Tools\\" + EnvironmentInfo.MysqlCompression, EnvironmentInfo.InstallPath + "\\" + EnvironmentInfo.MysqlCompression, true);
            }

            //复制卸载文件
            EnvironmentInfo.InstallStep = enumInstallStep.CopyUninstallFile;
            _bgw.ReportProgress(4);
            string uninstallfilename = AppDomain.CurrentDomain.BaseDirectory + EnvironmentInfo.UninstFileName;
            // The uninstaller, its config and the two libraries go to InstallPath itself rather
            // than desDir, and InstallPath is where the start-menu uninstall shortcut and the
            // registry UninstallString point.
            File.Copy(uninstallfilename, EnvironmentInfo.InstallPath + "\\" + EnvironmentInfo.UninstFileName, true);
            File.Copy(uninstallfilename + ".config", EnvironmentInfo.InstallPath + "\\" + EnvironmentInfo.UninstFileName + ".config", true);
            File.Copy(AppDomain.CurrentDomain.BaseDirectory + "CommonTools.dll", EnvironmentInfo.InstallPath + "\\CommonTools.dll", true);
            File.Copy(AppDomain.CurrentDomain.BaseDirectory + "ICSharpCode.SharpZipLib.dll", EnvironmentInfo.InstallPath + "\\ICSharpCode.SharpZipLib.dll", true);
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "firewalldeleterule.bat"))
            {
                File.Copy(AppDomain.CurrentDomain.BaseDirectory + "firewalldeleterule.bat", EnvironmentInfo.InstallPath + "\\firewalldeleterule.bat", true);
            }

            // Also runs on the worker thread, so its ReportProgress calls for steps 5 and 6 go
            // through the same handler.
            InstallDataBase(_desDir);
            System.Threading.Thread.Sleep(2000);
        }

        /// <summary>
        /// 数据库：合并 dbscript 的脚本，按所选方式建库执行，再把所选的数据库写进盒子配置的 ConnectString
        /// </summary>
        public void InstallDataBase(string desDir)
        {
            // The version tag passed is "V" plus DisplayVersion; the merged total.sql is then kept
            // next to the program as FactoryDB.SQL and also fed to the selected database action.
            MySqlHelper.SplitJointScript(AppDomain.CurrentDomain.BaseDirectory + "dbscript", string.Format("V{0}", EnvironmentInfo.DisplayVersion));
            File.Copy(AppDomain.CurrentDomain.BaseDirectory + "dbscript\\total.sql", desDir + "\\FactoryDB.SQL", true);
            string scriptFile = AppDomain.CurrentDomain.BaseDirectory + "dbscript\\total.sql";
            switch (EnvironmentInfo.DbAction)
            {
                case 0://直接安装本机mysql
                    EnvironmentInfo.InstallStep = enumInstallStep.UnCompressMySql;
                    _bgw.ReportProgress(5);
                    // Extracts into a folder named after the archive without ".zip" and then
                    // removes the archive, so an archive m.zip ends up as InstallPath\m, with the
                    // MySQL files expected one level deeper in InstallPath\m\m.
                    CommonTools.UnCompression.UnZip(EnvironmentInfo.InstallPath + "\\" + EnvironmentInfo.MysqlCompression, EnvironmentInfo.InstallPath + "\\" + EnvironmentInfo.MysqlCompression.Replace(".zip", ""));
                    EnvironmentInfo.InstallStep = enumInstallStep.DeleteMySqlCompression;
                    File.Delete(EnvironmentInfo.InstallPath + "\\" + EnvironmentInfo.MysqlCompression);
                    string MySqlFileDir = EnvironmentInfo.InstallPath + "\\" + EnvironmentInfo.MysqlCompression.Replace(".zip", "") + "\\" + EnvironmentInfo.MysqlCompression.Replace(".zip", "");
                    EnvironmentInfo.InstallStep = enumInstallStep.InstallMySql;
                    _bgw.ReportProgress(6);
                    MySqlHelper.InstallMysql(MySqlFileDir, scriptFile, EnvironmentInfo.LstScripts.Count);
                    MySqlHelper.ExecuteOtherScript(EnvironmentInfo.LstScripts,string.Format("V{0}", EnvironmentInfo.DisplayVersion));

                    break;
                // Uses the server, user, database, port and password entered by the user, and the
                // mysql tools under MySqlBinPath\bin.
                case 1://修改本机mysql数据库
                    Dictionary<string, string> mysqlArgs = new Dictionary<string, string>();
                    mysqlArgs.Add("server", EnvironmentInfo.IpAddr);
                    mysqlArgs.Add("user", EnvironmentInfo.UserName);
                    mysqlArgs.Add("database", EnvironmentInfo.DbName);
                    mysqlArgs.Add("port", EnvironmentInfo.Port);
                    mysqlArgs.Add("password", EnvironmentInfo.Password);
                    string binPath = Path.Combine(EnvironmentInfo.MySqlBinPath, "bin");
                    MySqlHelper.CreateDataBase(mysqlArgs, binPath, scriptFile, EnvironmentInfo.LstScripts.Count);
                    MySqlHelper.ExecuteOtherScript(EnvironmentInfo.LstScripts, string.Format("V{0}", EnvironmentInfo.DisplayVersion));
                    break;
                case 2://不操作数据库
                    break;
            }
            // With DbAction 2 the config is left untouched; otherwise the connection string is
            // written into the config of the first shortcut entry's executable inside desDir.
            if (EnvironmentInfo.DbAction != 2)
                SetBoxConnectString(Path.Combine(desDir, EnvironmentInfo.LstShortCutInfo[0].ExecuteFile + ".config"));
        }

        /// <summary>
        /// Finds the appSettings entry whose key is ConnectString and replaces its value with one
        /// built from the entered server, port, user, password and database, then saves the file in
        /// place; the entry must already exist in the file.
        /// </summary>
        private static void SetBoxConnectString(string configFile)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(configFile);
            var node = (XmlElement)xmlDoc.SelectSingleNode("configuration/appSettings/add[@key='ConnectString']");
            node.SetAttribute("value", string.Format("Data Source={0};Port={1};User ID={2};Password={3};Initial Catalog={4};Charset=utf8;",
                EnvironmentInfo.IpAddr, EnvironmentInfo.Port, EnvironmentInfo.UserName, EnvironmentInfo.Password, EnvironmentInfo.DbName));
            xmlDoc.Save(configFile);
        }

        /// <summary>
        /// Runs when the worker ends; an error leaves the bar where it stopped and shows the
        /// message, and only a clean run reaches 100% and raises OnCopyCompleted.
        /// </summary>
        void _bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            if (e.Error != null)
            {
                //复制、数据库或配置出错：停在这一步显示原因，不报完成
                ProcessStatus.GetInstance().ProcessMessage = string.Format("安装失败：{0}", e.Error.Message);
                return;
            }
            ProcessStatus.GetInstance().ProcessValue = 100;
            ProcessStatus.GetInstance().ProcessPercent = string.Format("{0}%", 100); 
            if (OnCopyCompleted != null)
            {
                OnCopyCompleted();
            }
        }
        //完成进度报指
        void _bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Codes from the worker: 1 names the file being copied, 2 turns a copied-file count
            // into a percentage, and 3 to 6 set fixed step positions of 5, 35, 70 and 90 percent.
            switch (e.ProgressPercentage)
            {
                case 1:
                    ProcessStatus.GetInstance().ProcessMessage = string.Format("正在复制文件:{0}",e.UserState.ToString());
                    break;
                case 2:
                    // Count over total times 100, truncated: 37 of 200 files gives 18.5, shown as
                    // 18.
                    int prec = (int)((float)(int.Parse(e.UserState.ToString())) / _totalFiles * 100);
                    ProcessStatus.GetInstance().ProcessValue = prec;
                    ProcessStatus.GetInstance().ProcessPercent = string.Format("{0}%", prec);
                    break;
                case 3:
                    ProcessStatus.GetInstance().ProcessValue = 5;
                    ProcessStatus.GetInstance().ProcessPercent = string.Format("{0}%", 5);
                    ProcessStatus.GetInstance().ProcessMessage = "正在复制mysql安装程序到安装目录...";
                    break;
                case 4:
                    ProcessStatus.GetInstance().ProcessValue = 35;
                    ProcessStatus.GetInstance().ProcessPercent = string.Format("{0}%", 35);
                    ProcessStatus.GetInstance().ProcessMessage = "正在复制卸载程序到安装目录...";
                    break;
                case 5:     
                    ProcessStatus.GetInstance().ProcessValue = 70;
                    ProcessStatus.GetInstance().ProcessPercent = string.Format("{0}%", 70);
                    ProcessStatus.GetInstance().ProcessMessage = "正在解压mysql的压缩文件...";
                    break;
                case 6:
                    ProcessStatus.GetInstance().ProcessValue = 90;
                    ProcessStatus.GetInstance().ProcessPercent = string.Format("{0}%", 90);
                    ProcessStatus.GetInstance().ProcessMessage = "正在安装mysql数据库...";
                    break;
                default:

                    break;
            }

        }
        /// <summary>
        /// Takes a drive letter such as "C", matches "C:\" against each drive's root name, and
        /// returns that drive's free space in megabytes (bytes divided by 1024*1024); an unknown
        /// letter gives 0.
        /// </summary>
        public static long GetHardDiskFreeSpace(string hardDiskName)
        {
            long freeSpace = 0;
            hardDiskName = hardDiskName + @":\";
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo driveInfo in drives)
            {
                if (driveInfo.Name == hardDiskName)
                {
                    freeSpace = driveInfo.TotalFreeSpace / (1024 * 1024);
                }
            }
            return freeSpace;
        }

        /// <summary>
        /// Sums file sizes in bytes over the folder and all its subfolders recursively; a missing
        /// folder counts as 0.
        /// </summary>
        public static long GetDirectoryLength(string dirPath)
        {
            if (!Directory.Exists(dirPath))
                return 0;
            long len = 0;
            DirectoryInfo di = new DirectoryInfo(dirPath);
            foreach (FileInfo fi in di.GetFiles())
            {
                len += fi.Length;
            }
            DirectoryInfo[] dis = di.GetDirectories();
            if (dis.Length > 0)
            {
                for (int i = 0; i < dis.Length; i++)
                {
                    len += GetDirectoryLength(dis[i].FullName);
                }
            }
            return len;
        }
        /// <summary>
        /// 拷贝目录及其目录下所有文件
        /// </summary>
        /// <param name="OPath">源目录（欲拷贝的文件夹）</param>
        /// <param name="Npath">新目录（拷贝到的目录）</param>
        /// <param name="ContainSubFolder">是否包含子目录</param>
        public void CopyFile(string OPath, string Npath, bool ContainSubFolder)
        {
            // Copies the files of one folder, overwriting existing ones, after creating the target
            // folder if needed, then recurses into each subfolder when ContainSubFolder is true,
            // mirroring the tree under Npath.
            DirectoryInfo dir = new DirectoryInfo(OPath);
            FileInfo[] file = dir.GetFiles();

            if (!Directory.Exists(Npath))
            {
                Directory.CreateDirectory(Npath);
            }

            if (file != null && file.Length > 0)
            {
                foreach (FileInfo f in file)
                {
                    File.Copy(f.FullName, Npath + @"\" + f.Name, true);
                    //原本打算去掉进度相关的信号，但是进度条和进度文字的显示实在是不匹配，让用户感觉有点不太很舒服，所有还是决定做个动态效果
                    _bgw.ReportProgress(1, f.FullName);
                    // Both codes are sent for every file: 1 updates the message, and 2 carries the
                    // running count for the percentage.
                    _bgw.ReportProgress(2, ++operatedFiles);
                }
            }
            if (ContainSubFolder)
            {
                DirectoryInfo[] directory = dir.GetDirectories();
                if (directory != null && directory.Length > 0)
                {
                    foreach (DirectoryInfo d in directory)
                    {
                        CopyFile(d.FullName, Npath + @"\" + d.Name, ContainSubFolder);
                    }
                }
            }
        }


        #region 递归计算出需要copy的文件总数
        /// <summary>
        /// Adds one to _totalFiles for each file found under srcdir at any depth and returns the
        /// running total, not the count for srcdir alone.
        /// </summary>
        public int CalculateDirectory(string srcdir)
        {
            // Any exception stops the scan of the current folder only; files already counted stay
            // in the total, and a parent folder's scan goes on because each recursive call catches
            // its own errors.
            try
            {
                //遍历目录中所有的文件和目录
                foreach (string fileordir in Directory.GetFileSystemEntries(srcdir))
                {
                    if (Directory.Exists(fileordir)) //判断这个遍历到的是目录还是文件
                    {
                        //如果是目录，递归进行再次遍历
                        CalculateDirectory(fileordir);
                    }
                    else
                    {
                        //如果是文件，累加总数
                        _totalFiles++;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            return _totalFiles;
        } 
        #endregion
    }
}
