namespace Alvotro.Dravaro.CityCard
{
    /// <summary>
    /// 设备事件的委托
    /// </summary>
    public class DelegateDevice
    {
        /// <summary>
        /// 收到 POS 机的交易记录（记录的帧格式不在本库里，由实现 ICityCardDevice 的一方解析）
        /// </summary>
        public delegate void DelegateReceiveRecord(byte[] record);
    }

    /// <summary>
    /// POS 机命令的处理者：由调用方在 ICityCardDevice.Init 时交给设备（本库只约定它的类型）
    /// </summary>
    public class QuaneRiaCmdDeal
    {
    }
}
