using System;

namespace ValbeNex.Entities.DBModel
{
    /// <summary>
    /// Mapped to table sys_cloud_info through DbMappingConfig. The int fields (XmppPort,
    /// PlatformID, FileMode) read as 0 when not set, and the string fields read as null.
    /// </summary>
    public class SysCloudInfo
    {
        public SysCloudInfo()
        {

        }
        /// <summary>
        /// A plain string, so no GUID format is enforced on it here.
        /// </summary>
        public string CGUID { get; set; }

        /// <summary>
        /// XmppDomain
        /// </summary>

        public string XmppDomain { get; set; }

        /// <summary>
        /// XmppPort
        /// </summary>

        public int XmppPort { get; set; }

        /// <summary>
        /// XmppUserName
        /// </summary>

        public string XmppUserName { get; set; }

        /// <summary>
        /// XmppPwd
        /// </summary>

        public string XmppPwd { get; set; }

        /// <summary>
        /// JIDDataUpload
        /// </summary>

        public string JIDDataUpload { get; set; }

        /// <summary>
        /// JIDFileUpload
        /// </summary>

        public string JIDFileUpload { get; set; }

        /// <summary>
        /// XmppMode
        /// </summary>

        public string XmppMode { get; set; }

        /// <summary>
        /// XmppResource
        /// </summary>

        public string XmppResource { get; set; }

        /// <summary>
        /// PlatformID
        /// </summary>

        public int PlatformID { get; set; }

        /// <summary>
        /// PlatformName
        /// </summary>

        public string PlatformName { get; set; }

        /// <summary>
        /// Url
        /// </summary>

        public string Url { get; set; }

        /// <summary>
        /// FileMode
        /// </summary>

        public int FileMode { get; set; }
    }
}
