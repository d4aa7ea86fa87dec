/*
 * Final window after a completed uninstall, with its title bound to the shared AppName. The
 * confirm button hands off to FileDirHelper.DeleteRemainFile, which schedules removal of the
 * tool's own folder and exits; the close button exits without that cleanup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace UnInstallTool
{

    /// <summary>
    /// UnInstallSuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UnInstallSuccessWindow : Window
    {
        public UnInstallSuccessWindow()
        {
            InitializeComponent();
            toolTitle.SetBinding(TextBlock.TextProperty,
               new Binding("AppName") { Source = CommonTools.ProcessStatus.GetInstance() });
        }


        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Leaves the tool's folder in place, since DeleteRemainFile is not called.
            Environment.Exit(0);
        }

        private void btnUnInstallSuccess_Click(object sender, RoutedEventArgs e)
        {
            // Does not return: DeleteRemainFile ends the process after starting the delayed
            // delete.
            FileDirHelper.DeleteRemainFile();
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
    }
}
