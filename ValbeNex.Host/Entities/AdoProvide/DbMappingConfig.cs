/*
 * Holds SqlSugar name mappings from entity class names to database table names, filled once by the
 * static constructor before the class is first used.
 */
using System.Collections.Generic;
using SqlSugar;

namespace ValbeNex.Entities.AdoProvide
{
    public class DbMappingConfig
    {
        /// <summary>
        /// 实体表名与数据库表名映射关系列表类
        /// </summary>
        public static List<MappingTable> MpTableList = null;
        /// <summary>
        /// 实体类的属性名与数据库的列名的映射关系列表类
        /// </summary>
        public static List<MappingColumn> MpColumnsList = null;
        static DbMappingConfig()
        {
            // Five entities map to snake_case table names, for example SyncXmpp to sync_xmpp.
            MpTableList = new List<MappingTable>() 
            {
                new MappingTable(){EntityName="SyncXmpp",DbTableName="sync_xmpp"},
                new MappingTable(){EntityName="SyncXmppDelete",DbTableName="sync_xmpp_delete"},
                 new MappingTable(){EntityName="SyncXmppHistory",DbTableName="sync_xmpp_history"},
                new MappingTable(){EntityName="SysCloudInfo",DbTableName="sys_cloud_info"},
                 new MappingTable(){EntityName="SysBusinessEvent",DbTableName="sys_business_event"},
            };
            // Empty, so no property-to-column renames are listed.
            MpColumnsList = new List<MappingColumn>() { 
               
            };
        }
        /// <summary>
        /// Instances carry no state; the mappings live in the static fields.
        /// </summary>
        public DbMappingConfig()
        {

        }
    }
}
