/*
 * Opens and closes camera video sources through ELDETIACameraAdapter and keeps retrying any source
 * that failed to open. A background thread started by the constructor walks the shared failure
 * list once a second. It reopens each entry and removes those that connect.
 */
namespace LorlaDex.Infrastructures.Proxy.ExternInterface
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using LorlaDex.Entities.EnterOutManage;

    public class VideoSourceProxy : IVideoSourceProxy
    {
        private Thread _thread;
        private List<VideoSource> _failureList = new List<VideoSource>();
        /// <summary>
        /// Static, so the lists of all VideoSourceProxy instances are guarded by this one lock.
        /// </summary>
        private static object _threadLock = new object();
        public VideoSourceProxy()
        {
            _thread = new Thread(ConnectLoop);
            _thread.IsBackground = true;
            _thread.Start();
        }

        private void ConnectLoop()
        {
            List<VideoSource> successList = new List<VideoSource>();
            while (true)
            {
                try
                {
                    successList.Clear();
                    lock (_threadLock)
                    {
                        // OpenVideoSource takes the same lock again; C# monitors are reentrant, so
                        // this does not deadlock, and a repeated failure is not re-added because
                        // its IP is already listed.
                        foreach (VideoSource source in _failureList)
                        {
                            bool ret = OpenVideoSource(source);
                            if (ret)
                            {
                                successList.Add(source);
                            }
                        }
                    }
                    lock (_threadLock)
                    {
                        // Removal happens after the loop because a List cannot be modified while
                        // it is being enumerated.
                        successList.ForEach(x => { _failureList.Remove(x); });
                    }
                    Thread.Sleep(1000);
                }
                catch (System.Exception )
                {
                    
                }
            }
        }

        public bool CloseVideoSource(VideoSource source)
        {
            return ELDETIACameraAdapter.Close(source.IPAddress, source.Channel, source.LoginID, source.DisplayHandler);
        }

        public bool OpenVideoSource(VideoSource source)
        {
            int loginID = 0;
            bool ret = ELDETIACameraAdapter.Connect(source.IPAddress, source.Channel, source.DisplayHandler, out  loginID);            
            if (ret)
            {
                // The login ID from the adapter is stored on the source so that CloseVideoSource
                // can pass it back.
                source.LoginID = loginID;
            }
            else
            {
                lock (_threadLock)
                {
                    // A failed source is queued only if no queued entry shares its IPAddress, so a
                    // second channel on the same address is not retried.
                    var sameSource = _failureList.Where(x => x.IPAddress == source.IPAddress);
                    if (sameSource == null || sameSource.Count() <= 0)
                    {
                        _failureList.Add(source);
                    }
                }
            }
            return ret;
        }
    }
}
