/*
 * Final window after installation: it grants file permissions on the install folder through
 * FileHelper and offers to launch the product. Both exit paths delete one of two executables named
 * by ShortCutInfo entries 1 and 3, chosen by AppType, and then end the process. Finishing can also
 * start the other executable first.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Threading;
using System.IO;
using CommonTools;
using CommonTools.Common;

namespace Setup
{
    /// <summary>
    /// InstallSuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InstallSuccessWindow : Window
    {
        const string Windows10 = "10.0";
        public InstallSuccessWindow()
        {
            InitializeComponent();
            toolTitle.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("AppName") { Source = ProcessStatus.GetInstance() });
            // Builds "Major.Minor" and compares it with "10.0"; on a match the run-after-install
            // checkbox is hidden.
            if (Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor == Windows10)
            {
                this.ckRunBox.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.ckRunBox.Visibility = System.Windows.Visibility.Visible;
            }
            FileHelper.AddSecurityControll2File(EnvironmentInfo.InstallPath);
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (EnvironmentInfo.AppType == enumAppType.LorlaDex)
            {
                // Needs at least four ShortCut entries. The path joins InstallPath, TopFolder and
                // the entry file, so C:\Apps\Box plus Box gives C:\Apps\Box\Box\file; File.Delete
                // does not throw when the file itself is absent.
                File.Delete(EnvironmentInfo.InstallPath + @"\" + EnvironmentInfo.TopFolder + @"\" + EnvironmentInfo.LstShortCutInfo[3].ExecuteFile);
            }
            else
            {
                File.Delete(EnvironmentInfo.InstallPath + @"\" + EnvironmentInfo.TopFolder + @"\" + EnvironmentInfo.LstShortCutInfo[1].ExecuteFile);
            }
            Environment.Exit(0);
        }

        private void btnInstallSuccess_Click(object sender, RoutedEventArgs e)
        {
            var runpath = "";
            if (EnvironmentInfo.AppType == enumAppType.LorlaDex)
            {
                // LorlaDex keeps and runs entry 1 and deletes entry 3; other types swap the two.
                runpath = EnvironmentInfo.LstShortCutInfo[1].ExecuteFile;
                File.Delete(EnvironmentInfo.InstallPath + @"\" + EnvironmentInfo.TopFolder + @"\" + EnvironmentInfo.LstShortCutInfo[3].ExecuteFile);
            }
            else
            {
                runpath = EnvironmentInfo.LstShortCutInfo[3].ExecuteFile;
                File.Delete(EnvironmentInfo.InstallPath + @"\" + EnvironmentInfo.TopFolder + @"\" + EnvironmentInfo.LstShortCutInfo[1].ExecuteFile);
            }
            if (ckRunBox.IsChecked.Value)
            {
                // The launch runs on its own thread, and the 500 ms pause gives it time to start
                // before Environment.Exit ends the process.
                var t = new Thread(new ThreadStart(() =>
                {
                    CommandLineHelper.ExecuteExeFile(EnvironmentInfo.InstallPath + @"\" + EnvironmentInfo.TopFolder + @"\" + runpath);
                }));
                t.Start();
                Thread.Sleep(500);
            }
            Environment.Exit(0);
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point p = e.GetPosition(titleBar);
            // Same title bar drag rule as the system check window.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && p.X >= 0 && p.X < titleBar.ActualWidth && p.Y >= 0 && p.Y < titleBar.ActualHeight)
                this.DragMove();
        }
    }
}
