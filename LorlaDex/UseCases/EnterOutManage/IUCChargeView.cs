namespace LorlaDex.UseCases.EnterOutManage
{
    /// <summary>
    /// describe:用于刷新“自助缴费”长期停靠车辆UC的接口
    /// </summary>
    public interface IUCChargeView
    {
        /// <summary>
        /// describe:刷新长期车包月优惠
        /// </summary>
        void ReLoadSetMeal();
    }
}
