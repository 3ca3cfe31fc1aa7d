/*
 * Owns a zeroed 65536-byte native command buffer taken from the C runtime calloc. Callers store
 * and fetch a command through Put and Get, which pass the buffer and the caller's command header
 * to Module1, while Clear marks the buffer empty by zeroing the Size of the CommandHeader at its
 * start. The buffer is freed with the matching runtime free on either dispose path. Alongside
 * this, the class publishes five side angles in radians as parameter nodes during Initialize,
 * keeps the IsFindingMid attribute as text from Build, resolves the tube component and rotary axis
 * in Configure, and offers a helper that folds an angle into the range 0 to below 360.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    /// <summary>
    /// OAC计算组件实现类
    /// </summary>
    public unsafe class COACComponent : MCAbstractComponent<Channel>, IPostprocessing
    {
	    public COACComponent()
	    {
            // One element of c_nMaxCommandSize bytes, zero-filled by calloc, so the header's Size
            // starts at 0 and the buffer begins empty.
            m_pCmd = CrtCalloc((UIntPtr)1, (UIntPtr)c_nMaxCommandSize);
	    }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Put(void* pCommandHeader_)
        {
            // Passes the owned buffer and the caller's header on to Module1.PutToSlot and returns
            // its result unchanged; Get does the same through GetFromSlot.
            return Module1.PutToSlot(m_pCmd, pCommandHeader_);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Get(void* pCommandHeader_)
        {
            return Module1.GetFromSlot(m_pCmd, pCommandHeader_);
        }

        /// <summary>
        /// Only the header's Size is reset; the rest of the buffer keeps its old bytes. It must be
        /// called before dispose frees the buffer, because m_pCmd is dereferenced directly.
        /// </summary>
        public void Clear()
        {
            ((CommandHeader*)m_pCmd)->Size = 0;
        }

        ~COACComponent()
        {
		    Dispose(false);
        }
		
        [HandleProcessCorruptedStateExceptions]
	    protected override void Dispose(bool bUndisposed_)
	    {
            // Both branches free the buffer the same way before the base runs. The finally block
            // makes sure the base dispose happens even if freeing throws.
            if (bUndisposed_)
            {
			    try
			    {
				    _Tubeinfo_ClearMemory();
			    }
			    finally
			    {
                    base.Dispose(bUndisposed_);
			    }
            }
            else
            {
			    try
			    {
				    _Tubeinfo_DelCmd();
			    }
			    finally
			    {
                    base.Dispose(bUndisposed_);
			    }
            }
	    }

        private void _Tubeinfo_ClearMemory()
        {
            // Nulling the pointer after freeing makes a second dispose call skip the free.
            void* pCmd = m_pCmd;
            if (pCmd != null)
            {
                CrtFree(pCmd);
                m_pCmd = null;
            }
        }

        private void _Tubeinfo_DelCmd()
        {
            void* pCmd = m_pCmd;
            if (pCmd != null)
            {
                CrtFree(pCmd);
                m_pCmd = null;
            }
        }

        /// <summary>
        /// Memory from this runtime's calloc has to go back to the same runtime's free, which is
        /// why both entry points come from the same DLL.
        /// </summary>
        [DllImport("msvcr100.dll", EntryPoint = "free", CallingConvention = CallingConvention.Cdecl)]
        private static extern void CrtFree(void* pMemory_);

        [DllImport("msvcr100.dll", EntryPoint = "calloc", CallingConvention = CallingConvention.Cdecl)]
        private static extern void* CrtCalloc(UIntPtr nCount_, UIntPtr nSize_);

        /// <summary>
        /// 生成组件实例
        /// </summary>
        /// <remarks>
        /// 根据配置信息生成组件实例。
        /// </remarks>
        /// <param name="addInType_">扩展类型。</param>
        /// <param name="buildError_">[out]生成失败时所给的理由信息。</param>
        /// <returns>生成是否成功完成。</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // Kept as the raw attribute text; nothing in this class parses it.
            m_strIsFindingMid = addInType_.Element.GetAttribute("IsFindingMid");

            return base.Build(addInType_, ref buildError_);
        }

        /// <summary>
        /// 初始化OAC组件
        /// </summary>
        /// <remarks>继承组件的生命周期管理接口。
        /// 数据初始化。此函数被调用时可取得所有组件实始化函数中设置的公共数据，同时可访问所有子组件。
        /// </remarks>
        /// <returns>无</returns>
        public override void Initialize()
        {
            base.Initialize();

            // Each node is bound to a getter and setter pair below, and the unit is declared as
            // radians.
            ParameterCategoryNode ogParameters = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            ogParameters.CreateParamterNode<double>("FirstSidePhysical", ParameterUnit.Radian, this.GetFirstSidePysical, this.SetFirstSidePhysical);
            ogParameters.CreateParamterNode<double>("SecondSidePhysical", ParameterUnit.Radian, this.GetSecondSidePysical, this.SetSecondSidePhysical);
            ogParameters.CreateParamterNode<double>("ThirdSidePhysical", ParameterUnit.Radian, this.GetThirdSidePysical, this.SetThirdSidePhysical);
            ogParameters.CreateParamterNode<double>("FourthSidePhysical", ParameterUnit.Radian, this.GetFourthSidePysical, this.SetFourthSidePhysical);
            ogParameters.CreateParamterNode<double>("BackFirstSidePhysical", ParameterUnit.Radian, this.GetBackFirstSidePysical, this.SetBackFirstSidePhysical);
        }

	    public override void Configure()
	    {
		    // Resolved in Configure rather than Initialize, because Configure is the stage at
		    // which other components can be reached.
		    m_pTubeComponent = this.RefComponentManager.GetComponent<CTubeComponent>("TubeComponent");
            m_pRotaryAxis = this.RefComponentManager.GetComponent<MockRotaryAxis>("RotaryAxis");
	    }

        public double GetFirstSidePysical()
        {
            return m_nFirstSidePhysical;
        }
        public void SetFirstSidePhysical(double nValue_)
        {
            m_nFirstSidePhysical = nValue_;
        }

        public double GetSecondSidePysical()
        {
            return m_nSecondSidePhysical;
        }
        public void SetSecondSidePhysical(double nValue_)
        {
            m_nSecondSidePhysical = nValue_;
        }

        public double GetThirdSidePysical()
        {
            return m_nThirdSidePhysical;
        }
        public void SetThirdSidePhysical(double nValue_)
        {
            m_nThirdSidePhysical = nValue_;
        }

        public double GetFourthSidePysical()
        {
            return m_nFourthSidePhysical;
        }
        public void SetFourthSidePhysical(double nValue_)
        {
            m_nFourthSidePhysical = nValue_;
        }

        public double GetBackFirstSidePysical()
        {
            return m_nBackFirstSidePhysical;
        }
        public void SetBackFirstSidePhysical(double nValue_)
        {
            m_nBackFirstSidePhysical = nValue_;
        }

        protected double GetNominal(double nPhysical_)
        {
            double nValue = 0;

            return(nValue);
        }

        /// <summary>
        /// Adds or subtracts whole turns of 360 until the value lies in [0, 360). Example: -30
        /// becomes 330, 725 becomes 365 and then 5, and exactly 360 becomes 0. The pointed-to value
        /// is read but not written back.
        /// </summary>
        protected double RegularizeAngle(double* nAngle_)
        {
            double nAngle = *nAngle_;

            // '负数则先加360直到正数。
            if (nAngle < 0)
            {
                do
                {
                    nAngle = nAngle + 360;
                }while (nAngle < 0);
            }

            // '正数则先减360直到 <360
            if (nAngle >= 360)
            {
                do
                {
                    nAngle = nAngle - 360;
                }while (nAngle >= 360);
            }

            return nAngle;
        }

        protected void* m_pCmd;
	    protected bool m_bEnable;
        /// <summary>
        /// Buffer size in bytes used by the constructor's calloc.
        /// </summary>
        protected static int c_nMaxCommandSize = 65536;


        protected CTubeComponent m_pTubeComponent;
        protected MockRotaryAxis m_pRotaryAxis;
        protected String m_strIsFindingMid;
        protected double m_nFirstSideNominal;
        protected double m_nFirstSidePhysical;
        protected double m_nSecondSideNominal;
        protected double m_nSecondSidePhysical;
        protected double m_nThirdSideNominal;
        protected double m_nThirdSidePhysical;
        protected double m_nFourthSideNominal;
        protected double m_nFourthSidePhysical;
        protected double m_nBackFirstSideNominal;
        protected double m_nBackFirstSidePhysical;
        protected double m_nCurPhysical;
        protected double m_nCurNominal;
        protected double m_nMaxStepLen;
        protected double m_nRemain;


    }
}
