using System;
using System.Collections.Generic;

using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.Maintainance;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 车辆出场信息
    /// </summary>
    public class VehicleOutInfo : VehiclePassInfo
    {
        /// <summary>
        /// 入场时间
        /// </summary>
        public DateTime EnterTime { set; get; }

        /// <summary>
        /// 应收费用
        /// </summary>
        public decimal AccountsReceivable { set; get; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal Discount { set; get; }

        /// <summary>
        /// 套餐信息
        /// </summary>
        public SetMealInfo SetMeal { set; get; }

        /// <summary>
        /// 匹配入场信息
        /// </summary>
        public bool MatchedEnterInfo { set; get; }

        /// <summary>
        /// describe:构造函数
        /// </summary>
        public VehicleOutInfo()
        { 
            
        }
    }

    /// <summary>
    /// 监控迭代需求
    /// 危险事故纪录对象类MonitorInterfaceInfo
    /// </summary>
    public class MonitorInterfaceInfo
    {
        /// <summary>
        /// 套餐名称(该字段从入场记录获取)
        /// </summary>
        public string SetMealName { set; get; }

        /// <summary>
        /// 车牌号或证件号码
        /// </summary>
        public string PlateOrCredentialNo { set; get; }

        /// <summary>
        /// 车辆型号
        /// </summary>
        public string VehicleBrand { set; get; }

        /// <summary>
        /// 人员姓名
        /// </summary>
        public string PersonName { set; get; }

        /// <summary>
        /// 通行方式字符串
        /// </summary>
        [Obsolete("请使用PassModeType")]
        public string PassMode { set; get; }

        /// <summary>
        /// 通行方式
        /// </summary>
        public int PassModeType { set; get; }

        /// <summary>
        /// 事件发生时间
        /// </summary>
        public DateTime EventTime { set; get; }

        /// <summary>
        /// 出入口（true:入口   false:出口）
        /// </summary>
        public bool EnterOrOut { set; get; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { set; get; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public uint DeviceId { set; get; }

        /// <summary>
        /// 其它信息 收费信息
        /// </summary>
        public string Charge { set; get; }

        /// <summary>
        /// 图片路径链表
        /// </summary>
        public List<string> LstImagePath { set; get; }

        /// <summary>
        /// 该序列号唯一标识一条记录，用于后续分析（危险事故中为EnterRecordId）
        /// （暂时可以沿用这个序列号，因为单片机是用这个序列号记录事故ID，显示时根据序列号从服务器获取事故详细）
        /// </summary>
        public string RecordId { set; get; }

        /// <summary>
        /// 收费明细
        /// </summary>
        public string ChargeDetails { set; get; }
    }

}
