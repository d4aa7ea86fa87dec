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

namespace LorlaDex.UseCases.OperatorManage
{
    public class OperatorManage
    {
        public OperatorInfo CurrentOperator { get; set; }
        public OperatorInfo TrusteeBeforeOperator { get; set; }
    }

}
