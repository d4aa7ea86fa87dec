/*
 * Keeps one shared object that holds an Autofac container and a log event. Instance creates it on
 * the first call and returns that same object afterwards. Container must be assigned before
 * ResolveType, which looks up a registration by its string name. Write passes text to any log
 * subscribers.
 */
using Autofac;

namespace LorlaDex.Adapters.WcfBase
{
    /// <remarks>记录日志</remarks>
     public delegate void WriteLogHandler(string LogInfo);

    /// <summary>
    ///  Global 存储IOC设置
    /// </summary>
     public class GlobalIOCSetting
    {
        private static GlobalIOCSetting m_Setting;
        private GlobalIOCSetting()
        { 
        }

        public event WriteLogHandler  OnWriteLog;

        public void Write(string LogInfo)
        {
            // With no subscribers, the log text is dropped.
            if (OnWriteLog != null)
            {
                OnWriteLog(LogInfo);
            }
        }

         public static GlobalIOCSetting Instance()
        {
            if (m_Setting == null)
            {
                m_Setting = new GlobalIOCSetting();
            }

            return m_Setting;
        }

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        /// <value>The container.</value>
        public IContainer Container { private get; set; }


        public T ResolveType<T>(string type)
        {
            return Container.ResolveNamed<T>(type);
        }

    }
}
