// Stand-in for Mono.Xml.SecurityParser (Mono's small XML reader): reads XML with XmlReader into a System.Security.SecurityElement tree.
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    public class SecurityParser
    {
        SecurityElement root;

        public void LoadXml(string xml)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            Stack<SecurityElement> open = new Stack<SecurityElement>();
            root = null;
            using (XmlReader reader = XmlReader.Create(new StringReader(xml.TrimStart('\uFEFF')), settings))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        SecurityElement element = new SecurityElement(reader.Name);
                        bool empty = reader.IsEmptyElement;
                        while (reader.MoveToNextAttribute())
                        {
                            element.AddAttribute(reader.Name, SecurityElement.Escape(reader.Value));
                        }
                        if (open.Count > 0)
                        {
                            open.Peek().AddChild(element);
                        }
                        else
                        {
                            root = element;
                        }
                        if (!empty)
                        {
                            open.Push(element);
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        open.Pop();
                    }
                    else if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.SignificantWhitespace)
                    {
                        SecurityElement top = open.Peek();
                        top.Text = SecurityElement.Escape(top.Text + reader.Value);
                    }
                }
            }
        }

        public SecurityElement ToXml()
        {
            return root;
        }
    }
}
