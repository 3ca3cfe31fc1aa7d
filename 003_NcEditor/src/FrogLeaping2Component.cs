/*
 * Wraps a native frog-leaping doer as a postprocessing component of a channel. Put, Get and Clear
 * forward command headers to the doer, and HandleSyn claims SynNo commands while leaping is
 * enabled. Build parses move-up port addresses into an int array that FindMoveUpPort searches.
 * Initialize registers four parameters that read and write fields of the doer, passes three port
 * indices to TryStartFrogLeaping, and then sets the doer's maximum command size. MaxLeapingTime
 * and SafetyFactor are linked through m_nMathTolerance, so SetSafetyFactor reapplies the previous
 * time after changing the factor. Dispose destructs the doer.
 */
using System;
using Bravevia.Utility;
using Bravevia.MotionControl.Core;
using Bravevia.Motion.IDE;

namespace NcEditor
{
    public partial class CFrogLeapingComponent2 : MCAbstractComponent<Channel>, IPostprocessing
    {
        protected AbstractTask m_Task;

        protected unsafe CFrogLeapingDoer2* m_pDoer;

        protected bool m_bFrogLeaping;

        protected unsafe void* m_pCmd;

        /// <summary>
        /// Holds one entry per address parsed in Build. It stays null if Build parses nothing.
        /// </summary>
        protected int[] m_arrayPortAddress;

        protected static int c_nMaxCommandSize = 65536;

        public static CFrogLeapingComponent2 ms_instance;

