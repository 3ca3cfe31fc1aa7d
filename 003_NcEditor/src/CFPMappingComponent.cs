/*
 * Post-processes the motion command stream to scale laser power with XY speed. Put tracks the
 * programmed maximum power from spindle commands whose Reserved is 0. For each later motion frame
 * it maps the XY speed to a power through a 101-entry percentage table. Every command is then
 * stored in a native slot buffer. Get drains that buffer, but when the mapped power has changed it
 * first hands out a synthesized spindle power command. Mapping runs only while the Enable state
 * node is true and after a power command has been seen.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using NcEditor;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public partial class CFPMappingComponent : MCAbstractComponent<Channel>, IPostprocessing
    {
        protected Bravevia.Motion.Task.Task m_Task;

        protected Spindle m_Spindle;

        protected double m_nMaxSpeed;

        protected int m_nMaxPower;

        protected int m_nCurrentEntityID;

        protected int m_nType;

        protected bool m_bEnable;

        protected IntPtr m_pCmd;

        protected int m_nPower;

        protected bool m_bPowerDirty;

        protected bool m_bPowerCommandChanged;

        protected int m_nCurLI;

        protected IntPtr m_pSpeedometerXY;

        protected IntPtr m_nFPMap;

        protected static int c_nMaxCommandSize = 65536;

        public unsafe CFPMappingComponent()
        {
            // Both native blocks are allocated here and released in OnDisposing, which runs on the
            // dispose path and on the finalize path.
            m_pCmd = new IntPtr(Module1.AllocMemory(c_nMaxCommandSize));
            // 功率随速度变化的映射表（101 项，百分比）无从得知，各项都取 100%
            m_nFPMap = new IntPtr(Module1.AllocMemory(101 * 4));
            for (int i = 0; i <= 100; i++)
            {
                Marshal.WriteInt32(m_nFPMap, i * 4, 100);
            }
        }

        /// <summary>
        /// 使能时：功率指令（Reserved 为 0 的主轴指令）给出最大功率；其后每帧按 XY 速度经 MapFP 求功率，
        /// 功率变化时在该帧之前补发一条功率指令
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Put(void* pCommandHeader_)
        {
            CommandHeader* pHeader = (CommandHeader*)pCommandHeader_;
            if (m_bEnable && pHeader->CommandType == CommandType.DownAndUp && ((CommandSpindle*)pHeader)->Reserved == 0)
            {
                m_nMaxPower = ((CommandSpindle*)pHeader)->ProgSpindlerev;
                m_nPower = m_nMaxPower;
                m_bPowerCommandChanged = true;
            }
            else if (m_bEnable && m_bPowerCommandChanged && pHeader->CommandType == CommandType.Down
                && pHeader->Size >= sizeof(CommandMotion) + 2 * sizeof(double) && ((CommandMotion*)pHeader)->Time > 0)
            {
                // 帧中各轴位移紧随帧头；速度折算为每 128 微秒的位移，MapFP 按此换算为每秒
                double* pDisplacement = (double*)((byte*)pHeader + sizeof(CommandMotion));
                double nLength = Math.Sqrt(pDisplacement[0] * pDisplacement[0] + pDisplacement[1] * pDisplacement[1]);
                // The speed limit is reread from the task's engine data for every frame, so MapFP
                // scales against the current value. m_Task must have been resolved in Initialize
                // before any frames arrive.
                m_nMaxSpeed = m_Task.EngineData.SpeedGxx;
                int nPower = MapFP(nLength * 128 / ((CommandMotion*)pHeader)->Time);
                if (nPower != m_nPower)
                {
                    m_nPower = nPower;
                    m_bPowerDirty = true;
                }
            }
            // Every command is passed on to the slot unchanged, including the power command that
            // set m_nMaxPower.
            return Module1.PutToSlot(m_pCmd.ToPointer(), pCommandHeader_);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Get(void* pCommandHeader_)
        {
            // A pending power change is handed out before any buffered command, so it comes before
            // the frame that caused it. The caller's buffer must hold a CommandSpindle.
            if (m_bPowerDirty)
            {
                CommandSpindle* pPower = (CommandSpindle*)pCommandHeader_;
                pPower->Header.CommandType = CommandType.DownAndUp;
                pPower->Header.Size = (ushort)sizeof(CommandSpindle);
                pPower->ProgSpindlerev = m_nPower;
                pPower->Reserved = 0;
                m_bPowerDirty = false;
                return true;
            }
            return Module1.GetFromSlot(m_pCmd.ToPointer(), pCommandHeader_);
        }

        public unsafe void Clear()
        {
            ((CommandHeader*)m_pCmd.ToPointer())->Size = 0;
            // Clearing both flags means mapping stays off until the next power command arrives.
            m_bPowerDirty = false;
            m_bPowerCommandChanged = false;
        }

        protected unsafe void OnDisposing()
        {
            Module1.FreeMemory(m_pCmd.ToPointer());
            m_pCmd = IntPtr.Zero;
            Module1.FreeMemory(m_nFPMap.ToPointer());
            m_nFPMap = IntPtr.Zero;
        }

        protected void OnFinalizing()
        {
            OnDisposing();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            m_Task = RefComponentManager.GetComponent<Bravevia.Motion.Task.Task>("Task");
            m_Spindle = RefComponentManager.GetComponent<Spindle>("Spindle");
            MCRuntime.Instance.DataManager.State.Create(Name).CreateParamterNode<bool>("Enable", () => m_bEnable, value_ => m_bEnable = value_);
            base.Initialize();
        }

        public override void Configure()
        {
        }

        protected int MapFP(double nSpeed_)
        {
            int nIndex = 100;
            if (!(m_nMaxSpeed <= 0d))
            {
                // The speed is multiplied by 1e6 and by 0.0078125 (1/128), expressed as a
                // percentage of m_nMaxSpeed and rounded half up. For example, 45.3% becomes 45.8
                // and truncates to index 45. Results of 100 or more use index 100, as does any
                // speed when the maximum is zero or negative; negative results use index 0.
                int nPercent = (int)(nSpeed_ * 1e+06 * 0.0078125 / m_nMaxSpeed * 100d + 0.5);
                if (nPercent < 100)
                {
                    nIndex = nPercent < 0 ? 0 : nPercent;
                }
            }

            // The table entry is a percentage of m_nMaxPower, rounded. For example, with entry 100
            // and m_nMaxPower 800, (100*800+50)/100 gives 800. The result is then clamped to [0,
            // m_nMaxPower].
            int nPower = (Marshal.ReadInt32(m_nFPMap, nIndex * 4) * m_nMaxPower + 50) / 100;
            return Math.Max(0, Math.Min(nPower, m_nMaxPower));
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            if (e)
            {
                try
                {
                    OnDisposing();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    OnFinalizing();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
