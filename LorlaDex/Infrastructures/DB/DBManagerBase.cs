/*
 * Static MySQL helpers shared by every manager. Each call opens its own connection from
 * EnvironmentInfo.ConnectString, binds parameters built by reflection from the public properties
 * of an argument object, and maps results through small NULL-aware readers. Query streams rows
 * into a mapping function supplied by the caller; QueryData treats the first column as a JSON
 * document; Execute and Scalar go through MySqlHelper.
 */
using LorlaDex.Entities.Utility;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace LorlaDex.Infrastructures.DB
{
    /// <summary>
    /// 各管理类的基类：按 EnvironmentInfo.ConnectString 连接 lorladex 库执行 SQL；
    /// 参数取自匿名对象的属性（@属性名），枚举按整数存
    /// </summary>
    public abstract class DBManagerBase
    {
        /// <summary>
        /// Read on each access, so a changed connection string applies to the next call.
        /// </summary>
        protected internal static string ConnectString
        {
            get { return EnvironmentInfo.ConnectString; }
        }

        protected internal static MySqlParameter[] Params(object args)
        {
            if (args == null)
            {
                return new MySqlParameter[0];
            }
            return args.GetType().GetProperties().Select(p =>
            {
                object value = p.GetValue(args, null);
                if (value is Enum)
                {
                    value = Convert.ToInt32(value);
                }
                return new MySqlParameter("@" + p.Name, value ?? DBNull.Value);
            }).ToArray();
        }

        protected internal static int Execute(string sql, object args = null)
        {
            // Returns the affected row count reported by the driver.
            return MySqlHelper.ExecuteNonQuery(ConnectString, sql, Params(args));
        }

        protected internal static object Scalar(string sql, object args = null)
        {
            object value = MySqlHelper.ExecuteScalar(ConnectString, sql, Params(args));
            // SQL NULL becomes null, and a query returning no rows also yields null.
            return value == DBNull.Value ? null : value;
        }

        /// <summary>
        /// The map runs while the reader is open, so a map that issues its own query opens a second
        /// connection, as the person, credential and passage lookups do.
        /// </summary>
        protected internal static List<T> Query<T>(string sql, object args, Func<IDataRecord, T> map)
        {
            List<T> list = new List<T>();
            using (MySqlConnection conn = new MySqlConnection(ConnectString))
            {
                conn.Open();
                using (MySqlCommand cmd = new MySqlCommand(sql, conn))
                {
                    cmd.Parameters.AddRange(Params(args));
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            list.Add(map(reader));
                        }
                    }
                }
            }
            return list;
        }

        /// <summary> 第一列为整条记录的 JSON </summary>
        protected internal static List<T> QueryData<T>(string sql, object args = null)
        {
            // Column 0 must hold a non-NULL string, because GetString throws on NULL.
            return Query(sql, args, r => JsonConvert.DeserializeObject<T>(r.GetString(0)));
        }

        protected internal static string ToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Column readers by name: NULL becomes null, 0 or DateTime.MinValue respectively, and
        /// other values go through Convert.
        /// </summary>
        protected internal static string Str(IDataRecord r, string name)
        {
            object value = r[name];
            return value == DBNull.Value ? null : Convert.ToString(value);
        }

        protected internal static int Int(IDataRecord r, string name)
        {
            object value = r[name];
            return value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        protected internal static DateTime Time(IDataRecord r, string name)
        {
            object value = r[name];
            return value == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(value);
        }
    }
}
