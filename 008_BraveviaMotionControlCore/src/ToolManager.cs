/*
 * Holds the tools of a channel and the currently selected tool and edge numbers, and gives offset
 * access through the selected tool. Initialize builds every ToolInformation add-in whose OwnerName
 * matches this manager's Name and initializes all tools. It then publishes Index, EdgeIndex and
 * EnableCollision as dynamic parameters so they can be read and written by path. Changing Index or
 * EdgeIndex raises the matching changed event with the old and new values, and offset reads and
 * writes go to the tool at position Index in Tools.
 */
using System;
using System.Collections.Generic;
using Bravevia.Utility;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 刀具管理类
    /// </summary>
    public class ToolManager : MCAbstractComponent<Channel>,IMCReadInstruction,ITool, ICoorOffset
    {
        /// <summary>
        /// 构建刀具管理器
        /// </summary>
        public ToolManager()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// T代码
        /// </summary>
        int index = 0;

        /// <summary>
        /// EDGE代码
        /// </summary>
        int edgeIndex = 0;

        /// <summary>
        /// 构建刀具管理器
        /// </summary>
        /// <param name="name">刀具管理器的名字</param>
        public ToolManager(string name)
        {
            Name = name;

            index = 0;
            edgeIndex = 0;
            Tools = new List<ToolInformation>();
        }

        /// <summary>
        /// 执行初始化
        /// </summary>
        public override void Initialize()
        {
            List<IAddInType> list = MCRuntime.Instance.AddIns.GetAddInTypes("/NcStudio/Runtime/Kernel/Channel/ToolManager", false);
            foreach (IAddInType item in list)
            {
                // Every add-in under this path must carry an OwnerName attribute; without it
                // Attributes returns null and the Value access throws. Entries for other owners
                // are skipped.
                if (item.Element.Attributes["OwnerName"].Value != this.Name)
                {
                    continue;
                }

                // If the built add-in is not a ToolInformation, the as cast gives null and setting
                // Owner throws.
                ToolInformation tf = MCRuntime.Instance.AddIns.BuildAddIn(item) as ToolInformation;
                tf.Owner = this;
                Tools.Add(tf);
            }

            // Owner is set again and Initialize runs for every tool in the list, including any
            // added before this method ran.
            foreach (ToolInformation item in Tools)
            {
                item.Owner = this;
                item.Initialize();
            }

            ParameterCategoryNode pn = MCRuntime.Instance.DataManager.Dynamic.Create(Name);
            // The parameter setters go through the properties, so writing a value by path also
            // raises the changed events.
            pn.CreateParamterNode<int>("Index",() => { return Index; }, (int value) => { Index = value; });
            pn.CreateParamterNode<int>("EdgeIndex", () => { return EdgeIndex; }, (int value) => { EdgeIndex = value; });
            pn.CreateParamterNode<bool>("EnableCollision",() => { return EnableCollision; },(bool value) => { EnableCollision = value; });

            base.Initialize();
        }

        /// <summary>
        /// 执行配置
        /// </summary>
        public override void Configure()
        {
            // Tools are configured in the order they were added.
            foreach (ToolInformation item in Tools)
            {
                item.Configure();
            }
        }

        /// <summary>
        /// 是否轨迹检测
        /// </summary>
        public bool EnableCollision { get; set; }



        /// <summary>
        /// 当前刀具代码索引
        /// </summary>
        public int Index
        {
            get
            {
                return index;
            }

            set
            {
                // Setting the current value again raises nothing. Going from 2 to 5 raises
                // ToolIndexChanged with OldIndex 2 and NewIndex 5, after the field already holds
                // 5.
                if (value == index)
                {
                    return;
                }

                int oldValue = index;
                index = value;

                OnRaiseToolIndexChanged(oldValue, index);
            }
        }

        /// <summary>
        /// Edge代码
        /// </summary>
        public int EdgeIndex
        {
            get
            {
                return edgeIndex;
            }
            set
            {
                // Same rule as Index: an unchanged value raises nothing, and handlers run after
                // edgeIndex already holds the new value.
                if (value == edgeIndex)
                {
                    return;
                }

                int oldValue = edgeIndex;
                edgeIndex = value;

                OnRaiseToolEdgeIndexChanged(oldValue, edgeIndex);
            }
        }

        /// <summary>
        /// 刀具集合
        /// </summary>
        public List<ToolInformation> Tools { get; protected set; }

       

        /// <summary>
        /// 刀具索引号发生改变
        /// </summary>
        public event EventHandler<ToolIndexChangedEventAgrs> ToolIndexChanged;
        /// <summary>
        /// Edge索引发生改变
        /// </summary>
        public event EventHandler<ToolEdgeIndexChangedEventAgrs> ToolEdgeIndexChanged;
        /// <summary>
        /// 刀补数值已改变
        /// </summary>
        public event EventHandler<ToolOffsetChangedEventAgrs> ToolOffsetChanged;

        /// <summary>
        /// 触发刀具索引已发生改变
        /// </summary>
        /// <param name="oldToolIndex">旧的刀具索引</param>
        /// <param name="newToolIndex">新的刀具索引</param>
        protected void OnRaiseToolIndexChanged(int oldToolIndex, int newToolIndex)
        {
            // The handler list is copied to a local first, so a handler removed between the null
            // check and the call cannot leave evt null.
            var evt = ToolIndexChanged;
            if (evt != null)
            {
                ToolIndexChangedEventAgrs e = new ToolIndexChangedEventAgrs();
                e.OldIndex = oldToolIndex;
                e.NewIndex = newToolIndex;

                evt(this, e);
            }
        }

        /// <summary>
        /// 触发Edge索引已发生改变
        /// </summary>
        /// <param name="oldToolEdgeIndex"></param>
        /// <param name="newToolEdgeIndex"></param>
        protected void OnRaiseToolEdgeIndexChanged(int oldToolEdgeIndex, int newToolEdgeIndex)
        {
            var evt = ToolEdgeIndexChanged;
            if (evt != null)
            {
                ToolEdgeIndexChangedEventAgrs e = new ToolEdgeIndexChangedEventAgrs();
                e.OldEdgeIndex = oldToolEdgeIndex;
                e.NewEdgeIndex = newToolEdgeIndex;

                evt(this, e);
            }
        }

        /// <summary>
        /// 触发偏置数值已改变
        /// </summary>
        /// <param name="toolNo">刀补号码</param>
        /// <param name="oldToolOffset">旧</param>
        /// <param name="newToolOffset">新</param>
        protected void OnRaiseToolOffsetChanged(int toolNo, double[] oldToolOffset, double[] newToolOffset)
        {
            var evt = ToolOffsetChanged;
            if (evt != null)
            {
                // The single args instance in the e field is reused, so each raise overwrites the
                // values a handler may have kept from an earlier one.
                e.ToolNo = toolNo;
                e.OldOffset = oldToolOffset;
                e.NewOffset = newToolOffset;

                evt(this, e);
            }
        }

        /// <summary>
        /// 获取刀补值
        /// </summary>
        /// <param name="index">刀补索引</param>
        /// <returns>刀补值</returns>
        public double GetOffset(int index)
        {
            // Index is used as a zero-based position in Tools, not looked up by tool number. It
            // must be between 0 and Tools.Count - 1, or the list indexer throws
            // ArgumentOutOfRangeException.
            return Tools[this.Index].GetOffset(index);
        }

        /// <summary>
        /// 设置刀补值
        /// </summary>
        /// <param name="index">刀补索引</param>
        /// <param name="value">设置的刀补值</param>
        public void SetOffset(int index, double value)
        {
            // Same position rule as GetOffset: the value goes to the tool at position Index.
            Tools[this.Index].SetOffset(index, value);
        }

        /// <summary>
        /// 指令处理：没有指令携带刀具号，刀具由参数选择
        /// </summary>
        public bool Process(IntPtr commandPtr)
        {
            // Always reports success without reading commandPtr; the tool comes only from the
            // Index parameter.
            return true;
        }

        /// <summary>
        /// 偏置值已改变
        /// </summary>
        public event EventHandler<EventArgs> OffsetChanged;

        /// <summary>
        /// 触发偏置值事件以改变
        /// </summary>
        protected void OnRaiseOffsetChanged()
        {
            var evt = OffsetChanged;
            if (evt != null)
            {
                // EventArgs.Empty is passed because this event carries no data.
                evt(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 刀补改变事件参数
        /// </summary>
        private ToolOffsetChangedEventAgrs e = new ToolOffsetChangedEventAgrs();
    }

    /// <summary>
    /// 刀具索引改变参数
    /// </summary>
    public class ToolIndexChangedEventAgrs : EventArgs
    {
        /// <summary>
        /// 旧的索引值
        /// </summary>
        public int OldIndex { get; internal set; }

        /// <summary>
        /// 新的索引值
        /// </summary>
        public int NewIndex { get; internal set; }
    }

    /// <summary>
    /// Edge索引改变参数
    /// </summary>
    public class ToolEdgeIndexChangedEventAgrs : EventArgs
    {
        /// <summary>
        /// 旧的索引值
        /// </summary>
        public int OldEdgeIndex { get; internal set; }

        /// <summary>
        /// 新的索引值
        /// </summary>
        public int NewEdgeIndex { get; internal set; }
    }

    /// <summary>
    /// 刀补改变事件载体
    /// </summary>
    public class ToolOffsetChangedEventAgrs : EventArgs
    {
        /// <summary>
        /// 刀补号码
        /// </summary>
        public int ToolNo { get; internal set; }

        /// <summary>
        /// 原有的刀补值
        /// </summary>
        public double[] OldOffset { get; internal set; }

        /// <summary>
        /// 要修改成的刀补值
        /// </summary>
        public double[] NewOffset { get; internal set; }
    }
}