        public unsafe CFrogLeapingComponent2()
        {
            m_pDoer = Module1.ConstructDoer((CFrogLeapingDoer2*)Module1.@new((uint)sizeof(CFrogLeapingDoer2)));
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

        //是否蛙跳
        public bool GetEnable()
        {
            return m_bFrogLeaping;
        }

        public void SetEnable(bool bEnable_)
        {
            m_bFrogLeaping = bEnable_;
        }

        /// <summary>
        /// 蛙跳时由执行器接管等待端口（Syn）指令
        /// </summary>
        public unsafe bool HandleSyn(void* pCmdHeader_)
        {
            // Returns false for any command while frog leaping is disabled.
            return m_bFrogLeaping && ((CommandHeader*)pCmdHeader_)->CommandType == CommandType.SynNo;
        }

        public ParameterProperty GetEnableProperty()
        {
            return new ParameterProperty { Name = "蛙跳", Desc = "空移时Z轴不落下，直接跳到下一段", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manager };
        }

        public ParameterProperty GetMaxLeapingTimeProperty()
        {
            return new ParameterProperty { Name = "蛙跳超时时间", Desc = "逾时未完成时间", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetSafetyFactorProperty()
        {
            return new ParameterProperty { Name = "蛙跳安全系数", Desc = "蛙跳安全系数", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        public ParameterProperty GetMinLeapingLengthProperty()
        {
            return new ParameterProperty { Name = "最小蛙跳长度", Desc = "空移短于此长度时不蛙跳", EffectTime = ParameterEffectTime.Load, Level = ParameterLevel.Manufacturer };
        }

        protected unsafe void OnDestroy()
        {
            Module1.DestructDoer(m_pDoer);
            m_pDoer = null;
        }

        protected void OnFinalize()
        {
            OnDestroy();
        }

        //逾时未完成时间（ms）
        public unsafe int GetMaxLeapingTime()
        {
            // The result is the larger of m_nMinCmdTime and that time scaled by m_nMathTolerance,
            // rounded. Example: time 100 with tolerance 2 gives max(100, 200) = 200; with
            // tolerance 0.5 it gives max(100, 50) = 100.
            int nMinCmdTime = (*m_pDoer).m_nMinCmdTime;//最短指令时间
            int dwTime1 = (int)((*m_pDoer).m_nMathTolerance * nMinCmdTime + 0.5);

            return ((nMinCmdTime > dwTime1) ? nMinCmdTime : dwTime1);
        }

        public unsafe void SetMaxLeapingTime(int nValue_)
        {//As General input, it should be constrained						
            // This reverses the getter: the value is divided by the tolerance and the smaller of
            // the two is stored. Example: 400 with tolerance 2 stores 200, and the getter then
            // returns max(200, 400) = 400. A result under 10 is stored as 10. If the result is
            // 1000 or more, the stored value is the value itself capped at 1000: 3000 with
            // tolerance 2 stores 1000, which reads back as 2000.
            int nMaxCommandTime = (int)(nValue_ / (*m_pDoer).m_nMathTolerance + 0.5);
            int nResult = ((nValue_ < nMaxCommandTime) ? nValue_ : (nMaxCommandTime));//
            if (nResult < 1000)
                (*m_pDoer).m_nMinCmdTime = ((nResult <= 10) ? 10 : nResult);//最短10ms
            else
                (*m_pDoer).m_nMinCmdTime = ((nValue_ < 1000) ? nValue_ : (1000));
        }

        public IParameterVerify GetMaxLeapingTimeVerify()
        {
            // The verifier allows 10 to 1000.
            return ParameterVerifyFactory.Create("[10,1000]");
        }

        //安全系数
        public unsafe double GetSafetyFactor()
        {
            // The safety factor is the reciprocal of the stored tolerance, so a tolerance of 0.25
            // reads as 4.
            return (1.0 / (*m_pDoer).m_nMathTolerance);
        }

        public unsafe void SetSafetyFactor(double nValue_)
        {
            // GetMaxLeapingTime depends on m_nMathTolerance, so the time has to be read before the
            // tolerance changes.
            int nMaxLeapingTime = GetMaxLeapingTime();//修改前先获取指令时间值

            // The reciprocal is clamped to [0.1, 10]. Example: a factor of 4 stores 0.25, and a
            // factor of 20 gives 0.05, stored as 0.1. A factor of 0 gives positive infinity,
            // stored as 10.
            double dResult = (1.0 / nValue_);
            (*m_pDoer).m_nMathTolerance = ((dResult < 10) ? ((0.1 > dResult) ? (0.1) : (dResult)) : (10));

            //修改m_nMathTolerance后，需要用原有的时间值刷新m_nMinLeapTime，确保指令时间值不变
            SetMaxLeapingTime(nMaxLeapingTime);
        }

        public IParameterVerify GetSafetyFactorVerify()
        {
            return ParameterVerifyFactory.Create("[0.1,10.0]");
        }

        //最小跳转长度
        public unsafe double GetMinLeapingLength()
        {
            return (*m_pDoer).m_nMinLeapingLength;
        }

        public unsafe void SetMinLeapingLength(double nValue_)
        {//It's 0.01~100mm
            (*m_pDoer).m_nMinLeapingLength = ((nValue_ < 100) ? ((0.01 > nValue_) ? (0.01) : (nValue_)) : (100));
        }

        public IParameterVerify GetMinLeapingLengthVerify()
        {
            return ParameterVerifyFactory.Create("[0.01,100.0]");
        }

        #region Move Up Port Address
        //*** move up address
        public override bool Build(IAddInType addInType_, ref string buildError_)
        {
            // GetAttribute returns an empty string when the attribute is absent, so the array is
            // left unchanged.
            string str = addInType_.Element.GetAttribute("MoveUpPortsAddress");

            if (str.Length > 0)
            {
                char[] separator = new char[6] { ' ', ',', ';', '\t', '\r', '\n' };
                // Consecutive separators produce empty pieces, which TryParse rejects.
                string[] asStr = str.Split(separator);
                int nCount = 0;
                for (int i = 0; i < asStr.Length; ++i)
                {
                    string strVal = asStr[i];
                    int address = 0;
                    if (Int32.TryParse(strVal, out address))
                    {
                        // The array grows by one for each parsed address, so skipped pieces
                        // leave no entries, e.g. "5,,7" yields {5, 7}.
                        Array.Resize<int>(ref m_arrayPortAddress, nCount + 1);
                        m_arrayPortAddress[nCount++] = address;
                    }
                }
            }
            return base.Build(addInType_, ref buildError_); ;
        }

        public bool FindMoveUpPort(int nPortAddress_)
        {
            //Check the port address is moveup port or not
            for (int n = 0; n < m_arrayPortAddress.Length; ++n)
            {
                if (nPortAddress_ == m_arrayPortAddress[n])
                    return true;
            }

            return false;
        }
        #endregion
        public override unsafe void Initialize()
        {
            base.Initialize();

            ParameterCategoryNode cate = MCRuntime.Instance.DataManager.Parameter.Create(Name);
            cate.CreateParamterNode<bool>("Enable", ParameterUnit.None, new Func<bool>(GetEnable), new Action<bool>(SetEnable), new Func<ParameterProperty>(GetEnableProperty));
            cate.CreateParamterNode<int>("MaxLeapingTime", ParameterUnit.Millisecond, new Func<int>(GetMaxLeapingTime), new Action<int>(SetMaxLeapingTime), new Func<ParameterProperty>(GetMaxLeapingTimeProperty), new Func<IParameterVerify>(GetMaxLeapingTimeVerify));
            cate.CreateParamterNode<double>("SafetyFactor", ParameterUnit.None, new Func<double>(GetSafetyFactor), new Action<double>(SetSafetyFactor), new Func<ParameterProperty>(GetSafetyFactorProperty), new Func<IParameterVerify>(GetSafetyFactorVerify));
            cate.CreateParamterNode<double>("MinLeapingLength", ParameterUnit.Length, new Func<double>(GetMinLeapingLength), new Action<double>(SetMinLeapingLength), new Func<ParameterProperty>(GetMinLeapingLengthProperty), new Func<IParameterVerify>(GetMinLeapingLengthVerify));

            #region 名称
            m_Task = RefComponentManager.GetComponent<AbstractTask>("Task");

            // Each port name that does not resolve is passed to TryStartFrogLeaping as index -1.
            IMCBitPort m_DPort = RefBitPortManager.GetBitPort("DPort");
            IMCBitPort preZUpReadyPort = RefBitPortManager.GetBitPort("WaitZUpReadyPort");
            IMCBitPort preFollowReadyPort = RefBitPortManager.GetBitPort("WaitFollowReadyPort");
            int nWaitFollowReadyPortIndex, nDPortIndex, nWaitZUpReadyPortIndex;
            if (m_DPort != null)
            {
                nDPortIndex = m_DPort.Index;
            }
            else
            {
                nDPortIndex = -1;
            }

            if (preZUpReadyPort != null)
            {
                nWaitZUpReadyPortIndex = preZUpReadyPort.Index;
            }
            else
            {
                nWaitZUpReadyPortIndex = -1;
            }

            if (preFollowReadyPort != null)
            {
                nWaitFollowReadyPortIndex = preFollowReadyPort.Index;
            }
            else
            {
                nWaitFollowReadyPortIndex = -1;
            }

            Module1.TryStartFrogLeaping(m_pDoer, nDPortIndex, nWaitZUpReadyPortIndex, nWaitFollowReadyPortIndex);
            #endregion
            //命令长度
            m_pDoer->m_nMaxCommandSize = Module1.FrogLeapingCommandSize;
        }

        public override void Configure()
        {
        }
        #region IDisposable Members
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose(bool bDisposing_)// 执行时根据是否执行托管和非托管资源的释放
        {
            // Both branches destruct the doer through OnDestroy (OnFinalize only calls it), and
            // the finally blocks make sure base.Dispose still runs if that throws.
            if (true == bDisposing_)
            {
                try
                {
                    OnDestroy();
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
                    OnFinalize();
                }
                finally
                {
                    base.Dispose(bDisposing_);
                }
            }
        }
        #endregion
    };

    #region CFLForTubeCuttingComponent
    public partial class CFLForTubeCuttingComponet : CFrogLeapingComponent2
    {
        #region IDisposable Members
        /// <summary>
        /// When disposing, this runs OnDestroy and then calls CFrogLeapingComponent2.Dispose, which
        /// runs its own OnDestroy. On the finalizer path all cleanup is left to the base class.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override unsafe void Dispose(bool bDisposing_)// 执行时根据是否执行托管和非托管资源的释放
        {
            if (true == bDisposing_)
            {
                try
                {
                    OnDestroy();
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
                }
                finally
                {
                    base.Dispose(bDisposing_);
                }
            }
        }
        #endregion
    };
    #endregion
}
