namespace FenneTec.QuateRix
{
    /// <summary>
    /// 人员类型
    /// </summary>
    public enum enmPersonType
    { 
        /// <summary>
        /// 员工
        /// </summary>
         employee=1,
        /// <summary>
        /// 产权人
        /// </summary>
        ownership=2,
        /// <summary>
        /// 常租
        /// </summary>
        tanent=3,
        /// <summary>
        /// 商户
        /// </summary>
         merchant=4,
        /// <summary>
        /// 临停
        /// </summary>
        temp=5,
        /// <summary>
        /// 车主
        /// </summary>
        owner=6,
        /// <summary>
        /// 其他
        /// </summary>
         other=7

    }
}
