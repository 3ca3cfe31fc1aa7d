/*
 * Connects a channel to the device's FIFOs and drains the commands the device sends up.
 * ConfigureChannel asks the device through DeviceIOControl for the channel's FIFO addresses and
 * binds them, and ConfigAxes sends the device the indexes of the channel's axes. ReadCmdFromUpFifo
 * copies one command into a stack buffer. For a motion frame it first pulls each axis's
 * displacement and updates per-axis travel, extremes and total time, then hands the command to
 * InternalProcessCommand. Process handles the state and begin commands meant for the channel
 * itself.
 */
using System;
using Bravevia.MotionControl.Core.Properties;

namespace Bravevia.MotionControl.Core
{
    /// <summary>
    /// 通道与设备之间的FIFO：配置通道、读取上发指令并解释通道自身的指令。
    /// </summary>
    public unsafe partial class Channel : IMCReadInstruction
    {
        /// <summary>
        /// 上发指令的最大字节数
        /// </summary>
        private const int MaxCommandSize = 512;

        /// <summary>
        /// 在设备上配置通道，绑定通道的上下FIFO
        /// </summary>
        protected void ConfigureChannel()
        {
            // The struct is zeroed and its header gives its size, so the device can fill in the
            // pointer fields in place.
            FnapConfigureChannel op = default(FnapConfigureChannel);
            FnapHeader.Initialize(out op.Header, sizeof(FnapConfigureChannel), sizeof(FnapConfigureChannel), Name, "FnapConfigureChannel");
            op.Index = Index;
            Owner.Device.DeviceIOControl((FnapHeader*)&op);
            // Only these three pointers are checked; if any is null the method throws before
            // binding anything.
            if (op.m_pNormalDownFifo == null || op.m_pNormalUpFifo == null || op.m_pHandwheelGearFrpTimeInSW == null)
            {
                throw new Exception(string.Format(Resources.Exception_ObjectInitializeError, Name));
            }
            NormalDownFifo.Bind(op.m_pNormalDownFifo);
            PauseDownFifo.Bind(op.m_pPauseDownFifo);
            JiggleDownFifo.Bind(op.m_pJiggleDownFifo);
            NormalUpFifo.Bind(op.m_pNormalUpFifo);
            m_pHandwheelGearFrpTimeInSW = op.m_pHandwheelGearFrpTimeInSW;
        }

        /// <summary>
        /// 将通道包含的轴设置到设备
        /// </summary>
        public void ConfigAxes()
        {
            FnapSetChannelAxes op = default(FnapSetChannelAxes);
            FnapHeader.Initialize(out op.Header, sizeof(FnapSetChannelAxes), 0, Name, "FnapSetChannelAxes");
            // The indexes are sent in the order of Axes.
            op.NumOfAxis = Axes.Length;
            for (int i = 0; i < Axes.Length; i++)
            {
                op.AxisIndex[i] = Axes[i].Index;
            }
            Owner.Device.DeviceIOControl((FnapHeader*)&op);
        }

        /// <summary>
        /// 从上FIFO读取一条指令并解释；运动指令同时读取各轴上发的位移。FIFO为空时返回 false。
        /// </summary>
        protected bool ReadCmdFromUpFifo(ShareUpFifoType shareUpFifoType)
        {
            // The buffer holds MaxCommandSize bytes; ReadStruct throws if a command declares a
            // larger size.
            byte* buffer = stackalloc byte[MaxCommandSize];
            CommandHeader* header = (CommandHeader*)buffer;
            if (!GetUpChannelFifo(shareUpFifoType).ReadStruct(header, MaxCommandSize))
            {
                return false;
            }
            if (header->CommandType == CommandType.Down)
            {
                // A Down frame carries no displacements itself; each axis's part is read from that
                // axis's FIFO of the same kind, once per axis for each frame.
                for (int i = 0; i < Axes.Length; i++)
                {
                    double displacement = Axes[i].Read(shareUpFifoType);
                    double position = Axes[i].Position;
                    // The magnitude is added, so back-and-forth travel counts in full: +5 followed
                    // by -5 adds 10.
                    SetAbsoluteDistance(i, GetAbsoluteDistance(i) + Math.Abs(displacement));
                    // Position is read after the axis displacement has been consumed, and it is
                    // compared with the stored extremes.
                    if (position > GetMax(i))
                    {
                        SetMax(i, position);
                    }
                    if (position < GetMin(i))
                    {
                        SetMin(i, position);
                    }
                }
                // 帧时间单位为微秒
                TotalTime += ((CommandMotion*)header)->Time;
            }
            // Every command, motion or not, goes on to InternalProcessCommand once the statistics
            // are updated.
            InternalProcessCommand((IntPtr)header);
            return true;
        }

        /// <summary>
        /// 解释通道自身的指令：设备上发的状态和运动开始的序号
        /// </summary>
        public bool Process(IntPtr commandPtr)
        {
            CommandHeader* header = (CommandHeader*)commandPtr.ToPointer();
            if (header->CommandType == CommandType.Up)
            {
                CommandState* state = (CommandState*)header;
                SetAdapterState(state->State, state->Prompt, state->ExtInfo, true);
            }
            else if (header->CommandType == CommandType.Begin)
            {
                Msn = ((CommandBegin*)header)->nMSN;
            }
            // Returns true for any type, including types it ignores.
            return true;
        }
    }
}
