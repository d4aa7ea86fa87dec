using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CommonTools
{
    /// <summary>
    /// 安装/卸载进度（单例），窗口绑定它的属性显示标题、进度信息与百分比
    /// </summary>
    public class ProcessStatus : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once when the type loads. Every window that binds to GetInstance() shares these
        /// values.
        /// </summary>
        private static readonly ProcessStatus m_instance = new ProcessStatus();
        private string m_appName;
        private string m_productName;
        private string m_version;
        private string m_processMessage;
        private int m_processValue;
        private string m_processPercent;

        public static ProcessStatus GetInstance()
        {
            return m_instance;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string AppName { get { return m_appName; } set { Set(ref m_appName, value); } }
        public string ProductName { get { return m_productName; } set { Set(ref m_productName, value); } }
        public string Version { get { return m_version; } set { Set(ref m_version, value); } }
        public string ProcessMessage { get { return m_processMessage; } set { Set(ref m_processMessage, value); } }
        public int ProcessValue { get { return m_processValue; } set { Set(ref m_processValue, value); } }
        public string ProcessPercent { get { return m_processPercent; } set { Set(ref m_processPercent, value); } }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged. The name
        /// comes from CallerMemberName, so a setter must call Set directly to report its own
        /// property.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
