/*
 * Generic base for a single I/O bit. It keeps its own identity (index, name, key name, pin,
 * description) locally and forwards polarity, accessibility, test mask, test map and value to the
 * owning port object T, keyed by Index. Initialize registers getter/setter pairs for these
 * properties in the runtime's Parameter and State categories under KeyName. Update is polled to
 * detect value changes: it compares the live value with the last one seen and raises
 * PropertyChanged("Value") and ValueChanged. Most setters return early on an unchanged value, so
 * PropertyChanged fires only on real changes; the Value setter raises nothing itself.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 表示端口的位置，表示端口是输出端口还是输入端口或者同时表示输入输出端口。
    /// </summary>
    public abstract class BitPort<T> : ModelBase, IBitPort, IBitPortDescription, IBitPortTest, IMCInitialize, IMCUpdate, IMCBitPort where T : AbstractPort
    {
        /// <summary>
        /// 指示是否是输出位端口。
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is output bit port; otherwise, <c>false</c>.
        /// </value>
        public abstract bool IsOutputPort { get; }

        /// <summary>
        /// Address of this bit in the port's indexed accessors; it is the key for every Get/Set
        /// call made to AbstractPort in this class.
        /// </summary>
        private int index; // 通用位端口的索引
        /// <summary>
        /// Kept apart from index: InputPort sets it to the zero-based configured index, while index
        /// carries BaseIndex added to it.
        /// </summary>
        private int innerIndex; // 内部索引
        private string name; // 通用位端口的名称
        private string keyName; // 通用位端口的关键名
        private string pin; // 端口指引脚号
        private string description; // 端口描述

        #region Fields and Properties
        /// <summary>
        /// 初始化  <see cref="Bravevia.MotionControl.Core.BitPort"/> 对象。    
        /// </summary>   
        public BitPort() : this(default(T), 0) { }

        /// <summary>
        /// 初始化 <see cref="Bravevia.MotionControl.Core.BitPort"/> 对象。    
        /// </summary>   
        /// <param name="abstractPort">输出/输入端口类型。</param>  
        /// <param name="index">端口的一维索引。</param>
        public BitPort(T abstractPort, int index)
        {
            // T is constrained to a class, so the parameterless constructor leaves AbstractPort
            // null; Polarity, Accessibility, IsTested, TestValue and Value all dereference it and
            // need a port assigned first.
            this.AbstractPort = abstractPort;
            this.Index = index;
            this.Name = string.Empty;
            this.Description = string.Empty;

            
        }

        /// <summary>
        /// 初始化此 运动控制组件。
        /// </summary>
        public virtual void Initialize()
        {
            // KeyName is the category key here, so it must be set before Initialize runs; the
            // Parameter category holds the configuration values index, polarity, accessibility,
            // pin, description and name.
            ParameterCategoryNode pgn = MCRuntime.Instance.DataManager.Parameter.Create(KeyName);
            pgn.CreateParamterNode<int>("Index",
                () => { return Index; }, // Getter，获取参数的方法
                (d) => { Index = d; } // Setter，设置参数的方法
                );
            pgn.CreateParamterNode<bool>("Polarity",
                () => { return Polarity; }, // Getter，获取参数的方法
                (d) => { Polarity = d; } // Setter，设置参数的方法
                );
            pgn.CreateParamterNode<bool>("Accessibility",
                () => { return Accessibility; }, // Getter，获取参数的方法
                (d) => { Accessibility = d; } // Setter，设置参数的方法
                );
            pgn.CreateRefParamterNode<string>("Pin",
                () => { return Pin; }, // Getter，获取参数的方法
                (d) => { Pin = d; } // Setter，设置参数的方法
                );
            pgn.CreateRefParamterNode<string>("Description",
                () => { return Description; }, // Getter，获取参数的方法
                (d) => { Description = d; } // Setter，设置参数的方法
                );
            pgn.CreateRefParamterNode<string>("Name",
                () => { return Name; }, // Getter，获取参数的方法
                (d) => { Name = d; } // Setter，设置参数的方法
                );
            // Runtime state goes to a separate State category under the same key.
            ParameterCategoryNode sgn = MCRuntime.Instance.DataManager.State.Create(KeyName);
            sgn.CreateParamterNode<bool>("Value",
                () => { return Value; }, // Getter，获取参数的方法
                (d) => { Value = d; } // Setter，设置参数的方法
                );
            sgn.CreateParamterNode<bool>("IsTested",
                () => { return IsTested; }, // Getter，获取参数的方法
                (d) => { IsTested = d; } // Setter，设置参数的方法
                );
            sgn.CreateParamterNode<bool>("TestValue",
                () => { return TestValue; }, // Getter，获取参数的方法
                (d) => { TestValue = d; } // Setter，设置参数的方法
                );
        }

        private T abstractPort;
        /// <summary>
        /// 获取端口类型。
        /// </summary>  
        internal T AbstractPort
        {
            get
            {
                return abstractPort;
            }
            set
            {
                abstractPort = value;
            }
        }

        /// <summary>
        /// 获取或设置通用位端口的索引。
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }
            set
            {
                // Comparing against the current Index avoids raising PropertyChanged when nothing
                // changed.
                if (value == Index)
                {
                    return;
                }

                index = value;

                OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// 获取或设置内部索引。
        /// </summary>
        /// <remarks>
        /// 暂时在设备层对象中使用，去除在常规编程中对索引可能导致的混淆。
        /// </remarks>
        public int InnerIndex
        {
            get
            {
                return innerIndex;
            }
            internal set
            {
                if (value == innerIndex)
                {
                    return;
                }

                innerIndex = value;

                OnPropertyChanged("InnerIndex");
            }
        }

        /// <summary>
        /// 指示端口极性。当端口为输入端口时，端口极性可以理解为对输入信号取反与否；
        /// 当端口为输出端口时，端口的极性可以理解为对输出信号是取反与否。
        /// </summary>
        public bool Polarity
        {
            get
            {
                var pAbstractPort = AbstractPort;
                // Polarity is not stored locally; each read goes to the port at this Index, so
                // changing Index changes which bit this and the following properties refer to.
                return pAbstractPort.GetPortPolarity(this.Index);
            }
            set
            {
                if (value == this.Polarity)
                {
                    return;
                }

                var pAbstractPort = AbstractPort;
                pAbstractPort.SetPortPolarity(this.Index, value);
                OnPropertyChanged("Polarity");
            }
        }

        /// <summary>
        /// 指示端口是否有效。如果 Accessibility 属性为 false ，
        /// 那么端口所有操作都不被执行。
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// 如果 index 大于系统中支持的端口数或小于 0。
        /// </exception>
        public bool Accessibility
        {
            get
            {
                var pAbstractPort = AbstractPort;
                return pAbstractPort.GetAccessibility(this.Index);
            }
            set
            {
                if (value == this.Accessibility)
                {
                    return;
                }

                var pAbstractPort = AbstractPort;
                pAbstractPort.SetAccessibility(this.Index, value);
                OnPropertyChanged("Accessibility");
            }
        }

        /// <summary>
        /// 指示端口状态是否测试。
        /// </summary>
        public bool IsTested
        {
            get
            {
                var pAbstractPort = AbstractPort;
                // The port's test mask is inverted here: IsTested is true when the mask bit is
                // false, and the setter writes !value for the same reason.
                return !pAbstractPort.GetTestMask(this.Index);
            }
            set
            {
                if (value == IsTested)
                {
                    return;
                }

                var pAbstractPort = AbstractPort;
                pAbstractPort.SetTestMask(this.Index, !value);
                OnPropertyChanged("IsTested");
            }
        }

        /// <summary>
        /// 指示端口状态的测试值。
        /// </summary>
        public bool TestValue
        {
            get
            {
                var pAbstractPort = AbstractPort;
                return pAbstractPort.GetTestMap(this.Index);
            }
            set
            {
                if (value == TestValue)
                {
                    return;
                }

                var pAbstractPort = AbstractPort;
                pAbstractPort.SetTestMap(this.Index, value);
                OnPropertyChanged("TestValue");
            }
        }

        /// <summary>
        /// 获取或端口状态值，该值在不同的端口类型中代表不同的含义。
        /// </summary>
        public virtual bool Value
        {
            get
            {
                var pAbstractPort = AbstractPort;
                return pAbstractPort.GetValue(this.Index);
            }
            set
            {
                // Unlike the other setters, no PropertyChanged is raised here; the change is
                // reported when Update next polls the value.
                if (value == this.Value)
                {
                    return;
                }
                var pAbstractPort = AbstractPort;
                pAbstractPort.SetValue(this.Index, value);
            }
        }

        /// <summary>
        /// 获取通用位端口的名称。
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (value == this.Name)
                {
                    return;
                }

                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// 获取或设置通用输入端口在配置文件中的关键名。
        /// </summary>
        public string KeyName
        {
            get
            {
                return keyName;
            }
            set
            {
                if (value == keyName)
                {
                    return;
                }

                keyName = value;
                OnPropertyChanged("KeyName");
            }
        }


        /// <summary>
        /// 获取端口指引脚号。
        /// </summary>
        public string Pin
        {
            get
            {
                return pin;
            }
            set
            {
                if (value == this.Pin)
                {
                    return;
                }

                pin = value;
                OnPropertyChanged("Pin");
            }
        }

        /// <summary>
        /// 获取端口描述。
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                if (value == this.Description)
                {
                    return;
                }

                description = value;
                OnPropertyChanged("Description");
            }
        }
        #endregion

        #region ValueChangedNotify
        /// <summary>
        /// 当输出端口的状态发生改变时被发送的事件。
        /// </summary>
        /// <param name="e">事件参数。</param>
        protected void OnRaiseValueChangedNotify(BitStateChangedEventAgrs e)
        {
            // The delegate is copied to a local so that an unsubscription between the null check
            // and the call cannot leave a null to invoke.
            EventHandler<BitStateChangedEventAgrs> handler = ValueChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// 当输出端口的状态发生改变时被发送的事件。
        /// </summary>
        public event EventHandler<BitStateChangedEventAgrs> ValueChanged;
        #endregion

        /// <summary>
        /// Last value reported by Update; because it starts at false, a port that already reads
        /// true raises a change on its first Update.
        /// </summary>
        private bool oldValue;

        /// <summary>
        /// 更新输出/输入端口的状态。
        /// </summary>
        public virtual void Update()
        {
            // An inaccessible port raises nothing and leaves oldValue as it was, so after
            // re-enabling, the next Update compares against the value last seen while the port was
            // accessible.
            if (!this.Accessibility)
            {
                return;
            }

            bool oldValue = false;
            bool newValue = false;


            oldValue = this.oldValue;
            newValue = this.Value;

            if (oldValue == newValue)
            {
                return;
            }


            BitStateChangedEventAgrs e = new BitStateChangedEventAgrs();


            e.Index = this.Index;

            e.OldValue = oldValue;
            e.NewValue = newValue;

            // The cache is updated before any handler runs, so a handler that calls Update again
            // sees no change unless the value moved once more.
            this.oldValue = newValue;

            // 通知用户该值已经改变
            OnPropertyChanged("Value");
            OnRaiseValueChangedNotify(e);
        }
    }
}
