/*
 * Defines three string-keyed dictionaries that hold parameter nodes, parameter categories and
 * per-category containment verification entries. Each is marked serializable so whole maps can be
 * stored and restored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Bravevia.Utility
{
    /// <summary>
    /// 参数节点字典
    /// </summary>
    [Serializable]
    public class ParameterNodeDictionary : Dictionary<string, IParameterNode>
    {
        public ParameterNodeDictionary() { }
        /// <summary>
        /// Dictionary serializes itself through ISerializable, so a derived serializable type needs
        /// this constructor to hand the saved entries back to the base during deserialization.
        /// </summary>
        protected ParameterNodeDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// 参数的分类字典
    /// </summary>
    [Serializable]
    public class ParameterCategoryDictionary : Dictionary<string, ParameterCategoryNode>
    {
        public ParameterCategoryDictionary() { }
        protected ParameterCategoryDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// 各参数节点的包含参数验证节点字典
    /// </summary>
    [Serializable]
    public class ParameterCategoryNodeContainsVerifyDictionary : Dictionary<string, ParameterCategoryNodeContainsVerify>
    {
        public ParameterCategoryNodeContainsVerifyDictionary() { }
        protected ParameterCategoryNodeContainsVerifyDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
