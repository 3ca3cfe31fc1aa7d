/*
 * A physical axis that repeats each physical-displacement write to follower Y2PhysicalAxis
 * instances found at Configure under the names OwnerAxis0, OwnerAxis1 and so on. Its own write
 * goes to the base PhysicalAxis first. Each follower then gets the same displacement through
 * Y1Write, or 0.0 while the EnableY2 parameter is 0, and the results are combined so that one
 * failure makes the whole write fail.
 */
using Bravevia.Utility;
using Bravevia.MotionControl.Core;


namespace NcEditor
{
	public class Y1PhysicalAxis : PhysicalAxis
	{
        /// <summary>
        /// Filled by Configure. With no slaves, Write acts like the base Write.
        /// </summary>
        private Y2PhysicalAxis[] m_arrayBranchAxis = new Y2PhysicalAxis[0];                       //从动轴数组
        /// <summary>
        /// Kept at 0 or 1 by SetEnableY2; starts at 1.
        /// </summary>
        private int m_nEnableY2 = 1;                                                               //是否使能从动轴
        public Y1PhysicalAxis()
        {
        }

        /**
        * @brief 析构函数
        */
        unsafe private void _Destroy()
        {
        }
        /**
        * @brief 析构函数
        */
        unsafe private void _Finalize()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// 从动轴按引用名 OwnerAxis0、OwnerAxis1… 查找，遇到第一个缺少的名称为止
        /// </summary>
        public override void Configure()
        {
            base.Configure();
            Y2PhysicalAxis pBranchAxis;
            // The next index is the array's current length, so the search stops at the first
            // missing name: OwnerAxis0 and OwnerAxis2 without OwnerAxis1 give one follower.
            while ((pBranchAxis = RefComponentManager.GetComponent<Y2PhysicalAxis>(string.Format("OwnerAxis{0}", m_arrayBranchAxis.Length))) != null)
            {
                System.Array.Resize(ref m_arrayBranchAxis, m_arrayBranchAxis.Length + 1);
                m_arrayBranchAxis[m_arrayBranchAxis.Length - 1] = pBranchAxis;
            }
            // EnableY2 is registered under the axis name, with GetEnableY2 and SetEnableY2 as
            // accessors.
            MCRuntime.Instance.DataManager.Parameter.Create(Name).CreateParamterNode<int>("EnableY2", ParameterUnit.None, GetEnableY2, SetEnableY2);
        }

        public int GetEnableY2()
        {
            return m_nEnableY2;
        }
        public void SetEnableY2(int nEnable_)
        {
            // Any non-zero value is stored as 1, so 5 and -1 both enable.
            if (0 == nEnable_)
            {
                m_nEnableY2 = 0;
            }
            else
            {
                m_nEnableY2 = 1;
            }
        }

        /**
         * @brief 下发物理位移
         * @param  physicalDisplacement_   物理位移长度
         * @param  shareDownFifoType_      下发共享Fifo
         * @return 是否成功
         */
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Write(double physicalDisplacement , ShareDownFifoType shareDownFifoType)
        {
            bool bRet_ = base.Write(physicalDisplacement, shareDownFifoType);
            double nPhysicalDisplacement_;
            if (m_nEnableY2 != 0)
            {
                nPhysicalDisplacement_ = physicalDisplacement;
            }
            else
            {
                // Disabled followers are still written, with 0.0, so they are called on every
                // Write.
                nPhysicalDisplacement_ = 0.00;
            }

            int i = 0;
            for (Y2PhysicalAxis[] arrayPhysicalAxisPtr_ = m_arrayBranchAxis; i < arrayPhysicalAxisPtr_.Length; ++i)
            {
                // &= evaluates both sides, so every follower is written even after an earlier
                // result was false.
                bRet_ &= arrayPhysicalAxisPtr_[i].Y1Write(nPhysicalDisplacement_ , shareDownFifoType);
            }
            return bRet_;
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool e)
        {
            // Both helpers are empty, so either path only forwards its flag to base.Dispose.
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
