/*
 * Supplies IBaseRepository as a SqlSugar client on the main connection string with the configured
 * table mappings, and registers it with Autofac.
 */
using Autofac;
using JalviTix.Entities.AdoProvide;
using SqlSugar;
using ValbeNex.Entities.Core.Interface;

namespace ValbeNex.Entities.AdoProvide
{
    /// <summary>
    /// 基础仓储：连接 Config/Settings.ini 中的数据库，表名按 DbMappingConfig 映射
    /// </summary>
    public class BaseRepository : IBaseRepository
    {
        private readonly SqlSugarClient m_db;

        public BaseRepository()
        {
            // Each repository instance gets its own client, which is disposed with the repository.
            m_db = new SqlSugarClient(DbConfig.MainConnectionString);
            m_db.MappingTables = DbMappingConfig.MpTableList;
        }

        public SqlSugarClient db
        {
            get { return m_db; }
        }

        public void Dispose()
        {
            m_db.Dispose();
        }
    }

    /// <summary>
    /// 注册仓储
    /// </summary>
    public class AdoProvideDependencyRegistrar : IDependencyRegistrar
    {
        public void Register(ContainerBuilder builder, ITypeFinder typeFinder)
        {
            // Autofac's default lifetime gives a new BaseRepository for every resolve.
            builder.RegisterType<BaseRepository>().As<IBaseRepository>();
        }

        public int Order
        {
            get { return 0; }
        }
    }
}
