/*
 * Routes each command given to InterpBuildCommand through a chain of IPostprocessing stages and
 * passes what leaves the last stage to the base Task's InterpBuildCommand. Build reads branch-axis
 * numbers from the BranchAxis attribute, and Initialize gathers the stages named Postprocessing0
 * to Postprocessing63 and assigns CanUpdateAxisPosition to EngineData. A command enters the first
 * stage with Put. _Flush then moves results forward stage by stage through the m_pCmd buffer and
 * sends each one that leaves the last stage. When the base refuses one, it stays in m_pCmd with
 * m_bHolding set, and m_pHoldingMatch remembers the input pointer so a retry with it resumes
 * sending.
 */
using System;

using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.Task;

namespace NcEditor
{
    /**
     * @brief 带有后处理的规划类
     * 
     * - 添加了台面旋转轴的判断函数CanUpdateAxisPosition。
     * - 调用了IPostprocessing接口来实现命令后处理。
     */
    public class CTaskWithPostprocessings : Task
    {
        protected IPostprocessing[] m_arrayIPostprocessings = new IPostprocessing[0];                               //!< 后处理构件数组
        /// <summary>
        /// Static, so one list serves CanUpdateAxisPosition, which EngineData calls without an
        /// instance; the constructor resets it to empty.
        /// </summary>
        protected static int[] m_arrayBranchAxis = new int[0];                                                      //!< 支路轴序号列表
        /// <summary>
        /// _Flush uses this as the transfer slot between stages and as the place where a refused
        /// command waits: each Get overwrites it and each Put or send reads it.
        /// </summary>
        protected unsafe void* m_pCmd = (void*)Module1.AllocMemory(65536);                                          //!< 指令数据指针，动态分配的内存，指向一个65536字节大小的内存区域。
        protected bool m_bHolding = false;                                                                          //!< 是否保持当前插补指令的处理
        /// <summary>
        /// Only compared by address with the incoming command pointer; never read through.
        /// </summary>
        protected unsafe void* m_pHoldingMatch = null;                                                              //!< 挂起当前插补指令匹配插补指令指针

        /**
        * @brief 构造函数
        */
        unsafe public CTaskWithPostprocessings()
        {
            //
            //m_arrayIPostprocessings:是一个存储IPostprocessing接口的数组。初始时，没有存储任何IPostprocessing。
            //m_arrayBranchAxis:是一个存储整数的数组。初始时，没有存储任何整数。
            //m_pCmd:指向一个内存区域的指针，该内存区域动态分配了65536字节的大小。
            //m_bHolding           用于表示插补指令是否保持当前处理状态。初始为false。
            //m_pHoldingMatch:用于表示保持当前插补指令处理状态内存的指针。初始为0即指针没有指向具体的内存区域。
            m_arrayBranchAxis = new int[0];
        }

        /**
        * @brief 析构函数
        */
        unsafe private void _Destroy()
        {
            //释放m_pCmd指向的内存区域
            Module1.FreeMemory(m_pCmd);
            //m_pCmd的指针值赋值为0，即指针没有指向任何内存区域。
            m_pCmd = (void*)0;
        }
        /**
        * @brief 析构函数
        */
        unsafe private void _Finalize()
        {
            // Same release as _Destroy, reached from Dispose(false), so the buffer is freed on
            // either dispose path.
            Module1.FreeMemory(m_pCmd);
            m_pCmd = (void*)0;
        }

        /// <summary>
        /// Splits BranchAxis on spaces, semicolons, tabs and line breaks and keeps every token that
        /// int.TryParse accepts. Empty tokens from adjacent separators are dropped, so "12; 15"
        /// yields 12 and 15.
        /// </summary>
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            string strTemp = addInType_.Element.GetAttribute("BranchAxis");
            if (strTemp.Length > 0)
            {
                char[] separator_ = { ' ', ';', '\t', '\r', '\n' };
                string[] arrayNumbers_ = strTemp.Split(separator_);
                int nCount_ = 0;
                for (int i = 0; i < arrayNumbers_.Length; i++)
                {
                    int nTemp;
                    if (int.TryParse(arrayNumbers_[i], out nTemp))
                    {
                        Array.Resize(ref m_arrayBranchAxis, nCount_ + 1);
                        m_arrayBranchAxis[nCount_] = nTemp;
                        ++nCount_;
                    }
                }
            }
            return base.Build(addInType_, ref buildError_);
        }
        public override void Initialize()
        {
            base.Initialize();

            int nCount_ = 0;
            // Probes all 64 names and skips gaps, so with only Postprocessing0 and Postprocessing2
            // present the chain has two stages in that order.
            for (int i = 0; i < 64; i++)
            {
                IPostprocessing pIPostprocessing_ = RefComponentManager.GetComponent<IPostprocessing>(string.Format("Postprocessing{0}", i));
                if (pIPostprocessing_ != null)
                {
                    Array.Resize(ref m_arrayIPostprocessings, nCount_ + 1);
                    m_arrayIPostprocessings[nCount_] = pIPostprocessing_;
                    ++nCount_;
                }
            }

            EngineData.CanUpdateAxisPosition = CanUpdateAxisPosition;
        }

