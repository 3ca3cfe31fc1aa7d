/*
 * Applies lock entries read from XML to the input bit ports. Build finds each child element named
 * LockPorts, and ReadLockInputPort copies up to eight LockPort entries into a native array while
 * counting them in m_nNumOfLockPorts. Configure then walks each counted entry's inclusive From..To
 * index range and marks each port found there as tested, with the entry's lock value. The array is
 * allocated in the constructor and released with NcFree in Dispose.
 */
using System;
using System.Linq;
using System.Xml;
using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    public class CLockInputPortComponent : MCAbstractComponent<MCKernel>
    {
        /// <summary>
        /// Native array with room for eight LockPort entries. Only the first m_nNumOfLockPorts
        /// entries are ever read.
        /// </summary>
        protected unsafe LockPort* m_LockPorts;

        protected int m_nNumOfLockPorts;

        #region IDisposable Members
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose(bool bDisposing_)// 执行时根据是否执行托管和非托管资源的释放
        {
            if (true == bDisposing_)
            {
                try
                {
                    // The pointer is nulled after freeing, so a second Dispose skips NcFree.
                    LockPort* pLockPorts = m_LockPorts;
                    if (null != pLockPorts)
                    {
                        Module1.NcFree(pLockPorts);
                        m_LockPorts = (null);
                    }
                }
                finally
                {
                    base.Dispose(bDisposing_);
                }
            }
            else
            {
                try
                {
                    LockPort* pLockPorts = m_LockPorts;
                    if (null != pLockPorts)
                    {
                        Module1.NcFree(pLockPorts);
                        m_LockPorts = (null);
                    }
                }
                finally
                {
                    base.Dispose(bDisposing_);
                }
            }
        }
        #endregion

        public unsafe CLockInputPortComponent()
        {
            // The room for 8 entries matches the cap of 8 that ReadLockInputPort enforces.
            m_LockPorts = (LockPort*)Module1.AllocMemory(8 * sizeof(LockPort));
        }

        /// <summary>
        /// 锁定表（Build 读入）下发为输入端口的测试图：LockFrom..LockTo 的输入位读作 LockValue
        /// </summary>
        public override unsafe void Configure()
        {
            for (int i = 0; i < m_nNumOfLockPorts; i++)
            {
                // The range is inclusive at both ends: From 2, To 4 touches ports 2, 3 and 4, and
                // From greater than To touches none.
                for (int nIndex = m_LockPorts[i].m_nLockFrom; nIndex <= m_LockPorts[i].m_nLockTo; nIndex++)
                {
                    // Indices with no port, or whose port is not an IBitPort, are skipped without
                    // error.
                    IBitPort pPort = Owner.BitPortManager.GetBitPort(nIndex) as IBitPort;
                    if (pPort != null)
                    {
                        pPort.IsTested = true;
                        pPort.TestValue = m_LockPorts[i].m_bLockValue;
                    }
                }
            }
        }

        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            int i;
            XmlElement eleLockPorts = addInType_.Element;
            for (i = 0; i <eleLockPorts.ChildNodes.Count; i++)
            {
                XmlElement eleChild = eleLockPorts.ChildNodes[i] as XmlElement;
                if ((eleChild != null) && (eleChild.Name == "LockPorts"))
                {
                    ReadLockInputPort(eleChild);
                }
            }
            return base.Build(addInType_, ref buildError_);
        }

        public unsafe void ReadLockInputPort(XmlElement ele)
        {
            int i = 0;
            while (i < ele.ChildNodes.Count)
            {
                // Reading stops after eight entries, the capacity allocated in the constructor.
                if (i >= 8)
                {
                    break;
                }
                XmlNode xmlLockPort = ele.ChildNodes[i];
                // The first child that is not a LockPort element ends the read, so later LockPort
                // siblings are ignored.
                if ((xmlLockPort.Name != "LockPort") || (xmlLockPort.NodeType != XmlNodeType.Element))
                {
                    break;
                }
                // All four attributes must be present, since a missing one makes .Value a null
                // dereference. Convert.ToBoolean accepts "True" and "False" without regard to
                // case.
                m_LockPorts[i].m_bLockValue = Convert.ToBoolean(xmlLockPort.Attributes["LockValue"].Value);
                // The value is parsed as unsigned and then cast to sbyte, so in an unchecked
                // context an index above 127 wraps; for example, 200 becomes -56.
                m_LockPorts[i].m_nLockFrom = (sbyte)Convert.ToUInt32(xmlLockPort.Attributes["LockFrom"].Value);
                m_LockPorts[i].m_nLockTo = (sbyte)Convert.ToUInt32(xmlLockPort.Attributes["LockTo"].Value);
                m_LockPorts[i].m_timeT = (UInt32)Convert.ToUInt32(xmlLockPort.Attributes["LockT"].Value);
                ++m_nNumOfLockPorts;
                i++;
                if (i >= ele.ChildNodes.Count)
                {
                    break;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }
    };
}
