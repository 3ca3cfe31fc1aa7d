/*
 * Describes one tool: diameter, length, their wear values, a name, an index and one offset per
 * axis. Each value is registered as a parameter in a category named after the component. The
 * parameter getters and setters go through the properties, so the properties' range checks also
 * apply to parameter writes. Build reads an optional Index attribute before the base build. The
 * offset array is created from the grand-owner's axis count on the first Initialize, so GetOffset
 * and SetOffset need Initialize first. SetOffset raises ToolInformationOffsetChanged with the old
 * and new values, but parameter writes to offsets store directly and raise no event.
 */
using System;
using System.Xml;
using Bravevia.MotionControl.Core.Properties;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 刀具描述对象
    /// </summary>
    public class ToolInformation : MCAbstractComponent<ToolManager>
    {
        private double diameter;
        /// <summary>
        /// 刀具直径
        /// </summary>
        public double Diameter
        {
            get { return diameter; }
            set
            {
                // Accepts 0 through 9999 inclusive and throws for anything outside, leaving the
                // old value.
                if (value < 0 || value > 9999)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, 9999);
                }

                diameter = value;
            }
        }
        private double length;
        /// <summary>
        /// 刀具长度
        /// </summary>
        public double Length
        {
            get { return length; }
            set
            {
                // Same inclusive 0 to 9999 range as Diameter.
                if (value < 0 || value > 9999)
                {
                    throw new ParameterRangeOutOfArgumentException(value, 0, 9999);
                }

                length = value;
            }
        }

        private double diameterWear;
        /// <summary>
        /// 刀具直径补偿
        /// </summary>
        public double DiameterWear
        {
            get { return diameterWear; }
            set
            {
                // Wear may be negative so compensation can go either way; the range is -9999 to
                // 9999 inclusive.
                if (value < -9999 || value > 9999)
                {
                    throw new ParameterRangeOutOfArgumentException(value, -9999, 9999);
                }

                diameterWear = value;
            }
        }

        private double lengthWear;
        /// <summary>
        /// 刀具长度补偿
        /// </summary>
        public double LengthWear
        {
            get { return lengthWear; }
            set 
            {
                // Same inclusive -9999 to 9999 range as DiameterWear.
                if (value < -9999 || value > 9999)
                {
                    throw new ParameterRangeOutOfArgumentException(value, -9999, 9999);
                }

                lengthWear = value;
            }
        }
       
        private string toolName = string.Empty;
        /// <summary>
        /// 刀具名称
        /// </summary>
        public string ToolName
        {
            get
            {
                // A blank name is replaced on first read by the resource prefix followed by Index,
                // such as the prefix plus "3" for index 3. The generated name is stored, so a
                // later Index change does not alter it.
                if (string.IsNullOrWhiteSpace(toolName))
                {
                    toolName = Resources.Message_ToolNameForInformation + Index;
                }

                return toolName;
            }
            set
            {
                // Names of up to 64 characters are accepted; 65 or more throw.
                if (value.Length > 64)
                {
                    throw new Exception(Resources.Exception_ToolNameLengthLimit);
                }

                toolName = value;
            }
        }

        /// <summary>
        /// One offset per axis of the grand-owner; null until Initialize, so GetOffset and
        /// SetOffset cannot be used before it.
        /// </summary>
        double[] Offset;

        /// <summary>
        /// 创建默认刀具信息
        /// </summary>
        public ToolInformation() : this(string.Empty)
        {
          
        }

        /// <summary>
        /// 创建指定名称的刀具信息
        /// </summary>
        /// <param name="name">刀具名称</param>
        public ToolInformation(string name)
        {
            Name = name ;
        }

        /// <summary>
        /// 构建
        /// </summary>
        /// <param name="addInType"></param>
        /// <param name="buildError"></param>
        /// <returns></returns>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                XmlElement root = addInType.Element;

                // Index is optional. A value int.Parse rejects throws into the catch below, which
                // reports it through buildError and returns false.
                if (root.HasAttribute("Index"))
                {
                    Index = int.Parse(root.Attributes["Index"].Value);
                }

                // The base build runs only after Index has been read.
                return base.Build(addInType, ref buildError);
            }
            catch (Exception ex)
            {
                buildError = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// 获取工具的索引
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 获取指定轴的刀具偏移
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <returns>返回刀具偏移</returns>
        public double GetOffset(int index)
        {
            // There is no range check; an index outside the axes throws IndexOutOfRangeException.
            return Offset[index];
        }

        /// <summary>
        /// 设置指定轴的偏移
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <param name="value">偏移值</param>
        public void SetOffset(int index, double value)
        {
            // An equal value or NaN changes nothing, so the event fires only on a real change.
            if (Offset[index] == value || double.IsNaN(value))
            {
                return;
            }

            // The old value is saved so the event can report both values.
            double old = Offset[index];
            Offset[index] = value;

            OnRaiseToolInformationOffsetChanged(index, old, Offset[index]);
        }

        /// <summary>
        /// 工具偏移发生变化时的事件
        /// </summary>
        public event EventHandler<ToolInformationOffsetChangedEventArgs> ToolInformationOffsetChanged;

        /// <summary>
        /// 为指定的轴触发刀具偏移发生变化时的事件
        /// </summary>
        /// <param name="index">轴索引</param>
        /// <param name="oldValue">变化前的值</param>
        /// <param name="newValue">变化后的值</param>
        protected void OnRaiseToolInformationOffsetChanged(int index, double oldValue, double newValue)
        {
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot cause a null invocation.
            EventHandler<ToolInformationOffsetChangedEventArgs> handler = ToolInformationOffsetChanged;
            if (handler != null)
            {
                handler(this, new ToolInformationOffsetChangedEventArgs()
                {
                    Index = index,
                    OldValue = oldValue,
                    NewValue = newValue
                });
            }
        }

        /// <summary>
        /// 加载参数，完成初始化
        /// </summary>
        public override void Initialize()
        {
            ParameterCategoryNode typeNode = MCRuntime.Instance.DataManager.Parameter.Create(Name);

            // Allocated only once, so a repeated Initialize keeps existing offsets.
            if (Offset == null)
            {
                Offset = new double[Owner.Owner.Axes.Length];
            }
            // The Index parameter has no range check of its own.
            typeNode.CreateParamterNode<int>("Index", () => { return Index; }, (d) => { Index = d; },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_ToolIndex_Name,
                        Desc = Resources.Parameter_ToolIndex_Desc,
                        EffectTime = ParameterEffectTime.Load,

                        Level = ParameterLevel.Manager 
                    };
                });

            // Writes go through the Diameter setter, so values outside 0 to 9999 throw.
            typeNode.CreateParamterNode<double>("Diameter", ParameterUnit.Length, () => { return Diameter; }, (d) => { Diameter = d; },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_ToolDiameter_Name,
                        Desc = Resources.Parameter_ToolDiameter_Desc,
                        EffectTime = ParameterEffectTime.Load,

                        Level = ParameterLevel.Manager
                    };
                });

            typeNode.CreateParamterNode<double>("Length", ParameterUnit.Length, () => { return Length; }, (d) => { Length = d; },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_ToolLength_Name,
                        Desc = Resources.Parameter_ToolLength_Desc,
                        EffectTime = ParameterEffectTime.Load,

                        Level = ParameterLevel.Manager
                    };
                });

            typeNode.CreateParamterNode<double>("DiameterWear", ParameterUnit.Length, () => { return DiameterWear; }, (d) => { DiameterWear = d; },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_DiameterWear_Name,
                        Desc = Resources.Parameter_DiameterWear_Desc,
                        EffectTime = ParameterEffectTime.Load,

                        Level = ParameterLevel.Manager
                    };
                });

            typeNode.CreateParamterNode<double>("LengthWear", ParameterUnit.Length, () => { return LengthWear; }, (d) => { LengthWear = d; },
                () =>
                {
                    return new ParameterProperty()
                    {
                        Name = Resources.Parameter_LengthWear_Name,
                        Desc = Resources.Parameter_LengthWear_Desc,
                        EffectTime = ParameterEffectTime.Load,

                        Level = ParameterLevel.Manager
                    };
                });

            // One parameter per axis, keyed "Offset0", "Offset1", and so on by axis position.
            for (int i = 0; i < Offset.Length; i++)
            {
                var tempOffset = i;
                typeNode.CreateParamterNode<double>("Offset" + tempOffset, ParameterUnit.Length, () => { return Offset[tempOffset]; },
                    (d) =>
                    {
                        // Parameter writes are bounded to -10000 to 10000 inclusive: 10000 is
                        // accepted and 10000.5 throws. SetOffset itself applies no such bound.
                        if (double.Parse(d.ToString()) >10000 || double.Parse(d.ToString())<-10000)
                        {
                            throw new ParameterRangeOutOfArgumentException(d, -10000, 10000);
                        }
                        // Stores directly, without going through SetOffset, so no change event is
                        // raised.
                        Offset[tempOffset] = d;
                    },
                    () =>
                    {
                        return new ParameterProperty()
                        {
                            Name = Resources.Parameter_ToolOffset_Name + Owner.Owner.Axes[tempOffset].Description,
                            Desc = Resources.Parameter_ToolOffset_Desc + Owner.Owner.Axes[tempOffset].Description,
                            EffectTime = ParameterEffectTime.Load,

                            Level = ParameterLevel.Manager
                        };
                    });
            }

            // ToolName is registered without metadata. Writes go through the property, so the
            // 64-character limit applies, and reads may create the default name.
            typeNode.CreateRefParamterNode<string>("ToolName", () => { return ToolName; }, (d) => { ToolName = d; });
        }        

        /// <summary>
        /// 配置运行时环境
        /// </summary>
        public override void Configure()
        {
            // Configuration needs nothing beyond marking the component configured.
            IsConfigured = true;
        }
    }

    /// <summary>
    /// 工具偏移发生变化时的事件参数类
    /// </summary>
    public class ToolInformationOffsetChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 获取变化偏移的轴索引
        /// </summary>
        public int Index { get; internal set; }

        /// <summary>
        /// 获取变化前的偏移
        /// </summary>
        public double OldValue { get; internal set; }

        /// <summary>
        /// 获取变化后的偏移
        /// </summary>
        public double NewValue { get; internal set; }
    }
}
