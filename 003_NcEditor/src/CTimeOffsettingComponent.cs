/*
 * Serves as one postprocessing stage whose work is done by a native CTimeOffsettingDoer: Put, Get
 * and Clear hand straight over to Module1 calls on that doer and return their results. Build keeps
 * the TimeOffset attribute text. Configure runs Update, which turns that text into an integer
 * clamped to -1000 through 1000 and stores it in the doer's addstate. The doer and a 65536-byte
 * buffer are allocated in the constructor and released by Dispose on either path.
 */
using System;
using System.Linq;


using Bravevia.MotionControl.Core;
using Bravevia.Utility;

namespace NcEditor
{
    /**
     * @brief 时间偏移量构件类
     * 
     * - 支持构件延时参数（Parameter节点）
     */
    public partial class CTimeOffsettingComponent : MCAbstractComponent<Channel>, IPostprocessing
    {
        protected static int c_nMaxCommandSize = 65536;                                                     //!字节长度

        protected bool m_bEnable = false;                                                                   //!< 是否启用该预处理
        unsafe protected CTimeOffsettingDoer* m_pDoer = null;                                               //!< 处理时间和偏移量操作指针
        protected string m_strTimeOffset = null;                                                            //!< 延时节点的配置值
        unsafe protected void* m_pCmd = null;                                                               //!< 指令数据
        protected bool m_bIsSimu = false;//是否是仿真状态                                                   //!仿真状态时，为Ture；实际加工状态时，为false。
        public unsafe CTimeOffsettingComponent()
        {
            // Allocates raw storage the size of the struct, then constructs the doer in it and
            // keeps the returned pointer.
            m_pDoer = Module1.ConstructDoer((CTimeOffsettingDoer*)Module1.@new((uint)sizeof(CTimeOffsettingDoer)));
            m_pCmd = Module1.AllocMemory(c_nMaxCommandSize);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Put(void* pCommandHeader_)
        {
            return Module1.PutCommand(m_pDoer, pCommandHeader_);
        }

        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Get(void* pCommandHeader_)
        {
            return Module1.GetCommand(m_pDoer, pCommandHeader_);
        }

        public unsafe void Clear()
        {
            Module1.ClearDoer(m_pDoer);
        }

        /// <summary>
        /// Pointers are nulled after release; _Finalize reuses this body for the Dispose(false)
        /// path.
        /// </summary>
        unsafe private void _Destroy()
        {
            Module1.DestructDoer(m_pDoer);
            m_pDoer = null;
            Module1.FreeMemory(m_pCmd);
            m_pCmd = null;
        }

        private void _Finalize()
        {
            _Destroy();
        }

        //构件数据的初始化
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        override public bool Build(IAddInType addInType_, ref string buildError_)
        {
            // Kept as text and parsed only in Update, so Build must run before Configure; a
            // missing attribute leaves an empty string.
            m_strTimeOffset = addInType_.Element.GetAttribute("TimeOffset");
            return base.Build(addInType_, ref buildError_);
        }

        public override void Initialize()
        {
            base.Initialize();
        }
        //在构件初始化时，配置构件Configure()函数在较早的时间段执行
        public override void Configure()
        {
            Update();
        }

        /// <summary>
        /// 更新时间和偏移量操作指针
        /// </summary>
        unsafe protected void Update()
        {
            m_bEnable = true;
            //当首字符为数字时，直接截取该节点的配置方式val="/*value*/" ，并赋值给对应的参数。
            if ("0123456789".Contains(m_strTimeOffset.Substring(0, 1)))//如果“0123456789”包含m_strTimeOffset的首字符，即第一个字符串为数字，则进入.
            {
                int nVal = System.Convert.ToInt32(m_strTimeOffset);
                // Clamped to [-1000, 1000]: 1500 becomes 1000, -2000 becomes -1000, and 300 stays
                // 300.
                m_pDoer->addstate = nVal < 1000 ? (-1000 > nVal ? -1000 : nVal) : 1000;
            }
            else
            {//否则就是使用配置方式val="${par:/*value*/}"截取变量并赋值给对应的参数。
                // The whole text is used as the parameter path, and the node's Value is cast to
                // int before the same clamp.
                int nVal = (int)MCRuntime.Instance.DataManager.GetParaemterNode(m_strTimeOffset).Value;
                //m_pDoer->addstate是CTimeOffsettingDoer结构体中的addstate（时间偏移值）属性
                m_pDoer->addstate = nVal < 1000 ? (-1000 > nVal ? -1000 : nVal) : 1000;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool e)
        {
            // Both paths end in the same release; base.Dispose runs in finally either way.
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
