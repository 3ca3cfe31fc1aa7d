/*
 * Records edge-finding points. As an instruction reader, Process receives each command. When a
 * port command switches the configured edging bit port on, the current axis positions are
 * converted to workpiece coordinates and X and Y are queued as a point. Configure must run first
 * to resolve the coordinate component and the port.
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
    public partial class CEdgingComponent : MCAbstractComponent<Channel>, IMCReadInstruction
    {
        private GWorkcoor m_GWorkcoor;

        private IMCBitPort m_EdgingPort;

        /// <summary>
        /// Holds the most recently constructed instance; both the dispose path and the finalize
        /// path reset it to null.
        /// </summary>
        public static CEdgingComponent ms_instance;

        public CEdgingComponent()
        {
            m_GWorkcoor = null;
            m_EdgingPort = null;
            ms_instance = this;
        }

        private void OnDisposing()
        {
            ms_instance = null;
        }

        private void OnFinalizing()
        {
            ms_instance = null;
        }
    
        public override void Configure()
        {
            m_GWorkcoor = RefComponentManager.GetComponent<GWorkcoor>("GWorkcoor");
            m_EdgingPort = RefBitPortManager.GetBitPort("EdgingPort");
        }

        /// <summary>
        /// 寻边端口打开时，当前的工件坐标作为寻边点存入寻边容器
        /// </summary>
        private unsafe void _AppendToEdging(IntPtr commandPtr_)
        {
            CommandPort* pCommand = (CommandPort*)commandPtr_.ToPointer();
            // Four cases return without recording a point: no configured port, a command that is
            // not a port command, a different PLC address, or a zero value (port switched off).
            if (m_EdgingPort == null || pCommand->Header.CommandType != CommandType.Port || pCommand->PlcAddress != m_EdgingPort.Index || pCommand->Value == 0)
            {
                return;
            }
            double[] arrayMachCoor = new double[Owner.Axes.Length];
            for (int i = 0; i < arrayMachCoor.Length; i++)
            {
                arrayMachCoor[i] = Owner.Axes[i].Position;
            }
            // Without a workpiece-coordinate component the machine coordinates are used unchanged;
            // only the first two entries become the point's X and Y.
            double[] arrayWorkCoor = m_GWorkcoor != null ? m_GWorkcoor.MachCoorToWorkCoor(arrayMachCoor) : arrayMachCoor;
            Machining.ESPoint point = new Machining.ESPoint { m_nX = arrayWorkCoor[0], m_nY = arrayWorkCoor[1] };
            Module1.EnqueueEspPoint(&point);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Process(IntPtr commandPtr_)
        {
            _AppendToEdging(commandPtr_);
            // Returns true for every command, whether or not a point was recorded.
            return true;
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
