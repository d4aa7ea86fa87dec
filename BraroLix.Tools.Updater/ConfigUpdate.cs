/*
 * Static helpers that compare XML nodes by an identifying attribute: ServiceID for task nodes and
 * key for appSettings nodes. The two Exists methods only report whether a node with the same
 * attribute value is already in a list. CompareAppSettingsNodes also appends the new node beside
 * the existing entries when none matches. Errors, such as a missing attribute, are logged and
 * handled as no match.
 */
using NewG3.Framework.Helper;
using System;
using System.Xml;

namespace BraroLix.Tools.Updater
{
    public class ConfigUpdate
    {
        /// <summary>
        /// 检验service node是否存在
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="newNode"></param>
        /// <param name="currentNodeList"></param>
        /// <returns></returns>

        public static bool ExistsTasksNodes(XmlDocument doc, XmlNode newNode, XmlNodeList currentNodeList)
        {
            bool exists = false;
            try
            {
                foreach (XmlNode item in currentNodeList)
                {
                    // Attribute lookup is by exact, case-sensitive name; a node without ServiceID
                    // throws into the catch. The catch then returns false, because a match breaks
                    // the loop before any later node is read.
                    if (item.Attributes["ServiceID"].Value == newNode.Attributes["ServiceID"].Value)
                    {
                        exists = true;
                        break;
                    }
                }

                return exists;
            }
            catch (Exception ex)
            {
                LogHelper.Exception("比较Tasks结点异常", ex);
                LogHelper.DbLog.Exception("比较Tasks结点异常", ex);
                return exists;
            }
        }

        /// <summary>
        /// 检验AppSettings  node是否存在
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="newNode"></param>
        /// <param name="currentNodeList"></param>
        /// <returns></returns>

        public static bool ExistsAppSettingsNodes(XmlDocument doc, XmlNode newNode, XmlNodeList currentNodeList)
        {
            bool exists = false;
            try
            {
                foreach (XmlNode item in currentNodeList)
                {
                    // Matches on the key attribute value with ordinal equality; the first match
                    // ends the search.
                    if (item.Attributes["key"].Value == newNode.Attributes["key"].Value)
                    {
                        exists = true;
                        break;
                    }
                }

                return exists;
            }
            catch (Exception ex)
            {
                LogHelper.Exception("比较AppSettings结点异常", ex);
                LogHelper.DbLog.Exception("比较AppSettings结点异常", ex);
                return exists;
            }
        }

        /// <summary>
        /// 比较AppSettings结点
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="node"></param>
        /// <param name="nodeList"></param>
        public static void CompareAppSettingsNodes(XmlDocument doc, XmlNode node, XmlNodeList nodeList)
        {
            try
            {
                foreach (XmlNode item in nodeList)
                {
                    // A node whose key is already present is not added, so existing values are
                    // kept rather than overwritten.
                    if (item.Attributes["key"].Value == node.Attributes["key"].Value)
                    {
                        return;//已有同名配置项
                    }
                }
                // The new node goes under the parent of the first existing entry; with an empty
                // list there is no parent to use and nothing is added.
                if (nodeList.Count > 0)
                {
                    // AppendChild requires the node to come from the same XmlDocument as that
                    // parent; otherwise it throws and the error is logged below.
                    nodeList[0].ParentNode.AppendChild(node);
                }
            }
            catch (Exception ex)
            {
                LogHelper.Exception("比较Tasks结点异常", ex);
                LogHelper.DbLog.Exception("比较Tasks结点异常", ex);
            }
        }
    }
}
