/*
 * Runs a system check screen that gathers OS, memory, CPU, disk, .NET and port details on a
 * background task, then decides whether installation may continue. Text is collected through
 * dispatcher calls into a detached paragraph, which is swapped into the rich text box at the end.
 * Next is enabled only on a 64-bit machine with enough memory, and it hands off to MainWindow at
 * the same position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using CommonTools;
using CommonTools.Common;

namespace Setup
{
    /// <summary>
    /// CheckSys.xaml 的交互逻辑
    /// </summary>
    public partial class CheckSys : Window
    {
        /// <summary>
        /// Created on the first Next click and reused on later clicks, so repeated clicks never
        /// build a second MainWindow.
        /// </summary>
        private Window _nextWindow;
        public bool CanSetup { get; set; }

        public CheckSys()
        {
            InitializeComponent();
            // The title follows AppName on the ProcessStatus singleton, which InitEnvironment sets
            // before App.OnStartup constructs this window.
            toolTitle.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("AppName") { Source = ProcessStatus.GetInstance() });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CheckSysInfo(null, null);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CMessageBox.Show("确定退出安装吗？", CMessageBoxButton.OKCancel, this) == CMessageBoxResult.OK)
                Environment.Exit(0);
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (_nextWindow == null)
                _nextWindow = new MainWindow();

            // The next window opens at this window's position, and this window is hidden rather
            // than closed, so it stays alive.
            _nextWindow.Left = Left;
            _nextWindow.Top = Top;
            _nextWindow.Show();
            this.Hide();
        }

        /// <summary>
        /// 检查系统信息
        /// </summary>
        private void CheckSysInfo(object sender, RoutedEventArgs e)
        {
            // Both buttons stay disabled while the check runs; ReCheck comes back at the end, and
            // Next only when the verdict allows installing.
            ReCheckBtn.IsEnabled = false;
            NextBtn.IsEnabled = false;

            MsgText.Document.Blocks.Clear();
            MsgText.AppendText("正在查询系统信息....");
            // The paragraph is filled off-screen and attached only at the end, so the placeholder
            // text stays visible until every line is ready.
            Paragraph para = new Paragraph();
            Task.Factory.StartNew(() =>
            {
                StringBuilder info = new StringBuilder("操作系统:" + SystemInfo.GetOSVersion());
                info.Append(Environment.Is64BitOperatingSystem ? " 64位" : " 32位");
                info.AppendLine("");
                info.AppendLine("系统版本:" + Environment.OSVersion.VersionString);

                int memSize = 0;
                // memSize receives the figure used by the 4G test below; the returned string is
                // only shown.
                info.AppendLine("内存大小:" + SystemInfo.GetPhysicalMemory(out memSize));

                info.AppendLine("CPU 信息:" + SystemInfo.GetCPU());
                info.AppendLine("磁盘情况:" + SystemInfo.GetDiskInfo());
                string dotnetVersion = SystemInfo.GetDotNetVersion();
                info.AppendLine(".Net版本:" + dotnetVersion);

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    para.Inlines.Add(new Run() { Text = info.ToString() });
                }));

                // Each pair maps a port to the id of its owning process, and 0 is treated as free;
                // Distinct keeps the list unique if ports are added.
                List<KeyValuePair<int, int>> uses = SystemInfo.PortInUseInfo(new List<int>() { 3306, 8021, 8022, 8023, 8025 }.Distinct().ToArray());
                uses.ForEach(item =>
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (item.Value == 0)
                        {
                            para.Inlines.Add(new Run(string.Format("端口 {0}:可用{1}", item.Key, Environment.NewLine)));
                        }
                        else
                        {
                            string processName = "";
                            try
                            {
                                // GetProcessById throws when the process has exited or is
                                // inaccessible, so the name stays empty while the id is still
                                // shown.
                                processName = System.Diagnostics.Process.GetProcessById(item.Value).ProcessName;
                            }
                            catch (Exception)
                            {
                                //占用端口的进程已退出或无权访问
                            }
                            para.Inlines.Add(new Run(string.Format("端口 {0}:被进程{1}/{2}占用{3}", item.Key, processName, item.Value, Environment.NewLine)) { Foreground = Brushes.DarkOrange });
                        }
                    }));
                });

                // Only the first matching case is reported: 32-bit and low memory block
                // installing, while busy ports only warn. For example, a 64-bit machine with 8 GB
                // and one busy port gets the orange warning and an enabled Next.
                if (Environment.Is64BitOperatingSystem == false)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        var str = Environment.NewLine + "智行车场盒子不支持在32位电脑上安装";
                        para.Inlines.Add(new Run() { Text = str, FontSize = 14, Foreground = Brushes.Red });
                    }));
                }
                else if (memSize < 4)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        var str = Environment.NewLine + "智行车场盒子要求4G以上内存，当前系统内存不满足要求，无法安装";
                        para.Inlines.Add(new Run() { Text = str, FontSize = 14, Foreground = Brushes.Red });
                    }));
                }
                else if (uses.Any(x => x.Value != 0))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        var str = Environment.NewLine + "部分默认端口被占用,请在安装时注意修改端口";
                        para.Inlines.Add(new Run() { Text = str, FontSize = 14, Foreground = Brushes.OrangeRed });
                        NextBtn.IsEnabled = true;
                    }));
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        var str = Environment.NewLine + "系统满足智行车场盒子当前版本要求,可以安装智行车场盒子";
                        para.Inlines.Add(new Run() { Text = str, FontSize = 14, Foreground = Brushes.Green });
                        NextBtn.IsEnabled = true;
                    }));
                }
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MsgText.Document.Blocks.Clear();
                    MsgText.Document.Blocks.Add(para);
                    ReCheckBtn.IsEnabled = true;
                    MsgText.ScrollToEnd();
                }));
            });
        }

        /// <summary>
        /// Returns a negative, zero or positive value from Version.CompareTo after making both
        /// strings fit System.Version, which needs two to four numeric parts; non-numeric parts
        /// still make the constructor throw.
        /// </summary>
        public int CompareVersion(string version1, string version2)
        {
            Func<string, string> fn = x =>
            {
                // A bare number gets a minor part, so "5" becomes "5.0".
                if (x.IndexOf('.') < 0)
                {
                    x += ".0";
                }
                if (x.ToCharArray().Count(item => item == '.') > 3)
                {
                    int num = 4;
                    StringBuilder temp = new StringBuilder();
                    x.ToCharArray().ToList().ForEach(item =>
                    {
                        if (num <= 0)
                        {
                            return;
                        }
                        if (item == '.')
                        {
                            if (--num > 0)
                            {
                                temp.Append(item);
                            }
                            return;
                        }
                        temp.Append(item);
                    });
                    x = temp.ToString();
                }
                return x;
            };
            version1 = fn(version1);
            version2 = fn(version2);

            var ss = new Version(version1);
            var cc = new Version(version2);
            return ss.CompareTo(cc);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Dragging starts only when the press falls inside the titleBar bounds, so clicks
            // elsewhere still reach their controls; DragMove also needs the left button down.
            Point p = e.GetPosition(titleBar);
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && p.X >= 0 && p.X < titleBar.ActualWidth && p.Y >= 0 && p.Y < titleBar.ActualHeight)
                this.DragMove();
        }
    }
}
