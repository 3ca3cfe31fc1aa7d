/*
 * Declares option enums whose integer values are shared with native interpolation code, and the
 * managed half of an engine wrapper that relays native command and node records to caller
 * delegates. InterpEngine holds an engine data object and a code file, and forwards file loading
 * and selection calls to that code file. Each Create method passes one caller delegate and a task
 * type to CreateEngine. When a record arrives, OnBuildCmd or OnBuildNode first patches it for the
 * current axis count and then hands its address to the stored delegate. Dispose and the two
 * private one-liners all end in Close.
 */
namespace InterpolatorEngine
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public enum TaskType
    {
        Tracking = 11,
        Simulating = 22,
        Machining = 33,
        Invalid = -11
    }

    public enum FileFormat
    {
        NCE = 1,
        G = 0,
        INVALID = -1
    }

    public enum Rev
    {
        DEGREE = 0,
        MM = 1
    }

    public enum BoardType
    {
        BD_6A = 0,
        BD_6B  =1,
        BD_6AH =2,
        BD_NK300A = 3
    }

    /// <summary>
    /// Values of this enum and the two after it match the integers stored in native memory; a new
    /// member must keep the same number on both sides.
    /// </summary>
    public enum ZDownOption
    {
        NOT = 0,
        SIMPLE = 1,
        ALL = 2
    }

    public enum VelocityProfileStyle
    {
        LINE = 0,
        TriangleAcceleration = 1,
        Trapezoid = 2
    }

    public enum VelocityAssignmentStyle
    {
        Explicit = 0,
        Default = 1
    }

    /// <summary>
    /// Cdecl makes a function pointer marshalled from this delegate use the C calling convention,
    /// so native code can call it directly.
    /// </summary>
    [UnmanagedFunctionPointer(global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public delegate void ShowMessageDelegate(string msg);

    // BuildCmd & BuildNode Delegate

    [return: MarshalAs(UnmanagedType.U1)]
    public delegate bool BuildCmd(IntPtr cmdPtr);
    /// <summary>
    /// Both delegates return bool marshalled as one byte (U1), not the default four-byte Win32
    /// BOOL. Each receives the raw address of a native command or node record.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public delegate bool BuildNode(IntPtr nodePtr);

    public partial class InterpMessageRelay
    {
        /// <summary>
        /// Static like every other member here; the private constructor leaves the class usable
        /// only through its statics.
        /// </summary>
        static ShowMessageDelegate ShowMessageEvent;

        /// <summary>
        /// A default GCHandle is unallocated (IsAllocated is false) until Alloc is called.
        /// </summary>
        private static GCHandle m_MessageHandle = new GCHandle();
        private static IntPtr m_pHandle = IntPtr.Zero;

        private InterpMessageRelay()
        {
        }
    }


    public partial class InterpEngine : IDisposable
    {
        /// <summary>
        /// Caller delegates stored for the callbacks. While one is null, the matching OnBuild
        /// method returns false without calling anything.
        /// </summary>
        BuildCmd cmd = null;
        BuildNode node = null;

        public InterpEngine(InterpEngineData processDataWarp, CodeFile codeFile)
        {
            Init(processDataWarp, codeFile);
        }

        public InterpEngine(InterpEngineData processDataWarp)
        {
            Init(processDataWarp, null);
        }

        /// <summary>
        /// With no data, it must be set through InterpEngineDataWarp before CreateEngine or any
        /// callback, since the callbacks read the axis count from the engine data.
        /// </summary>
        public InterpEngine()
        {
            Init(null, null);
        }

        InterpEngineData m_pInterpEngineData;
        CodeFile m_pCodeFile;
        /// <summary>
        /// Native pointers start at zero, meaning no engine or buffer exists yet.
        /// </summary>
        unsafe NcInterpAxes3.CInterpEngineInterface* m_pInterpEngine = (NcInterpAxes3.CInterpEngineInterface*)0;
        unsafe NcInterpAxes3.CCodeBuffer* m_pMemoryCodeBuffer = (NcInterpAxes3.CCodeBuffer*)0;

        GCHandle nodegch;
        GCHandle cmdgch;
        private IntPtr pFunCmdIntPtr = IntPtr.Zero;
        private IntPtr pFunNodeIntPtr = IntPtr.Zero;
        private _BuildCMD buildCmd;
        private _BuildNODE buildNode;

        private TaskType taskType;

        unsafe CFileCodeBuffer* m_pPublicParserCodeBuffer;
        unsafe CMemoryCodeBuffer* m_pBeforeParserCodeBuffer;
        unsafe CMemoryCodeBuffer* m_pAfterParserCodeBuffer;

        private void ps()
        {
            Close();
        }

        private void pt()
        {
            Close();
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateMachineEngine(BuildCmd cmd)
        {
            bool createMachineEngine;
            // Machining supplies only a command delegate and passes no node delegate. The result
            // is simply CreateEngine's result.
            if (CreateEngine(cmd, null, TaskType.Machining))
            {
                createMachineEngine = true;
            }
            else
            {   
                createMachineEngine = false;
            }
            return createMachineEngine;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateTrackEngine(BuildNode node)
        {
            bool createTrackEngine;
            // Tracking is the only mode that supplies a node delegate and passes no command
            // delegate.
            if (CreateEngine(null, node, TaskType.Tracking))
            {
                createTrackEngine = true;
            }
            else
            {
                createTrackEngine = false;
            }
            return createTrackEngine;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateSimulating(BuildCmd cmd)
        {
            bool createSimulating;
            // Simulating uses a command delegate, like machining, but with TaskType.Simulating.
            if (CreateEngine(cmd, null, TaskType.Simulating))
            {
                createSimulating = true;
            }
            else
            {
                createSimulating= false;
            }
            return createSimulating;
        }

        /// <summary>
        /// These file and selection calls go straight to the code file: the one supplied through a
        /// constructor or CodeFileWarp, or else the one Init creates.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool LoadFile(string fileName)
        {
            // If CodeFileWarp has been set to null, this and the following calls throw
            // NullReferenceException.
            bool loadFile = m_pCodeFile.LoadFile(fileName);
            return loadFile;
        }

        public void ULoadFile()
        {
            m_pCodeFile.ULoadFile();
        }

        public void AddSelection(long from, long to)
        {
            m_pCodeFile.AddSelection(from, to);
        }

        public void ClearSelection(long from, long to)
        {
            m_pCodeFile.ClearSelection(from, to);
        }

        public void ClearAllSelection()
        {
            m_pCodeFile.ClearAllSelection();
        }

        public unsafe void SetMachineType()
        {
            // Same effect as SetTaskType(TaskType.Machining).
            taskType = TaskType.Machining;
        }

        public unsafe void SetSimulatingType()
        {
            taskType = TaskType.Simulating;
        }

        /// <summary>
        /// Replacing the code file changes where later LoadFile and selection calls go; a file
        /// loaded in the old one stays with it.
        /// </summary>
        public CodeFile CodeFileWarp
        {
            get
            {
                return m_pCodeFile;
            }
            set
            {
                m_pCodeFile = value;
            }
        }

        public InterpEngineData InterpEngineDataWarp
        {
            get
            {
                return m_pInterpEngineData;
            }
            set
            {
                m_pInterpEngineData = value;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool OnBuildCmd(NcInterpAxes3.CMD_HEADER* _cmd)
        {
            // Tests the field. The local declared below shadows its name, which is why the call
            // uses this.cmd.
            if (cmd != null)
            {
                // Patching happens before the delegate runs, so the caller sees sizes and counts
                // for the current axis count.
                ConvertCmd(_cmd);

                IntPtr cmd = new IntPtr(_cmd);
                return this.cmd(cmd);
            }

            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool OnBuildNode(NcInterpAxes3.NCNODE* _Node)
        {
            if (this.node != null)
            {
                // Three-axis nodes pass through unchanged; any other count overwrites axisNum with
                // the engine data's value.
                if (m_pInterpEngineData.CurrentNumofAxes != 3)
                {
                    _Node->axisNum = m_pInterpEngineData.CurrentNumofAxes;
                }

                IntPtr node = new IntPtr(_Node);
                return this.node(node);
            }

            return false;
        }
        
        /// <summary>
        /// Resizes only the command kinds listed below, and only when the axis count is not 3. For
        /// example, with 5 axes, command 1 gets messageSize 5*4+8 = 28 and command 2 gets 5*12+4 =
        /// 64.
        /// </summary>
        private unsafe void ConvertCmd(NcInterpAxes3.CMD_HEADER* _cmd)
        {
            if (m_pInterpEngineData.CurrentNumofAxes != 3)
            {
                int axes = m_pInterpEngineData.CurrentNumofAxes;

                switch (_cmd->command)
                {
                    case 1:
                        {
                            // Four bytes per axis plus 8; the axis count is also stored in
                            // tr32Vel.last.
                            _cmd->messageSize = (short)(axes * 4 + 8);
                            _cmd->position.tr32Vel.last = (short)axes;
                        }
                        break;
                    case 2:
                        {
                            // 0xC is twelve bytes per axis plus 4; the count goes into iApValue as
                            // a signed byte.
                            _cmd->messageSize = (short)(axes * 0xC + 4);
                            _cmd->arrayLimit.iApValue = (sbyte)axes;

                            break;
                        }
                        
                    case 12:
                        {
                            // Two bytes per axis plus 4, e.g. 14 for 5 axes.
                            _cmd->messageSize = (short)(axes * 2 + 4);
                            _cmd->arrayLimit.iApValue = (sbyte)axes;
                        }
                        break;

                    case 106:
                        {
                            // Eight bytes per axis plus 8, e.g. 48 for 5 axes; dataCount holds the
                            // full int count.
                            _cmd->messageSize = (short)(axes * 8 + 8);
                            _cmd->position.tr32s.dataCount= axes;

                            break;
                        }
                    case 114:
                        {
                            // Eight bytes per axis plus 4, e.g. 44 for 5 axes.
                            _cmd->messageSize = (short)(axes * 8 + 4);
                            _cmd->arrayLimit.iApValue = (sbyte)axes;

                            break;
                        }

                    case 115:
                        {
                            // Eight bytes per axis plus 7, e.g. 47 for 5 axes. The axis count is
                            // then written as a raw byte at offset 6 of the header, not through a
                            // named field.
                            _cmd->messageSize = (short)(axes * 8 + 7);
                            *((sbyte*)_cmd + 6) = (sbyte)axes;

                            break;
                        }

                    // Any other command keeps the size the native side gave it.
                    default: break;
                }
            }
        }

        /// <summary>
        /// Makes the same axisNum change that OnBuildNode makes inline.
        /// </summary>
        private unsafe void ConvertNode(NcInterpAxes3.NCNODE* _Node)
        {
            if (m_pInterpEngineData.CurrentNumofAxes != 3)
            {
                InterpEngineData m_pInterpEngineData = this.m_pInterpEngineData;
                NcInterpAxes3.NCNODE* node = _Node;
                node->axisNum = m_pInterpEngineData.CurrentNumofAxes;
            }
        }

        /// <summary>
        /// Sets the task type directly. The two Set…Type methods above are shortcuts for machining
        /// and simulating.
        /// </summary>
        public void SetTaskType(TaskType type)
        {
            taskType = type;
        }

        /// <summary>
        /// Both values of t lead to Close, so disposal does the same work on either path.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                Close();
            }
            else
            {
                Close();
            }
        }

        public void Dispose()
        {
            Dispose(true /*t*/);
            // Stops the garbage collector from running a finalizer for this object once Close has
            // run.
            GC.SuppressFinalize(this);
        }

    }
}
