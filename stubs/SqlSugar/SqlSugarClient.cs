// 替身：ORM SqlSugar（NuGet 上取不到）的 SqlSugarClient、MappingTable、MappingColumn（只含代理 ValbeNex.Host 调用的成员）：
// 按实体名找映射的表名，查询整表，按列名（不分大小写）填到实体的同名属性，经 MySql.Data 连 MySQL。
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace SqlSugar
{
    /// <summary> 实体名与表名的映射 </summary>
    public class MappingTable
    {
        public string EntityName { get; set; }

        public string DbTableName { get; set; }
    }

    /// <summary> 实体属性与列名的映射（代码只建了空列表：列名即属性名） </summary>
    public class MappingColumn
    {
    }

    public class SqlSugarClient : IDisposable
    {
        private readonly string m_connectionString;

        public SqlSugarClient(string connectionString)
        {
            m_connectionString = connectionString;
        }

        public List<MappingTable> MappingTables { get; set; }

        public Queryable<T> Queryable<T>() where T : new()
        {
            MappingTable table = (MappingTables ?? new List<MappingTable>()).FirstOrDefault(m => m.EntityName == typeof(T).Name);
            return new Queryable<T>(m_connectionString, table != null ? table.DbTableName : typeof(T).Name);
        }

        /// <summary>
        /// Empty in this stub, unlike SqlSugar, whose Dispose closes and releases the client's
        /// database connection.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary> 一张表的查询 </summary>
    public class Queryable<T> where T : new()
    {
        private readonly string m_connectionString;

        private readonly string m_table;

        public Queryable(string connectionString, string table)
        {
            m_connectionString = connectionString;
            m_table = table;
        }

        public List<T> ToList()
        {
            DataTable data = MySqlHelper.ExecuteDataset(m_connectionString, "select * from `" + m_table + "`").Tables[0];
            List<T> result = new List<T>();
            foreach (DataRow row in data.Rows)
            {
                T item = new T();
                foreach (DataColumn column in data.Columns)
                {
                    // Matches columns to properties by name only; unlike SqlSugar, this stub has
                    // no MappingColumns to map a column to a differently named property.
                    PropertyInfo property = typeof(T).GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                    if (property != null && row[column] != DBNull.Value)
                    {
                        Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                        property.SetValue(item, Convert.ChangeType(row[column], type));
                    }
                }
                result.Add(item);
            }
            return result;
        }
    }
}
