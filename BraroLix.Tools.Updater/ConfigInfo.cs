/*
 * Plain data holder for one configuration entry, carrying a path, an order number, an XPath,
 * attribute name-value pairs, a value and an operation kind; it has no behaviour of its own.
 */
using System.Collections.Generic;

namespace BraroLix.Tools.Updater
{
    public class ConfigInfo
    {
        public ConfigInfo()
        {
            // Attributes starts as an empty dictionary, so entries can be added without a null
            // check unless the setter replaces it.
            Attributes = new Dictionary<string, string>();
        }

        public string Path { get; set; }

        public int Order { get; set; }

        public string XPath { get; set; }

        public Dictionary<string, string> Attributes { get; set; }

        public ConfigInfoOperation Operation { get; set; }

        public string Value { get; set; }

        public enum ConfigInfoOperation
        {
            Create,
            Update,
            Delete
        }
    }
}
