/*
 * Holds the parts of a database connection string and fills them by parsing key=value pairs
 * separated by semicolons.
 */
using System;

namespace BraroLix.Tools.Updater
{
    public class DataSetting
    {
        public string DataSource { get; set; }
        public string Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string InitialCatalog { get; set; }

        public void Init(string connectionString)
        {
            foreach (var item in connectionString.Split(new[] { ';' }))
            {
                // Splitting at the first '=' only lets values contain '='; for example
                // "Password=a=b" sets Password to "a=b".
                var pair = item.Split(new[] { '=' }, 2);
                // Keys match case-insensitively but must be spelled exactly, spaces included, so
                // "Data Source" matches while "DataSource" or " Port" is ignored. Values keep any
                // surrounding spaces, and properties for absent keys stay null.
                switch (pair[0].ToLower())
                {
                    case "data source":
                        DataSource = pair[1];
                        break;
                    case "port":
                        Port = pair[1];
                        break;
                    case "initial catalog":
                        InitialCatalog = pair[1];
                        break;
                    case "user id":
                        User = pair[1];
                        break;
                    case "password":
                        Password = pair[1];
                        break;
                }
            }
        }
    }
}
