/*
 * Wraps an XmlElement as a dynamic object so callers can read and write attributes with property
 * syntax, create and enumerate child elements, and save the document. A wrapper comes from loading
 * a file, wrapping an existing element, or starting a fresh document rooted at a new element.
 * Wrappers made through CreateObject or enumeration share their parent's document, so Save on any
 * of them writes the whole tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Xml;
using System.Diagnostics;

namespace Bravevia.Utility
{
    public class DynamicXmlElement : DynamicObject, IEnumerable
    {
        private XmlElement _element;
        public static DynamicXmlElement Load(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            return new DynamicXmlElement(doc.DocumentElement);
        }

        public DynamicXmlElement(XmlElement element)
        {
            _element = element;
        }

        /// <summary>
        /// The new element becomes the document root, which gives it an OwnerDocument for later
        /// CreateObject and Save calls.
        /// </summary>
        public DynamicXmlElement(string eleName)
        {
            XmlDocument doc = new XmlDocument();
            _element = doc.CreateElement(eleName);
            doc.AppendChild(_element);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            if (_element == null) return false;
            try
            {
                // A null value throws here; the message goes to debug output and the base
                // implementation, which reports failure, decides the result.
                _element.SetAttribute(binder.Name, value.ToString());
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
            return base.TrySetMember(binder, value);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (_element == null)
            {
                result = null;
                return false;
            }
            string name = binder.Name;
            string attribute = _element.GetAttribute(name);
            if (attribute != null)
            {
                result = attribute;
                return true;
            }
            return base.TryGetMember(binder, out result);
        }
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            if (_element == null)
            {
                result = null; return false;
            }
            // CreateObject(name) appends a new child element with that name and returns it
            // wrapped, so chained calls build nested XML.
            if (binder.Name == "CreateObject")
            {
                string eleName = (string)args[0];
                XmlElement ele = _element.OwnerDocument.CreateElement(eleName);
                this._element.AppendChild(ele);
                result = new DynamicXmlElement(ele);
                return true;
            }
            if (binder.Name == "Save")
            {
                // Saves the owner document to the given path, not only this element.
                _element.OwnerDocument.Save((string)args[0]);
                result = null;
                return true;
            }
            if (binder.Name == "IsName")
            {
                result = (string)args[0] == _element.Name;
                return true;
            }
            return base.TryInvokeMember(binder, args, out result);
        }


        public IEnumerator GetEnumerator()
        {
            XmlNodeList list = _element.ChildNodes;
            foreach (XmlNode node in list)
            {
                // Only element children are yielded; text, comments and other node kinds are
                // skipped.
                if (node != null && node.NodeType == XmlNodeType.Element)
                {
                    yield return new DynamicXmlElement(node as XmlElement);
                }
            }
        }
    }
}
