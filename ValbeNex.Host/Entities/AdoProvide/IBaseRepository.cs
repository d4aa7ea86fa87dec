using System;
using SqlSugar;


namespace JalviTix.Entities.AdoProvide
{
    /// <summary>
    /// 基础仓储接口
    /// </summary>
    public interface IBaseRepository : IDisposable
    {
        #region 接口属性
        /// <summary>
        /// 查询或新增使用
        /// </summary> 
        SqlSugarClient db { get; }
        #endregion
    }
}
