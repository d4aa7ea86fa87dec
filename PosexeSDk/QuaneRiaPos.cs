namespace Alvotro.Dravaro.CityCard
{
    /// <summary>
    /// Command codes for the POS protocol. Each SendDictates value is the FunctionCode of the same
    /// operation with 0x80 set. For example, OT_INITREADER 0x06 | 0x80 = InitialCard 0x86, up to
    /// OT_READLOG 0x0D and READLOG 0x8D. Keep the two enums paired when adding a command.
    /// </summary>
    public class QuaneRiaPos
    {
        /// <summary>
        /// 功能码
        /// </summary>
        public enum FunctionCode
        {
            /// <summary>
            ///未使用
            /// </summary>
            NoUsed = 0x00,
            /// <summary>
            /// 入园请求数据帧
            /// </summary>
            InParkDataFrame = 0x01,
            /// <summary>
            /// 出园请求数据帧
            /// </summary>
            OutParkDataFrame = 0x02,
            /// <summary>
            /// 停车场坐标数据帧
            /// </summary>
            ParkPlaceDataFrame = 0x03,
            /// <summary>
            /// 预留
            /// </summary>
            Obligate = 0x04,
            /// <summary>
            /// 确认数据帧
            /// </summary>
            ConfirmDataFrame = 0x05,
            /// <summary>
            /// 初始化POS机与读卡器初始化命令
            /// </summary>
            OT_INITREADER = 0x06,
            /// <summary>
            /// 指定卡片消费及相应消费数据返回
            /// </summary>
            OT_READCARD = 0x07,
            /// <summary>
            /// 获取CPU卡内的 基本数据内容
            /// </summary>
            OT_CARDOPRATION = 0x08,
            /// <summary>
            /// 卡片检查命令
            /// </summary>
            OT_LOCKCARD = 0x09,
            /// <summary>
            /// 重传交易凭证
            /// </summary>
            OT_GETPROOF = 0x0A,
            /// <summary>
            /// 设置参数(主要设置二维码读卡器参数)
            /// </summary>
            OT_SETPARAM = 0x0B,
            /// <summary>
            /// 读卡查询
            /// </summary>
            OT_READCARDPR = 0x0C,
            /// <summary>
            /// 数据明细查询(从POS机取指定交易日期和记录顺序号的交易记录、获取POS机最新的交易记录)
            /// </summary>
            OT_READLOG = 0x0D
        }

       /// <summary>
       /// 应答命令
       /// </summary>
        public enum ResponseDictates
        {
            /// <summary>
            /// 成功处理命令
            /// </summary>
            DictateSuccess = 0x0,
            /// <summary>
            /// 校验错误
            /// </summary>
            InspectionError = 0x01,
            /// <summary>
            /// 无效命令
            /// </summary>
            InvalidDictate = 0x02,
            /// <summary>
            /// 输入参数错误，即各数据类型的含义错误
            /// </summary>
            InputParameterError = 0x03,
            /// <summary>
            /// 认证失败
            /// </summary>
            AuthenticationFail= 0x10,
            /// <summary>
            /// 读卡失败
            /// </summary>
            ReadCardfault = 0x11,
            /// <summary>
            /// 写卡失败
            /// </summary>
            WriteCardfault = 0x12,
            /// <summary>
            /// 操作卡片时失去连接
            /// </summary>
            CardMovingWhenOperating = 0x13,
            /// <summary>
            /// 无效卡片
            /// </summary>
            InvalidCard = 0x14,
            /// <summary>
            /// 从POS机中读不到交易记录
            /// </summary>
            NoDealRecord = 0x16,
            /// <summary>
            /// 交易失败，重新读卡/寻卡
            /// </summary>
            DealBreakDownReReadCard = 0x17,
            /// <summary>
            /// PSAM卡故障
            /// </summary>
            PSAMCardfault = 0x71,
            /// <summary>
            /// POS故障:包括该返回数据 出错(此时没有返回校验值)、消费参数出错、连接中心出错(银行原因)
            /// </summary>
            PosFault = 0x70,
            /// <summary>
            /// This is the highest response code. Every ResponseDictates value stays below 0x80, so
            /// none of them can equal a SendDictates value. The values are not contiguous: 0x15 is
            /// absent, and 0x70 is listed after 0x71.
            /// </summary>
            UnKnowError = 0x7F
        }

        /// <summary>
        /// 下达命令
        /// </summary>
        public enum SendDictates
        {
            /// <summary>
            /// POS机初始化
            /// 通讯协议
            /// </summary>
            InitialCard = 0x86,
            /// <summary>
            /// 读卡
            /// </summary>
            ReadCardInfo = 0x87,
            /// <summary>
            /// 卡片检查命令
            /// </summary>
            CardOpration = 0x88,
            /// <summary>
            /// 锁卡命令
            /// </summary>
            CardLock = 0x89,
            /// <summary>
            /// 重印凭证
            /// </summary>
            ReFetchProof = 0x8A,
            /// <summary>
            /// 设置参数(主要设置二维码读卡器参数)
            /// </summary>
            SETPARAM = 0x8B,
            /// <summary>
            /// 读卡查询
            /// </summary>
            READCARDPR = 0x8C,
            /// <summary>
            /// 数据明细查询(从POS机取指定交易日期和记录顺序号 的交易记录、获取POS机最新的交易记录)
            /// </summary>
            READLOG = 0x8D

        }
    }
}
