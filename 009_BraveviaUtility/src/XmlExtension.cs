/*
 * Extension methods that wrap an XElement or XmlElement in its matching dynamic wrapper for
 * member-style access.
 */
using System.Xml;
using System.Xml.Linq;

namespace Bravevia.Utility
{
    public static class XmlExtension
    {
        public static DynamicXElement AsDynamic(this XElement source)
        {
            return new DynamicXElement(source);
        }
        public static DynamicXmlElement AsDynamic(this XmlElement element)
        {
            return new DynamicXmlElement(element);
        }
    }
}
