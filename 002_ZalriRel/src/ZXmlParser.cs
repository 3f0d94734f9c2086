/*
 * Wraps System.Xml nodes with name-based child lookup and typed attribute reads; XMLContainer
 * loads a file and starts at its root element. GetChild keeps a read cursor, so repeated calls
 * walk through same-named children, while GetFirstChild always returns the first match.
 */
using System;
using System.Linq;
using System.Xml;

namespace ZalriRel
{
    public class XMLContainerNode
    {
        private XmlNode _node;
        public string Name { get { return _node.Name; } }
        public XmlNodeList Childs { get { return _node.ChildNodes; } }
        protected XmlNode Node { get { return _node; } set { _node = value; } }

        /// <summary>
        /// Cursor and name for GetChild; asking for a different name resets the cursor to the first
        /// child.
        /// </summary>
        private int _readindex;
        private string _readkey;

        public XMLContainerNode()
        {
            _readindex = 0;
        }

        public XMLContainerNode(XmlNode node)
        {
            _node = node;
            _readindex = 0;
        }

        public XMLContainerNode GetChild(string name)
        {
            if (_readkey != name)
            {
                _readindex = 0;
                _readkey = name;
            }

            // Example: for children source, config, source, GetChild("source") returns index 0,
            // then index 2, then null, and keeps returning null until another name is asked for.
            while (_readindex < Childs.Count)
            {
                if (Childs.Item(_readindex).Name == name)
                    return new XMLContainerNode(Childs.Item(_readindex++));
                else
                    _readindex++;
            }

            return null;
        }

        public XMLContainerNode GetFirstChild(string name)
        {
            foreach (XmlNode tempnode in Childs)
            {
                if (tempnode.Name == name)
                    return new XMLContainerNode(tempnode);
            }
            return null;
        }

        public string GetStringAttribute(string name)
        {
            foreach (XmlAttribute temp in _node.Attributes)
            {
                if (temp.Name == name)
                    return temp.Value;
            }
            // A missing attribute gives null, which the typed readers below turn into 0, 0 or
            // false through Convert.
            return null;
        }

        public int GetIntegerAttribute(string name)
        {
            return Convert.ToInt32(GetStringAttribute(name));
        }

        public float GetFloatAttribute(string name)
        {
            // Parses with the engine's number format rather than the current culture.
            return (float)Convert.ToDouble(GetStringAttribute(name), Engine.NumberFormatProvider);
        }

        public bool GetBooleanAttribute(string name)
        {
            return Convert.ToBoolean(GetStringAttribute(name));
        }

    }

    public class XMLContainer : XMLContainerNode
    {
        public string FileName;

        private XmlDocument _xmldoc;

        public XMLContainer(string filename)
        {
            this.FileName = filename;

            _xmldoc = new XmlDocument();
            _xmldoc.Load(filename);

            // Lookups start at the document's root element, so the names asked for are children of
            // the root.
            Node = _xmldoc.DocumentElement;
        }

    }
}
