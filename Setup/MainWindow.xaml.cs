/*
 * Setup's first window, where the user picks how the database is handled. For an existing MySQL
 * server, the connection fields are tested before they are saved into EnvironmentInfo, and then
 * control passes to InstallWindow. The constructor fills the fields from EnvironmentInfo and
 * MySqlHelper, and preselects the existing-server option when a MySQL service is found. The custom
 * title bar provides dragging, minimising and an exit prompt.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CommonTools;

namespace Setup
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：选择数据库的处理方式（EnvironmentInfo.DbAction：0 安装 MySQL，1 使用本机已有的 MySQL，2 不处理数据库），再开始安装
    /// </summary>
    public partial class MainWindow : Window
    {
        private Window _nextWindow;

        public MainWindow()
        {
            InitializeComponent();
            toolTitle.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("AppName") { Source = ProcessStatus.GetInstance() });
            txtIpAddr.Text = EnvironmentInfo.IpAddr;
            txtPort.Text = EnvironmentInfo.Port;
            txtUserName.Text = EnvironmentInfo.UserName;
            txtMySqlBinPath.Text = MySqlHelper.GetMySqlInstallPath();
            if (MySqlHelper.CheckMySqlInstalledByService())
                rbUseMySql.IsChecked = true;
        }

        private void rbDbAction_Checked(object sender, RoutedEventArgs e)
        {
            // gridMySql can still be null if a radio button is checked while InitializeComponent
            // is building the window, hence the check.
            if (gridMySql != null)
                gridMySql.IsEnabled = rbUseMySql.IsChecked == true;
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            if (rbUseMySql.IsChecked == true)
            {
                // The test connects to information_schema, which every MySQL server has, so only
                // address, port and credentials are checked.
                var conn = string.Format("Data Source={0};User ID={1};Initial Catalog=information_schema;Port={2};Password={3};Charset=utf8;",
                    txtIpAddr.Text, txtUserName.Text, txtPort.Text, pwdPassword.Password);
                if (!MySqlHelper.TestConn(conn))
                {
                    CMessageBox.Show("无法连接该 MySQL，请检查服务器地址、端口、用户名和密码");
                    return;
                }
                if (!Directory.Exists(Path.Combine(txtMySqlBinPath.Text, "bin")))
                {
                    CMessageBox.Show("MySQL 安装目录下没有 bin 目录");
                    return;
                }
                // Values are stored only after both checks pass, so a failed attempt leaves
                // EnvironmentInfo unchanged.
                EnvironmentInfo.IpAddr = txtIpAddr.Text;
                EnvironmentInfo.Port = txtPort.Text;
                EnvironmentInfo.UserName = txtUserName.Text;
                EnvironmentInfo.Password = pwdPassword.Password;
                EnvironmentInfo.MySqlBinPath = txtMySqlBinPath.Text;
                EnvironmentInfo.DbAction = 1;
            }
            else
            {
                // Falls to 0 unless rbNoDb is checked.
                EnvironmentInfo.DbAction = rbNoDb.IsChecked == true ? 2 : 0;
            }

            // The install window is created once and reused, and this window is hidden rather than
            // closed, so it stays alive.
            if (_nextWindow == null)
                _nextWindow = new InstallWindow();
            _nextWindow.Left = Left;
            _nextWindow.Top = Top;
            _nextWindow.Show();
            this.Hide();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Environment.Exit ends the process at once, without closing the other windows
            // normally.
            if (CMessageBox.Show("确定退出安装吗？", CMessageBoxButton.OKCancel, this) == CMessageBoxResult.OK)
                Environment.Exit(0);
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            Point p = e.GetPosition(titleBar);
            // Drags only for presses inside the title bar's bounds; DragMove throws
            // InvalidOperationException unless the left button is down, hence the button check.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed && p.X >= 0 && p.X < titleBar.ActualWidth && p.Y >= 0 && p.Y < titleBar.ActualHeight)
                this.DragMove();
        }
    }
}
