///////////////////////////////////////////////////////////
//  Y2PhysicalAxis.cs
//  Implementation of the Class Y2PhysicalAxis
//  Created on:      2011-11-30 16:12:56
/////////////////////////////////////////////////////////////////////////////
//由于该轴需要由Y1实际轴带动，所以这个轴本身并不需要有轴卡相关数据；
//修改父类函数：
//配置函数和下发函数；

using Bravevia.Utility;
using Bravevia.MotionControl.Core;

namespace NcEditor
{
    /// <summary>
    /// A follower axis whose ordinary Write overloads do nothing and report success; only Y1Write
    /// reaches the base displacement write, so its output comes from a Y1PhysicalAxis holding it
    /// under an OwnerAxis name.
    /// </summary>
    public class Y2PhysicalAxis : PhysicalAxis
    {
        public Y2PhysicalAxis()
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

        public override void Configure()
        {
            base.Configure();
            // Called after base.Configure, so the PulseTotalShare binding is released once the
            // base has configured the axis.
            PulseTotalShare.Unbind();
        }

        /**
         * @brief 下发脉冲量
         * @param  pulse128_               脉冲量*128
         * @param  shareDownFifoType_      下发共享Fifo
         * @return 是否成功
         */
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Write(int pulse128, ShareDownFifoType shareDownFifoType)
        {
            //由于您这是从动轴，修改父类函数后，可以使这个从动轴不执行任何实质操作；
            return true;
        }

        /**
         * @brief 下发物理位移
         * @param  physicalDisplacement_   物理位移长度
         * @param  shareDownFifoType_      下发共享Fifo
         * @return 是否成功
         */
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public override bool Write(double physicalDisplacement, ShareDownFifoType shareDownFifoType)
        {
            //由于您这是从动轴，修改父类函数后，可以使这个从动轴不执行任何实质操作；
            return true;
        }

        /**
        * @brief         读取物理位移
        * @param  type_  共享上行Fifo
        * @return        物理位移
        */
        public override double Read(ShareUpFifoType shareUpFifoType)
        {
            // The base read still runs, but its value is discarded and 0.0 is reported for this
            // axis.
            base.Read(shareUpFifoType);
            return 0.00;
        }

        /**
        * @brief  特殊下发函数，
        * @param  physicalDisplacement_   物理位移长度
        * @param  shareDownFifoType_      下发共享Fifo
        * @return 
        */
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool Y1Write(double physicalDisplacement, ShareDownFifoType shareDownFifoType)
        {
            // Calls base.Write directly, bypassing the no-op override above, so this is the only
            // route to the base displacement write; because it is virtual, a subclass can change
            // it.
            return base.Write(physicalDisplacement, shareDownFifoType);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool e)
        {
            // Both helpers are empty, so either dispose path only forwards its flag to
            // base.Dispose, which runs in finally.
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
