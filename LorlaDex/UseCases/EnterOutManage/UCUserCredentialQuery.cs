/*
 * A thin query layer over two managers. It finds credentials by a free-form key through
 * ICredentialManager, and an entry record by credential type and number through IEnterManager.
 * Neither method adds checks or changes the results, so what happens on a null key or no match is
 * up to the managers.
 */
using LorlaDex.Entities.CredentialManage;
using LorlaDex.Entities.EnterOutManage;
using System.Collections.Generic;

namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// 用户凭证查询应用
    /// </summary>
    public class UCUserCredentialQuery
    {
        private ICredentialManager m_credentialManager;
        private IEnterManager m_enterManager;
        /// <summary>
        /// 用户凭证查询应用
        /// </summary>
        /// <param name="credentialManager"></param>
        /// <param name="enterManager"></param>
        public UCUserCredentialQuery(ICredentialManager credentialManager, IEnterManager enterManager)
        {
            m_credentialManager = credentialManager;
            m_enterManager = enterManager;
        }

        /// <summary>
        /// 通过关键信息查询凭证信息
        /// </summary>
        /// <param name="criticalInfo"></param>
        /// <returns></returns>
        public List<CredentialInfo> GetCredentialByCriticalInfo(string criticalInfo)
        {
            return m_credentialManager.GetCredentialByCriticalInfo(criticalInfo);
        }


        /// <summary>
        /// 获取凭证入场记录
        /// </summary>
        /// <param name="type"></param>
        /// <param name="No"></param>
        /// <returns></returns>
        public EnterInfo GetEnterInfo(LorlaDex.Entities.CredentialManage.EnumCredentialType type, string No)
        {
            // The type is the EnumCredentialType from CredentialManage, and together with the
            // number it picks the entry record.
            return m_enterManager.Get(type, No);
        }



    }
}
