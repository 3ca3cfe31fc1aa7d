/*
 * Read-only description of one add-in: its path, CLR Type, XML element and virtual directory.
 */
using System;
using System.Xml;

namespace Bravevia.Utility
{
    public interface IAddInType
    {
        string AddInPath { get; }
        Type ClassType { get; }
        XmlElement Element { get; }
        IAddInVirtualDirectory VirtualDirectory { get; }


    }
}
