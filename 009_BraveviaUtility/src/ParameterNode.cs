/*
 * Closes AbstractParameterNode<T> over value types and forwards the name, unit, getter and setter
 * delegates and the property and verify factories unchanged to the base constructors. Its
 * constructors are internal, so only code in this assembly can create nodes.
 */
using System;
namespace Bravevia.Utility
{
    /// <summary>
    /// 参数节点
    /// </summary>
    /// <typeparam name="T">参数值类型</typeparam>
    [Serializable]
    public class ParameterNode<T> : AbstractParameterNode<T> where T : struct
    {
        internal ParameterNode(string name, ParameterUnit unit,
            Func<T> getParameter, Action<T> setParameter, 
            Func<ParameterProperty> funParameterProperty,
            Func<IParameterVerify> funParameterVerify)
            : base(name, unit, getParameter, setParameter, funParameterProperty, funParameterVerify)
        { }

        /// <summary>
        /// Same as the overload above, but also passes initParameter to the base constructor.
        /// </summary>
        internal ParameterNode(string name, ParameterUnit unit,
            Func<T> getParameter, Action<T> setParameter, Action<T> initParameter,
            Func<ParameterProperty> funParameterProperty,
            Func<IParameterVerify> funParameterVerify)
            : base(name, unit, getParameter, setParameter, initParameter, funParameterProperty, funParameterVerify)
        { }

        internal ParameterNode() { }
    }
}
