/*
 * Shows install progress and starts the install once the window has loaded. Its message, percent,
 * bar and title are bound to the shared ProcessStatus instance that the installer code writes to,
 * and on OnInstallCompleted the window opens the success window and hides itself.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CommonTools;

namespace Setup
{
    /// <summary>
    /// InstallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InstallWindow
    {
        public InstallWindow()
        {
            InitializeComponent();
            // The source is the ProcessStatus singleton, the same object FileDirHelper and
            // InstallHelper update during the install.
            txtInstallMsg.SetBinding(TextBlock.TextProperty, new Binding("ProcessMessage") { Source = ProcessStatus.GetInstance() });
            txtInstallPercent.SetBinding(TextBlock.TextProperty, new Binding("ProcessPercent") { Source = ProcessStatus.GetInstance() });
            pgbProcessPercent.SetBinding(ProgressBar.ValueProperty, new Binding("ProcessValue") { Source = ProcessStatus.GetInstance() });
            toolTitle.SetBinding(TextBlock.TextProperty, new Binding("AppName") { Source = ProcessStatus.GetInstance() });

        }

        private void btnMin_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }


        /// <summary>
        /// 退出系统
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Ends the whole process at once, including any copy or installer-watching threads
            // still running.
            System.Environment.Exit(0);
        }

        //开始安装
        void Install()
        {
            // OnInstallCompleted is static, so the handler is attached before the install starts
            // and stays attached afterwards.
            InstallHelper.OnInstallCompleted += InstallHelper_OnInstallCompleted;
            InstallHelper.InstallLorlaDex();
        }

        void InstallHelper_OnInstallCompleted()
        {
            InstallSuccessWindow success = new InstallSuccessWindow();
            success.Show();
            Hide();
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            System.Windows.Point p = e.GetPosition(titleBar);
            //先判断是否点击在了区域内
            if (e.LeftButton == MouseButtonState.Pressed && p.X >= 0 && p.X < this.titleBar.ActualWidth && p.Y >= 0 && p.Y < this.titleBar.ActualHeight)
            {
                this.DragMove();
            }
        }


        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Starts the install only once the window is loaded, so the bindings are already in
            // place for the first messages.
            Install();
        }
    }
}
