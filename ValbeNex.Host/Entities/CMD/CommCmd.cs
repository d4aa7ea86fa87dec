namespace ValbeNex.Entities.CMD
{
    /// <summary>
    /// Down codes carry the product-type suffix; Upload codes are bare strings.
    /// </summary>
    public class CommCmd
    {
        public CommCmd()
        {
        }

        /// <summary>
        /// 下行
        /// </summary>
        public class Down
        {
            public Down() { }

            /// <summary>
            /// Static field initializers run in textual order, so productType must stay above the
            /// fields that use it. If it were declared after them, it would still be null when they
            /// are built, and "7D1_" + null would give "7D1_". As declared, DownThresholdConfig is
            /// "7D1_6".
            /// </summary>
            static string productType = "6";
            /// <summary>
            /// 阈值报警配置下发
            /// </summary>
            public static string DownThresholdConfig = "7D1_" + productType;
            /// <summary>
            /// 盒子升级下发
            /// </summary>
            public static string DownLorlaDexUpdate = "711_" + productType;
            /// <summary>
            /// 盒子重启下发
            /// </summary>
            public static string DownLorlaDexRestart = "775_" + productType;
            /// <summary>
            /// 盒子快照下发
            /// </summary>
            public static string DownEquipmentSnapshot = "727_" + productType;
        }
        /// <summary>
        /// 上行
        /// </summary>
        public class Upload { 
            public Upload() { }
            /// <summary>
            /// 上传业务节点
            /// </summary>
            public static string uploadBussinessNode = "7D4";
            /// <summary>
            /// 上传网络事件
            /// </summary>
            public static string uploadNetworkEvent = "7D0";
            /// <summary>
            /// 上传阈值数据
            /// </summary>
            public static string uploadThresholdRequest = "7D5";
            /// <summary>
            /// 上传升级信息
            /// </summary>
            public static string uploadVersionUpdateInfo = "712";
        }
    }
}
