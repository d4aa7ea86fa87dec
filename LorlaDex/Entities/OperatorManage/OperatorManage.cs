/*
 * Declares the operator contracts: look up an operator record by its number, keep a current
 * operator and the operator held before trusteeship, and an empty on-duty marker interface.
 */
using System;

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
