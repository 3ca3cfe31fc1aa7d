using Bravevia.Utility;

namespace ZFollowSystem
{
    /// <summary>
    /// Base class for parts of a ZFollowComponent. Configure and DisposeUnmanagerResource only set
    /// flags, so overrides should call the base method.
    /// </summary>
    public class SubComponent
    {
        /// <summary>
        /// 所属的项目类
        /// </summary>
        public ZFollowComponent Owner { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string Name { get; set; }

        public virtual void InitializeParameter(ParameterCategoryNode nnt, ParameterCategoryNode state) { }

        /// <summary>
        /// 配置，不阻塞，立刻返回
        /// </summary>
        public virtual void Configure() { IsConfigured = true; }

        /// <summary>
        /// 释放非托管资源
        /// </summary>
        public virtual void DisposeUnmanagerResource()
        {
            IsDisposed = true;
        }

        /// <summary>
        /// 是否已经配置
        /// </summary>
        protected bool IsConfigured;

        /// <summary>
        /// 是否已经释放资源
        /// </summary>
        protected bool IsDisposed;
    }
}
