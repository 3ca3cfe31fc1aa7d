using System;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 标明插件类所属（宿主）组件的类型。仅作说明，运行时不读取。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class AddInTypeClassAttribute : Attribute
    {
        /// <summary>
        /// 初始化 <see cref="AddInTypeClassAttribute"/> 对象。
        /// </summary>
        /// <param name="classType">宿主组件的类型。</param>
        public AddInTypeClassAttribute(Type classType)
        {
            ClassType = classType;
        }

        /// <summary>
        /// 获取宿主组件的类型。
        /// </summary>
        public Type ClassType { get; private set; }
    }

    /// <summary>
    /// 标明插件类所属的写入组（如 Device、Axis），可标多个。仅作说明，运行时不读取。
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AddInWriteGroupAttribute : Attribute
    {
        /// <summary>
        /// 初始化 <see cref="AddInWriteGroupAttribute"/> 对象。
        /// </summary>
        /// <param name="groupName">组名。</param>
        public AddInWriteGroupAttribute(string groupName)
        {
            GroupName = groupName;
        }

        /// <summary>
        /// 获取组名。
        /// </summary>
        public string GroupName { get; private set; }
    }
}
