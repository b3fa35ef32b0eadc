// Stand-in for Windows.Data.Xml.Dom of the Windows Runtime, which a net48 build cannot reference
// here: the few DOM members the debug window uses to fill a toast template, over System.Xml.
using SysXml = System.Xml;

namespace Windows.Data.Xml.Dom
{
    /// <summary>
    /// An XML document.
    /// </summary>
    public class XmlDocument
    {
        internal readonly SysXml.XmlDocument Document = new SysXml.XmlDocument();

        public XmlElement DocumentElement
        {
            get { return new XmlElement(Document.DocumentElement); }
        }

        public XmlNodeList GetElementsByTagName(string tagName)
        {
            return new XmlNodeList(Document.GetElementsByTagName(tagName));
        }

        public XmlElement CreateElement(string tagName)
        {
            return new XmlElement(Document.CreateElement(tagName));
        }

        public XmlText CreateTextNode(string data)
        {
            return new XmlText(Document.CreateTextNode(data));
        }
    }

    /// <summary>
    /// A node of an XmlDocument.
    /// </summary>
    public class XmlNode
    {
        internal readonly SysXml.XmlNode Node;

        internal XmlNode(SysXml.XmlNode node)
        {
            Node = node;
        }

        /// <summary>
        /// The node's attributes; null for a node that has none.
        /// </summary>
        public XmlNamedNodeMap Attributes
        {
            get { return Node.Attributes == null ? null : new XmlNamedNodeMap(Node.Attributes); }
        }

        /// <summary>
        /// The value of an attribute or text node; null for an element.
        /// </summary>
        public object NodeValue
        {
            get { return Node.Value; }
            set { Node.Value = value == null ? null : value.ToString(); }
        }

        public XmlNode AppendChild(XmlNode newChild)
        {
            Node.AppendChild(newChild.Node);
            return newChild;
        }
    }

    public class XmlElement : XmlNode
    {
        internal XmlElement(SysXml.XmlNode node) : base(node)
        {
        }
    }

    public class XmlText : XmlNode
    {
        internal XmlText(SysXml.XmlNode node) : base(node)
        {
        }
    }

    /// <summary>
    /// Nodes found by tag name, in document order.
    /// </summary>
    public class XmlNodeList
    {
        private readonly SysXml.XmlNodeList list;

        internal XmlNodeList(SysXml.XmlNodeList list)
        {
            this.list = list;
        }

        public XmlNode this[int index]
        {
            get { return new XmlNode(list[index]); }
        }
    }

    /// <summary>
    /// The attributes of a node.
    /// </summary>
    public class XmlNamedNodeMap
    {
        private readonly SysXml.XmlAttributeCollection attributes;

        internal XmlNamedNodeMap(SysXml.XmlAttributeCollection attributes)
        {
            this.attributes = attributes;
        }

        /// <summary>
        /// The attribute of that name, or null.
        /// </summary>
        public XmlNode GetNamedItem(string name)
        {
            SysXml.XmlNode node = attributes.GetNamedItem(name);
            return node == null ? null : new XmlNode(node);
        }
    }
}
