/*
 * Progress window that starts the uninstall when it loads and shows status through bindings to the
 * ProcessStatus singleton, which the deletion worker updates. On completion it opens
 * UnInstallSuccessWindow and hides; if deletion fails it stays open and shows the failure message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace UnInstallTool
{
    /// <summary>
    /// UnInstallWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UnInstallWindow : Window
    {
        public UnInstallWindow()
        {
            InitializeComponent();
            // Message, percent text and bar value all bind to the singleton, so updates made by
            // FileDirHelper's progress handler appear here without code in this window.
            txtInstallMsg.SetBinding(TextBlock.TextProperty,
                new Binding("ProcessMessage") { Source = CommonTools.ProcessStatus.GetInstance() });
            txtInstallPercent.SetBinding(TextBlock.TextProperty,
                new Binding("ProcessPercent") { Source = CommonTools.ProcessStatus.GetInstance() });
            pgbProcessPercent.SetBinding(ProgressBar.ValueProperty,
                new Binding("ProcessValue") { Source = CommonTools.ProcessStatus.GetInstance() });
            toolTitle.SetBinding(TextBlock.TextProperty,
                new Binding("AppName") { Source = CommonTools.ProcessStatus.GetInstance() });
        }



        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the process even in the middle of deletion, leaving whatever is not yet
            // removed.
            Environment.Exit(0);
        }


        private void UnInstall()
        {
            // Subscribing before Uninstall matters: when the install folder is missing, the event
            // fires synchronously inside that call.
            UnInstallHelper.OnUnInstallCompleted += new Action(UnInstallHelper_OnUnInstallCompleted);
            UnInstallHelper.Uninstall();
        }

        void UnInstallHelper_OnUnInstallCompleted()
        {
            UnInstallSuccessWindow uisw = new UnInstallSuccessWindow();
            uisw.Show();
            this.Hide();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point tMousePosition = e.GetPosition(titleBar);
            if (e.LeftButton == MouseButtonState.Pressed && tMousePosition.X >= 0.0 && tMousePosition.X < titleBar.ActualWidth && tMousePosition.Y >= 0.0 && tMousePosition.Y < titleBar.ActualHeight)
            {
                this.DragMove();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UnInstall();
        }
    }
}
