/*
 * Presents several named child parameters as one int value that can be read only while they agree.
 * The first name in m_arrayChildParam must resolve to a node holding an int in the constructor's
 * unit. Every other child must share that unit and equal it within 1e-9 after conversion to
 * double, or GetValue throws an Exception naming the failed check. The remaining getters return
 * the constructor arguments.
 */
using System;

using System.Runtime.InteropServices;

using Bravevia.Utility;


public class ChildIntParameter
{
    protected string m_strName;                                            //!< 参数名称
    protected ParameterUnit m_nParameterUnit;                                    //!< 参数单位
    protected ParameterProperty m_ParameterProperty;                       //!< 参数属性
    protected IParameterVerify m_ParameterVerify;                          //!< 参数验证
    protected string[] m_arrayChildParam;                       //!< 子参数
    public ChildIntParameter(string strName_, ParameterUnit nParameterUnit_, ParameterProperty ParameterProperty_, IParameterVerify ParameterVerify_, string[] arrayChildParam_)
    {
        m_strName = strName_;
        m_nParameterUnit = nParameterUnit_;
        m_ParameterProperty = ParameterProperty_;
        m_ParameterVerify = ParameterVerify_;
        m_arrayChildParam = arrayChildParam_;
    }

    /**
     * @brief 获取参数名称
     *
     * @return 参数名称
     */
    public virtual string GetName()
    {
        return m_strName;
    }

    /**
     * @brief 获取参数值
     *
     * @return 参数值
     */
    public virtual unsafe int GetValue() 
    {
        IntPtr pFirstName = Marshal.StringToHGlobalAnsi(m_arrayChildParam[0]);
        // Each name is marshalled to ANSI memory for the lookup and freed right after it.
        IParameterNode firstNode = Module1._GetParameterNode((sbyte*)pFirstName.ToPointer());
        Marshal.FreeHGlobal(pFirstName);
        // Only the first child must actually hold an int; an empty name array throws before this
        // check.
        if (typeof(int) == ((object)firstNode.Value).GetType() && firstNode.Unit == m_nParameterUnit)
        {
            // Values are compared as doubles, so a double child of 3.0 matches an int 3, while 3.5
            // throws.
            double nFirstParameterValue = (double)Convert.ChangeType((object)firstNode.Value, typeof(double));
            for (int i = 1; i < m_arrayChildParam.Length; ++i)
            {
                IntPtr pName = Marshal.StringToHGlobalAnsi(m_arrayChildParam[i]);
                IParameterNode node = Module1._GetParameterNode((sbyte*)pName.ToPointer());
                Marshal.FreeHGlobal(pName);
                if (node.Unit != firstNode.Unit)
                {
                    throw new Exception("Child param type is different!");
                }
                double nValue = (double)Convert.ChangeType((object)node.Value, typeof(double));
                if (System.Math.Abs(nValue - nFirstParameterValue) > 1e-9)
                {
                    throw new Exception("Child param value is different!");
                }
            }
            // The first child's value is returned, converted back to int.
            return (int)Convert.ChangeType((object)firstNode.Value, typeof(int));
        }
        throw new Exception("Child Param is different!");
    }

    /**
     * @brief 获取参数单位
     *
     * @return 参数单位
     */
    public virtual ParameterUnit GetParameterUnit() 
    {
        return m_nParameterUnit;
    }

    /**
     * @brief 获取参数属性
     * 
     * @return 参数属性
     */
    public virtual ParameterProperty GetParameterProperty()
    {
        return m_ParameterProperty;
    }

    /**
     * @brief 获取参数有效性验证器
     * 
     * @return 参数有效性验证器
     */
    public virtual IParameterVerify GetIParameterVerify() 
    {
        return m_ParameterVerify;
    }
}
