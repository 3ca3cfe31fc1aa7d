namespace InterpolatorEngine
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Passes the interpreter core's texts (the "line|kind|text" messages) to one managed handler.
    /// </summary>
    public partial class InterpMessageRelay
    {
        /// <summary>
        /// Sets the handler every engine reports to; null removes it. The delegate is kept alive for
        /// the core, which calls it through a function pointer.
        /// </summary>
        public static void SetMessageHook(ShowMessageDelegate showMessage)
        {
            if (m_MessageHandle.IsAllocated)
            {
                m_MessageHandle.Free();
            }
            ShowMessageEvent = showMessage;
            m_pHandle = IntPtr.Zero;
            if (showMessage != null)
            {
                m_MessageHandle = GCHandle.Alloc(showMessage);
                m_pHandle = Marshal.GetFunctionPointerForDelegate(showMessage);
            }
            NcInterpAxes3.CInterpEngineInterface.SetMessageHook(m_pHandle);
        }
    }

    /// <summary>
    /// Creating, running and releasing the interpreter core (NcInterpAxes3) and its code buffers.
    /// </summary>
    public partial class InterpEngine
    {
        ~InterpEngine()
        {
            Dispose(false);
        }

        /// <summary>
        /// Without a code file a new one is made, so the file calls can be used at once.
        /// </summary>
        private void Init(InterpEngineData processDataWarp, CodeFile codeFile)
        {
            m_pInterpEngineData = processDataWarp;
            m_pCodeFile = codeFile ?? new CodeFile();
            taskType = TaskType.Machining;
        }

        /// <summary>
        /// Releases the core and its buffers; a second call does nothing.
        /// </summary>
        private unsafe void Close()
        {
            if (m_pInterpEngine != null)
            {
                NcInterpAxes3.CInterpEngineInterface.Delete(m_pInterpEngine);
                m_pInterpEngine = null;
            }
            if (m_pMemoryCodeBuffer != null)
            {
                CMemoryCodeBuffer.Delete((CMemoryCodeBuffer*)m_pMemoryCodeBuffer);
                m_pMemoryCodeBuffer = null;
            }
            if (m_pBeforeParserCodeBuffer != null)
            {
                CMemoryCodeBuffer.Delete(m_pBeforeParserCodeBuffer);
                m_pBeforeParserCodeBuffer = null;
            }
            if (m_pAfterParserCodeBuffer != null)
            {
                CMemoryCodeBuffer.Delete(m_pAfterParserCodeBuffer);
                m_pAfterParserCodeBuffer = null;
            }
            if (m_pPublicParserCodeBuffer != null)
            {
                CFileCodeBuffer.Delete(m_pPublicParserCodeBuffer);
                m_pPublicParserCodeBuffer = null;
            }
            if (cmdgch.IsAllocated)
            {
                cmdgch.Free();
            }
            if (nodegch.IsAllocated)
            {
                nodegch.Free();
            }
            pFunCmdIntPtr = IntPtr.Zero;
            pFunNodeIntPtr = IntPtr.Zero;
            buildCmd = null;
            buildNode = null;
        }

        /// <summary>
        /// Creates the core on the engine data's block with the caller's callbacks (either may be
        /// null) and its code buffers. An engine created before is released first.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool CreateEngine(BuildCmd cmd, BuildNode node, TaskType type)
        {
            Close();
            this.cmd = cmd;
            this.node = node;
            taskType = type;

            buildCmd = new _BuildCMD(OnBuildCmd);
            buildNode = new _BuildNODE(OnBuildNode);
            cmdgch = GCHandle.Alloc(buildCmd);
            nodegch = GCHandle.Alloc(buildNode);
            pFunCmdIntPtr = Marshal.GetFunctionPointerForDelegate(buildCmd);
            pFunNodeIntPtr = Marshal.GetFunctionPointerForDelegate(buildNode);

            m_pInterpEngine = NcInterpAxes3.CInterpEngineInterface.Create(m_pInterpEngineData.m_pData, pFunCmdIntPtr, pFunNodeIntPtr);
            m_pMemoryCodeBuffer = (NcInterpAxes3.CCodeBuffer*)CMemoryCodeBuffer.New();
            m_pBeforeParserCodeBuffer = CMemoryCodeBuffer.New();
            m_pAfterParserCodeBuffer = CMemoryCodeBuffer.New();
            return m_pInterpEngine != null;
        }

        /// <summary>
        /// Loads the public file whose sub-programs the programs call; false when it cannot be read.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool ConfigPublic(string publicDatPath)
        {
            if (m_pPublicParserCodeBuffer == null)
            {
                m_pPublicParserCodeBuffer = CFileCodeBuffer.New();
            }
            return CFileCodeBuffer.Load(m_pPublicParserCodeBuffer, publicDatPath);
        }

        /// <summary>
        /// Sets the code run before and after each program.
        /// </summary>
        public unsafe void InsertCodeParse(string before, string after)
        {
            if (m_pBeforeParserCodeBuffer == null || m_pAfterParserCodeBuffer == null)
            {
                return;
            }
            CMemoryCodeBuffer.SetCode(m_pBeforeParserCodeBuffer, before);
            CMemoryCodeBuffer.SetCode(m_pAfterParserCodeBuffer, after);
        }

        /// <summary>
        /// Runs the loaded file (its selected lines) in the current mode; false without an engine or
        /// a loaded file, or while a run is going on.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Start()
        {
            if (m_pInterpEngine == null || m_pCodeFile == null || !m_pCodeFile.IsLoad)
            {
                return false;
            }
            return NcInterpAxes3.CInterpEngineInterface.Start(m_pInterpEngine, (int)taskType,
                (NcInterpAxes3.CCodeBuffer*)m_pCodeFile.GetFileCodeBuffer(), true,
                m_pBeforeParserCodeBuffer, m_pAfterParserCodeBuffer, m_pPublicParserCodeBuffer);
        }

        /// <summary>
        /// Runs a code string (for example a sub-program call) in the current mode.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Start(string code)
        {
            if (m_pInterpEngine == null || !IsIdle())
            {
                return false;
            }
            CMemoryCodeBuffer.SetCode((CMemoryCodeBuffer*)m_pMemoryCodeBuffer, code);
            return NcInterpAxes3.CInterpEngineInterface.Start(m_pInterpEngine, (int)taskType, m_pMemoryCodeBuffer, false,
                m_pBeforeParserCodeBuffer, m_pAfterParserCodeBuffer, m_pPublicParserCodeBuffer);
        }

        /// <summary>
        /// Asks the running program to stop; IsIdle tells when it has.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Stop()
        {
            return m_pInterpEngine == null || NcInterpAxes3.CInterpEngineInterface.Stop(m_pInterpEngine);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsIdle()
        {
            return m_pInterpEngine == null || NcInterpAxes3.CInterpEngineInterface.IsIdle(m_pInterpEngine);
        }

        /// <summary>
        /// Stops the running program and waits until the engine has ended it.
        /// </summary>
        public unsafe void Exit()
        {
            if (m_pInterpEngine != null)
            {
                NcInterpAxes3.CInterpEngineInterface.Exit(m_pInterpEngine);
            }
        }

        /// <summary>
        /// Tells the engine that the kernel has reached sync number synNo.
        /// </summary>
        public unsafe void UpdateSynInformation(uint synNo)
        {
            if (m_pInterpEngine != null)
            {
                NcInterpAxes3.CInterpEngineInterface.UpdateSynInformation(m_pInterpEngine, synNo);
            }
        }
    }
}
