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

namespace LorlaDex.Entities.Utility
{
    public interface ISetting
    {
        string Get(string text);
        void Set(string text, string text2);
    }

}
