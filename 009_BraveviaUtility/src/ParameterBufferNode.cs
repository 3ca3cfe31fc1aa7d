/*
 * Parameter node holding a raw byte array, with no unit, metadata factory or verifier.
 */
using System;

namespace Bravevia.Utility
{
    public class ParameterBufferNode : AbstractParameterNode<byte[]>
    {
        public ParameterBufferNode() { }

        public ParameterBufferNode(string name, Func<byte[]> getParameter, Action<byte[]> setParameter):
            base(name, ParameterUnit.None, getParameter, setParameter, null, null) { }
    }
}
