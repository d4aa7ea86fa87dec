namespace LorlaDex.Entities.CredentialManage
{
    public enum EnumCredentialState
    {
        正常,
        已注销,
        挂失,
        Valid,
        Disable,
        Reported,
        QuitState,
    }

    public enum EnumCredentialType
    {
        Car,
        车牌,
        未识别,
        OrdinaryCarNo,
        ManualCarNo,
        NoPlateCar,
        Period,
        PrePayPeriod,
        FinancialCredential,
    }

    public enum EnumPlateColor
    {
        军车号牌,
    }

}
