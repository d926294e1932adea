/*
 * Null-tolerant helpers for XmlNode. They read and write attributes, copy the child nodes into a
 * list, and find the first direct child whose attribute has a given value.
 */
using System.Collections.Generic;
using System.Xml;

namespace Extension.Xml
{
    /// <summary>
    /// extension method for xml
    /// </summary>
    public static class ExtensionXml
    {
        /// <summary>
        /// get attribute from xml node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetAttribute(this XmlNode node, string key)
        {
            // Returns an empty string instead of null, so a missing attribute cannot be told apart
            // from one whose value is empty.
            if (node == null || node.Attributes == null || node.Attributes[key] == null)
            {
                return string.Empty;
            }

            return node.Attributes[key].Value;
        }

        /// <summary>
        /// set attribute from xml node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="doc"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static XmlAttribute SetAttribute(this XmlNode node, XmlDocument doc, string key, string value)
        {
            if (node == null)
            {
                return null;
            }

            // XmlNode.Attributes is null for nodes other than elements, such as text or comment
            // nodes.
            if (node.Attributes == null)
            {
                return null;
            }

            // The new attribute is created even when the key already exists. In that case the
            // returned object is this unattached attribute, not the one on the node.
            XmlAttribute attribute = doc.CreateAttribute(key);
            attribute.Value = value;

            if (node.Attributes[key] == null)
            {
                node.Attributes.Append(attribute);
            }
            else if (!node.Attributes[key].Value.Equals(value))
            {
                // Only writes the value when it actually differs.
                node.Attributes[key].Value = value;
            }

            return attribute;
        }

        /// <summary>
        /// get the child node as a list
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static List<XmlNode> GetChildNodeList(this XmlNode node)
        {
            // Copies into a new list, so children can be removed from the node while the caller
            // loops over the copy.
            List<XmlNode> list = new List<XmlNode>();
            foreach (XmlNode n in node.ChildNodes)
            {
                list.Add(n);
            }

            return list;
        }

        /// <summary>
        /// Checks only direct children, compared as exact strings. Children with no attributes are
        /// skipped, and null is returned when nothing matches.
        /// </summary>
        public static XmlNode FindChild(this XmlNode root, string key, string value)
        {
            for (int i = 0; i < root.ChildNodes.Count; ++i)
            {
                XmlAttributeCollection attributes = root.ChildNodes[i].Attributes;
                if (attributes == null || attributes[key] == null || attributes[key].Value != value)
                {
                    continue;
                }

                return root.ChildNodes[i];
            }

            return null;
        }
    }
}
