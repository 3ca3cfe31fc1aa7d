/*
 * Turns the add-in XML for the channel manager into one ChannelFrame per channel, then uses those
 * frames to decide which of the kernel's axes each channel drives. Build parses the Frame elements
 * into Frames. Initialize takes the owner's channel array, fills each channel's Axes from the
 * frame with the same name, and reserves the channels and axes on the device. Configure configures
 * each channel and calls Apply. Apply rebuilds the channel axes from Frames, runs the per-channel
 * axis setup between two device apply-config requests, and then raises AppyChannelChanged. Build
 * must run before Initialize, and ApplySingleChannel only edits Frames.
 */
namespace Bravevia.MotionControl.Core
{
    using System;
    using System.Linq;
    using System.Xml;
    using Bravevia.Utility;


    #region 通道信息

    /// <summary>
    /// 通道信息
    /// </summary>
    public class ChannelFrame
    {
        /// <summary>
        /// 通道名
        /// </summary>
        public string ChannelName { get; set; }

        /// <summary>
        /// 实际轴个数
        /// </summary>
        public int NumOfAxis { get; set; }

        /// <summary>
        /// 轴键值
        /// </summary>
        public object[] AxisKeys { get; set; }
    }

    /// <summary>
    /// 通道配置帧解析
    /// </summary>
    public static class ChannelConfigureFrameParser
    {
        /// <summary>
        /// Reads every direct Frame child of the element and returns null when there is none. Each
        /// Frame needs ChannelName and NumOfAxis attributes, and NumOfAxis fixes the length of
        /// AxisKeys. Child node j fills slot j: an Index child stores a byte axis number, a
        /// Description child stores its value string, and any other child throws. Example:
        /// NumOfAxis="3" with children Index 0, Index 1 and Description Z gives AxisKeys {0, 1,
        /// "Z"}. An exception also results from more children than NumOfAxis, a missing attribute,
        /// or an Index value that is not a number in 0..255.
        /// </summary>
        public static ChannelFrame[] GetChannelFrameFromXmlElement(XmlElement xmlElement)
        {
            XmlNodeList frames = xmlElement.SelectNodes("Frame");

            if (frames.Count == 0)
            {
                return null;
            }

            int numOfFrames = frames.Count;

            ChannelFrame[] channelFrames = new ChannelFrame[numOfFrames];

            for (int i = 0; i < numOfFrames; i++)
            {
                XmlNode frameNode = frames[i];

                if (frameNode.Name != "Frame")
                {
                    throw new Exception("帧节点必须是Frame节点");
                }

                string channelName = frameNode.Attributes["ChannelName"].Value;
                int numOfAxis = int.Parse(frameNode.Attributes["NumOfAxis"].Value);

                ChannelFrame channelFrame = new ChannelFrame();
                channelFrame.NumOfAxis = numOfAxis;
                channelFrame.ChannelName = channelName;
                channelFrame.AxisKeys = new object[numOfAxis];

                for (int j = 0; j < frameNode.ChildNodes.Count; j++)
                {
                    XmlNode axisNode = frameNode.ChildNodes[j];
                    if (axisNode.Name == "Index")
                    {
                        // The stored byte type is what ApplyChannel tests to choose lookup by
                        // position in Owner.Axes.
                        channelFrame.AxisKeys[j] = byte.Parse(axisNode.Attributes["value"].Value);
                    }
                    else if (axisNode.Name == "Description")
                    {
                        channelFrame.AxisKeys[j] = axisNode.Attributes["value"].Value;
                    }
                    else
                    {
                        throw new Exception("子级节点必须是Index或Description节点");
                    }
                }

                channelFrames[i] = channelFrame;

            }

            return channelFrames;
        }
    }


    #endregion

    /// <summary>
    /// 通道管理器
    /// </summary>
    public class MCChannelManager : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// Raised at the end of every Apply with EventArgs.Empty, whether or not the driver step
        /// succeeded.
        /// </summary>
        public EventHandler<EventArgs> AppyChannelChanged;

