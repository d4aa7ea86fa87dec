namespace FenneTec.QuateRix
{
    // 协议枚举：线上以整数传输；只列出代码里用到的取值，其余取值原样以数字保留

    /// <summary> 凭证类型 </summary>
    public enum enmCredentialType { IC = 0 }

    /// <summary> 凭证状态 </summary>
    public enum enmCredentialState { }

    /// <summary> 证件类型 </summary>
    public enum enmIdentityType { }

    /// <summary> 数据校验类型 </summary>
    public enum enmDataCheckType { }

    /// <summary> 清除数据类型 </summary>
    public enum enmClearDataType { }

    /// <summary> 设备类型 </summary>
    public enum enmDeviceType { }

    /// <summary> 设备参数类型 </summary>
    public enum enmDeviceParamType { }

    /// <summary> 事件类型 </summary>
    public enum enmEventType { }

    /// <summary> 事件等级 </summary>
    public enum enmEventLevel { }

    /// <summary> 编码方式 </summary>
    public enum enmEncodeType { }

    /// <summary> 业务节点类型 </summary>
    public enum enmBizNodeType { }

    /// <summary> 音频控制信号 </summary>
    public enum enmAudioControlType { }

    /// <summary> 收费类型 </summary>
    public enum enmParkChargeType { OvertimeCharge = 0 }

    /// <summary> 远程操作指令 </summary>
    public enum enmAction { start = 0, frontstart = 1, backstart = 2, groupstart = 3 }
}

namespace FenneTec
{
    /// <summary> 运维事件编码 </summary>
    public enum enmMaintainType { }

    /// <summary> 运维事件等级 </summary>
    public enum enmMaintainLevel { }

    /// <summary> 信息发布设备类型 </summary>
    public enum enmInfoType { }
}
