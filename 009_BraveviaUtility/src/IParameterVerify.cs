namespace Bravevia.Utility
{
    /// <summary>
    /// 验证器
    /// </summary>
    public interface IParameterVerify
    {
        /// <summary>
        /// 验证该值是否满足通过条件
        /// </summary>
        /// <param name="value">传入计算值，根据表达式进行计算</param>
        /// <returns></returns>
        bool Verify(object value);

        /// <summary>
        /// 用于检查范围及有效性，可以是公式以及条件表达式
        /// </summary>
        string Expression { get; set; }
    }
}
