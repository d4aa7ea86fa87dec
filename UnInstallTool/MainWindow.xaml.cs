/*
 * First window of the tool. It loads shared state and offers a full uninstall or one that keeps
 * the database, checking first for running application processes. Either button sets
 * EnvironmentInfo.Action (0 full, 1 keep), creates UnInstallWindow, whose load starts the work,
 * and hides itself. Close and Exit end the whole process at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Threading;
using System.Windows.Input;
using CommonTools;
using System.Diagnostics;

namespace UnInstallTool
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            CommonTools.Common.ProcessHelper.KeepOneProcess(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);
            // Must run before the binding below and before any uninstall, since it fills AppName
            // and RegisterInfo.
            EnvironmentInfo.InitEnvironment();
            toolTitle.SetBinding(TextBlock.TextProperty,
              new Binding("AppName") { Source = CommonTools.ProcessStatus.GetInstance() });
        }


        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
        }


        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point tMousePosition = e.GetPosition(titleBar);
            // Dragging starts only when the press lands inside titleBar, measured in titleBar's
            // own coordinates.
            if (e.LeftButton == MouseButtonState.Pressed && tMousePosition.X >= 0.0 && tMousePosition.X < titleBar.ActualWidth && tMousePosition.Y >= 0.0 && tMousePosition.Y < titleBar.ActualHeight)
            {
                this.DragMove();
            }
        }

        private void btnUninstall_Click(object sender, RoutedEventArgs e)
        {
            bool canUninstall = true;
            Process[] myproc = Process.GetProcesses();
            if (myproc.Length > 0)
            {
                // Names match by substring. Yes kills the first match and stops the scan, leaving
                // later matches unchecked. No marks the uninstall as cancelled but keeps scanning,
                // so each further match asks again and cannot undo that refusal.
                foreach (Process item in myproc)
                {
                    if (item.ProcessName.Contains("LorlaDex.Infrastructures.View.Main") || item.ProcessName.Contains("LorlaDex.Infrastructures.View.CenterChargeMain"))
                    {
                        if (CommonTools.CMessageBox.Show("程序正在运行，是否继续卸载？",
                        CommonTools.CMessageBoxButton.YesNo, this) == CommonTools.CMessageBoxResult.Yes)
                        {
                            item.Kill();
                            Thread.Sleep(1000);
                            break;
                        }
                        else
                        {
                            canUninstall = false;
                        }
                    }

                }
            }
            // Asked even when the process prompt was already refused; a No here also cancels.
            if (CommonTools.CMessageBox.Show("MySQL数据库将被卸载，是否继续卸载？",
                        CommonTools.CMessageBoxButton.YesNo, this) != CommonTools.CMessageBoxResult.Yes)
            {
                canUninstall = false;
            }
            if (canUninstall)
            {
                // Set before the window is created, since its Loaded handler starts the work that
                // reads Action.
                EnvironmentInfo.Action = 0;
                UnInstallWindow uw = new UnInstallWindow();
                uw.Show();
                this.Hide();
            }


        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
        }

        private void btnKeepMySql_Click(object sender, RoutedEventArgs e)
        {
            // Same process check as btnUninstall_Click but without the database prompt; Action 1
            // makes DoWork skip the MysqlFolder stage and DeleteRemainFile skip subfolders.
            bool canUninstall = true;
            Process[] myproc = Process.GetProcesses();
            if (myproc.Length > 0)
            {
                foreach (Process item in myproc)
                {
                    if (item.ProcessName.Contains("LorlaDex.Infrastructures.View.Main") || item.ProcessName.Contains("LorlaDex.Infrastructures.View.CenterChargeMain"))
                    {
                        if (CommonTools.CMessageBox.Show("程序正在运行，是否继续卸载？",
                        CommonTools.CMessageBoxButton.YesNo, this) == CommonTools.CMessageBoxResult.Yes)
                        {
                            item.Kill();
                            Thread.Sleep(1000);
                            break;
                        }
                        else
                        {
                            canUninstall = false;
                        }
                    }

                }
            }

            if (canUninstall)
            {
                EnvironmentInfo.Action = 1;
                UnInstallWindow uw = new UnInstallWindow();
                uw.Show();
                this.Hide();
            }
        }
    }
}
