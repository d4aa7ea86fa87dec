using LorlaDex.Entities.OperatorManage;
using System;

namespace LorlaDex.UseCases.OperatorManage
{
    /// <summary>
    /// 当前值班的操作员，以及托管前的操作员（托管结束时换回）
    /// </summary>
    public class OperatorManage
    {
        public OperatorInfo CurrentOperator { get; set; } = new OperatorInfo { OperatorNO = "0", OperatorName = "值班员", FirstLoginTime = DateTime.Now, LoginTime = DateTime.Now };

        public OperatorInfo TrusteeBeforeOperator { get; set; } = new OperatorInfo();
    }
}
