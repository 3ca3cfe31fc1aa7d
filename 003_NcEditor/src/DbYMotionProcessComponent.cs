/*
 * Sits in a channel's postprocessing chain for a double-Y setup and holds one native command slot:
 * Put stores a command there and Get returns it. The constructor allocates two native buffers of
 * 65536 bytes, but Put, Get and Clear use only m_pCmd. Build reads Y1Index, Y2Index and Mode from
 * the add-in XML element. Both dispose paths free the buffers.
 */
using System;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace NcEditor
{
    public unsafe class DbYMotionProcessComponent
        : MCAbstractComponent<Channel>, IPostprocessing
    {
        public static int c_nMaxCommandSize = 65536;

        public void* m_pCmd;
        public void* m_pNewCmd;

        /// <summary>
        /// Parsed from the XML element; each stays 0 when its attribute is absent.
        /// </summary>
        public int m_nY1Index;
        public int m_nY2Index;

        public string m_strMode;

        public DbYMotionProcessComponent()
        {
            m_pCmd = Module1.AllocMemory(c_nMaxCommandSize);
            m_pNewCmd = Module1.AllocMemory(c_nMaxCommandSize);
        }

        #region 外部接口

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            string strY1Index = addInType_.Element.GetAttribute("Y1Index");
            // GetAttribute returns an empty string for a missing attribute, hence the Length test.
            // A non-numeric value makes Int32.Parse throw a FormatException, so Build fails.
            if (strY1Index.Length > 0)
            {
                m_nY1Index = Int32.Parse(strY1Index);
            }

            string strY2Index = addInType_.Element.GetAttribute("Y2Index");
            if (strY2Index.Length > 0)
            {
                m_nY2Index = Int32.Parse(strY2Index);
            }

            string strMode = addInType_.Element.GetAttribute("Mode");
            if (strMode.Length > 0)
            {
                m_strMode = strMode;
            }

            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Configure()
        {
        }

        // 双Y的处理方式（Mode）无从得知，指令原样通过
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Put(void* pCommandHeader_)
        {
            return Module1.PutToSlot(m_pCmd, pCommandHeader_);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Get(void* pCommandHeader_)
        {
            return Module1.GetFromSlot(m_pCmd, pCommandHeader_);
        }

        /// <summary>
        /// Setting the stored header's Size to 0 empties the slot without freeing the buffer.
        /// </summary>
        public void Clear()
        {
            ((CommandHeader*)m_pCmd)->Size = 0;
        }

        #endregion

        #region 内部实现

        private void ReleaseCommands()
        {
            // Each pointer is nulled after it is freed, so a second call skips it and no buffer is
            // freed twice.
            void* pCmd = m_pCmd;
            if (pCmd != null)
            {
                NativeCommand.FreeCommand(pCmd);
                m_pCmd = null;
            }

            void* pNewCmd = m_pNewCmd;
            if (pNewCmd != null)
            {
                NativeCommand.FreeCommand(pNewCmd);
                m_pNewCmd = null;
            }
        }

        private void ReleaseCommandsOnFinalize()
        {
            ReleaseCommands();
        }

        #endregion

        #region IMCDisposable 成员

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool e)
        {
            if (e)
            {
                try
                {
                    ReleaseCommands();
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
                    ReleaseCommandsOnFinalize();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }

        #endregion




    }
}
