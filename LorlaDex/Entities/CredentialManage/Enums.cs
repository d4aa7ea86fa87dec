/*
 * Credential state, credential type and plate colour enums. Each Chinese-named member aliases the
 * value of the member it names, so both names store identically.
 */
namespace LorlaDex.Entities.CredentialManage
{
    public enum EnumCredentialState
    {
        Valid,
        Disable,
        Reported,
        正常 = Valid,
        已注销 = Disable,
        QuitState = Disable,
        挂失 = Reported,
    }

    public enum EnumCredentialType
    {
        Car,
        ManualCarNo,
        NoPlateCar,
        Period,
        PrePayPeriod,
        FinancialCredential,
        车牌 = Car,
        OrdinaryCarNo = Car,
        未识别 = NoPlateCar,
    }

    public enum EnumPlateColor
    {
        军车号牌,
    }

}
