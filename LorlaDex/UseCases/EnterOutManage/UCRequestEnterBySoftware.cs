/*
 * Looks up credential information for a plate number by passing it unchanged to the injected
 * ICredentialManager, with no checks or state of its own.
 */
using System;
namespace LorlaDex.UseCases.EnterOutManage
{
    using LorlaDex.Entities.CredentialManage;

    /// <summary>
    /// 软件处理进出场业务
    /// </summary>
    public class UCRequestEnterBySoftware
    {
        private ICredentialManager m_credentialManager;

        public UCRequestEnterBySoftware(ICredentialManager credentialManager)
        {
            this.m_credentialManager = credentialManager;
        }

        public CredentialInfo GetInfoByPlate(String plate)
        {
            return this.m_credentialManager.GetCredentialByPlate(plate);
        }
    }
}
