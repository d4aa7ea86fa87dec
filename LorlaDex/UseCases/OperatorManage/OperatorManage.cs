/*
 * Wraps IOperator so that the current operator and the operator saved before trusteeship are read
 * and written through one shared state, and makes sure neither starts out null.
 */
using LorlaDex.Entities.OperatorManage;
using System;

namespace LorlaDex.UseCases.OperatorManage
{
    /// <summary>
    /// 当前值班的操作员，以及托管前的操作员（托管结束时换回）；与 IOperator 是同一份状态，未登录时为默认操作员 admin
    /// </summary>
    public class OperatorManage
    {
        public const string DefaultOperatorNO = "admin";

        private readonly IOperator m_operator;

        public OperatorManage(IOperator operatorManager)
        {
            m_operator = operatorManager;
            if (m_operator.CurrentOperator == null)
            {
                // Looks up operator admin; if none exists, a bare OperatorInfo with admin as
                // number and name is used, and both login times are set to now.
                m_operator.CurrentOperator = m_operator.GetOperatorByNO(DefaultOperatorNO) ?? new OperatorInfo { OperatorNO = DefaultOperatorNO, OperatorName = DefaultOperatorNO };
                m_operator.CurrentOperator.FirstLoginTime = m_operator.CurrentOperator.LoginTime = DateTime.Now;
            }
            // Holds an empty OperatorInfo rather than null, so callers can read it without a null
            // check.
            m_operator.TrusteeBeforeOperator = m_operator.TrusteeBeforeOperator ?? new OperatorInfo();
        }

        public OperatorInfo CurrentOperator
        {
            get { return m_operator.CurrentOperator; }
            set { m_operator.CurrentOperator = value; }
        }

        public OperatorInfo TrusteeBeforeOperator
        {
            get { return m_operator.TrusteeBeforeOperator; }
            set { m_operator.TrusteeBeforeOperator = value; }
        }
    }
}
