namespace LorlaDex.Adapters.WcfBase
{
    /// <summary>
    /// Each call carries one controller, and the reply comes back as a plain string.
    /// </summary>
    public interface ISyncHistoryData
    {
        /// <summary>

        /// 上传历史数据到云服务器

        /// </summary>

        /// <param name="Info"></param>

        /// <returns></returns>

        string SendHistoryData(LorlaDex.Entities.Maintainance.ParkingController Info);

    }
}