        /// <summary>
        /// 初始化MCChannelManager类的新实例
        /// </summary>
        public MCChannelManager()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// 初始化MCChannelManager类的新实例
        /// </summary>
        /// <param name="name">组件名称</param>
        public MCChannelManager(string name)
        {
            // The parameterless constructor leaves the name empty, and Build later replaces it
            // with the ComponentName attribute.
            this.Name = name;
        }

        #region 可腐化属性

        /// <summary>
        /// 帧配置
        /// </summary>
        public ChannelFrame[] Frames { get; set; }

        #endregion

        #region MCAbstractComponent Members

        /// <summary>
        /// 通道组
        /// </summary>
        public Channel[] Channels { get; protected set; }
        /// <summary>
        /// 组件初始化
        /// </summary>
        public override void Initialize()
        {
            // Channels refers to the array Owner.Channels returns. Axes are assigned to the
            // channels before Alloc reserves device resources for them.
            try
            {
                // 引用实例通道组
                this.Channels = Owner.Channels;

                // 应用通道配置
                this.ApplyChannel();
                //通道和轴的分配
                this.Alloc();
                
            }
            catch (Exception )
            {
                throw;
            }
        }

        /// <summary>
        /// 转单通道模式
        /// </summary>
        public void ApplySingleChannel()
        {
            // 清除帧配置信息
            foreach (var item in this.Frames)
            {
                // Every frame is emptied first so that only frame 0 keeps axes. On the next apply,
                // the other channels get zero-length Axes arrays.
                item.NumOfAxis = 0;
                Array.Clear(item.AxisKeys, 0, item.AxisKeys.Length);
            }

            // Frame 0 takes every axis of the owner, with keys 0..n-1.
            int numOfAxes = this.Owner.Axes.Count();
            // Frames must hold at least one frame. Nothing reaches the channels or the device
            // here; a later Apply or ApplyChannel rebuilds the channel axes from these frames.
            this.Frames[0].AxisKeys = new object[numOfAxes];
            this.Frames[0].NumOfAxis = numOfAxes;

            // 添加所有轴
            for (int i = 0; i < this.Frames[0].AxisKeys.Length; i++)
            {
                this.Frames[0].AxisKeys[i] = (byte)i;
            }
        }

        /// <summary>
        /// 组件构造
        /// </summary>
        /// <param name="addInType">构造插件项</param>
        /// <param name="buildError">构造失败原因</param>
        /// <returns>True成功，false失败</returns>
        public override bool Build(IAddInType addInType, ref string buildError)
        {
            try
            {
                // A failure such as a missing ComponentName attribute or a bad Frame value is
                // caught below and reported through buildError with a false result. A
                // configuration with no Frame element still succeeds and leaves Frames null.
                buildError = string.Empty;
                XmlElement xmlElement = addInType.Element;
                this.Name = xmlElement.Attributes["ComponentName"].Value; // 通道管理器名

                // 解析配置信息
                this.Frames = ChannelConfigureFrameParser.GetChannelFrameFromXmlElement(xmlElement);

                return true;
            }
            catch (Exception exception)
            {
                buildError = exception.Message;
                return false;
            }
        }

        /// <summary>
        /// 分配申请
        /// </summary>
        private void Alloc()
        {
            // Channels are reserved before axes, each one under its name and index.
            foreach (var item in Owner.Channels)
            {
                Owner.Device.AllocResource(ResourceType.Channel, item.Name, item.Index);
            }

            foreach (var item in Owner.Axes)
            {
                Owner.Device.AllocResource(ResourceType.Axis, item.Name, item.Index);
            }
        }

        /// <summary>
        /// 应用配置
        /// </summary>
        /// <param name="state">状态</param>
        /// <returns>True成功，false失败</returns>
        protected unsafe bool ApplyConfig(bool state)
        {            
            // The request struct is a local on the stack, so taking its address needs no pinning.
            // Its header records the struct size, the component name and the request type name
            // before the pointer is passed to the device.
            FnapApplyConfig applyConfig = new FnapApplyConfig();
            FnapHeader.Initialize(out applyConfig.Header, sizeof(FnapApplyConfig), 0, this.Name, "FnapApplyConfig");

            applyConfig.m_bState = state;            
            return this.Owner.Device.DeviceIOControl((FnapHeader*)&applyConfig);
        }