        /// <summary>
        /// 过滤并处理要下发给轴卡的DXF指令
        /// </summary>
        /// <param name="commandPtr_">DXF指令内存地址</param>
        /// <returns>拦截处理成功返回true，失败返回false</returns>
        unsafe protected override bool InterpBuildCommand(System.IntPtr commandPtr_)
        {
            // Without stages the command passes straight through; _Flush needs at least one stage
            // because it reads the last element.
            if (0 == m_arrayIPostprocessings.Length)
            {
                return base.InterpBuildCommand(commandPtr_);
            }

            // A command other than the one refused last time abandons the held command and empties
            // every stage before the new one goes in.
            if (m_bHolding && m_pHoldingMatch != commandPtr_.ToPointer())
            {
                m_bHolding = false;
                m_pHoldingMatch = null;
                for (int i = 0; i < m_arrayIPostprocessings.Length; ++i)
                {
                    m_arrayIPostprocessings[i].Clear();
                }
            }

            // While holding for the same pointer, the command already went into the chain on the
            // earlier call, so it is not put again.
            if (!m_bHolding)
            {
                CommandHeader* pCommand = (CommandHeader*)commandPtr_.ToPointer();
                m_arrayIPostprocessings[0].Put(pCommand);
            }

            // 把指令送下去
            if (_Flush() < 0)
            {
                // A negative _Flush result means a command was refused and is now held. Returning
                // false reports that, and the recorded pointer marks this call for resumption.
                m_pHoldingMatch = commandPtr_.ToPointer();
                return false;
            }

            m_pHoldingMatch = null;
            return true;
        }

        /// <summary>
        /// Returns how many commands reached the base, counting the refused one and negating the
        /// total: two sent and the third refused gives -3, and a refused held command gives -1.
        /// </summary>
        unsafe protected int _Flush()
        {
            int nRet = 0;

            // 如果m_bHolding为真，则发送保持的指令
            if (m_bHolding)
            {
                // The held command goes out first because the loop's next Get would overwrite
                // m_pCmd.
                System.IntPtr commandPtr_ = new System.IntPtr(m_pCmd);
                if (!base.InterpBuildCommand(commandPtr_))
                {
                    return -1;
                }
                m_bHolding = false;
                nRet = 1;
            }

            IPostprocessing pLast = m_arrayIPostprocessings[m_arrayIPostprocessings.Length - 1];
            for (;;)
            {
                // 再发送旧指令
                if (!pLast.Get(m_pCmd))
                {
                    // 从上一级取指令
                    do
                    {
                        // Each pass searches back from the stage just before the last for one that
                        // yields output and pushes that output one stage forward, so later stages
                        // drain first. A single-stage chain has no earlier stage to pull from.
                        int index = m_arrayIPostprocessings.Length - 2;
                        if (index < 0)
                        {
                            return nRet;
                        }

                        while (!m_arrayIPostprocessings[index].Get(m_pCmd))
                        {
                            --index;
                            // 如果第一个都没有指令发送则停止
                            if (index < 0)
                            {
                                return nRet;
                            }
                        }
                        m_arrayIPostprocessings[index + 1].Put(m_pCmd);
                    } while (!pLast.Get(m_pCmd));
                }

                // Counted before sending, so a refusal includes the refused command in the
                // magnitude.
                ++nRet;
                System.IntPtr commandPtr_ = new System.IntPtr(m_pCmd);
                if (!base.InterpBuildCommand(commandPtr_))
                {
                    m_bHolding = true;
                    return -nRet;
                }
            }
        }

        /**
        * @brief 判断指定轴是支路轴，还是非支路轴，并以此返回台面轴或分度轴是否能直接停靠
        *
        * @param AxisIndex_  需判断的轴的序号
        * @return ture表示不是支路轴可直接停靠，fasle表示是支路轴需要走后处理
        */
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        protected static bool CanUpdateAxisPosition(int AxisIndex_)
        {
            //先遍历所有支路轴，如果AxisIndex_与所有支路轴的编号都不相等的时候，那么AxisIndex_所代表的轴就不是支路轴即认为是非支路轴
            for (int i = 0; i < m_arrayBranchAxis.Length; ++i)
            {
                //比如当m_arrayBranchAxis[0]=12,m_arrayBranchAxis[1]=15时，AxisIndex_是12或者15时即AxisIndex_编号的轴是一个支路轴，其他编号的AxisIndex_，所代表的就不是支路轴了
                //对于支路轴需要后处理，即AxisIndex_所代表的轴是一个支路轴的情况下，返回值为false，否则轴AxisIndex_是一个非支路轴的情况下，返回值为true即可以直接停靠
                if (AxisIndex_ == m_arrayBranchAxis[i])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// e true releases through _Destroy and false through _Finalize; base.Dispose sits in
        /// finally, so it runs even if the release throws.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool e)
        {
            if (e)
            {
                try
                {
                    _Destroy();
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
                    _Finalize();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
