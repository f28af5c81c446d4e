/*
 * Reads a single value from an XML file. It selects the element at an XPath, checks that element's
 * child elements for a given name, and returns either an attribute or the inner text. The
 * three-argument overload passes an empty attribute, which selects inner text.
 */
using System;
using System.IO;
using System.Xml;
namespace DataClass.DealXml
{
    public class DealXml
    {

        /// <summary>
        /// 取xml文件中的数据
        /// </summary>
        /// <param name="Dir">xml文件地址</param>
        /// <param name="nodeinfo">节点</param>
        /// <param name="nodename">节点名称</param>
        /// <param name="attribute">节点属性</param>
        /// <returns></returns>
        public string GetXmlInfo(string Dir, string nodeinfo, string nodename, string attribute)
        {
            string getstate = "";
            // A missing file, or an XPath that matches nothing, returns an empty string. Malformed
            // XML is not caught and throws from Load.
            if (!File.Exists(Dir))
                return getstate;
            XmlDocument xmldoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched during Load.
            xmldoc.XmlResolver = null;
            xmldoc.Load(Dir);
            XmlNode node = xmldoc.SelectSingleNode(nodeinfo);
            if (node == null)
                return getstate;
            XmlNodeList children = node.ChildNodes;

            // Only direct children are checked, and each match overwrites the previous one, so the
            // last matching child wins. GetAttribute gives an empty string when the attribute is
            // absent.
            foreach (XmlNode xn in children)
            {
                XmlElement xe = xn as XmlElement;
                if (xe != null && xe.Name == nodename)
                {
                    if (!String.IsNullOrEmpty(attribute))
                        getstate = xe.GetAttribute(attribute);//xe之前可看成xml中item，此处可看成get属性value
                    else
                        getstate = xe.InnerText;
                }
            }
            return getstate;
        }

        /// <summary>
        /// 取xml文件中的数据
        /// </summary>
        /// <param name="Dir">xml文件地址</param>
        /// <param name="nodeinfo">节点</param>
        /// <param name="nodename">节点名称</param>
        /// <returns>默认节点属性为空</returns>
        public string GetXmlInfo(string Dir, string nodeinfo, string nodename)
        {
            return GetXmlInfo(Dir, nodeinfo, nodename, "");
        }
    }
}
