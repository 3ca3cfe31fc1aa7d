/*
 * Exposes an XElement to dynamic code: reading or writing a member maps to the element's attribute
 * of that name, and a few method names act as commands. CreateObject(name) appends a child element
 * and returns it wrapped, Save(path) writes the element to a file, and IsName(name) compares the
 * element's name. Enumerating yields a new wrapper for each direct child element.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Dynamic;
using System.Xml;
using System.Xml.Linq;

namespace Bravevia.Utility
{
    public class DynamicXElement : DynamicObject, IEnumerable
    {
        private XElement _element;

        public static DynamicXElement Load(string fileName)
        {
            // IgnoreWhitespace drops whitespace-only text between elements while reading.
            XmlReaderSettings settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Parse,
                XmlResolver = null,
                IgnoreWhitespace = true
            };
            using (XmlReader reader = XmlReader.Create(fileName, settings))
            {
                return new DynamicXElement(XElement.Load(reader));
            }
        }

        public DynamicXElement(string elementName):this(new XElement(elementName))
        {

        }
        public DynamicXElement(XElement element)
        {
            _element = element;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (_element == null)
                return false;
            try
            {
                // SetAttributeValue with null removes the attribute, so assigning null deletes it;
                // other values are stored as text.
                _element.SetAttributeValue(binder.Name, value);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            // After a failed set, the base returns false, so the dynamic assignment raises a
            // binder error.
            return base.TrySetMember(binder, value);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (_element == null)
            {
                result = null;
                return false;
            }
            string fieldName = binder.Name;
            var xAttr = _element.Attribute(fieldName);
            if (xAttr != null)
            {
                // Attribute values come back as strings whatever type was assigned; a missing
                // attribute falls to the base, which fails the member access.
                result = xAttr.Value;
                return true;
            }
            return base.TryGetMember(binder, out result);
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            if (_element == null)
            {
                result = null;
                return false;
            }
            else if (binder.Name == "CreateObject")
            {
                // args[0] is cast to string and becomes the new child's name.
                XElement child = new XElement((string)args[0]);
                _element.Add(child);
                result = new DynamicXElement(child);
                return true;
            }
            else if (binder.Name == "Save")
            {
                _element.Save((string)args[0], SaveOptions.None);
                result = null;
                return true;
            }
            else if (binder.Name == "IsName")
            {

                // A plain string converts to an XName with no namespace, so a namespaced element
                // matches only when the string uses the {namespace}name form.
                result = (XName)(string)args[0] == this._element.Name;
                return true;
            }
            return base.TryInvokeMember(binder, args, out result);
        }

        public IEnumerator GetEnumerator()
        {
            var elements = _element.Elements();
            foreach (var item in elements)
            {
                yield return new DynamicXElement(item);
            }
        }
    }
}
