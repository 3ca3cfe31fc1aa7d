/*
 * Drives a Z axis toward its machine origin while the ZBackOrg input is on, using a three-step
 * state machine that the channel's multimedia timer polls. Initialize looks up the bit ports, the
 * jog and incremental motion components and the axis. It also finds that axis in the owner's axis
 * array and publishes the direction, state and saved speeds as state parameters. Configure hooks
 * the timer and UnInitialize unhooks it, so the handler runs only between those calls. When the
 * input drops, the jog and incremental settings saved at the start are written back.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using System.Windows.Forms;

using Bravevia.MotionControl.Core;
using Bravevia.Utility;


namespace NcEditor
{
    public partial class CZBackMachOrgComponent : MCAbstractComponent<Channel>
    {
        /// <summary>
        /// Read on every tick; a null port counts as off, so the sequence never starts.
        /// </summary>
        protected IMCBitPort m_pZBackOrg;
        protected IMCBitPort m_pReceding;       //退刀剪割位
        /// <summary>
        /// When this port is null, the receding step is treated as already ready.
        /// </summary>
        protected IMCBitPort m_pRecedingReady;  //退刀剪割位状态信号
        protected JogMotion m_pJogMotion;
        protected IIncreaseMotion m_pIncreaseMotion;
        protected PhysicalAxis m_pAxis;
        protected int m_nAxisIndex;
        /// <summary>
        /// A negative value jogs in the negative direction; zero or a positive value jogs in the
        /// positive direction.
        /// </summary>
        protected int m_nBackOrgDir;    //回机械零点Z轴方向
        /// <summary>
        /// 0 is idle, 1 means the receding output is set and the code waits for its ready signal,
        /// and 2 means jogging toward the origin; the IsRefering state parameter can also write it.
        /// </summary>
        protected int m_nIsRefering;        //正在找零中

        /// <summary>
        /// These jog and incremental settings are captured when a sequence starts and restored when
        /// it ends.
        /// </summary>
        protected double m_nIniJogVelocity;
        protected double m_nIniJogVelocityQ;
        protected double m_nIniIncVelocity;
        protected double m_nIniIncDistance;
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {

                }
                finally { base.Dispose(true); }
            }
            else { try { } finally { base.Dispose(false); } }
        }
        public CZBackMachOrgComponent()
        {
            m_pZBackOrg = null;
            m_pReceding = null;
            m_pRecedingReady = null;
            m_pIncreaseMotion = null;
            m_pAxis = null;
            m_nAxisIndex = 0;
            m_nIniJogVelocity = 0.0;
            m_nIniJogVelocityQ = 0.0;
            m_nIniIncVelocity = 0.0;
            m_nIniIncDistance = 0.0;
           
        }
        override public void Initialize()
        {
            m_pZBackOrg = RefBitPortManager.GetBitPort("ZBackOrg");
            m_pReceding = RefBitPortManager.GetBitPort("Receding");
            m_pRecedingReady = RefBitPortManager.GetBitPort("RecedingReady");
            
            m_pJogMotion = this.RefComponentManager.GetComponent<JogMotion>("JogMotion");
            m_pIncreaseMotion = this.RefComponentManager.GetComponent<IIncreaseMotion>("IncreaseMotion");
          
            m_pAxis = this.RefComponentManager.GetComponent<PhysicalAxis>("Axis");
            m_nAxisIndex = 0;
            // Finds the axis by reference among the owner's axes and keeps its index for RunAxis;
            // if none matches, the index ends equal to Owner.Axes.Length.
            if (m_nAxisIndex < Owner.Axes.Length)
            {
                do
                {
                    if ((object)m_pAxis == Owner.Axes[m_nAxisIndex]) break;
                    m_nAxisIndex += 1;
                }
                while (m_nAxisIndex < Owner.Axes.Length);
            }

            // The node is created under the component Name, and each parameter reads and writes a
            // field through the accessors below, so the direction, state and saved speeds can be
            // read or changed from outside.
            ParameterCategoryNode stateNode = MCRuntime.Instance.DataManager.State.Create(Name);
            stateNode.CreateParamterNode<int>("BackOrgDir", ParameterUnit.None, GetBackOrgDir, SetBackOrgDir);
            stateNode.CreateParamterNode<int>("IsRefering", ParameterUnit.None, GetIsRefering, SetIsRefering); 
            stateNode.CreateParamterNode<double>("IniJogVelocity", ParameterUnit.None, GetIniJogVelocity, SetIniJogVelocity);
            stateNode.CreateParamterNode<double>("IniJogVelocityQ", ParameterUnit.None, GetIniJogVelocityQ, SetIniJogVelocityQ);
            stateNode.CreateParamterNode<double>("IniIncVelocity", ParameterUnit.None, GetIniIncVelocity, SetIniIncVelocity);
            stateNode.CreateParamterNode<double>("IniIncDistance", ParameterUnit.None, GetIniIncDistance, SetIniIncDistance);
             

            base.Initialize();
            return;

        }
        override public void UnInitialize()
        {
            // Removes the handler added in Configure so the timer stops calling into this
            // component.
            Owner.Owner.MultimediaTimer.Elapsed -= OnMmTimerElapsed;
            base.UnInitialize();
        }

        override public void Configure()
        {
            EventHandler elapsedHandler = OnMmTimerElapsed;
            Owner.Owner.MultimediaTimer.Elapsed += elapsedHandler;
        }


        /// <summary>
        /// 回零信号打开时记下点动与步进的速度并打开退刀位，退刀位状态信号（若有）到位后Z轴按回零方向点动；
        /// 信号关闭时停止点动、关闭退刀位并恢复记下的速度
        /// </summary>
        protected void OnMmTimerElapsed(object sender_, EventArgs e_)
        {
            bool bBackOrg = m_pZBackOrg != null && m_pZBackOrg.Value;
            // A sequence starts only from state 0 with the channel idle, and only if the jog
            // motion accepts Enter; because of short-circuit evaluation, Enter is not attempted
            // otherwise.
            if (bBackOrg && m_nIsRefering == 0 && Owner.ChannelState == ChannelState.Idle && m_pJogMotion.Enter())
            {
                m_nIsRefering = 1;
                // Speeds are saved before anything changes them, so the release branch can put
                // them back.
                m_nIniJogVelocity = m_pJogMotion.Velocity;
                m_nIniJogVelocityQ = m_pJogMotion.VelocityQuick;
                m_nIniIncVelocity = m_pIncreaseMotion.Velocity;
                m_nIniIncDistance = m_pIncreaseMotion.Distance;
                if (m_pReceding != null)
                {
                    m_pReceding.Value = true;
                }
            }
            else if (bBackOrg && m_nIsRefering == 1 && (m_pRecedingReady == null || m_pRecedingReady.Value))
            {
                // This runs on a later tick, once the ready signal is on or absent; moving to
                // state 2 stops RunAxis from being issued again on every tick.
                m_nIsRefering = 2;
                m_pJogMotion.RunAxis(m_nBackOrgDir < 0 ? Direction.Negative : Direction.Positive, m_nAxisIndex);
            }
            else if (!bBackOrg && m_nIsRefering != 0)
            {
                // Any nonzero state ends here when the input drops, including state 1, where no
                // jog was started; Direction.Undefined is sent to the axis before the receding
                // output is cleared.
                m_nIsRefering = 0;
                m_pJogMotion.RunAxis(Direction.Undefined, m_nAxisIndex);
                if (m_pReceding != null)
                {
                    m_pReceding.Value = false;
                }
                // Restores the values captured at start, or whatever was written through the state
                // parameters in the meantime.
                m_pJogMotion.Velocity = m_nIniJogVelocity;
                m_pJogMotion.VelocityQuick = m_nIniJogVelocityQ;
                m_pIncreaseMotion.Velocity = m_nIniIncVelocity;
                m_pIncreaseMotion.Distance = m_nIniIncDistance;
            }
        }

        protected int GetBackOrgDir()
        {
            return m_nBackOrgDir;
        }
        protected void SetBackOrgDir(int nValue_)
        {
            m_nBackOrgDir = nValue_;
        }
        protected int GetIsRefering()
        {
            return m_nIsRefering;
        }
        protected void SetIsRefering(int nValue_)
        {
            m_nIsRefering = nValue_;
        }

        protected double GetIniJogVelocity()
        {
            return m_nIniJogVelocity;
        }
        protected void SetIniJogVelocity(double nValue_)
        {
            m_nIniJogVelocity = nValue_;
        }
        protected double GetIniJogVelocityQ()
        {
            return m_nIniJogVelocityQ;
        }
        protected void SetIniJogVelocityQ(double nValue_)
        {
            m_nIniJogVelocityQ = nValue_;
        }
        protected double GetIniIncVelocity()
        {
            return m_nIniIncVelocity;
        }
        protected void SetIniIncVelocity(double nValue_)
        {
            m_nIniIncVelocity = nValue_;
        }
        protected double GetIniIncDistance()
        {
            return m_nIniIncDistance;
        }
        protected void SetIniIncDistance(double nValue_)
        {
            m_nIniIncDistance = nValue_;
        }

    }
}
