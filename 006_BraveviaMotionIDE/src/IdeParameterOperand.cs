/*
 * Defines numeric operands that expressions read and write by Name. IdeOperand is the freezable
 * base with a plain double Value. IdeParameterOperand maps Value onto a runtime parameter node
 * found by ParameterPath, converting to and from double. IdeBitPortOperand treats that parameter's
 * value as a bit index and reads or writes the bit as 0 or 1. The node and the manager are looked
 * up on first use and cached.
 */
using System;
using System.Windows;
using System.ComponentModel;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace Bravevia.Motion.IDE
{
    /// <summary>
    /// 操作数基类
    /// </summary>
    [DescriptionAttribute("变量操作数")]
    public abstract class IdeOperand :  Freezable
    {
        /// <summary>
        /// 默认名称
        /// </summary>
        [DescriptionAttribute("用于解析表达式使用名称替代")]
        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }
        /// <summary>
        /// A plain property, not a dependency property, so it takes no part in binding; it is
        /// hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public virtual double Value { get; set; }

        /// <summary>
        /// Freezable requires this factory. The runtime type is created through its parameterless
        /// constructor, so every subclass needs one.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(this.GetType());
        }

        /// <summary>
        /// Every operand defaults to the name "a", so operands left unnamed share it.
        /// </summary>
        public static readonly DependencyProperty NameProperty =  
            DependencyProperty.Register("Name", typeof(string), typeof(IdeOperand),
            new PropertyMetadata("a"));
	}
    /// <summary>
    /// 使用参数的操作数
    /// </summary>
    [DescriptionAttribute("参数的类型的操作数")]
    public class IdeParameterOperand : IdeOperand
    {
        private IParameterNode parameterNode;

        [DescriptionAttribute("参数路径")]
        public string ParameterPath
        {
            get
            {
                return (string)GetValue(ParameterPathProperty);
            }
            set
            {
                SetValue(ParameterPathProperty, value);
            }
        }

        public IParameterNode ParameterNode
        {
            get
            {
                if (parameterNode == null)
                {
                    // Cached after the first non-null lookup, and a null result is looked up again
                    // on the next read. A later ParameterPath change does not replace a cached
                    // node.
                    parameterNode = MCRuntime.Instance.DataManager.GetParaemterNode(ParameterPath);
                }
                return parameterNode;
            }
        }
        [Browsable(false)]
        public override double Value
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ParameterPath))
                {
                    // With no path or no node, the operand behaves like a plain IdeOperand.
                    return base.Value;
                }
                var parameterNode = ParameterNode;
                if (parameterNode == null)
                {
                    return base.Value;
                }
                try
                {
                    // Example: a boxed int 5 reads as 5.0 and true reads as 1.0. A null or
                    // non-numeric value throws and reads as 0, not as base.Value.
                    return (double)Convert.ChangeType(parameterNode.Value, typeof(double));
                }
                catch (Exception)
                {
                    return 0;
                }
                
                
            }

            set
            {
                if (string.IsNullOrWhiteSpace(ParameterPath))
                {
                    // With no path the write is dropped and base.Value is left as it is.
                    return;
                }
                var parameterNode = ParameterNode;
                if (parameterNode == null)
                {
                    return;
                }


                try
                {
                    // The value is converted to the node's current runtime type; for example, 2.6
                    // written to an int parameter stores 3. base.Value is updated only after that
                    // write succeeds. A null node value makes GetType throw, and the write is
                    // dropped.
                    parameterNode.Value = Convert.ChangeType(value, parameterNode.Value.GetType());
                    base.Value = value;
                }
                catch (Exception)
                {
                }


            }
        }

        public static readonly DependencyProperty ParameterPathProperty =
            DependencyProperty.Register("ParameterPath", typeof(string), typeof(IdeParameterOperand), new PropertyMetadata(string.Empty));
    }

    /// <summary>
    /// 使用端口的操作数
    /// </summary>
    [DescriptionAttribute("端口类型的操作数")]
    public class IdeBitPortOperand : IdeParameterOperand
    {

        [DescriptionAttribute("参数管理路径")]
        public string BitManagerPath
        {
            get
            {
                return (string)GetValue(BitManagerPathProperty);
            }
            set
            {
                SetValue(BitManagerPathProperty, value);
            }
        }

        private AbstractBitPortManager abstractBitPortManager;
        protected AbstractBitPortManager BitPortManager
        {
            get
            {
                if (abstractBitPortManager == null)
                {
                    // Cached like ParameterNode, and a null lookup is retried on the next read.
                    abstractBitPortManager = MCRuntime.Instance.GetComponent<AbstractBitPortManager>(BitManagerPath);
                }
                return abstractBitPortManager;
            }
        }

        [Browsable(false)]
        public override double Value
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ParameterPath))
                {
                    // Unlike the parent, a missing path or node reads as 0 rather than base.Value.
                    return 0;
                }
                var parameterNode = ParameterNode;
                if (parameterNode == null)
                {
                    return 0;
                }
                try
                {
                    // The parameter holds the bit index. This cast unboxes, so it succeeds only
                    // for a boxed int; a boxed double or long throws and the read yields 0, as
                    // does a missing manager.
                    int index = (int)ParameterNode.Value;

                    bool result = BitPortManager.GetBitValue(index);
                    // true gives 1.0 and false gives 0.0.
                    return (double)Convert.ChangeType(result, typeof(double));
                }
                catch (Exception)
                {
                    return 0;
                }


            }

            set
            {
                if (string.IsNullOrWhiteSpace(ParameterPath))
                {
                    return;
                }
                var parameterNode = ParameterNode;
                if (parameterNode == null)
                {
                    return;
                }


                try
                {
                    // Any nonzero value sets the bit and 0 clears it; for example, 0.5 becomes
                    // true. base.Value is not changed here.
                    bool result = (bool)Convert.ChangeType(value, typeof(bool));
                    BitPortManager.SetBitValue((int)parameterNode.Value, result);
                    
                }
                catch (Exception)
                {
                }


            }
        }


        public static readonly DependencyProperty BitManagerPathProperty =
            DependencyProperty.Register("BitManagerPath", typeof(string), typeof(IdeBitPortOperand), new PropertyMetadata("/Kernel0/BitPortManager0"));
    }


}