        /// <summary>
        /// 配置
        /// </summary>
        public override void Configure()
        {
            foreach (var item in this.Channels)
            {
                item.Configure();
            }

            this.Apply();
            // IsConfigured is set after Apply whatever Apply returns; only an exception prevents
            // it.
            this.IsConfigured = true;
        }

        /// <summary>
        /// 应用配置
        /// </summary>
        /// <returns>True成功，false失败</returns>
        public bool Apply()
        {            
            // Channel axes are rebuilt from Frames first, so that ConfigAxes in the driver step
            // sees the current assignment.
            this.ApplyChannel();
            
            bool applyDriverResult = this.ApplyDriver();

            if (this.AppyChannelChanged != null)
            {
                this.AppyChannelChanged(this, EventArgs.Empty);
            }       

            return applyDriverResult;
        }

        /// <summary>
        /// 应用通道配置
        /// </summary>
        protected virtual void ApplyChannel()
        {
            try
            {
                ChannelFrame frame;
                for (int i = 0; i < this.Channels.Length; i++)
                {
                    Channel channel = this.Channels[i];
                    // Frames are matched to channels by name; a channel without a frame throws.
                    frame = this.Frames.Where(d => d.ChannelName == channel.Name).FirstOrDefault();

                    // Any earlier axis array is cleared and dropped, so the channel always gets a
                    // fresh array with exactly NumOfAxis slots.
                    if(null!= channel.Axes)
                    {
                        Array.Clear(channel.Axes,0,channel.Axes.Length);
                        channel.Axes = null;
                    }

                    channel.Axes = new AbstractAxis[frame.NumOfAxis];
                    for (int j = 0; j < frame.NumOfAxis; j++)
                    {
                        // A byte key indexes Owner.Axes directly, and a string key picks the first
                        // axis whose Description matches. A description with no match, a null key,
                        // or a key of any other type leaves the slot null.
                        object value = frame.AxisKeys[j];
                        // 以键值索引
                        if (null != value && value.GetType() == typeof(byte))
                        {
                            channel.Axes[j] = this.Owner.Axes[(byte)value];
                        }

                        // 以描述索引
                        if (null != value && value.GetType() == typeof(string))
                        {
                            AbstractAxis axis = Owner.Axes.Where(d => d.Description == ((string)value)).FirstOrDefault();

                            if (null != axis)
                            {
                                channel.Axes[j] = axis;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 应用驱动配置
        /// </summary>
        /// <returns>true成功，false失败</returns>
        protected virtual bool ApplyDriver()
        {
            // Apply-config false opens the update and true closes it. If the first request fails,
            // no channel is touched and the closing request is not sent. The result is that of the
            // closing request.
            if (!this.ApplyConfig(false))
            {
                return false;
            }

            foreach (var item in this.Channels)
            {
                item.ConfigAxes();
            }

            return this.ApplyConfig(true);
        }

        /// <summary>
        /// 设置就绪
        /// </summary>
        public virtual void SetReady()
        {
            foreach (var item in this.Channels)
            {
                // Every channel is set to Idle with no prompt and a zero argument.
                item.SetState(ChannelState.Idle, PromptType.None, 0);
            }
        }
             
        /// <summary>
        /// 停止坐标传入
        /// </summary>
        public virtual void StopPumpFifo()
        {
            foreach (var item in this.Channels)
            {
                // Forwarded to each channel in array order.
                item.StopPumpChannelFifo();
            }
        }
        /// <summary>
        /// 启动坐标传入
        /// </summary>
        public virtual void StartPumpFifo()
        {
            foreach (var item in this.Channels)
            {
                item.StartPumpChannelFifo();
            }
        }

        #endregion
    }
}
