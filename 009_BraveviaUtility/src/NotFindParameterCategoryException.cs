namespace Bravevia.Utility
{
    using System;

    /// <summary>
    /// 不能找到指定的参数分类节点。
    /// </summary>
    [Serializable]
    public class NotFindParameterCategoryException : Exception
    {
        /// <summary>
        /// 构建新的无法发现指定节点的异常。
        /// </summary>
        public NotFindParameterCategoryException()
            : base()
        {
        }

        /// <summary>
        /// 构建新的无法发现指定节点的异常。
        /// </summary>
        public NotFindParameterCategoryException(string category)
            : base(category)
        {
        }
    }
}
