namespace Bravevia.Utility
{
    /// <summary>
    /// 参数节点接口
    /// </summary>
    public interface IParameterNode
    {
        /// <summary>
        /// 参数名
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// 参数值
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// 参数的单位，用于通过Description属性联合辅助参数设置界面显示
        /// </summary>
        ParameterUnit Unit { get; set; }

        /// <summary>
        /// 从参数对象获取参数
        /// </summary>
        void GetParameter();
        /// <summary>
        /// 设置参数到参数对象
        /// </summary>
        void SetParameter();
        /// <summary>
        /// 从另一个相同类型参数节点设置参数到当前参数节点
        /// </summary>
        /// <param name="parameterNode"></param>
        void SetParameter(IParameterNode parameterNode);
        /// <summary>
        /// 参数属性
        /// </summary>
        ParameterProperty ParameterProperty { get; set; }
        /// <summary>
        /// 验证器
        /// </summary>
        IParameterVerify ParameterVerify { get; set; }

    }
}
