using FenneTec.QuateRix;
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.Trustee;
using LorlaDex.Entities.EnterOutManage.WebApi;
using LorlaDex.Entities.Maintainance;
using LorlaDex.Entities.OperatorManage;
using LorlaDex.Entities.Utility;
using LorlaDex.UseCases.EnterOutManage;
using System;
using System.Collections.Generic;

namespace LorlaDex.Entities.OperatorManage
{
    public interface IOnDutyManager
    {
    }

    public interface IOperator
    {
        OperatorInfo GetOperatorByNO(string text);
        OperatorInfo CurrentOperator { get; set; }
        OperatorInfo TrusteeBeforeOperator { get; set; }
    }

    public class OperatorInfo
    {
        public string OperatorName { get; set; }
        public string OperatorNO { get; set; }
        public DateTime FirstLoginTime { get; set; }
        public DateTime LoginTime { get; set; }
    }

}
